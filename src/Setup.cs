using UnityEngine;

public class Setup : MonoBehaviour {

	public bool switchBool = false;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () {
		// When switched on, orientation follows the accelerometer x: portrait flips upside down
		// below -0.01 and returns to portrait above 0.01. When off, it follows the device
		// orientation and ignores flat and landscape poses.
		if (switchBool) {
			if (Screen.orientation == ScreenOrientation.Portrait) {
				if (Input.acceleration.x < -0.01f) {
					Screen.orientation = ScreenOrientation.PortraitUpsideDown;
				}
			} else if (Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
				if (Input.acceleration.x > 0.01f) {
					Screen.orientation = ScreenOrientation.Portrait;
				}
			}


		} else {
			if (Input.deviceOrientation == DeviceOrientation.Portrait) {
				Screen.orientation = ScreenOrientation.Portrait;
			}
			if (Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown) {
				Screen.orientation = ScreenOrientation.PortraitUpsideDown;
			}
		}
	}

	public void Switch()
	{
		switchBool = !switchBool;
		// Turning it off flips the current portrait orientation once.
		if (!switchBool) {
			if (Screen.orientation == ScreenOrientation.Portrait) {
				Screen.orientation = ScreenOrientation.PortraitUpsideDown;
			} else if (Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
				Screen.orientation = ScreenOrientation.Portrait;
			}
		}
	}
}
