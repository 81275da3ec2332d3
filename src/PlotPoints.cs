/*
 * Places a marker on a globe at a latitude and longitude, keeps it attached while the globe spins
 * or is dragged, and draws either a geo readout or a rotating compass panel. A position arrives
 * through TogglePlot, which polls Unity's location service, through the weather script's
 * OnLocationUpdate event, or through the Android fallback coroutine; each ends in SetLocation.
 * SetLocation stores the marker's offset in relativeVect and sets locationSet, after which
 * UpdateGlobePoint follows earth's rotation. earth is static and shared with UserControl.
 */
using UnityEngine;
using System.Collections;

public class PlotPoints : MonoBehaviour
{
    bool wgsOn = false;
    bool faceOut = false;

    public GUISkin guiSkin;

    public float heading;

    public Vector2 orbitSpeed;

    public Texture2D geoLCARS;
    public Camera geoCam;

    public Texture2D compassLCARS;
    public Texture2D compassLCARS_b;

    public Texture2D[] loadingAnimations;
    int curLoadingAnimFrame;
    float loadingAnimTimer;

    bool loading = false;

    public Weather weatherScript;

    public static GameObject earth;

    public GameObject point;

    public float longitude;

    public float latitude;
    public float altitude;

    /// <summary>
    /// Used, together with eSq, only in the ellipsoid branch of SetLocation, through the prime
    /// vertical radius n.
    /// </summary>
    float a = 6378137; //geodetic system major
    public float r = 1; //partial radius of center of earth to surface
    public float h = 1; // height above earth

    float eSq = 0.00669438f; //eccentricity squared

    float n; //prime vertical radius of curvature

    Vector3 relativeVect;

    bool locationSet;

    public Main mainScript;
    public Vector2 pivot;

    public bool isOn = false;

    public Material lineMaterial;
    void Awake()
    {
        useGUILayout = false;
    }

    IEnumerator Start()
    {
        earth = GameObject.Find("Earth");

        mainScript.ChangeMode(Main.Mode.Gps);

        yield return new WaitForSeconds(1f / 1000f);

        // The wait yields at least one frame before pivot is computed from Screen and
        // Main.letterboxHeight; with a letterboxHeight of 0 and a screen 1080 pixels high, y is
        // 394.4.
        pivot = new Vector2((Screen.width * 0.65208334f), (Screen.height - ((Main.letterboxHeight / 600f) * 2f)) * 0.3652f + Main.letterboxHeight / 600f);

        Input.compass.enabled = true;

        weatherScript.OnLocationUpdate += OnLocationUpdate;
    }

    /// <summary>
    /// The lonlatalt argument is not read; the coordinates come from Input.location.lastData, and
    /// loading is cleared once the marker is placed.
    /// </summary>
    private void OnLocationUpdate(Vector3 lonlatalt)
    {
        latitude = Input.location.lastData.latitude;
        longitude = Input.location.lastData.longitude;
        altitude = Input.location.lastData.altitude;

        SetLocation(latitude, longitude);
        loading = false;
    }

    IEnumerator AndroidWifiLocationFallback()
    {
        yield return new WaitForSeconds(0.1f);

        // The bridge values are narrowed to float, and the weather script gets the same
        // coordinates before GetData runs.
        longitude = (float)AndroidElementBridge.GetLongitude();
        latitude = (float)AndroidElementBridge.GetLatitude();

        weatherScript.latitude = latitude;
        weatherScript.longitude = longitude;
        weatherScript.GetData();

        SetLocation(latitude, longitude);

        Debug.Log("long:" + longitude + ",lat:" + latitude);
        loading = false;
    }

    void SetLocation(float la, float lo)
    {
        //convert from degree to radian
        float latRad = la * (Mathf.PI / 180);
        float lonRad = lo * (Mathf.PI / 180);

        // n equals a at the equator and grows towards the poles, where sin² of the latitude
        // approaches 1.
        n = a / Mathf.Sqrt(1 - eSq * Mathf.Pow(Mathf.Sin(latRad), 2));
        Vector3 vect;

        if (!wgsOn)
        {
            // Latitude maps to y, so the north pole is +y; latitude 0, longitude 0 gives (r,0,0),
            // and longitude 90 gives (0,0,r).
            vect = new Vector3(r * Mathf.Cos(latRad) * Mathf.Cos(lonRad), r * Mathf.Sin(latRad), r * Mathf.Cos(latRad) * Mathf.Sin(lonRad));
        }
        else
        {
            vect = new Vector3((n + h) * Mathf.Cos(latRad) * Mathf.Cos(lonRad), (n * (1 - eSq) + h) * Mathf.Sin(latRad), (n + h) * Mathf.Cos(latRad) * Mathf.Sin(lonRad));
        }
        // Normalizing puts the marker at unit distance from the world origin, so r matters only
        // through its sign, and an r of 0 leaves the marker at the origin.
        point.transform.position = vect.normalized;

        // Offset is stored relative to the unturned globe; UpdateGlobePoint turns it with the earth,
        // now and whenever the earth turns.
        relativeVect = point.transform.position - earth.transform.position;

        // UpdateGlobePoint does nothing until this flag is set; after that, every earth rotation,
        // here or in UserControl, is followed by a call to it.
        locationSet = true;
        UpdateGlobePoint();
    }
    
    public void UpdateGlobePoint()
    {
        // Rotates the stored offset by earth's current rotation; the resulting position is
        // measured from the world origin, not from earth's position.
        if (locationSet)
            point.transform.position = earth.transform.rotation * relativeVect;
    }

