using UnityEngine;

/// <summary>
/// Scrolls the texture of the renderer on this object while enabled.
/// </summary>
public class TextureScroll : MonoBehaviour
{
    public Vector2 speed = new Vector2(0.01f, 0f);

    void Update()
    {
        Material mat = GetComponent<Renderer>().material;
        mat.mainTextureOffset = mat.mainTextureOffset + speed * Time.deltaTime;
    }
}
