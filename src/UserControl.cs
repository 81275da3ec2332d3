/*
 * While isOn is set, lets touch drags or an idle spin turn the globe shared by PlotPoints, lets
 * the scroll wheel zoom the main camera, and lets the B key switch its projection.
 */
using UnityEngine;

public class UserControl : MonoBehaviour {

    PlotPoints plotPoints;

    public bool isOn = false;

    public Vector2 orbitSpeed;

    void Start()
    {
        plotPoints = GameObject.Find("Main Camera").GetComponent<PlotPoints>();
    }

    public void ToggleControl(bool on)
    {
        if (on)
        {
            isOn = true;
        }
        else
        {
            isOn = false;
        }
    }

    void Update()
    {
        if (isOn)
        {
            //ORBIT
            if (Input.touchCount == 1)
            {
                Touch touch = Input.touches[0];
                if (touch.phase == TouchPhase.Moved)
                {
                    // Unlike in PlotPoints, drag rotation here is scaled by neither deltaTime nor
                    // the field of view; UpdateGlobePoint keeps the marker attached after each
                    // turn.
                    PlotPoints.earth.transform.Rotate(touch.deltaPosition.y * orbitSpeed.y, touch.deltaPosition.x * -orbitSpeed.x, 0f, Space.World);
                    plotPoints.UpdateGlobePoint();
                }
            }
            else
            {
                PlotPoints.earth.transform.Rotate(new Vector3(0, -5, 0) * Time.deltaTime);
                plotPoints.UpdateGlobePoint();
            }

            //ZOOM

            if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                // The checks come before the step, so from 60 the field of view reaches 62, and
                // orthographicSize tops out at 20.5 in half steps.
                if (Camera.main.fieldOfView <= 60)
                    Camera.main.fieldOfView += 2;
                if (Camera.main.orthographicSize <= 20)
                    Camera.main.orthographicSize += 0.5f;
            }
            if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                // Starting from 60, the field of view stops at 10; orthographicSize, in half
                // steps, stops at 0.5. Both values change whichever projection is active, so B
                // keeps each projection's zoom.
                if (Camera.main.fieldOfView > 10)
                    Camera.main.fieldOfView -= 2;
                if (Camera.main.orthographicSize >= 1)
                    Camera.main.orthographicSize -= 0.5f;
            }

            if (Input.GetKeyUp(KeyCode.B))
            {
                if (Camera.main.orthographic) Camera.main.orthographic = false;
                else Camera.main.orthographic = true;
            }
        }
    }
}
