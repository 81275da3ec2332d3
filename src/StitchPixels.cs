/*
 * Packs the textures array into one atlas at start, unpadded, at most 32768 pixels per side.
 */
using UnityEngine;

public class StitchPixels : MonoBehaviour
{

    public Texture2D[] textures;
    void Start()
    {
        Texture2D strip = new Texture2D(2, 2);
        strip.PackTextures(textures, 0, 32768);
    }


    void Update()
    {
    }
}
