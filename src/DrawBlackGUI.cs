/*
 * Draws black bars across the top and bottom of the screen, each a tenth of the screen height
 * measured at Start.
 */
using UnityEngine;

public class DrawBlackGUI : MonoBehaviour
{

    public Texture2D blackTex;
    Vector2 screen;
    float bannerHeight;

    void Start()
    {
        screen = new Vector2(Screen.width, Screen.height);
        bannerHeight = screen.y * 0.1f;
    }

    void Update()
    {

    }

    void OnGUI()
    {
        // Lower GUI.depth values draw on top, so any GUI with a depth below 3 covers these bars.
        GUI.depth = 3;

        GUI.DrawTexture(new Rect(0, 0, screen.x, bannerHeight), blackTex);
        GUI.DrawTexture(new Rect(0, screen.y - bannerHeight, Screen.width, bannerHeight), blackTex);
    }
}
