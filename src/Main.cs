/*
 * Runs the scanner-style interface from one component. It owns the current mode, switches scene
 * objects for each mode, samples the microphone, draws every control and readout with IMGUI, and
 * handles ads and in-app purchases. Start restores purchase and first-use flags from PlayerPrefs,
 * calls Hangit.Init, switches on the default Gps mode and schedules the RevMob and viewport
 * coroutines. OnGUI buttons call ChangeMode, which runs the Toggle coroutine named in
 * changeModeTable with false for the old mode and true for the new one, and starts or stops the
 * node's motion sensors. Update keeps timers and audio buffers current for the readouts that OnGUI
 * draws in a 1200-unit-wide virtual space. A locked mode opens the store overlay, and a purchase
 * goes through IAP, a server receipt check and PlayerPrefs bought flags that OnGUI reads to unlock
 * buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Implements IRevMobListener so the RevMob SDK can report session and ad events to the callbacks
/// in the RevMob region at the end of the class. Everything else runs from Unity's Awake, Start,
/// Update, OnGUI and OnDestroy messages on this component.
/// </summary>
public class Main : MonoBehaviour, IRevMobListener
{

    #region VarDeclaration

    // android key for google play iab v3
    string androidKey;
    //hangit
    bool hangitIsInitialized;

    public RenderTexture rendTex;
    /// <summary>
    /// FlashA and FlashB raise and clear these blink flags on timers after each Beep. While a flag
    /// is set, OnGUI draws blinky[0] or blinky[1] in the strip above the main layout.
    /// </summary>
    bool topBlinkAOn;
    bool topBlinkBOn;
    public Texture2D[] blinky;

    bool reviewOk;
    /// <summary>
    /// Start rebuilds this from the whole-day count in the installDay preference, so it always
    /// lands on midnight of the install day. It feeds the 14-day condition of the review prompt.
    /// </summary>
    DateTime installDate;
    bool reviewPrompted;
    bool newInstall;
    /// <summary>
    /// Shows the rate-this-app overlay in OnGUI. Start sets it at most once per install because it
    /// writes the reviewPrompted preference at the same moment; either overlay button clears it.
    /// </summary>
    bool reviewPromptOn;

    //first plays
    bool firstPlay;
    /// <summary>
    /// First-use flags are loaded from PlayerPrefs in Start and written back the first time the
    /// matching free mode is opened. While one is false and the full unlock is not owned, OnGUI
    /// draws a FREE label over that mode's button.
    /// </summary>
    bool gpsFirstPlay;
    bool gyroFirstPlay;
    bool deviceFirstPlay;
    bool nodeFirstPlay;

    /// <summary>
    /// ChangeMode reads this on entering Audio mode. While it is false, the disableAudio preference
    /// is set to 1, and TestAudio clears it again five seconds later.
    /// </summary>
    bool disableAudio;
    bool disableCam;

    /// <summary>
    /// Mirrors the power toggle. Turning it off mutes backgroundAudio, and Beep skips spawning the
    /// beep object while it is false.
    /// </summary>
    bool soundOn;

    public AudioSource backgroundAudio;
    public GameObject beeps;

    public Texture2D blackTex;

    //sets the viewport and gui scaling indepdent of android/ios device
    public static float letterboxHeight;
    /// <summary>
    /// Physical screen size captured in Start; its y/x ratio chooses between the two letterbox
    /// formulas there.
    /// </summary>
    Vector2 screen;
    public Texture2D topStrip; //to "letterbox" the display
    public Texture2D bottomStrip;
    public Texture2D middleStrip;

    /// <summary>
    /// Screen height in virtual units once the width is mapped to 1200. For a 1080x1920 screen that
    /// is 1920 / 1080 * 1200 ≈ 2133.3.
    /// </summary>
    float totalVirtualHeight;

    public Texture2D pickerTex;
    public Texture2D grayTex;

    /// <summary>
    /// TogglePerf switches these image effects together from Utilities.hiPerf. Element 0 of each
    /// array is the one forced off in the alternate Cam view.
    /// </summary>
    public NoiseEffect[] perfNoise;
    public Vignetting[] perfVignette;
    public Texture2D nodeAd;
    /// <summary>
    /// Flag for the full-screen promotional overlay. Update raises it, only its close button clears
    /// it, and while it is set OnGUI disables the controls underneath.
    /// </summary>
    bool nodeAdOn;
    /// <summary>
    /// Day of the month on which the overlay was last raised. Update compares it with today's day
    /// number, not with a full date.
    /// </summary>
    int lastNodeAd;
    bool firstPlayNodeAd;

    public Texture2D[] storeUI;
    /// <summary>
    /// When set, OnGUI draws the store overlay on top and disables the controls beneath it. Mode
    /// buttons set it when a locked module is tapped, and so does the UNLOCK button.
    /// </summary>
    bool storeOn;
    /// <summary>
    /// Index into storeUI for the visible store page. Page 0 lists the single modules plus the full
    /// unlock, page 1 shows only the full unlock, and any higher value shows the node link and node
    /// purchase. Node-locked taps jump straight to 2.
    /// </summary>
    int currentStore;
    /// <summary>
    /// Button captions for the store. PopulateSKU fills them with store prices, NoBilling replaces
    /// them with NO STORE, and drawing the store overwrites owned items with UNLOCKED.
    /// </summary>
    string allPrice;
    string gpsPrice;
    string magPrice;
    string gyroPrice;
    string solarPrice;
    string geoPrice;
    string weatherPrice;
    /// <summary>
    /// BillingSupported sets this flag. Until then the store overlay shows only a waiting message,
    /// and tapping it closes the store.
    /// </summary>
    bool billingSupported;
    string nodePrice;
    bool boughtAll;
    bool boughtNode;

    /// <summary>
    /// App identifiers keyed by platform, handed to RevMob.Start in StartRevMob.
    /// </summary>
    static readonly Dictionary<string, string> appIds = new Dictionary<string, string>()
    {
        {"Android", "YOUR_ANDROID_REVMOB_APP_ID"},
        {"IOS", "YOUR_IOS_REVMOB_APP_ID"}
    };
    RevMob revmob;
    RevMobLink adLink;
    bool videoPlayed;

    public GUISkin guiSkin;

    public GameObject openSoundTri;
    public GameObject devClip1;
    public GameObject devClip2;
    public GameObject devClip3;

    public static Vector3 compassLock;
    public static Vector3 accelLock;

    Vector2 virtualScreen;
    public Camera audCamera;

    /// <summary>
    /// Main readout panel in virtual GUI coordinates. Most modes draw their panel texture over
    /// exactly this rectangle and place labels in or around it.
    /// </summary>
    Rect windowRect;
    /// <summary>
    /// Static mirror of the Level toggle, written by ToggleSci so other components can see whether
    /// that view is active.
    /// </summary>
    public static bool sciOn;

    /// <summary>
    /// Every value needs an entry in changeModeTable. ChangeMode looks up the coroutine name with
    /// the dictionary indexer, so a missing key throws KeyNotFoundException.
    /// </summary>
    public enum Mode { Gps, Audio, Level, Mag, Device, Gyro, Cam, Geo, Weather, nClima, nTherma,
        nOxa, nChroma, nAccel, nGyro, nMag, nOn, Munsell, BakingContrast };

    bool helpOn;
    public Texture2D[] helpBack;
    /// <summary>
    /// Index into helpBack; the two side buttons of the help overlay set it to 0 or 1.
    /// </summary>
    int currHelp;
    bool play;
    /// <summary>
    /// The plain Audio view stretches readout[0] vertically once per drawn sample.
    /// </summary>
    public Texture2D[] readout; //background bar graph texture[]

    int plays;
    int hideAds;
    bool switchToggle;
    /// <summary>
    /// Blink state for flashyTex; Update flips it every 0.4 seconds.
    /// </summary>
    bool flashy = true;
    public Texture2D flashyTex;

    public Texture2D devLCARSA;
    public Texture2D devLCARSB;
    public Texture2D magLCARSA;
    public Texture2D magLCARSB;
    public Texture2D solarLCARSA;
    public Texture2D gyroLCARS;
    public Texture2D[] geoLCARS;
    public Texture2D thermLCARS;
    public Texture2D climaLCARS;
    public Texture2D chromaLCARS;
    public Texture2D oxaLCARS;
    public Texture2D koreAccelLCARS;
    public Texture2D koreGyroLCARS;
    public Texture2D koreMagLCARS;
    public Texture2D nodeOnLCARS;
    public Texture2D nGyroBG;
    public Texture2D nGyroFG;
    public Texture2D munsellLCARS;
    public Texture2D munsellLCARSalt;
    public Texture2D bakingContrastLCARS;
    public Texture2D bakingContrastLCARSalt;

    public GameObject nGyroCam;
    public GameObject nGyroPlane;
    public Texture2D nChromaTapButton;

    float rotAngle;
    Vector2 displacement = Vector2.zero;
    public Transform gyroPoint;

    /// <summary>
    /// Sub-views of Gps mode. The alternate button cycles them in declaration order and wraps from
    /// Globe back to Geo.
    /// </summary>
    public enum GpsMode { Geo, Compass, Globe };
    public static GpsMode currentGpsMode;
    /// <summary>
    /// Solar sub-view in Level mode, cycled through 0..3. Values 0 to 2 each pick a plot line and a
    /// label set; 3 draws neither.
    /// </summary>
    public static int currentSolarMode;

    public VectorLines solarLineScript;
    public Therm thermScript;
    public NodeGUIScript nodeScript;

    //mode toggles
    bool toggleAud;
    /// <summary>
    /// Each toggle is bound to one on-screen button and is written both by GUI.Toggle and by the
    /// Toggle coroutines. A standard mode and the node mode that share a button write the same
    /// bool, so the button's pressed look follows whichever of the two is active.
    /// </summary>
    bool toggleLevel;
    bool toggleGyro;
    bool toggleDevice;
    bool toggleGps;
    bool toggleMag;
    bool toggleCam;
    bool togglePwr;
    bool toggleGeo;
    bool toggleWeather;

    /// <summary>
    /// Static switch between the two views of each mode, flipped by the button at (55, 1040). Each
    /// mode's branch in OnGUI, and the Audio branch in Update, checks it to choose what to show.
    /// </summary>
    public static bool altMode;

    public WebCam camScript;

    UserControl userControl;

    //gps
    public TextureScroll starfieldScroll;
    public PlotPoints plotPoints;
    public Renderer gpsObj;

    //cam
    public Renderer camTex;

    //mag
    public Renderer[] magObj;
    public GameObject magCam;
    public WireframeRenderer magRenderer;
    public Renderer magRenderer2;

    //gyro
    public GameObject gyroCam;
    public WireframeRenderer gyroRenderer;
    public Renderer gyroRenderer2;
    public WireframeRenderer gyroPointRenderer;
    public Renderer gyroPointRenderer2;
    //geo
    public GameObject geoCam;
    public LineRenderer geoRenderer;
    public GeoRenderer geoRenderer2;
    public Renderer geoRenderer3;
    //nGyro
    public GameObject nGyroObject;

    //audio
    public Texture2D audLCARS;
    public Texture2D audLCARSblue;
    public Texture2D audLCARSpurp;

    //sci
    public Camera webCam;
    public Camera sciCam;
    public SciData sciScript;
    public Camera geoCam2;
    public Renderer geo2Renderer;
    public GeoData geoScript;
    public Weather weatherScript;
    public Renderer gpsStarfield;
    public GameObject munsellObj;
    public GameObject bakingContrastObj;

    //freq shift variable
    float actualFreq;
    bool oneShot;

    /// <summary>
    /// Vertical offset added to the centre line of the plain Audio bars.
    /// </summary>
    float offset;

    bool antOn;

    bool videoFired;
    public Texture2D[] triBacks;
    public Texture2D[] nodeTriBacks;

    /// <summary>
    /// OnGUI looks up these style names in guiSkin on each pass for the seven mode buttons.
    /// ToggleNode swaps the whole set between the standard names and Node1..Node7.
    /// </summary>
    string modeOneButtonStyle = "Audio";
    string modeTwoButtonStyle = "BLevel";
    string modeThreeButtonStyle = "Gyro";
    string modeFourButtonStyle = "Device";
    string modeFiveButtonStyle = "Device0";
    string modeSixButtonStyle = "Device1";
    string modeSevenButtonStyle = "Device2";

    /// <summary>
    /// Seconds left until the next flip of flashy.
    /// </summary>
    float flashyTimer;

    bool settingsToggle;
    bool triPowerBool;
    /// <summary>
    /// Name of the first microphone device. InitializeMic records from it and ToggleAudio stops it
    /// with Microphone.End.
    /// </summary>
    string mic;
    public Correlate correlateScript;
    public BakingContrast bakingContrastScript;

    #endregion VarDeclaration

    /// <summary>
    /// Clears GUI.changed before drawing, so the return value reports a click on this toggle alone,
    /// not on any control drawn earlier in the same pass. The new state goes back through the ref.
    /// </summary>
    bool GUIToggleButton(ref bool toggle, string label, GUIStyle style)
    {
        GUI.changed = false;
        toggle = GUILayout.Toggle(toggle, label, style);
        return GUI.changed;
    }

    /// <summary>
    /// Rect-based form of the helper above. Every mode button in OnGUI uses it, so one call both
    /// draws the toggle and reports whether it was tapped.
    /// </summary>
    bool GUIToggleButtonRect(Rect rect, ref bool toggle, string label, GUIStyle style)
    {
        GUI.changed = false;
        toggle = GUI.Toggle(rect, toggle, label, style);
        return GUI.changed;
    }

    /// <summary>
    /// Current mode, static so other components can read it. In this class only ChangeMode assigns
    /// it, and its default is the first enum value, Gps, which Start switches on directly.
    /// </summary>
    public static Mode mode;

    public Mode GetMode()
    {
        return mode;
    }

    /// <summary>
    /// Maps each mode to the name of the coroutine that switches it on or off.
    /// StartCoroutine(string, object) finds the method by name at run time and passes the bool, so
    /// a renamed Toggle method must be renamed here too. Level runs ToggleSci and nOn runs
    /// ToggleNode.
    /// </summary>
    Dictionary<Mode, string> changeModeTable = new Dictionary<Mode, string>()
    {
        {Mode.Gps, "ToggleGps"},
        {Mode.Audio, "ToggleAudio"},
        {Mode.Level, "ToggleSci"},
        {Mode.Mag, "ToggleMag"},
        {Mode.Device, "ToggleDevice"},
        {Mode.Gyro, "ToggleGyro"},
        {Mode.Cam, "ToggleCam"},
        {Mode.Geo, "ToggleGeo"},
        {Mode.Weather, "ToggleWeather"},
        {Mode.nClima, "ToggleNClima"},
        {Mode.nTherma, "ToggleNTherma"},
        {Mode.nOxa, "ToggleNOxa"},
        {Mode.nChroma, "ToggleNChroma"},
        {Mode.nAccel, "ToggleNAccel"},
        {Mode.nGyro, "ToggleNGyro"},
        {Mode.nMag, "ToggleNMag"},
        {Mode.nOn, "ToggleNode"},
        {Mode.Munsell, "ToggleMunsell"},
        {Mode.BakingContrast , "ToggleBakingContrast"}
    };

    /// <summary>
    /// Feeds the alternate Audio view with loudness and dominant pitch. The RMS of fpSamples output
    /// samples becomes decibels relative to refValue: an RMS of 0.1 gives 0 dB and 0.01 gives 20 *
    /// log10(0.1) = -20 dB. Silence gives log10(0), negative infinity, which the clamp turns into
    /// -160.
    /// </summary>
    void AnalyzeSound()
    {
        audioSource.GetOutputData(fSamples, 0); // fill array with samples
        int i;
        float sum = 0;
        for (i = 0; i < fpSamples; i++)
        {
            sum += fSamples[i] * fSamples[i]; // sum squared samples
        }
        rmsValue = Mathf.Sqrt(sum / fpSamples); // rms = square root of average
        dbValue = 20 * Mathf.Log10(rmsValue / refValue); // calculate dB
        if (dbValue < -160) dbValue = -160; // clamp it to -160dB min
        // get sound spectrum
        audioSource.GetSpectrumData(fSpectrum, 0, FFTWindow.BlackmanHarris);
        float maxV = 0;
        var maxN = 0;
        for (i = 0; i < fpSamples; i++)
        { // find max 
            // Only bins louder than threshold can win. If none do, maxN stays 0 and pitchValue
            // comes out as 0 Hz.
            if (fSpectrum[i] > maxV && fSpectrum[i] > threshold)
            {
                maxV = fSpectrum[i];
                maxN = i; // maxN is the index of max
            }
        }
        float freqN = maxN; // pass the index to a float variable
        // Refines the peak between bins from the ratios of its two neighbours to it; with equal
        // neighbours the correction is zero. The bounds check keeps maxN - 1 and maxN + 1 inside
        // the array, so peaks in the first or last bin are left as they are.
        if (maxN > 0 && maxN < fpSamples - 1)
        { // interpolate index using neighbours
            var dL = fSpectrum[maxN - 1] / fSpectrum[maxN];
            var dR = fSpectrum[maxN + 1] / fSpectrum[maxN];
            freqN += 0.5f * (dR * dR - dL * dL);
        }
        // Each bin spans half the output sample rate divided by the bin count. At 48000 Hz with
        // 1024 bins, bin 10 maps to 10 * 48000 / 2 / 1024 = 234.375 Hz.
        pitchValue = freqN * AudioSettings.outputSampleRate / 2 / fpSamples; // convert index to frequency
    }

    /// <summary>
    /// Sample and spectrum length for AnalyzeSound. Start sizes fSamples and fSpectrum from it, so
    /// an inspector change takes effect from the next Start.
    /// </summary>
    public int fpSamples = 1024;
    /// <summary>
    /// Amplitude that AnalyzeSound treats as 0 dB.
    /// </summary>
    public float refValue = 0.1f;
    /// <summary>
    /// Smallest spectrum magnitude that a bin needs to count as the pitch peak.
    /// </summary>
    public float threshold = 0.02f;

    public float rmsValue;
    public float dbValue;
    public float pitchValue;

    /// <summary>
    /// Full-resolution buffers used only by AnalyzeSound; their length has to match fpSamples
    /// because its loops run to that count.
    /// </summary>
    private float[] fSamples;
    private float[] fSpectrum;

    /// <summary>
    /// 64-entry buffers for the plain Audio view, filled each Update while that view is shown;
    /// OnGUI draws the first 12 samples as bars.
    /// </summary>
    private float[] samples;
    private float[] spectrum;
    private int qSamples = 64;

    // Audio
    void Awake()
    {
        // Caches the AudioSource in Awake, so it is ready before Start and Update sample from it.
        audioSource = GetComponent<AudioSource>();
    }

    Setup setup;
    private AudioSource audioSource;

    /// <summary>
    /// Update raises the promotional overlay only while the local time is before this cutoff.
    /// </summary>
    DateTime nodeAdExpiry = new DateTime(2013, 12, 19);

    /// <summary>
    /// Runs once as a coroutine. It switches on the default mode, starts billing, computes the
    /// letterbox, allocates audio buffers, loads saved flags, schedules the ad and camera
    /// coroutines and updates the counters for the review prompt. It then marks the ad wallet ready
    /// two seconds later.
    /// </summary>
    private IEnumerator Start()
    {
        Hangit.Init();
        // mode already defaults to Gps, so this starts its switch-on coroutine directly; there is
        // no previous mode to switch off.
        StartCoroutine(changeModeTable[Mode.Gps], true);
        PlayerPrefs.SetInt("version2.1", 1);
        PlayerPrefs.Save();
        //android IAP key
        androidKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        // Billing is only initialised when some network is reachable at launch.
        if (Application.internetReachability != NetworkReachability.NotReachable)
            IAP.init(androidKey);
        screen = new Vector2(Screen.width, Screen.height);
        totalVirtualHeight = screen.y / screen.x * 1200f;

        //creates a "pillarbox" around the GUI if ratios higher than 3:2
        if (screen.y / screen.x < 1.49f)
        {
            // Screens wider than 3:2 portrait take this branch. For 1536x2048 the ratio is about
            // 1.33, and the value is 1536 - 2048 * 0.666 ≈ 172 pixels of spare width.
            letterboxHeight = ((screen.x - screen.y * 0.666f) / 2f) * 2f;
        }
        else
        {
            // Taller screens get a value from the height left over above a 3:2 area: (screen.y -
            // 1.5 * screen.x) / 2 * 600.
            letterboxHeight = ((screen.y - 1.5f * screen.x) / 2f) * 600f;
        }

        samples = new float[qSamples];
        spectrum = new float[qSamples];

        setup = GetComponent<Setup>();

        samples = new float[qSamples];
        spectrum = new float[qSamples];
        // fSamples and fSpectrum are sized from fpSamples, which AnalyzeSound relies on when it
        // loops over them.
        fSamples = new float[fpSamples];
        fSpectrum = new float[fpSamples];

        // Takes the first listed microphone. With no microphone the device list is empty, this
        // indexing throws, and the rest of Start does not run.
        mic = Microphone.devices[0];
        GetComponent<AudioSource>().ignoreListenerVolume = true;

        // Only these two purchase flags are cached in fields. The module checks in OnGUI read
        // their own PlayerPrefs keys directly each time.
        if (PlayerPrefs.GetInt("boughtAll") == 1)
        {
            boughtAll = true;
            Debug.Log("boughtAllPref");
        }
        if (PlayerPrefs.GetInt("boughtNode") == 1)
        {
            boughtNode = true;
        }
        if (PlayerPrefs.GetInt("firstPlay") == 1)
        {
            firstPlay = true;
        }
        if (PlayerPrefs.GetInt("gpsFirstPlay") == 1)
        {
            gpsFirstPlay = true;
        }
        if (PlayerPrefs.GetInt("gyroFirstPlay") == 1)
        {
            gyroFirstPlay = true;
        }
        if (PlayerPrefs.GetInt("deviceFirstPlay") == 1)
        {
            deviceFirstPlay = true;
        }
        if (PlayerPrefs.GetInt("nodeFirstPlay") == 1)
        {
            nodeFirstPlay = true;
        }
        nodeFirstPlay = true;
        virtualScreen = ScreenUtility.VirtualScreen;
        windowRect = new Rect(456f, 417f, 648f, 486f);
        StartCoroutine("StartRevMob", 0.4f);
        StartCoroutine("AdjustCams");

        soundOn = true;


        // On first launch, stores the install date as whole days since DateTime's zero point
        // (Ticks / TicksPerDay). Later launches multiply the count back, which gives midnight of
        // that day.
        if (PlayerPrefs.GetInt("newInstall") == 0)
        {
            installDate = System.DateTime.Now;
            PlayerPrefs.SetInt("newInstall", 1);
            PlayerPrefs.SetInt("installDay", (int)(installDate.Ticks / TimeSpan.TicksPerDay));
        }
        else
        {
            installDate = new DateTime(PlayerPrefs.GetInt("installDay") * TimeSpan.TicksPerDay);
        }

        // The count read before the increment is the one tested below, so the prompt needs more
        // than six earlier launches.
        int appOpens = PlayerPrefs.GetInt("appOpens");
        PlayerPrefs.SetInt("appOpens", appOpens + 1);

        // The review prompt needs all of these: more than 14 days since install, the full unlock
        // owned, more than six earlier launches, and the reviewOk flag, which VerifyReviewOk sets
        // after five seconds of Audio mode. reviewPrompted is saved at once, so the prompt appears
        // once per install.
        if ((System.DateTime.Now - installDate).TotalDays > 14 && (boughtAll && appOpens > 6))
        {
            if (PlayerPrefs.GetInt("reviewOk") == 1)
            {
                if (PlayerPrefs.GetInt("reviewPrompted") == 0)
                {
                    reviewPromptOn = true;
                    PlayerPrefs.SetInt("reviewPrompted", 1);
                }
            }
        }
        PlayerPrefs.Save();


        // A width/height ratio of at least 0.75 sets threeXfour. For example, 768x1024 gives
        // exactly 0.75 and sets it, while 1080x1920 gives 0.5625 and does not.
        if ((float)Screen.width / Screen.height >= 0.75f)
        {
            threeXfour = true;
        }

        nodeScript = GetComponent<NodeGUIScript>();

        // hangitIsInitialized turns true only two seconds after the rest of Start. Until then the
        // free-apps button opens the RevMob link instead of the Hangit wallet.
        yield return new WaitForSeconds(2f);

        hangitIsInitialized = true;
    }

    /// <summary>
    /// Starts the RevMob session after the given delay and keeps a link object for the free-apps
    /// button to open while the wallet is not ready.
    /// </summary>
    private IEnumerator StartRevMob(float delay)
    {
        yield return new WaitForSeconds(delay);
        revmob = RevMob.Start(appIds, "Main Camera");
        adLink = revmob.CreateLink();
    }

    /// <summary>
    /// Switches back to Gps mode after the given delay, going through ChangeMode so the current
    /// mode is switched off first.
    /// </summary>
    private IEnumerator ChangeModeDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        ChangeMode(Mode.Gps);
    }

    /// <summary>
    /// Switching on enables the audio camera, starts microphone capture and schedules the reviewOk
    /// flag. Switching off disables the camera and stops recording from the same device name.
    /// </summary>
    private IEnumerator ToggleAudio(bool newBool)
    {
        if (newBool)
        {
            toggleAud = true;
            audCamera.enabled = true;
            InitializeMic();
            StartCoroutine("VerifyReviewOk");
        }
        else
        {
            toggleAud = false;
            audCamera.enabled = false;
            Microphone.End(mic);
        }
        yield return null;
    }

    /// <summary>
    /// Turns the webcam display and capture on or off together through WebCam.SwitchCam.
    /// </summary>
    private IEnumerator ToggleCam(bool newBool)
    {
        toggleCam = newBool;
        camTex.enabled = newBool;
        camScript.SwitchCam(newBool);
        yield return null;
    }

    /// <summary>
    /// Writes toggleCam because the node layout draws its MUNSELL button with that toggle.
    /// </summary>
    private IEnumerator ToggleMunsell(bool newBool)
    {
        toggleCam = newBool;
        munsellObj.SetActiveRecursively(newBool);
        yield return null;
    }

    /// <summary>
    /// Writes toggleAud because the node layout draws its BAKING CONTRAST button with that toggle.
    /// </summary>
    private IEnumerator ToggleBakingContrast(bool newBool)
    {
        toggleAud = newBool;
        bakingContrastObj.SetActiveRecursively(newBool);
        yield return null;
    }

    private IEnumerator ToggleDevice(bool newBool)
    {
        toggleDevice = newBool;
        yield return null;
    }

    /// <summary>
    /// Switches the Gps view's renderers, scripts and camera together; geoRenderer3 is set off
    /// whichever way newBool goes.
    /// </summary>
    private IEnumerator ToggleGps(bool newBool)
    {
        toggleGps = newBool;
        gpsObj.enabled = newBool;
        geoRenderer.enabled = newBool;
        geoRenderer2.enabled = newBool;
        geoRenderer3.enabled = false;
        gpsStarfield.enabled = newBool;
        starfieldScroll.enabled = newBool;
        plotPoints.isOn = newBool;
        geoCam.SetActive(newBool);
        yield return null;
    }

    /// <summary>
    /// Only the camera and the two wireframe renderers follow newBool; the second gyro renderer and
    /// the second point renderer end up off either way.
    /// </summary>
    private IEnumerator ToggleGyro(bool newBool)
    {
        toggleGyro = newBool;
        gyroCam.SetActive(newBool);
        gyroRenderer.enabled = newBool;
        gyroPointRenderer.enabled = newBool;
        gyroRenderer2.enabled = false;
        gyroPointRenderer2.enabled = false;
        yield return null;
    }

    /// <summary>
    /// Both branches leave magRenderer equal to newBool and magRenderer2 off.
    /// </summary>
    private IEnumerator ToggleMag(bool newBool)
    {
        toggleMag = newBool;
        magCam.SetActive(newBool);
        for (int i = 0; i < magObj.Length; i++)
        {
            magObj[i].enabled = newBool;
        }
        if (newBool)
        {
            magRenderer.enabled = newBool;
            magRenderer2.enabled = false;
        }
        else
        {
            magRenderer.enabled = false;
            magRenderer2.enabled = false;
        }
        yield return null;
    }

    private IEnumerator ToggleSci(bool newBool)
    {
        toggleLevel = newBool;
        sciOn = newBool;
        sciCam.enabled = newBool;
        sciScript.enabled = newBool;
        yield return null;
    }

    private IEnumerator ToggleGeo(bool newBool)
    {
        toggleGeo = newBool;
        geoCam2.enabled = newBool;
        geo2Renderer.enabled = newBool;
        starfieldScroll.enabled = newBool;
        geoScript.isOn = newBool;
        yield return null;
    }

    private IEnumerator ToggleWeather(bool newBool)
    {
        toggleWeather = newBool;
        weatherScript.isOn = newBool;
        yield return null;
    }

    /// <summary>
    /// Sends the sensor switch to the node only while a device is streaming. The bool it writes
    /// belongs to the first mode button, which this mode shares with Weather.
    /// </summary>
    private IEnumerator ToggleNClima(bool newBool)
    {
        if (nodeScript.isReading)
        {
            NodeWrapper.Node.SwitchClimaSensors(newBool);
        }
        toggleWeather = newBool;
        yield return null;
    }

    /// <summary>
    /// Node sensor switch as in ToggleNClima; toggleLevel is the second button, shared with Level.
    /// </summary>
    private IEnumerator ToggleNTherma(bool newBool)
    {
        if (nodeScript.isReading)
        {
            NodeWrapper.Node.SwitchThermSensors(newBool);
        }
        toggleLevel = newBool;
        yield return null;
    }

    /// <summary>
    /// Node sensor switch as in ToggleNClima; toggleGyro is the third button, shared with Gyro.
    /// </summary>
    private IEnumerator ToggleNOxa(bool newBool)
    {
        if (nodeScript.isReading)
        {
            NodeWrapper.Node.SwitchOxaSensors(newBool);
        }
        toggleGyro = newBool;
        yield return null;
    }

    /// <summary>
    /// No scene change; toggleDevice is the fourth button, shared with Device.
    /// </summary>
    private IEnumerator ToggleNChroma(bool newBool)
    {
        toggleDevice = newBool;
        yield return null;
    }

    /// <summary>
    /// Shows the node orientation model and enables geoCam2 with it; toggleGps is the fifth button,
    /// shared with Gps.
    /// </summary>
    private IEnumerator ToggleNAccel(bool newBool)
    {
        toggleGps = newBool;
        nGyroObject.SetActive(newBool);
        geoCam2.enabled = newBool;
        yield return null;
    }

    /// <summary>
    /// Shows the node gyro camera and plane; toggleGeo is the seventh button, shared with Geo.
    /// </summary>
    private IEnumerator ToggleNGyro(bool newBool)
    {
        toggleGeo = newBool;
        nGyroCam.SetActive(newBool);
        nGyroPlane.SetActive(newBool);
        yield return null;
    }

    /// <summary>
    /// Same scene changes as ToggleMag, whose sixth button it shares. ChangeMode handles the node's
    /// motion sensor switch for this mode.
    /// </summary>
    private IEnumerator ToggleNMag(bool newBool)
    {
        toggleMag = newBool;
        magCam.SetActive(newBool);
        for (int i = 0; i < magObj.Length; i++)
        {
            magObj[i].enabled = newBool;
        }
        if (newBool)
        {
            magRenderer.enabled = newBool;
            magRenderer2.enabled = false;
        }
        else
        {
            magRenderer.enabled = false;
            magRenderer2.enabled = false;
        }
        yield return null;
    }

    /// <summary>
    /// Only swaps the seven button style names. ChangeMode never switches nOn off, so the node set
    /// stays until the hidden layout button calls this with false.
    /// </summary>
    private IEnumerator ToggleNode(bool newBool)
    {
        if (newBool)
        {
            modeOneButtonStyle = "Node1";
            modeTwoButtonStyle = "Node2";
            modeThreeButtonStyle = "Node3";
            modeFourButtonStyle = "Node4";
            modeFiveButtonStyle = "Node5";
            modeSixButtonStyle = "Node6";
            modeSevenButtonStyle = "Node7";
        }
        else
        {
            modeOneButtonStyle = "Audio";
            modeTwoButtonStyle = "BLevel";
            modeThreeButtonStyle = "Gyro";
            modeFourButtonStyle = "Device";
            modeFiveButtonStyle = "Device0";
            modeSixButtonStyle = "Device1";
            modeSevenButtonStyle = "Device2";
        }
        yield return null;
    }

    /// <summary>
    /// Stores the new mode, switches the old one off and the new one on through changeModeTable,
    /// then starts or stops the node motion sensors. Selecting the current mode again skips the
    /// switch-off but re-runs the switch-on.
    /// </summary>
    public void ChangeMode(Mode newMode)
    {
        var oldMode = mode;
        mode = newMode;
        if (mode != oldMode)
        {
            // Entering Audio sets disableAudio in PlayerPrefs, and TestAudio clears it five
            // seconds later. The flag therefore stays set only if the app stops within those first
            // seconds.
            if (mode == Mode.Audio)
            {
                if (!disableAudio)
                {
                    PlayerPrefs.SetInt("disableAudio", 1);
                    PlayerPrefs.Save();
                }
                StartCoroutine("TestAudio");
            }
            // nOn is never switched off here, which keeps the node button styles in place while
            // moving between node modes.
            if (oldMode != Mode.nOn)
            {
                StartCoroutine(changeModeTable[oldMode], false);
            }
        }
        // Runs on every call, including a repeat of the current mode.
        StartCoroutine(changeModeTable[mode], true);

        // nGyro, nMag and nAccel share the node motion sensors. Leaving the group for another mode
        // turns them off, entering it from outside turns them on, and moving inside the group
        // sends nothing. Commands go out only while a node is streaming.
        if (oldMode == Mode.nGyro || oldMode == Mode.nMag || oldMode == Mode.nAccel)
        {
            if (mode != Mode.nGyro && mode != Mode.nMag && mode != Mode.nAccel)
            {
                if (nodeScript.isReading)
                {
                    Debug.Log("Switch KoreSensors to false");
                    NodeWrapper.Node.SwitchKoreSensors(false);
                }
            }
        }
        else if (mode == Mode.nGyro || mode == Mode.nMag || mode == Mode.nAccel)
        {
            if (nodeScript.isReading)
            {
                Debug.Log("Switch KoreSensors to true");
                NodeWrapper.Node.SwitchKoreSensors(true);
            }
        }
    }

    /// <summary>
    /// Per-frame work: flips flashy, raises the promotional overlay, fills the audio buffers for
    /// the current Audio view, and handles the Escape and Menu keys.
    /// </summary>
    void Update()
    {
        flashyTimer -= Time.deltaTime;
        if (flashyTimer <= 0f)
        {
            flashy = !flashy;
            flashyTimer = 0.4f;
        }

        // firstPlayNodeAd starts false on each launch, so before the cutoff the overlay is raised
        // on the first frame. After that it returns only when today's day of the month is more
        // than 7 above lastNodeAd.
        if (System.DateTime.Now < nodeAdExpiry)
        {
            if ((System.DateTime.Now.Day - lastNodeAd) > 7 || !firstPlayNodeAd)
            {
                nodeAdOn = true;
                firstPlayNodeAd = true;
                lastNodeAd = System.DateTime.Now.Day;
                PlayerPrefs.SetInt("lastNodeAd", lastNodeAd);
                PlayerPrefs.SetInt("firstPlayNodeAd", 1);
                PlayerPrefs.Save();
            }
        }

        // Maps device tilt to 0..1. With acceleration.x = 0.3: 1 - 0.3 = 0.7 stays inside the
        // 0.2..0.9 clamp, ConvertRange gives (0.7 - 0.2) / 0.7 ≈ 0.714, and multiplying by
        // 0.714^0.001 ≈ 0.9997 leaves about 0.714.
        var tempX = 1f - Mathf.Abs(Input.acceleration.x);
        tempX = Mathf.Clamp(tempX, 0.2f, 0.9f);
        tempX = ConvertRange(tempX, 0.2f, 0.9f, 0f, 1f);
        tempX *= Mathf.Pow(tempX, 0.001f);
        // The plain Audio view needs only the raw 64-entry buffers. The alternate view runs the
        // full dB and pitch analysis instead.
        if (mode == Mode.Audio)
        {
            if (!altMode)
            {
                audioSource.GetOutputData(samples, 0); // fill array with samples
                audioSource.GetSpectrumData(spectrum, 1, FFTWindow.BlackmanHarris);
            }
            else
            {
                AnalyzeSound();

            }
        }

        // Escape, which Unity also reports for the Android back key, quits the app; Menu toggles
        // the help overlay.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        if (Input.GetKeyDown(KeyCode.Menu))
        {
            helpOn = !helpOn;
        }
    }

    /// <summary>
    /// Start sets this for screens whose width/height ratio is at least 0.75.
    /// </summary>
    bool threeXfour;

    /// <summary>
    /// Draws the whole interface on each GUI event, scaled by ScreenUtility.Matrix, in layers:
    /// frame textures, mode buttons, the current mode's readout, purchase or beta buttons, zoom and
    /// sound controls, then overlays. IMGUI gives a click to the first enabled control drawn under
    /// it, so controls under an open overlay are disabled while it is up.
    /// </summary>
    void OnGUI()
    {
        GUI.skin = guiSkin;
        GUI.depth = 0;
        GUI.matrix = ScreenUtility.Matrix;

        // Frame pieces tile the virtual canvas. In the node layout the left and lower-middle
        // pieces come from nodeTriBacks; topStrip sits above y = 0 and middleStrip below the main
        // layout.
        GUI.DrawTexture(new Rect(0f, 0f, 1200f, 423f), triBacks[0]);
        GUI.DrawTexture(new Rect(1097f, 423f, 103, 898f), triBacks[2]);

        if (!Utilities.nodeOn)
        {
            GUI.DrawTexture(new Rect(0f, 423f, 460f, 898f), triBacks[1]);
            GUI.DrawTexture(new Rect(460f, 902, 637f, 419f), triBacks[3]);
        }
        else
        {
            GUI.DrawTexture(new Rect(0f, 423f, 460f, 898f), nodeTriBacks[0]);
            GUI.DrawTexture(new Rect(460f, 902, 637f, 419f), nodeTriBacks[1]);
        }
        GUI.DrawTexture(new Rect(0f, 1321, 1200f, 525f), triBacks[4]);
        GUI.DrawTexture(new Rect(0f, 1846f, 1200f, 250f), middleStrip);
        GUI.DrawTexture(new Rect(0f, -250f, 1200f, 250f), topStrip);


        if (topBlinkAOn)
        {
            GUI.DrawTexture(new Rect(28f, -164f, 139f, 140f), blinky[0]);
        }

        if (topBlinkBOn)
        {
            GUI.DrawTexture(new Rect(169f, -164f, 139f, 140f), blinky[1]);
        }
        //soundbars
        GUIStyle triPowerStyle = guiSkin.GetStyle("TriPower");

        GUIStyle audioStyle = guiSkin.GetStyle(modeOneButtonStyle);
        GUIStyle sciStyle = guiSkin.GetStyle(modeTwoButtonStyle);
        GUIStyle gyroStyle = guiSkin.GetStyle(modeThreeButtonStyle);
        GUIStyle deviceStyle = guiSkin.GetStyle(modeFourButtonStyle);
        GUIStyle powerStyle = guiSkin.GetStyle("EMRG");
        GUIStyle magStyle = guiSkin.GetStyle(modeFiveButtonStyle);
        GUIStyle camStyle = guiSkin.GetStyle(modeSixButtonStyle);
        GUIStyle geoStyle = guiSkin.GetStyle(modeSevenButtonStyle);
        GUIStyle weatherStyle = guiSkin.GetStyle("Library");
        GUIStyle storeOnebuttonStyle = guiSkin.GetStyle("StoreA");
        GUIStyle storeTwobuttonStyle = guiSkin.GetStyle("StoreB");

        // While any overlay is open, every control drawn before GUI.enabled is restored ignores
        // input.
        if (helpOn || storeOn || thermScript.pickerOn || nodeAdOn)
        {
            GUI.enabled = false;
        }

        if (flashy)
        {
            GUI.DrawTexture(new Rect(980f, 1074f, 178f, 208f), flashyTex);
        }

        // The seven mode buttons share one pattern. In the standard layout a button checks its
        // unlock flags or records a first use. In the node layout, a streaming node without the
        // node purchase opens store page 2; any other case switches mode, and without a streaming
        // node RequiresNodeButton covers the readout.
        if (GUIToggleButtonRect(new Rect(14f, 299f, audioStyle.fixedWidth, audioStyle.fixedHeight),
                ref toggleWeather, string.Empty, audioStyle))
        {
            Beep();
            if (!Utilities.nodeOn)
            {
                if (PlayerPrefs.GetInt("boughtAll") == 1 || PlayerPrefs.GetInt("boughtWeather") == 1)
                {
                    ChangeMode(Mode.Weather);
                }
                else
                {
                    storeOn = true;
                }
            }
            else
            {
                if (nodeScript.isReading && PlayerPrefs.GetInt("boughtNode") == 0)
                {
                    storeOn = true;
                    currentStore = 2;
                }
                else
                {
                    ChangeMode(Mode.nClima);
                }
            }
        }
        if (GUIToggleButtonRect(new Rect(14f, 473f, sciStyle.fixedWidth, sciStyle.fixedHeight), ref toggleLevel, string.Empty, sciStyle))
        {
            Beep();
            if (!Utilities.nodeOn)
            {
                if (PlayerPrefs.GetInt("boughtAll") == 1 || PlayerPrefs.GetInt("boughtSolar") == 1)
                {
                    ChangeMode(Mode.Level);
                }
                else
                {
                    storeOn = true;
                }
            }
            else
            {
                if (nodeScript.isReading && PlayerPrefs.GetInt("boughtNode") == 0)
                {
                    storeOn = true;
                    currentStore = 2;
                }
                else
                {
                    ChangeMode(Mode.nTherma);
                }
            }
        }
        if (GUIToggleButtonRect(new Rect(16f, 626f, gyroStyle.fixedWidth, gyroStyle.fixedHeight), ref toggleGyro, string.Empty, gyroStyle))
        {
            Beep();
            if (!Utilities.nodeOn)
            {
                if (!gyroFirstPlay)
                {
                    gyroFirstPlay = true;
                    PlayerPrefs.SetInt("gyroFirstPlay", 1);
                    PlayerPrefs.Save();
                }
                ChangeMode(Mode.Gyro);
            }
            else
            {
                if (nodeScript.isReading && PlayerPrefs.GetInt("boughtNode") == 0)
                {
                    storeOn = true;
                    currentStore = 2;
                }
                else
                {
                    ChangeMode(Mode.nOxa);
                }
            }
        }
        if (GUIToggleButtonRect(new Rect(14f, 786f, deviceStyle.fixedWidth, deviceStyle.fixedHeight),
                ref toggleDevice, string.Empty, deviceStyle))
        {
            Beep();
            if (!Utilities.nodeOn)
            {
                if (!deviceFirstPlay)
                {
                    deviceFirstPlay = true;
                    PlayerPrefs.SetInt("deviceFirstPlay", 1);
                    PlayerPrefs.Save();
                }
                ChangeMode(Mode.Device);
            }
            else
            {
                if (nodeScript.isReading && PlayerPrefs.GetInt("boughtNode") == 0)
                {
                    storeOn = true;
                    currentStore = 2;
                }
                else
                {
                    ChangeMode(Mode.nChroma);
                }
            }
        }
        if (GUIToggleButtonRect(new Rect(356f, 1130f, magStyle.fixedWidth, deviceStyle.fixedHeight),
            ref toggleGps, string.Empty, magStyle))
        {
            Beep();
            if (!Utilities.nodeOn)
            {
                if (!gpsFirstPlay)
                {
                    gpsFirstPlay = true;
                    PlayerPrefs.SetInt("gpsFirstPlay", 1);
                    PlayerPrefs.Save();
                }
                ChangeMode(Mode.Gps);
            }
            else
            {
                if (nodeScript.isReading && PlayerPrefs.GetInt("boughtNode") == 0)
                {
                    storeOn = true;
                    currentStore = 2;
                }
                else
                {
                    ChangeMode(Mode.nAccel);
                }
            }
        }
        if (GUIToggleButtonRect(new Rect(556f, 1130f, 250f, 200f), ref toggleMag, string.Empty, camStyle))
        {
            Beep();
            if (!Utilities.nodeOn)
            {
                if (PlayerPrefs.GetInt("boughtAll") == 1 || PlayerPrefs.GetInt("boughtMag") == 1)
                {
                    ChangeMode(Mode.Mag);
                }
                else
                {
                    storeOn = true;
                }
            }
            else
            {
                if (nodeScript.isReading && PlayerPrefs.GetInt("boughtNode") == 0)
                {
                    storeOn = true;
                    currentStore = 2;
                }
                else
                {
                    ChangeMode(Mode.nMag);
                }
            }
        }
        if (GUIToggleButtonRect(new Rect(757f, 1128f, geoStyle.fixedWidth, geoStyle.fixedHeight),
                ref toggleGeo, string.Empty, geoStyle))
        {
            Beep();
            if (!Utilities.nodeOn)
            {
                if (PlayerPrefs.GetInt("boughtAll") == 1 || PlayerPrefs.GetInt("boughtGeo") == 1)
                {
                    ChangeMode(Mode.Geo);
                }
                else
                {
                    storeOn = true;
                }
            }
            else
            {
                if (nodeScript.isReading && PlayerPrefs.GetInt("boughtNode") == 0)
                {
                    storeOn = true;
                    currentStore = 2;
                }
                else
                {
                    ChangeMode(Mode.nGyro);
                }
            }
        }

        // Alternate-view button: flips altMode through the ref and also advances the sub-view of
        // Level, Gps, Geo or nTherma. A tap before the full unlock also marks firstPlay.
        if (GUIToggleButtonRect(new Rect(55f, 1040f, 220f, 210f), ref altMode, string.Empty, weatherStyle))
        {
            Beep();
            if (!boughtAll)
            {
                if (!firstPlay)
                {
                    firstPlay = true;
                    PlayerPrefs.SetInt("firstPlay", 1);
                    PlayerPrefs.Save();
                }
            }

            if (mode == Mode.Level)
            {
                // The solar sub-view advances only when SciData reports that it may switch. Once
                // past 3 it wraps to 0, and value 3 itself sets no line.
                if (sciScript.switchOk)
                {
                    currentSolarMode++;
                    if (currentSolarMode > 3)
                    {
                        currentSolarMode = 0;
                    }
                    if (currentSolarMode != 3)
                    {
                        solarLineScript.SetCurrentLine(currentSolarMode);
                    }
                }
            }
            if (mode == Mode.Gps)
            {
                // Incrementing past Globe gives a value above it, which is reset to Geo (0).
                currentGpsMode++;
                if (currentGpsMode > GpsMode.Globe)
                {
                    currentGpsMode = 0;
                }
            }
            if (mode == Mode.Geo)
            {
                // geoScript.currentMode cycles through 0..3 and indexes geoLCARS in the Geo case,
                // so that array needs at least four textures.
                geoScript.currentMode++;
                if (geoScript.currentMode > 3)
                {
                    geoScript.currentMode = 0;
                }
            }
            if (mode == Mode.nTherma)
            {
                thermScript.SwitchUnits();
            }
        }

        // The EMRG button opens the help overlay.
        if (GUI.Button(new Rect(692f, 1430f, powerStyle.fixedWidth, powerStyle.fixedHeight), string.Empty, powerStyle))
        {
            Beep();
            helpOn = true;
        }

        // Invisible button that swaps between the standard and node layouts. Turning the node
        // layout off restores the standard styles first, because ChangeMode does not switch nOn
        // off.
        if (GUI.Button(new Rect(50f, 1600f, 200f, 120f), GUIContent.none, "Blank"))
        {
            Utilities.nodeOn = !Utilities.nodeOn;
            if (!Utilities.nodeOn)
            {
                StartCoroutine(ToggleNode(false));
            }
            // Entering the node layout goes to nOn, whose table entry runs ToggleNode(true);
            // leaving it returns to Gps.
            ChangeMode(Utilities.nodeOn ? Mode.nOn : Mode.Gps);
        }

        switch (mode)
        {
            case Mode.Audio:
                if (!altMode)
                {
                    // Draws 12 of the 64 samples as bars 50 units apart, centred on offset + 658.
                    // With offset 0, a sample of 0.5 and a 200-unit texture, a bar starts at 658 -
                    // 50 = 608 and is 105 tall.
                    for (var a = 0; a < 12; a++)
                    {
                        float meter = samples[a];
                        GUI.DrawTexture(new Rect(460f + (a * 50f), (offset + 658f) - (readout[0].height * meter / 2f), readout[0].width, (readout[0].height * meter) + 5f), readout[0]);
                    }
                }
                else
                {
                    GUI.DrawTexture(windowRect, audLCARS);
                    GUI.Label(new Rect(575f, 615f, 500f, 500f), Mathf.RoundToInt(dbValue).ToString() + " dB", "AudReadout");
                    GUI.Label(new Rect(770f, 615f, 500f, 500f), Mathf.RoundToInt(pitchValue).ToString() + " Hz", "AudReadout");
                    var onTex = audLCARSblue;
                    var offTex = audLCARSpurp;
                    // Each meter cell shows offTex once the value passes its threshold and onTex
                    // otherwise. At -25 dB the -40 and -30 cells show offTex and the -20 to 10
                    // cells onTex. The pitch column works the same way, so 750 Hz turns the 0, 100
                    // and 500 cells to offTex.
                    if (dbValue > -40f)
                        GUI.DrawTexture(new Rect(630f, 788f, 108f, 45f), offTex);
                    else
                        GUI.DrawTexture(new Rect(630f, 788f, 108f, 45f), onTex);

                    if (dbValue > -30f)
                        GUI.DrawTexture(new Rect(630f, 752f, 108f, 45f), offTex);
                    else
                        GUI.DrawTexture(new Rect(630f, 752f, 108f, 43f), onTex);

                    if (dbValue > -20f)
                        GUI.DrawTexture(new Rect(630f, 716f, 108f, 43f), offTex);
                    else
                        GUI.DrawTexture(new Rect(630f, 716f, 108f, 43f), onTex);

                    if (dbValue > -10f)
                        GUI.DrawTexture(new Rect(630f, 580f, 108f, 43f), offTex);
                    else
                        GUI.DrawTexture(new Rect(630f, 580f, 108f, 43f), onTex);

                    if (dbValue > 0f)
                        GUI.DrawTexture(new Rect(630f, 544f, 108f, 43f), offTex);
                    else
                        GUI.DrawTexture(new Rect(630f, 544f, 108f, 43f), onTex);

                    if (dbValue > 10f)
                        GUI.DrawTexture(new Rect(630f, 508f, 108f, 43f), offTex);
                    else
                        GUI.DrawTexture(new Rect(630f, 508f, 108f, 43f), onTex);

                    if (pitchValue > 0f)
                        GUI.DrawTexture(new Rect(825f, 788f, 108f, 43f), offTex);
                    else
                        GUI.DrawTexture(new Rect(825f, 788f, 108f, 43f), onTex);

                    if (pitchValue > 100f)
                        GUI.DrawTexture(new Rect(825f, 752f, 108f, 43f), offTex);
                    else
                        GUI.DrawTexture(new Rect(825f, 752f, 108f, 43f), onTex);

                    if (pitchValue > 500f)
                        GUI.DrawTexture(new Rect(825f, 716f, 108f, 43f), offTex);
                    else
                        GUI.DrawTexture(new Rect(825f, 716f, 108f, 43f), onTex);

                    if (pitchValue > 1000f)
                        GUI.DrawTexture(new Rect(825f, 580f, 108f, 43f), offTex);
                    else
                        GUI.DrawTexture(new Rect(825f, 580f, 108f, 43f), onTex);

                    if (pitchValue > 2000f)
                        GUI.DrawTexture(new Rect(825f, 544f, 108f, 43f), offTex);
                    else
                        GUI.DrawTexture(new Rect(825f, 544f, 108f, 43f), onTex);

                    if (pitchValue > 8000f)
                        GUI.DrawTexture(new Rect(825f, 508f, 108f, 43f), offTex);
                    else
                        GUI.DrawTexture(new Rect(825f, 508, 108f, 43f), onTex);


                }
                break;
            case Mode.Device:
                if (!altMode)
                {
                    GUI.DrawTexture(windowRect, devLCARSB);
                    GUI.Label(new Rect(580f, 493f, 480f, windowRect.height), SystemInfo.operatingSystem.ToUpper(), "DeviceReadout");
                    GUI.Label(new Rect(580f, 569f, 410f, windowRect.height), SystemInfo.deviceUniqueIdentifier.ToUpper(), "DeviceReadout");
                    GUI.Label(new Rect(580f, 648f, 410f, windowRect.height), SystemInfo.deviceModel.ToUpper(), "DeviceReadout");
                    // Unity reports an unavailable device name as <unknown>; upper-cased here, it
                    // is replaced with UNNAMED.
                    var deviceName = SystemInfo.deviceName.ToUpper();
                    if (deviceName == "<UNKNOWN>")
                    {
                        deviceName = "UNNAMED";
                    }
                    GUI.Label(new Rect(580f, 723f, 410f, windowRect.height), deviceName, "DeviceReadout");
                }
                else
                {
                    GUI.DrawTexture(windowRect, devLCARSA);
                    GUI.Label(new Rect(640f, 581f, 450f, windowRect.height), SystemInfo.graphicsDeviceVersion.ToUpper(), "DeviceReadout");
                    GUI.Label(new Rect(640f, 648f, 450f, windowRect.height), SystemInfo.processorType.ToUpper(), "DeviceReadout");
                    GUI.Label(new Rect(640f, 714f, 450f, windowRect.height), SystemInfo.processorCount.ToString(), "DeviceReadout");
                    GUI.Label(new Rect(475f, 508f, 450f, windowRect.height), SystemInfo.systemMemorySize.ToString() + " MB", "DeviceReadoutB");
                    GUI.Label(new Rect(630f, 508f, 450f, windowRect.height), SystemInfo.graphicsMemorySize.ToString() + " MB", "DeviceReadoutB");
                    GUI.Label(new Rect(880f, 714f, 210f, windowRect.height), SystemInfo.graphicsDeviceName.ToUpper(), "DeviceReadout");
                }
                break;
            case Mode.Mag:
                if (!altMode)
                {
                    GUI.DrawTexture(windowRect, magLCARSA);
                }
                else
                {
                    GUI.DrawTexture(windowRect, magLCARSB);
                    var tempMag = Utilities.GetCompassRaw();
                    // Field strength is the length of the raw vector, so (30, 40, 0) gives 50.
                    // Each value is rounded to a whole number for display.
                    var magnitude = Mathf.Sqrt(Mathf.Pow(tempMag.x, 2f) + Mathf.Pow(tempMag.y, 2f) + Mathf.Pow(tempMag.z, 2f));
                    var roundT = Mathf.Round(magnitude);
                    var roundX = Mathf.Round(tempMag.x);
                    var roundY = Mathf.Round(tempMag.y);
                    var roundZ = Mathf.Round(tempMag.z);
                    GUI.Label(new Rect(561f, 503f, 450f, windowRect.height), roundT.ToString(), "MagReadout");
                    GUI.Label(new Rect(383f, 614, 450f, windowRect.height), roundX.ToString(), "MagReadout");
                    GUI.Label(new Rect(562f, 614, 450f, windowRect.height), roundY.ToString(), "MagReadout");
                    GUI.Label(new Rect(745f, 614, 450f, windowRect.height), roundZ.ToString(), "MagReadout");
                }
                break;
            case Mode.Level:
                // Sub-view 3 draws nothing in this case.
                if (currentSolarMode == 1)
                {
                    GUI.DrawTexture(windowRect, solarLCARSA);
                    GUI.Label(new Rect(465f, 408f, 450f, windowRect.height), "BULK SPEED", "SolarReadout");
                    GUI.Label(new Rect(1018f, 588f, 450f, windowRect.height), "km/s", "SolarReadoutB");
                }
                else if (currentSolarMode == 2)
                {
                    GUI.DrawTexture(windowRect, solarLCARSA);
                    GUI.Label(new Rect(465f, 408f, 450f, windowRect.height), "ION TEMPERATURE", "SolarReadout");
                    GUI.Label(new Rect(1018f, 588f, 450f, windowRect.height), "K", "SolarReadoutB");
                }
                else if (currentSolarMode == 0)
                {
                    GUI.DrawTexture(windowRect, solarLCARSA);
                    GUI.Label(new Rect(465f, 408f, 450f, windowRect.height), "PROTON DENSITY", "SolarReadout");
                    GUI.Label(new Rect(1018f, 588f, 450f, windowRect.height), "p/cc", "SolarReadoutB");
                }
                break;
            case Mode.Gyro:
                if (altMode)
                {
                    GUI.DrawTexture(windowRect, gyroLCARS);
                    Vector3 tempGyro = gyroPoint.position;
                    GUI.Label(new Rect(561f, 503f, 450f, windowRect.height), "MAG/ACC", "MagReadout");
                    // Rounds to two decimals: 1.23456 becomes 123.456, rounds to 123, then divides
                    // back to 1.23.
                    var xReadout = (Mathf.Round(tempGyro.x * 100) / 100).ToString();
                    var yReadout = (Mathf.Round(tempGyro.y * 100) / 100).ToString();
                    var zReadout = (Mathf.Round(tempGyro.z * 100) / 100).ToString();
                    GUI.Label(new Rect(383f, 614, 450f, windowRect.height), xReadout, "MagReadout");
                    GUI.Label(new Rect(562f, 614, 450f, windowRect.height), yReadout, "MagReadout");
                    GUI.Label(new Rect(745f, 614, 450f, windowRect.height), zReadout, "MagReadout");
                }
                break;
            case Mode.Geo:
                GUI.DrawTexture(windowRect, geoLCARS[geoScript.currentMode]);
                break;
            case Mode.nOn:
                GUI.DrawTexture(windowRect, nodeOnLCARS);
                // Opens the sensor device's web shop in the browser.
                if (GUI.Button(new Rect(600, 500, 400, 120), GUIContent.none, "Library"))
                {
                    Application.OpenURL("http://shop.variableinc.com/products/sciscanner/?affiliate=YOUR_AFFILIATE_ID");
                }
                // Refresh turns sensors off on a ready device, empties the peripheral list and
                // starts a new scan to fill it again.
                if (GUI.Button(new Rect(1010, 635, 79, 142), GUIContent.none, "RefreshButton2"))
                {
                    if (nodeScript.ready)
                    {
                        NodeWrapper.Node.SensorsOff();
                    }
                    nodeScript.peripherals.Clear();
                    NodeWrapper.Node.ScanForDevices();
                }
                // One button per found peripheral, 100 units apart, captioned with its connection
                // state. Tapping connects an idle entry, or turns sensors off on one that is
                // connected or connecting.
                for (int i = 0; i < nodeScript.peripherals.Count; i++)
                {
                    if (!nodeScript.isReading)
                    {
                        if (GUI.Button(new Rect(500, 610 + (100 * i), 480, 150), nodeScript.peripherals[i].name + " - UNCONNECTED", "DeviceReadout"))
                        {
                            NodeWrapper.Node.Connect(nodeScript.peripherals[i].UUID);
                        }
                    }
                    else if (nodeScript.isReading && nodeScript.ready)
                    {
                        if (GUI.Button(new Rect(500, 610 + (100 * i), 480, 150), nodeScript.peripherals[i].name + " - CONNECTED", "DeviceReadout"))
                        {
                            NodeWrapper.Node.SensorsOff();
                        }
                    }
                    else if (nodeScript.isReading && !nodeScript.ready)
                    {
                        if (GUI.Button(new Rect(500, 610 + (100 * i), 480, 150), nodeScript.peripherals[i].name + " - CONNECTING", "DeviceReadout"))
                        {
                            NodeWrapper.Node.SensorsOff();
                        }
                    }
                }
                // Shown while the scan list is empty, including right after a refresh.
                if (nodeScript.peripherals.Count == 0)
                {
                    GUI.Label(new Rect(500f, 610f, 450f, 150f), "NO DEVICES FOUND", "DeviceReadout");
                }
                break;
            case Mode.nTherma:
                GUI.DrawTexture(windowRect, thermLCARS);
                // Shows N/A unless a node is streaming. curUnits 0 passes the reading through
                // CtoK, 1 shows it as read and 2 passes it through CtoF, each rounded to two
                // decimals.
                string tempDisplay = "N/A";
                if (nodeScript.isReading)
                {
                    switch (thermScript.curUnits)
                    {
                        case 0:
                            tempDisplay = System.Math.Round(Utilities.CtoK(nodeScript.curData.therm), 2).ToString();
                            break;
                        case 1:
                            tempDisplay = System.Math.Round(nodeScript.curData.therm, 2).ToString();
                            break;
                        case 2:
                            tempDisplay = System.Math.Round(Utilities.CtoF(nodeScript.curData.therm), 2).ToString();
                            break;
                    }
                }
                GUI.Label(new Rect(windowRect.x, 525f, windowRect.width, 400f), tempDisplay, "nTemp");
                GUI.Label(new Rect(370f, 514f, 450f, 150f), thermScript.displayPress + "atm", "nTempSmall");
                GUI.Label(new Rect(550f, 514f, 450f, 150f), thermScript.freezing.ToString(), "nTempSmall");
                GUI.Label(new Rect(740f, 514f, 450f, 150f), thermScript.boiling.ToString(), "nTempSmall");
                GUI.Label(new Rect(975f, 805f, 100f, 150f), thermScript.units, "SolarReadoutB");
                if (GUI.Button(new Rect(753f, 376f, 300f, 150f), thermScript.name.ToUpper(), "nTempMed"))
                {
                    Beep();
                    thermScript.TogglePicker();
                }
                RequiresNodeButton();
                break;
            case Mode.nClima:
                GUI.DrawTexture(windowRect, climaLCARS);
                // A Weather country of US shows the node reading with F; any other country passes
                // it through FtoC. Pressure is divided by 100 for the hPa label, so 101325 shows
                // as 1013.25.
                if (weatherScript.country == "US")
                {
                    GUI.Label(new Rect(485, 580, 250, 250), nodeScript.curData.climaTemp.ToString() + " F", "WeatherStyleLarge");
                }
                else
                {
                    GUI.Label(new Rect(485, 580, 250, 250), Utilities.FtoC(nodeScript.curData.climaTemp).ToString() + " C", "WeatherStyleLarge");
                }
                GUI.Label(new Rect(800f, 787, 250, 100), nodeScript.curData.light.ToString() + " lx", "WeatherStyleLeft");
                GUI.Label(new Rect(740f, 564, 250, 100), nodeScript.curData.humidity.ToString() + "%", "WeatherStyle");
                GUI.Label(new Rect(740f, 718f, 250, 100), (nodeScript.curData.pressure / 100f).ToString() + " hPa", "WeatherStyle");
                RequiresNodeButton();
                break;
            case Mode.nGyro:
                Vector3 curSensorRawGyro = new Vector3(nodeScript.curData.gyroX, nodeScript.curData.gyroY, nodeScript.curData.gyroZ);
                if (!altMode)
                {
                    // Quaternion's constructor takes x, y, z, w, so q0..q3 fill those components
                    // in that order.
                    nGyroCam.transform.rotation = new Quaternion(nodeScript.curData.q0, nodeScript.curData.q1, nodeScript.curData.q2, nodeScript.curData.q3);
                }
                else
                {
                    GUI.DrawTexture(windowRect, koreGyroLCARS);
                    GUI.Label(new Rect(383f, 614, 450f, windowRect.height), Math.Round(curSensorRawGyro.x, 2).ToString(), "MagReadout");
                    GUI.Label(new Rect(562f, 614, 450f, windowRect.height), Math.Round(curSensorRawGyro.y, 2).ToString(), "MagReadout");
                    GUI.Label(new Rect(745f, 614, 450f, windowRect.height), Math.Round(curSensorRawGyro.z, 2).ToString(), "MagReadout");
                }
                RequiresNodeButton();
                break;
            case Mode.nAccel:
                Vector3 curSensorRawAccel = new Vector3(nodeScript.curData.accelX, nodeScript.curData.accelY, nodeScript.curData.accelZ);
                if (!altMode)
                {
                    Quaternion rot1 = new Quaternion(nodeScript.curData.q0, nodeScript.curData.q1, nodeScript.curData.q2, nodeScript.curData.q3);
                    nGyroObject.transform.rotation = rot1;
                    nGyroObject.transform.RotateAround(Vector3.up, 90f);
                }
                else
                {
                    GUI.DrawTexture(windowRect, koreAccelLCARS);
                    GUI.Label(new Rect(383f, 614, 450f, windowRect.height), Math.Round(curSensorRawAccel.x, 2).ToString(), "MagReadout");
                    GUI.Label(new Rect(562f, 614, 450f, windowRect.height), Math.Round(curSensorRawAccel.y, 2).ToString(), "MagReadout");
                    GUI.Label(new Rect(745f, 614, 450f, windowRect.height), Math.Round(curSensorRawAccel.z, 2).ToString(), "MagReadout");
                }
                RequiresNodeButton();
                break;
            case Mode.nMag:
                Vector3 curSensorRawMag = new Vector3(nodeScript.curData.magX, nodeScript.curData.magY, nodeScript.curData.magZ);
                if (!altMode)
                {
                    GUI.DrawTexture(windowRect, magLCARSA);
                }
                else
                {
                    GUI.DrawTexture(windowRect, magLCARSB);
                    var magnitude = Mathf.Sqrt(Mathf.Pow(curSensorRawMag.x, 2f) + Mathf.Pow(curSensorRawMag.y, 2f) + Mathf.Pow(curSensorRawMag.z, 2f));
                    var roundT = Math.Round(magnitude, 2).ToString();
                    var roundX = Math.Round(curSensorRawMag.x, 2).ToString();
                    var roundY = Math.Round(curSensorRawMag.y, 2).ToString();
                    var roundZ = Math.Round(curSensorRawMag.z, 2).ToString();
                    GUI.Label(new Rect(561f, 503f, 450f, windowRect.height), roundT, "MagReadout");
                    GUI.Label(new Rect(383f, 614, 450f, windowRect.height), roundX, "MagReadout");
                    GUI.Label(new Rect(562f, 614, 450f, windowRect.height), roundY, "MagReadout");
                    GUI.Label(new Rect(745f, 614, 450f, windowRect.height), roundZ, "MagReadout");
                }
                RequiresNodeButton();
                break;
            case Mode.nChroma:
                if (!altMode)
                {
                    // The colour panel carries a tap strip; while a node streams, a tap anywhere
                    // on the panel requests a chroma reading.
                    GUI.DrawTexture(windowRect, nodeScript.colorTex);
                    GUI.DrawTexture(new Rect(windowRect.x, windowRect.y, windowRect.width, 108f), nChromaTapButton);
                    if (nodeScript.isReading)
                    {
                        if (GUI.Button(windowRect, GUIContent.none, "Help"))
                        {
                            NodeWrapper.Node.GetChromaReading();
                        }
                    }
                }
                else
                {
                    GUI.DrawTexture(windowRect, chromaLCARS);
                    // Each RGB bar is value / 255 * 100 * adjust units long, so 255 fills 500
                    // units and 128 about 251.
                    float adjust = 5f;
                    Vector3 chromaReadout = new Vector3(Mathf.Round(nodeScript.curData.r * 255f), Mathf.Round(nodeScript.curData.g * 255f), Mathf.Round(nodeScript.curData.b * 255f));
                    GUI.Label(new Rect(450, 537, 100, 400), chromaReadout.x.ToString(), "CamA");
                    GUI.Label(new Rect(450, 592, 100, 400), chromaReadout.y.ToString(), "CamA");
                    GUI.Label(new Rect(450, 647, 100, 400), chromaReadout.z.ToString(), "CamA");
                    GUI.DrawTexture(new Rect(560, 541, ((chromaReadout.x / 255f) * 100f) * adjust, 50f), camScript.barTex);
                    GUI.DrawTexture(new Rect(560, 596, ((chromaReadout.y / 255f) * 100f) * adjust, 50f), camScript.barTex);
                    GUI.DrawTexture(new Rect(560, 651, ((chromaReadout.z / 255f) * 100f) * adjust, 50f), camScript.barTex);
                    GUI.Label(new Rect(750, 715, 200, 400), Utilities.RGBtoHex(nodeScript.curData.r, nodeScript.curData.g, nodeScript.curData.b), "CamB");
                }
                RequiresNodeButton();
                break;
            case Mode.Munsell:
                // GetStyle returns the skin's own style object, so the text colour set below stays
                // on it for later draws that use the same style.
                var munsellStyle = guiSkin.GetStyle("Munsell1");
                // In both views a tap on the panel calls correlateScript.TestColor while a node
                // streams. The normal view shows the correlated number and texture; the alternate
                // view shows the node colour and its hex code.
                if (!altMode)
                {
                    munsellStyle.normal.textColor = correlateScript.munsellColor;
                    GUI.DrawTexture(windowRect, munsellLCARS);
                    GUI.DrawTexture(new Rect(windowRect.x + 69f, windowRect.y + 120f, windowRect.width - 138f, windowRect.height - 215f), correlateScript.tex2);
                    GUI.Label(new Rect(620f, 520f, 440f, 130f), correlateScript.munsellValueNumber, munsellStyle);
                    if (nodeScript.isReading)
                    {
                        if (GUI.Button(windowRect, GUIContent.none, "Help"))
                        {
                            correlateScript.TestColor();
                        }
                    }
                }
                else
                {
                    munsellStyle.normal.textColor = nodeScript.color;
                    GUI.DrawTexture(windowRect, munsellLCARSalt);
                    GUI.DrawTexture(new Rect(windowRect.x + 69f, windowRect.y + 120f, windowRect.width - 138f, windowRect.height - 215f), nodeScript.colorTex);
                    GUI.Label(new Rect(620f, 520f, 440f, 130f), "#" + (Utilities.RGBtoHex(nodeScript.curData.r, nodeScript.curData.g, nodeScript.curData.b)), munsellStyle);
                    if (nodeScript.isReading)
                    {
                        if (GUI.Button(windowRect, GUIContent.none, "Help"))
                        {
                            correlateScript.TestColor();
                        }
                    }
                }
                RequiresNodeButton();
                break;
            case Mode.BakingContrast:
                if (!altMode)
                {
                    GUI.DrawTexture(windowRect, bakingContrastLCARS);
                    GUI.Label(new Rect(800f, 510f, 270f, 140f), bakingContrastScript.readingsCount.ToString(), "BakingContrast");
                    GUI.Label(new Rect(800f, 630f, 270f, 140f), bakingContrastScript.BCUAvg.ToString(), "BakingContrast");

                    // With else-if, a pass in which the first button reports a tap does not draw
                    // the second one.
                    if (GUI.Button(new Rect(500f, 780f, 270f, 100f), GUIContent.none, "Help"))
                    {
                        bakingContrastScript.TestColor();
                    }
                    else if (GUI.Button(new Rect(790f, 780f, 270f, 100f), GUIContent.none, "Help"))
                    {
                        bakingContrastScript.ClearReadings();
                    }
                }
                else
                {
                    GUI.DrawTexture(windowRect, bakingContrastLCARSalt);
                }

                RequiresNodeButton();
                break;
            case Mode.nOxa:
                GUI.DrawTexture(windowRect, oxaLCARS);
                string title = "MODULE";
                string disp = "N/A";
                string lev = "N/A";
                // altMode picks which gas module is shown: A in the normal view, B in the
                // alternate one.
                if (!altMode)
                {
                    title = "MODULE A";
                    disp = nodeScript.oxaALabel;
                    lev = nodeScript.curData.oxaALevels.ToString() + " PPM";
                }
                else
                {
                    title = "MODULE B";
                    disp = nodeScript.oxaBLabel;
                    lev = nodeScript.curData.oxaBLevels.ToString() + " PPM";
                }

                GUI.Label(new Rect(685, 460, 200, 200), title, "GeoStyle2");
                GUI.Label(new Rect(680, 452, 200, 200), disp, "nTempMed");
                GUI.Label(new Rect(windowRect.x, 510, windowRect.width, 400), lev, "nTemp");
                RequiresNodeButton();
                break;
        }


        GUIStyle buttonStyle = guiSkin.GetStyle("AdButton");

        // Without the full unlock, the two lower buttons offer the ad wall and the store. With it
        // they become the Cam and Audio modes, or MUNSELL and BAKING CONTRAST / UNLOCK NODE in the
        // node layout.
        if (!boughtAll)
        {
            if (GUI.Button(new Rect(260, 1500f, 390f, 130f), "MORE FREE APPS", buttonStyle))
            {
                // Falls back to the RevMob link during the first seconds after Start, before the
                // wallet flag is set.
                if (hangitIsInitialized)
                {
                    Hangit.OpenWallet();
                }
                else
                {
                    adLink.Open();
                }
                Beep();
            }

            if (GUI.Button(new Rect(260, 1610, 390f, 130), unlockString, buttonStyle))
            {
                storeOn = true;
            }

            // FREE labels mark the free standard modes that have not been opened yet.
            if (!Utilities.nodeOn)
            {
                if (!gyroFirstPlay)
                {
                    GUI.Label(new Rect(60f, 680f, 200f, 400f), "FREE", "FreeLabel");
                }
                if (!deviceFirstPlay)
                {
                    GUI.Label(new Rect(60f, 842f, 200f, 400f), "FREE", "FreeLabel");
                }
                if (!gpsFirstPlay)
                {
                    GUI.Label(new Rect(345f, 1202f, 200f, 400f), "FREE", "FreeLabelSmall");
                }

            }
            // The first-play overlay button covers the mode area until tapped; saving firstPlay
            // keeps it hidden on later launches.
            if (!firstPlay)
            {
                if (GUI.Button(new Rect(290f, 1000f, 640f, 267f), GUIContent.none, "FirstPlay"))
                {
                    firstPlay = true;
                    PlayerPrefs.SetInt("firstPlay", 1);
                    PlayerPrefs.Save();
                }
            }
            // The node introduction button appears only once at least one module has been bought.
            if (!nodeFirstPlay)
            {
                if (boughtAll || PlayerPrefs.GetInt("boughtMag") == 1 || PlayerPrefs.GetInt("boughtWeather") == 1
            || PlayerPrefs.GetInt("boughtGeo") == 1 || PlayerPrefs.GetInt("boughtSolar") == 1)
                {
                    if (GUI.Button(new Rect(20f, 270f, 640f, 267f), GUIContent.none, "NodeFirstPlay"))
                    {
                        nodeFirstPlay = true;
                        PlayerPrefs.SetInt("nodeFirstPlay", 1);
                        PlayerPrefs.Save();
                    }
                }
            }
        }
        else
        {
            var camLabel = "CAMERA BETA";
            var audioLabel = "AUDIO BETA";

            if (!Utilities.nodeOn)
            {
                // The beta Cam and Audio modes are offered only to full-unlock owners in the
                // standard layout.
                if (GUIToggleButtonRect(new Rect(260, 1500f, 390f, 130f), ref toggleCam, camLabel, buttonStyle))
                {
                    Beep();
                    ChangeMode(Mode.Cam);
                }
                if (GUIToggleButtonRect(new Rect(260f, 1610, 390f, 130), ref toggleAud, audioLabel, buttonStyle))
                {
                    Beep();
                    ChangeMode(Mode.Audio);
                }
            }
            else
            {
                if (GUIToggleButtonRect(new Rect(260, 1500f, 390f, 130f), ref toggleCam, "MUNSELL", buttonStyle))
                {
                    Beep();
                    ChangeMode(Mode.Munsell);
                }

                // BAKING CONTRAST depends on the cached boughtNode loaded in Start. Without it the
                // same slot opens node store page 2.
                if (boughtNode)
                {
                    if (GUIToggleButtonRect(new Rect(260f, 1618, 390f, 130), ref toggleAud, "BAKING CONTRAST", buttonStyle))
                    {
                        Beep();
                        ChangeMode(Mode.BakingContrast);
                    }
                }
                else
                {
                    if (GUIToggleButtonRect(new Rect(260f, 1618, 390f, 130), ref toggleAud, "UNLOCK NODE", buttonStyle))
                    {
                        Beep();
                        storeOn = true;
                        currentStore = 2;
                    }
                }
            }
        }
        // RepeatButton returns true on every pass while held, so ZoomCam steps once per pass.
        // Direction 1 narrows the field of view and -1 widens it; other modes ignore the press.
        if (GUI.RepeatButton(new Rect(750, 75, 180, 180), string.Empty, "SettingsAnt"))
        {
            if (mode == Mode.Gps)
                ZoomCam(geoCam.GetComponent<Camera>(), 1);
            else if (mode == Mode.Cam)
            {
                ZoomCam(webCam, 1);
            }
            else if (mode == Mode.Geo)
            {
                ZoomCam(geoCam2, 1);
            }
        }

        if (GUI.RepeatButton(new Rect(950, 75, 180, 180), string.Empty, "SettingsAnt"))
        {
            if (mode == Mode.Gps)
                ZoomCam(geoCam.GetComponent<Camera>(), -1);
            else if (mode == Mode.Cam)
            {
                ZoomCam(webCam, -1);
            }
            else if (mode == Mode.Geo)
            {
                ZoomCam(geoCam2, -1);
            }
        }

        // Sound toggle: mutes the background audio, and Beep reads soundOn before playing its
        // click.
        if (GUIToggleButtonRect(new Rect(44f, 62f, 201f, 209f), ref soundOn, string.Empty, triPowerStyle))
        {
            backgroundAudio.mute = !soundOn;
        }

        // Restores input before the overlays so their own buttons respond.
        GUI.enabled = true;
        if (thermScript.pickerOn)
        {
            GUI.DrawTexture(new Rect(-200f, -200f, 1500f, 2400f), grayTex);
            Rect pickerPosition = new Rect(88f, 388f, 1024f, 1024f);
            GUI.DrawTexture(pickerPosition, pickerTex);
            // Sixteen element buttons in a 4x4 grid, 240 units apart. For i = 5 that is column 1,
            // row 1, at (88 + 50 + 240, 388 + 50 + 240) = (378, 678). ElementAt needs
            // Utilities.elements to hold at least 16 keys.
            for (int i = 0; i < 16; i++)
            {
                if (GUI.Button(new Rect(pickerPosition.x + 50f + (i % 4f) * 240f, pickerPosition.y + 50f + (Mathf.FloorToInt(i / 4f) * 240f), 250, 250), GUIContent.none, triPowerStyle))
                {
                    Beep();
                    thermScript.SwitchElements(Utilities.elements.Keys.ElementAt(i));
                }
            }
        }

        //help routine
        if (helpOn)
        {
            // The help image covers the canvas, and blackTex covers the bands above and below it.
            GUI.DrawTexture(new Rect(0f, 0f, 1200f, 1800f), helpBack[currHelp]);
            GUI.DrawTexture(new Rect(0f, -242f, 1200f, 250f), blackTex);
            GUI.DrawTexture(new Rect(0f, 1773f, 1200f, 250f), blackTex);
            if (GUI.Button(new Rect(1030f, 1140f, 150f, 200f), GUIContent.none, "Help"))
            {
                Beep();
                helpOn = false;
            }
            // The right-side buttons switch between the two help images.
            if (GUI.Button(new Rect(1030f, 340f, 150f, 170f), GUIContent.none, "Help"))
            {
                Beep();
                currHelp = 1;
            }
            if (GUI.Button(new Rect(1030f, 530f, 150f, 170f), GUIContent.none, "Help"))
            {
                Beep();
                currHelp = 0;
            }

        }

        // Promotional overlay: the large area opens the device's web shop, and the small button
        // hides the overlay until Update raises it again.
        if (nodeAdOn)
        {
            GUI.DrawTexture(new Rect(0f, 0f, 1200f, 1800f), nodeAd);
            if (GUI.Button(new Rect(0f, 0f, 1200f, 1580f), GUIContent.none, "Library"))
            {
                Application.OpenURL("http://shop.variableinc.com/products/sciscanner/?affiliate=YOUR_AFFILIATE_ID");
            }
            if (GUI.Button(new Rect(1000f, 1600f, 150f, 150f), GUIContent.none, "CloseButton"))
            {
                nodeAdOn = false;
            }
        }

        if (storeOn)
        {
            // Until billing reports support, only a full-screen message shows; tapping it closes
            // the store and clears the four locked-mode toggles.
            if (billingSupported)
            {
                GUI.DrawTexture(new Rect(0f, -242f, 1200f, 250f), blackTex);
                GUI.DrawTexture(new Rect(0f, 1773f, 1200f, 250f), blackTex);
                GUI.DrawTexture(new Rect(0, 0, 1200, 1800), storeUI[currentStore]);

                // Owned items replace their price captions each time the store is drawn. The
                // captions keep that text until PopulateSKU or NoBilling writes them again.
                var tempInt = PlayerPrefs.GetInt("boughtAll");
                if (tempInt == 1)
                {
                    allPrice = "UNLOCKED";
                }
                if (tempInt == 1 || PlayerPrefs.GetInt("boughtSolar") == 1)
                {
                    solarPrice = "UNLOCKED";
                }
                if (tempInt == 1 || PlayerPrefs.GetInt("boughtGeo") == 1)
                {
                    geoPrice = "UNLOCKED";
                }
                if (tempInt == 1 || PlayerPrefs.GetInt("boughtMag") == 1)
                {
                    magPrice = "UNLOCKED";
                }
                if (tempInt == 1 || PlayerPrefs.GetInt("boughtWeather") == 1)
                {
                    weatherPrice = "UNLOCKED";
                }
                if (PlayerPrefs.GetInt("boughtNode") == 1)
                {
                    nodePrice = "UNLOCKED";
                }
                if (currentStore == 0)
                {
                    if (GUI.Button(new Rect(65, 325, storeOnebuttonStyle.fixedWidth, storeOnebuttonStyle.fixedHeight), solarPrice, storeOnebuttonStyle))
                    {
                        // Purchases finish asynchronously. On success the callback forwards its
                        // second string as the signature to receipt validation; on failure it only
                        // logs. Nothing unlocks until the server replies VALID.
                        IAP.purchaseNonconsumableProduct("lcars.solar", (bool didSucceed, string error, string json) =>
                        {
                            if (didSucceed)
                            {
                                PurchaseSuccessfulAndroid("lcars.solar", error, json);
                            }
                            else
                            {
                                Debug.Log(error);
                            }
                            Debug.Log("purchasing product lcars.solar result: " + didSucceed);
                        });
                    }

                    if (GUI.Button(new Rect(60, 720, storeOnebuttonStyle.fixedWidth, storeOnebuttonStyle.fixedHeight), geoPrice, storeOnebuttonStyle))
                    {
                        IAP.purchaseNonconsumableProduct("lcars.geo", (bool didSucceed, string error, string json) =>
                        {
                            if (didSucceed)
                            {
                                PurchaseSuccessfulAndroid("lcars.geo", error, json);
                            }
                            else
                            {
                                Debug.Log(error);
                            }
                            Debug.Log("purchasing product lcars.geo result: " + didSucceed);
                        });
                    }

                    if (GUI.Button(new Rect(61, 1077, storeOnebuttonStyle.fixedWidth, storeOnebuttonStyle.fixedHeight), magPrice, storeOnebuttonStyle))
                    {
                        IAP.purchaseNonconsumableProduct("lcars.mag", (bool didSucceed, string error, string json) =>
                        {
                            if (didSucceed)
                            {
                                PurchaseSuccessfulAndroid("lcars.mag", error, json);
                            }
                            else
                            {
                                Debug.Log(error);
                            }
                            Debug.Log("purchasing product lcars.mag result: " + didSucceed);
                        });
                    }

                    if (GUI.Button(new Rect(63, 1438, storeOnebuttonStyle.fixedWidth, storeOnebuttonStyle.fixedHeight), weatherPrice, storeOnebuttonStyle))
                    {
                        IAP.purchaseNonconsumableProduct("lcars.weather", (bool didSucceed, string error, string json) =>
                        {
                            if (didSucceed)
                            {
                                PurchaseSuccessfulAndroid("lcars.weather", error, json);
                            }
                            else
                            {
                                Debug.Log(error);
                            }
                            Debug.Log("purchasing product lcars.weather result: " + didSucceed);
                        });
                    }
                }
                else if (currentStore == 2)
                {
                    // Store page 2 offers a link to the sensor device's web shop.
                    if (GUI.Button(new Rect(120f, 680f, 360f, 150f), GUIContent.none, "Help"))
                    {
                        Application.OpenURL("http://shop.variableinc.com/products/sciscanner/?affiliate=YOUR_AFFILIATE_ID");
                    }
                }

                // Pages 0 and 1 offer the full unlock at the top; other pages offer the node
                // unlock in the same spot.
                if (currentStore == 0 || currentStore == 1)
                {
                    if (GUI.Button(new Rect(580, 120, storeTwobuttonStyle.fixedWidth, storeTwobuttonStyle.fixedHeight), allPrice, storeTwobuttonStyle))
                    {
                        IAP.purchaseNonconsumableProduct("lcars.all", (bool didSucceed, string error, string json) =>
                        {
                            if (didSucceed)
                            {
                                PurchaseSuccessfulAndroid("lcars.all", error, json);
                            }
                            else
                            {
                                Debug.Log(error);
                            }
                            Debug.Log("purchasing product lcars.all result: " + didSucceed);
                        });
                    }
                }
                else
                {
                    if (GUI.Button(new Rect(580, 120, storeTwobuttonStyle.fixedWidth, storeTwobuttonStyle.fixedHeight), nodePrice, storeTwobuttonStyle))
                    {
                        IAP.purchaseNonconsumableProduct("lcars.node", (bool didSucceed, string error, string json) =>
                        {
                            if (didSucceed)
                            {
                                PurchaseSuccessfulAndroid("lcars.node", error, json);
                            }
                            else
                            {
                                Debug.Log(error);
                            }
                            Debug.Log("purchasing product lcars.node result: " + didSucceed);
                        });
                    }
                }

                // Next page: once any module is bought the last page is reachable, otherwise
                // paging stops one page earlier. With three pages that means index 2 versus index
                // 1.
                if (GUI.Button(new Rect(1030f, 340f, 150f, 200f), GUIContent.none, "Help"))
                {
                    if (boughtAll || PlayerPrefs.GetInt("boughtMag") == 1 || PlayerPrefs.GetInt("boughtWeather") == 1
                        || PlayerPrefs.GetInt("boughtGeo") == 1 || PlayerPrefs.GetInt("boughtSolar") == 1)
                    {
                        if (currentStore < storeUI.Length - 1)
                        {
                            currentStore++;
                        }
                    }
                    else
                    {
                        if (currentStore < storeUI.Length - 2)
                        {
                            currentStore++;
                        }
                    }
                }

                if (GUI.Button(new Rect(1030f, 535f, 150f, 200f), GUIContent.none, "Help"))
                {
                    if (currentStore > 0)
                        currentStore--;
                }

                // Closing clears the toggles of the four paid modes, since pressing one of them
                // may have opened the store.
                if (GUI.Button(new Rect(1030f, 1140f, 150f, 200f), GUIContent.none, "Help"))
                {
                    toggleLevel = false; toggleGeo = false; toggleMag = false; toggleWeather = false; storeOn = false;
                }
            }
            else
            {
                if (GUI.Button(new Rect(0, 0, 1200, 1800), "Waiting for Google Play to load...if you've been waiting for several seconds, there may be an issue loading Google Play. The network may be down, or billing may not yet be supported in your territory.\n\n Return to Home".ToUpper(), "ErrorDialog"))
                {
                    storeOn = false;
                    toggleLevel = false; toggleGeo = false; toggleMag = false; toggleWeather = false;
                }
            }
        }

        // Review prompt: OK opens the app's Play Store listing through the market scheme, and both
        // buttons hide the prompt. reviewPrompted was already saved in Start.
        if (reviewPromptOn)
        {
            GUI.Label(new Rect(300f, 400f, 700f, 390f), "IF YOU LIKE THIS APP, WHY NOT RATE IT? LET THE DEVELOPER KNOW YOU WANT MORE APPS LIKE THIS!", "ReviewPrompt");
            if (GUI.Button(new Rect(400f, 665f, 200f, 100f), "OK", "ReviewButton"))
            {
                var androidPackageName = "com.veltelor.LCARSScanner";
                var url = "market://details?id=" + androidPackageName;
                reviewPromptOn = false;
                Application.OpenURL(url);
            }
            if (GUI.Button(new Rect(700f, 665f, 200f, 100f), "CANCEL", "ReviewButton"))
            {
                reviewPromptOn = false;
            }
        }
    }

    /// <summary>
    /// Covers a node mode while no node is streaming, with one button to the device's web shop and
    /// one to nOn, where devices are scanned and connected. Each node case calls it last, so it
    /// draws over the readout.
    /// </summary>
    void RequiresNodeButton()
    {
        if (!nodeScript.isReading)
        {
            GUI.Label(new Rect(450f, 500f, 660f, 330f), GUIContent.none, "RequiresNode");
            if (GUI.Button(new Rect(500f, 580f, 200f, 230f), GUIContent.none, "Blank"))
            {
                Application.OpenURL("http://shop.variableinc.com/products/sciscanner/?affiliate=YOUR_AFFILIATE_ID");
            }
            else if (GUI.Button(new Rect(870f, 580f, 200f, 230f), GUIContent.none, "Blank"))
            {
                ChangeMode(Mode.nOn);
            }
        }
    }


    /// <summary>
    /// Linear remap computed in double. For 0.7 from 0.2..0.9 to 0..1, the scale is 1 / 0.7 and the
    /// result about 0.714. Values outside the original range land outside the new one, and an
    /// original range of zero length gives an infinite or NaN scale.
    /// </summary>
    float ConvertRange(float value, float originalStart, float originalEnd, float newStart, float newEnd)
    {
        double scale = (double)(newEnd - newStart) / (originalEnd - originalStart);
        return (float)(newStart + ((value - originalStart) * scale));
    }

    /// <summary>
    /// Starts looping microphone capture into a 5-second clip at the output sample rate and assigns
    /// it to the AudioSource. The first Play comes before the clip is assigned; SimulPlay plays
    /// again 0.4 seconds later, once the clip is in place.
    /// </summary>
    void InitializeMic()
    {
        StartCoroutine(SimulPlay());
        GetComponent<AudioSource>().Play();
        GetComponent<AudioSource>().clip = null;
        GetComponent<AudioSource>().clip = Microphone.Start(mic, true, 5, AudioSettings.outputSampleRate);
    }

    IEnumerator SimulPlay()
    {
        yield return new WaitForSeconds(0.4f);
        GetComponent<AudioSource>().Play();
    }

    void ZoomCam(Camera newCam, int direction)
    {
        ZoomCam(newCam, direction, 1f);
    }

    /// <summary>
    /// Moves the field of view by 10 degrees per second times speed: a direction below 0 widens
    /// toward fov.y, above 0 narrows toward fov.x, and 0 does nothing. The limits are 10..60, or
    /// 57..76 in Geo mode, and at 60 frames per second each step is about 0.167 degrees. The limit
    /// test uses the value from before the step, so the snap to the limit comes on the next call.
    /// </summary>
    void ZoomCam(Camera newCam, int direction, float speed)
    {
        Vector2 fov = new Vector2(10, 60);
        if (mode == Mode.Geo)
        {
            fov = new Vector2(57, 76);
        }
        var curFov = newCam.fieldOfView;
        if (direction < 0)
        {
            if (curFov < fov.y)
                newCam.fieldOfView += 10f * Time.deltaTime * speed;
            if (curFov >= fov.y)
                newCam.fieldOfView = fov.y;
        }
        if (direction > 0)
        {
            if (curFov > fov.x)
                newCam.fieldOfView -= 10f * Time.deltaTime * speed;
            if (curFov <= fov.x)
                newCam.fieldOfView = fov.x;
        }
    }

    /// <summary>
    /// Product ids travel to the receipt server with underscores, for example lcars.mag as
    /// lcars_mag; UnderscoresToPeriods reverses this for the server's reply.
    /// </summary>
    string RemovePeriods(string s)
    {
        s = s.Replace(".", "_");
        return s;
    }

    string UnderscoresToPeriods(string s)
    {
        s = s.Replace("_", ".");
        return s;
    }

    /// <summary>
    /// Called when billing is available. It marks the store usable, then requests product data;
    /// once that arrives it fills the price captions and restores earlier purchases.
    /// </summary>
    public void BillingSupported()
    {
        billingSupported = true;
        // Two parallel six-entry arrays; the second holds the product ids whose store data is
        // requested.
        IAP.requestProductData(new string[] { "00", "03", "04", "02", "01", "05" }, new string[] { "lcars.all", "lcars.geo", "lcars.mag", "lcars.solar", "lcars.weather", "lcars.node" }, (List<IAPProduct> productList) =>
        {
            PopulateSKU(productList);
            RestoreAndroidPurchases(IAP.androidPurchasedItems);
        });
    }

    /// <summary>
    /// Copies each returned price into the caption for its product id. Ids that are not returned
    /// leave their caption as it was.
    /// </summary>
    public void PopulateSKU(List<IAPProduct> skus)
    {
        for (int i = 0; i < skus.Count; i++)
        {
            string productId = skus[i].productId;
            string price = skus[i].price.ToString();
            if (productId == "lcars.all")
            {
                allPrice = price;
            }
            if (productId == "lcars.solar")
            {
                solarPrice = price;
            }
            if (productId == "lcars.gps")
            {
                gpsPrice = price;
            }
            if (productId == "lcars.mag")
            {
                magPrice = price;
            }
            if (productId == "lcars.gyro")
            {
                gyroPrice = price;
            }
            if (productId == "lcars.geo")
            {
                geoPrice = price;
            }
            if (productId == "lcars.weather")
            {
                weatherPrice = price;
            }
            if (productId == "lcars.node")
            {
                nodePrice = price;
            }
        }
    }

    /// <summary>
    /// Passes a successful purchase to server validation together with the stored public key.
    /// </summary>
    public void PurchaseSuccessfulAndroid(string id, string signature, string json)
    {
        SubmitReceiptAndroid(androidKey, signature, id, json);
    }

    /// <summary>
    /// Posts the key, signature, purchase JSON and the underscore form of the id to the receipt
    /// endpoint, then waits for the reply in a coroutine.
    /// </summary>
    void SubmitReceiptAndroid(string key, string signature, string id, string json)
    {
        string url = "https://receipts.example/armadaVerifyIAB.php";

        WWWForm form = new WWWForm();
        form.AddField("publicKey", key);
        form.AddField("signature", signature);
        form.AddField("responseData", json);
        form.AddField("id", RemovePeriods(id));

        WWW www = new WWW(url, form);
        StartCoroutine(WaitForRequestIABValidation(www));
    }

    /// <summary>
    /// The reply is split on colons as STATUS:productId. VALID:lcars_mag unlocks lcars.mag through
    /// PurchaseValidated, INVALID is only logged, any other text is ignored, and network errors are
    /// logged.
    /// </summary>
    IEnumerator WaitForRequestIABValidation(WWW www)
    {
        yield return www;
        // check for errors
        if (www.error == null)
        {
            string[] allSegments = www.data.Split(':');
            if (allSegments[0] == "VALID")
            {
                // valid receipt
                PurchaseValidated(allSegments[1]);
            }
            else if (allSegments[0] == "INVALID")
            {
                // invalid receipt
                Debug.Log("Invalid receipt");
            }
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
        }
    }

    /// <summary>
    /// Records the validated product in PlayerPrefs, saves, and closes the store. Only lcars.all
    /// also updates a field, boughtAll; the module checks in OnGUI read their preference keys
    /// directly.
    /// </summary>
    public void PurchaseValidated(string productId)
    {
        string tempProductId = UnderscoresToPeriods(productId);
        Debug.Log("purchase validated: " + productId);
        if (tempProductId == "lcars.all")
        {
            PlayerPrefs.SetInt("boughtAll", 1);
            boughtAll = true;
        }
        if (tempProductId == "lcars.solar")
        {
            PlayerPrefs.SetInt("boughtSolar", 1);
        }
        if (tempProductId == "lcars.gps")
        {
            PlayerPrefs.SetInt("boughtGps", 1);
        }
        if (tempProductId == "lcars.mag")
        {
            PlayerPrefs.SetInt("boughtMag", 1);
        }
        if (tempProductId == "lcars.gyro")
        {
            PlayerPrefs.SetInt("boughtGyro", 1);
        }
        if (tempProductId == "lcars.geo")
        {
            PlayerPrefs.SetInt("boughtGeo", 1);
        }
        if (tempProductId == "lcars.weather")
        {
            PlayerPrefs.SetInt("boughtWeather", 1);
        }
        if (tempProductId == "lcars.node")
        {
            PlayerPrefs.SetInt("boughtNode", 1);
        }
        PlayerPrefs.Save();
        // Closing the store here returns the user to the main screen once the receipt is accepted.
        storeOn = false;
    }

    /// <summary>
    /// Writes the same purchase flags as PurchaseValidated for each item the store reports as
    /// already owned. Unlike PurchaseValidated, it skips the server check and leaves the store
    /// open.
    /// </summary>
    void RestoreAndroidPurchases(List<GooglePurchase> purchases)
    {
        foreach (GooglePurchase purchase in purchases)
        {
            if (purchase.productId == "lcars.all")
            {
                PlayerPrefs.SetInt("boughtAll", 1);
                boughtAll = true;
            }
            if (purchase.productId == "lcars.solar")
            {
                PlayerPrefs.SetInt("boughtSolar", 1);
            }
            if (purchase.productId == "lcars.gps")
            {
                PlayerPrefs.SetInt("boughtGps", 1);
            }
            if (purchase.productId == "lcars.mag")
            {
                PlayerPrefs.SetInt("boughtMag", 1);
            }
            if (purchase.productId == "lcars.gyro")
            {
                PlayerPrefs.SetInt("boughtGyro", 1);
            }
            if (purchase.productId == "lcars.geo")
            {
                PlayerPrefs.SetInt("boughtGeo", 1);
            }
            if (purchase.productId == "lcars.weather")
            {
                PlayerPrefs.SetInt("boughtWeather", 1);
            }
            if (purchase.productId == "lcars.node")
            {
                PlayerPrefs.SetInt("boughtNode", 1);
            }
        }
        PlayerPrefs.Save();
    }

    void InitializeGooglePlay()
    {
        //android billing
        string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        // Initialises GoogleIAB billing with the given key.
        GoogleIAB.init(publicKey);
    }

    /// <summary>
    /// Billing unavailable: every price caption shows NO STORE.
    /// </summary>
    public void NoBilling()
    {
        allPrice = "NO STORE";
        solarPrice = "NO STORE";
        gpsPrice = "NO STORE";
        magPrice = "NO STORE";
        gyroPrice = "NO STORE";
        geoPrice = "NO STORE";
        weatherPrice = "NO STORE";
        nodePrice = "NO STORE";
    }

    string unlockString = "UNLOCK";

    /// <summary>
    /// Drops this component's references to textures, scripts and scene objects when it is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        flashyTex = null;
        devLCARSA = null;
        devLCARSB = null;
        magLCARSA = null;
        magLCARSB = null;
        solarLCARSA = null;
        gyroLCARS = null;
        openSoundTri = null;
        devClip1 = null;
        devClip2 = null;
        devClip3 = null;
        camScript = null;
        userControl = null;
        starfieldScroll = null;
        plotPoints = null;
        gpsObj = null;
        camTex = null;
        magObj = null;
        magCam = null;
        magRenderer = null;
        magRenderer2 = null;
        gyroCam = null;
        gyroRenderer = null;
        gyroRenderer2 = null;
        gyroPointRenderer = null;
        gyroPointRenderer2 = null;
        geoCam = null;
        geoRenderer = null;
        geoRenderer2 = null;
        geoRenderer3 = null;
        audLCARS = null;
        audLCARSblue = null;
        audLCARSpurp = null;
        sciCam = null;
        sciScript = null;
        gpsStarfield = null;
        gyroPoint = null;
        solarLineScript = null;
        guiSkin = null;
    }

    /// <summary>
    /// The noise and vignette effects follow Utilities.hiPerf, except in the alternate Cam view,
    /// where the first of each is forced off.
    /// </summary>
    void TogglePerf()
    {
        for (var a = 0; a < perfNoise.Length; a++)
        {
            perfNoise[a].enabled = Utilities.hiPerf;
        }
        for (var a = 0; a < perfVignette.Length; a++)
        {
            perfVignette[a].enabled = Utilities.hiPerf;
        }
        if (altMode)
        {
            if (mode == Mode.Cam)
            {
                perfNoise[0].enabled = !altMode;
                perfVignette[0].enabled = !altMode;
            }
        }
    }

    void OnApplicationPause()
    {
    }

    /// <summary>
    /// After 0.4 seconds, trims this camera's viewport for the screen shape, then copies the same
    /// rect to the other cameras one after another, 0.1 seconds apart.
    /// </summary>
    IEnumerator AdjustCams()
    {
        yield return new WaitForSeconds(0.4f);
        Rect thisCam = GetComponent<Camera>().rect;
        // An exact 1.6 ratio, as with 800x1280 where 1280 / 800 = 1.6, scales width, y and height
        // by 0.98.
        if ((float)Screen.height / Screen.width == 1.6f)
        {
            thisCam.width *= 0.98f;
            thisCam.y *= 0.98f;
            thisCam.height *= 0.98f;
        }
        else
        {
            if ((float)Screen.height / Screen.width < 1.49f) //in 4:3
            {

                // Example 768x1024: extraWidth = 768 - 1024 * 0.666 ≈ 86.0 and xAdjust = 43.0 /
                // 768 ≈ 0.056, so the width drops by 0.028 and x by about 0.0019. Since 768 / 1024
                // is exactly 0.75, the height is also scaled by 0.93.
                var extraWidth = (Screen.width - Screen.height * 0.666f);
                var xAdjust = (extraWidth / 2f) / Screen.width;
                thisCam.width -= xAdjust / 2;
                thisCam.x -= xAdjust / 30f;
                if ((float)Screen.width / Screen.height == 0.75f)
                {
                    thisCam.height *= 0.93f;
                }
            }
            else
            {
                var extraHeight = (Screen.height - Screen.width * 1.5f);
                var yAdjust = (extraHeight / 2f) / Screen.height;
                // Screens taller than 3:2 instead lose half of yAdjust from the height and yAdjust
                // / 30 from y.
                thisCam.height -= yAdjust / 2;
                thisCam.y -= yAdjust / 30f;
            }
        }
        GetComponent<Camera>().rect = thisCam;
        yield return new WaitForSeconds(0.1f);
        gyroCam.GetComponent<Camera>().rect = thisCam;
        yield return new WaitForSeconds(0.1f);
        magCam.GetComponent<Camera>().rect = thisCam;
        yield return new WaitForSeconds(0.1f);
        sciCam.rect = thisCam;
        yield return new WaitForSeconds(0.1f);
        webCam.rect = thisCam;
        yield return new WaitForSeconds(0.1f);
        geoCam2.rect = thisCam;
        yield return new WaitForSeconds(0.1f);
        nGyroCam.GetComponent<Camera>().rect = thisCam;
    }

    /// <summary>
    /// Clears the disableAudio preference five seconds after Audio mode is entered.
    /// </summary>
    IEnumerator TestAudio()
    {
        yield return new WaitForSeconds(5f);
        PlayerPrefs.SetInt("disableAudio", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Spawns the beep object when sound is on, and starts both top-light blinks whether sound is
    /// on or not.
    /// </summary>
    public void Beep()
    {
        if (soundOn)
        {
            Instantiate(beeps, Vector3.zero, Quaternion.identity);
        }
        StartCoroutine("FlashA");
        StartCoroutine("FlashB");
    }

    /// <summary>
    /// Three 0.1-second blinks, while FlashB runs alongside with two 0.23-second blinks. A new Beep
    /// starts fresh copies while earlier ones may still run, so their flag writes can interleave.
    /// </summary>
    IEnumerator FlashA()
    {
        topBlinkAOn = true;
        yield return new WaitForSeconds(0.1f);
        topBlinkAOn = false;
        yield return new WaitForSeconds(0.1f);
        topBlinkAOn = true;
        yield return new WaitForSeconds(0.1f);
        topBlinkAOn = false;
        yield return new WaitForSeconds(0.1f);
        topBlinkAOn = true;
        yield return new WaitForSeconds(0.1f);
        topBlinkAOn = false;
    }

    IEnumerator FlashB()
    {
        topBlinkBOn = true;
        yield return new WaitForSeconds(0.23f);
        topBlinkBOn = false;
        yield return new WaitForSeconds(0.23f);
        topBlinkBOn = true;
        yield return new WaitForSeconds(0.23f);
        topBlinkBOn = false;
    }

    /// <summary>
    /// Sets reviewOk five seconds after Audio mode is switched on. The coroutine is not stopped on
    /// a mode change, so it completes even if the user has left Audio by then.
    /// </summary>
    IEnumerator VerifyReviewOk()
    {
        yield return new WaitForSeconds(5f);
        PlayerPrefs.SetInt("reviewOk", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Waits for the end of the frame so ReadPixels copies the finished render into a screen-sized
    /// texture, which is then destroyed.
    /// </summary>
    IEnumerator Share()
    {
        yield return new WaitForEndOfFrame();

        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        tex.Apply();
        Destroy(tex);
    }

    #region RevMob Callbacks
    /// <summary>
    /// The RevMob listener callbacks from here on only log the event they receive.
    /// </summary>
    public void SessionIsStarted()
    {
        Debug.Log("Session started.");
    }

    public void SessionNotStarted(string revMobAdType)
    {
        Debug.Log("Session not started.");
    }

    public void AdDidReceive(string revMobAdType)
    {
        Debug.Log("Ad did receive.");
    }

    public void AdDidFail(string revMobAdType)
    {
        Debug.Log("Ad did fail.");
    }

    public void AdDisplayed(string revMobAdType)
    {
        Debug.Log("Ad displayed.");
    }

    public void UserClickedInTheAd(string revMobAdType)
    {
        Debug.Log("Ad clicked.");
    }

    public void UserClosedTheAd(string revMobAdType)
    {
        Debug.Log("Ad closed.");
    }


    public void RewardedVideoLoaded()
    {
        Debug.Log("RewardedVideoLoaded.");
    }

    public void RewardedVideoNotCompletelyLoaded()
    {
        Debug.Log("RewardedVideoNotCompletelyLoaded.");
    }

    public void RewardedVideoStarted()
    {
        Debug.Log("RewardedVideoStarted.");
    }

    public void RewardedVideoFinished()
    {
        Debug.Log("RewardedVideoFinished.");
    }

    public void RewardedVideoCompleted()
    {
        Debug.Log("RewardedVideoCompleted.");
    }

    public void RewardedPreRollDisplayed()
    {
        Debug.Log("RewardedPreRollDisplayed.");
    }

    public void VideoLoaded()
    {
        Debug.Log("VideoLoaded.");
    }

    public void VideoNotCompletelyLoaded()
    {
        Debug.Log("VideoNotCompletelyLoaded.");
    }

    public void VideoStarted()
    {
        Debug.Log("VideoStarted.");
    }

    public void VideoFinished()
    {
        Debug.Log("VideoFinished.");
    }
    #endregion
}
