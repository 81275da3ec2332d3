using UnityEngine;

/// <summary>
/// Shows the device camera on the renderer of this object.
/// </summary>
public class WebCam : MonoBehaviour
{
    public Texture2D barTex;

    WebCamTexture camTexture;

    public void SwitchCam(bool on)
    {
        if (on)
        {
            if (camTexture == null)
            {
                camTexture = new WebCamTexture();
                GetComponent<Renderer>().material.mainTexture = camTexture;
            }
            camTexture.Play();
        }
        else if (camTexture != null)
        {
            camTexture.Stop();
        }
    }
}
