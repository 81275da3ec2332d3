/*
 * Builds a GUI matrix that fits the 1200 by 1800 virtual screen into the real screen, keeping the
 * 2:3 ratio and centering it. Sizes and scales are read once, when the class is first used.
 */
using UnityEngine;

public class ScreenUtility2 {
	public static readonly Vector2 VirtualScreen = new Vector2(1200, 1800);
	public static readonly float widthScale = Screen.width / VirtualScreen.x;
	public static readonly float heightScale = Screen.height / VirtualScreen.y;
	public static readonly float width = Screen.width;
	public static readonly float height = Screen.height;


	public static Matrix4x4 Matrix {
		get {
			// Taller screens scale by width and center vertically: for 1080x1920 the ratio is
			// 1.78, the scale is 0.9 and the y offset is (1920 - 1620) / 2, which is 150.
			if (height / width < (3f / 2f) - .01f) {
				return Matrix4x4.TRS (new Vector3 ((Screen.width - Screen.height * .666f) / 2, 0, 1), Quaternion.identity, new Vector3 (heightScale, heightScale, 1.0f));
			} else {
				return Matrix4x4.TRS (new Vector3 (0, (Screen.height - Screen.width * (3f / 2f)) / 2, 1), Quaternion.identity, new Vector3 (widthScale, widthScale, 1.0f));
			}
		}
	}

}