    void Update()
    {
        if (isOn)
        {
            if (Input.touchCount == 1)
            {
                Touch touch = Input.touches[0];
                if (touch.phase == TouchPhase.Moved)
                {
                    // A vertical drag turns the globe about world x, scaled by deltaTime; a
                    // horizontal drag turns it about world y, without deltaTime. Both shrink with
                    // the field of view, halving at 30°.
                    earth.transform.Rotate(Time.deltaTime * touch.deltaPosition.y * orbitSpeed.y * (geoCam.fieldOfView/60f), (touch.deltaPosition.x * -orbitSpeed.x) * (geoCam.fieldOfView / 60f), 0f, Space.World);
                    UpdateGlobePoint();
                }
            }
            else
            {
                // With no touch, or more than one, the globe spins 5° per second about y.
                earth.transform.Rotate(new Vector3(0f, -5f * Time.deltaTime, 0f));
                UpdateGlobePoint();
            }

            if (loading)
            {
                // The timer starts at 0, so the first frame change comes on the frame after
                // loading begins; after that the frame changes every 0.2 s and wraps to frame 0
                // after the last.
                if (loadingAnimTimer < 0f)
                {
                    loadingAnimTimer = 0.2f;
                    curLoadingAnimFrame += 1;
                    if (curLoadingAnimFrame > (loadingAnimations.Length - 1)) curLoadingAnimFrame = 0;
                }
                loadingAnimTimer -= Time.deltaTime;
            }
        }
    }

    void LateUpdate()
    {
        // Running in LateUpdate makes the marker face the globe's centre after this frame's
        // rotations and repositioning.
        if (isOn && faceOut) point.transform.LookAt(earth.transform.position);
    }

    void OnGUI()
    {
        if (isOn)
        {
            // The fixed rects below are in the coordinate space of ScreenUtility.Matrix, not in
            // raw screen pixels.
            GUI.matrix = ScreenUtility.Matrix;

            GUI.skin = guiSkin;

            Rect windowRect = new Rect(456, 417, 648, 486);

            if (Main.currentGpsMode == Main.GpsMode.Geo)
            {
                GUI.DrawTexture(windowRect, geoLCARS);
                GUI.Label(new Rect(740, 491, 500, 400), longitude + "\n" + latitude + "\n" + altitude, "GlobeReadout");
                string onOff;
                bool gpsOn = Input.location.isEnabledByUser;
                if (gpsOn) onOff = "ON";
                else onOff = "OFF";

                GUI.Label(new Rect(812, 786, 500, 400), onOff, "GpsReadout");
            }
            else if (Main.currentGpsMode == Main.GpsMode.Compass)
            {
                heading = Mathf.Round(Input.compass.magneticHeading);
                GUI.DrawTexture(windowRect, compassLCARS);
                // The dial is drawn with GUI.matrix turned by −heading about pivot, then turned
                // back, so the heading label stays upright.
                GUIUtility.RotateAroundPivot(-heading, pivot);
                GUI.DrawTexture(new Rect(650.5f, 525.5f, 262f, 262f), compassLCARS_b);
                GUIUtility.RotateAroundPivot(heading, pivot);
                GUI.Label(new Rect(730, 630, 100, 50), heading.ToString(), "Compass");
            }

            // The loading animation shows in every mode except Compass.
            if (loading && Main.currentGpsMode != Main.GpsMode.Compass)
            {
                GUI.DrawTexture(new Rect(690, 540, 166, 210), loadingAnimations[curLoadingAnimFrame]);
            }
        }
    }

    Vector2 ViewportToWindow(Vector3 viewport, Vector2 screen, Rect window)
    {
        // Maps 0–1 viewport coordinates into window: (0.5,0.5) in the panel rect (456,417,648,486)
        // gives (780,660).
        Vector2 pos = new Vector2(window.width * viewport.x + window.x, window.height * viewport.y + window.y);

        return pos;
    }
    static void CreateLineMaterial()
    {

    }

    void OnPostRender()
    {
        if (isOn)
        {

        }
    }

    /// <summary>
    /// Switches the panel on or off, then, in either case, tries to refresh the position from the
    /// location service before placing the marker.
    /// </summary>
    public IEnumerator TogglePlot(bool on)
    {
        if (on)
        {
            earth = GameObject.Find("Earth");
            isOn = true;
        }
        else
        {
            isOn = false;
        }

        if (Input.location.isEnabledByUser)
        {
            Input.location.Start();
            int maxWait = 20;
            // Polls once a second, for at most 20 seconds, while the service is still
            // initializing.
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                yield return new WaitForSeconds(1);
                maxWait--;
            }

            // A timeout or a failure stops the service and ends the coroutine without calling
            // SetLocation.
            if (maxWait < 1)
            {
                print("Timed out");
                Input.location.Stop();
                yield break;
            }

            if (Input.location.status == LocationServiceStatus.Failed)
            {
                print("Unable to determine device location");
                Input.location.Stop();
                yield break;
            }
            else if (Input.location.status == LocationServiceStatus.Running)
            {
                latitude = Input.location.lastData.latitude;
                longitude = Input.location.lastData.longitude;
                altitude = Input.location.lastData.altitude;
            }

            Input.location.Stop();
        }

        // Uses the fresh coordinates when the service was Running; otherwise it uses whatever
        // latitude and longitude already hold.
        SetLocation(latitude, longitude);
    }

    void OnDestroy()
    {
        guiSkin = null;
    }
}
