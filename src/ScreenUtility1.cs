/*
 * Builds a GUI matrix that scales the 1200 by 1800 virtual screen by height or width, with no
 * centering offset. Sizes are read once, when the class is first used.
 */
using UnityEngine;

public class ScreenUtility1 {
	public static readonly Vector2 VirtualScreen = new Vector2(1200, 1800);
	public static readonly float widthScale = Screen.width / VirtualScreen.x;
	public static readonly float heightScale = Screen.height / VirtualScreen.y;
	public static readonly float width = Screen.width;
	public static readonly float height = Screen.height;


	public static Matrix4x4 Matrix {
		get {
			// A ratio below 1.49 means wider than 2:3, so height sets the scale; the origin stays
			// at the top-left corner.
			if (height / width < (3f / 2f) - .01f) {
				return Matrix4x4.TRS (new Vector3 (0, 0, 0), Quaternion.identity, new Vector3 (heightScale, heightScale, 1.0f));
			} else {
				return Matrix4x4.TRS (new Vector3 (0, 0, 0), Quaternion.identity, new Vector3 (widthScale, widthScale, 1.0f));
			}
		}
	}

}
