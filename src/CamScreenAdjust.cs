/*
 * Shrinks a camera viewport rect to fit the screen's aspect. It does this for this camera half a
 * second after start, or for any rect passed to GetAdjustedRect, and uses a fixed rect for screens
 * close to 16:9.
 */
using UnityEngine;
using System.Collections;

public class CamScreenAdjust : MonoBehaviour
{
    public static Rect newR;
    
	IEnumerator Start ()
    {
        yield return new WaitForSeconds(0.5f);

        Rect r = GetComponent<Camera>().rect;
        // For a 1080×1920 screen, extraHeight is 300, yAdjust is 0.078 and the height drops by
        // 0.039; a screen wider than 2:3 makes these negative, so the height grows instead.
        float extraHeight = Screen.height - (Screen.width * 1.5f);
        float yAdjust = (extraHeight / 2f) / Screen.height;
        r.height -= yAdjust/2f;

        float ratio = ((float)Screen.height / Screen.width);

        if (ratio < 1.78f && ratio > 1.76f)
        {
            r.width = 0.52f;
            r.height = 0.225f;
        }

        GetComponent<Camera>().rect = r;
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public static Rect GetAdjustedRect(Rect oldRect)
    {
        float extraHeight = Screen.height - (Screen.width * 1.5f);
        float yAdjust = (extraHeight / 2f) / Screen.height;
        oldRect.height -= yAdjust / 2f;

        float ratio = ((float)Screen.height / Screen.width);

        if (ratio < 1.78f && ratio > 1.76f)
        {
            oldRect.width = 0.52f;
            oldRect.height = 0.225f;
        }

        return oldRect;
    }
}
