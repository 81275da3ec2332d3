/*
 * Creates every object, component and asset the game's scripts reference, then fills the scripts'
 * public fields with them. Tex, Texs, Cube, Model and Cam are small factories used throughout, and
 * Skin builds the one GUISkin that Build hands to every guiSkin field. Build only creates and
 * assigns; Session.Begin calls it once, before Host.Load, so the fields are set when the scripts
 * first run. Its last steps switch off the cameras, wireframes and renderers of each mode but GPS.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Builds in code the scene Unity would load: the real classes on their objects, wired as their
    /// code expects, with simple meshes and blank textures named after their fields for the art.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Every texture is blank; only its name and size mark which art it replaces, 4 by 4 unless
        /// the caller asks otherwise, as readout[0] and overlay do.
        /// </summary>
        static Texture2D Tex(string name, int width = 4, int height = 4)
        {
            return new Texture2D(width, height) { name = name };
        }

        /// <summary>
        /// Names array entries by index, so Texs("blinky", 2) gives textures named blinky[0] and
        /// blinky[1].
        /// </summary>
        static Texture2D[] Texs(string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => Tex(name + "[" + i + "]")).ToArray();
        }

        static Mesh Cube()
        {
            Mesh m = new Mesh { name = "Cube" };
            // Corner i takes its x, y and z from bits 0, 1 and 2 of i, each minus 0.5, giving a
            // unit cube about the origin; for example i = 5 (binary 101) gives (0.5, -0.5, 0.5).
            m.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
            m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            return m;
        }

        /// <summary>
        /// Each model gets its own Cube mesh and its own Material named after the object, so
        /// changing one model's material leaves the others alone.
        /// </summary>
        static GameObject Model(string name)
        {
            GameObject g = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
            g.GetComponent<MeshFilter>().sharedMesh = Cube();
            g.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = name };
            return g;
        }

        /// <summary>
        /// Cameras sit five units back on z; the enabled flag lets a caller build a camera that
        /// renders only once something turns it on, as SciCamera, GeoCamera2 and AudioCamera are.
        /// </summary>
        static Camera Cam(string name, bool enabled)
        {
            Camera c = new GameObject(name, typeof(Camera)).GetComponent<Camera>();
            c.transform.position = new Vector3(0f, 0f, -5f);
            c.enabled = enabled;
            return c;
        }

        static GUISkin Skin()
        {
            // The file is looked up in Resources beside the program, not beside the session file;
            // if it is missing, ReadAllLines throws and Build stops before any object exists.
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "GUISkin.txt");
            GUISkin skin = new GUISkin { name = "GUISkin" };
            // Each line with exactly three space-separated words becomes a style of that name with
            // a fixed width and height, so "button 120 40" gives a 120 by 40 style; lines with
            // more or fewer words are skipped.
            skin.customStyles = File.ReadAllLines(path).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(p => p.Length == 3)
                .Select(p => new GUIStyle { name = p[0], fixedWidth = float.Parse(p[1]), fixedHeight = float.Parse(p[2]) }).ToArray();
            return skin;
        }

        public static void Build()
        {
            // The skin and line material are made once and shared: every guiSkin field below gets
            // this same GUISkin, and GeoRenderer, PlotPoints and VectorLines draw with the same
            // Material.
            GUISkin skin = Skin();
            Material lineMaterial = new Material(Shader.Find("Lines/Colored Blended")) { name = "lineMaterial" };

            // The main camera's object carries Main and the other game-wide scripts, so they all
            // share one GameObject and its AudioSource.
            GameObject mainCamera = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource));
            mainCamera.transform.position = new Vector3(0f, 0f, -3f);
            Main main = mainCamera.AddComponent<Main>();
            mainCamera.AddComponent<Setup>();
            NodeGUIScript node = mainCamera.AddComponent<NodeGUIScript>();
            Therm therm = mainCamera.AddComponent<Therm>();
            Weather weather = mainCamera.AddComponent<Weather>();
            PlotPoints plot = mainCamera.AddComponent<PlotPoints>();
            Utilities utilities = mainCamera.AddComponent<Utilities>();
            Correlate correlate = mainCamera.AddComponent<Correlate>();
            BakingContrast baking = mainCamera.AddComponent<BakingContrast>();
            mainCamera.AddComponent<UserControl>().orbitSpeed = new Vector2(0.2f, 0.2f);
            mainCamera.AddComponent<DetectLeaks>();
            mainCamera.AddComponent<DrawBlackGUI>().blackTex = Tex("blackTex");
            utilities.windowRect = new Rect(456f, 417f, 648f, 486f);

            // GPS globe: the marker, the earth with its wireframe and marker cross, the starfield.
            GameObject point = Model("Point");
            GameObject earth = Model("Earth");
            GeoRenderer geoRenderer = earth.AddComponent<GeoRenderer>();
            geoRenderer.lineMaterial = lineMaterial;
            Camera geoCam = Cam("GeoCamera", true);
            GameObject starfield = Model("Starfield");
            TextureScroll scroll = starfield.AddComponent<TextureScroll>();
            GameObject orbit = new GameObject("Orbit", typeof(LineRenderer));
            GameObject shade = Model("EarthShade");
            GameObject glow = Model("EarthGlow");

            plot.guiSkin = skin;
            plot.orbitSpeed = new Vector2(0.2f, 0.2f);
            plot.geoLCARS = Tex("geoLCARS");
            plot.geoCam = geoCam;
            plot.compassLCARS = Tex("compassLCARS");
            plot.compassLCARS_b = Tex("compassLCARS_b");
            plot.loadingAnimations = Texs("loadingAnimations", 4);
            plot.weatherScript = weather;
            plot.point = point;
            plot.mainScript = main;
            plot.lineMaterial = lineMaterial;

            // Gyro: the model and its point, each drawn as a wireframe while the mode is on.
            GameObject gyroCam = Cam("GyroCamera", true).gameObject;
            GameObject gyro = Model("Gyro");
            gyro.AddComponent<Gyro>();
            // The three WireframeRenderers get no lineMaterial, so their OnRenderObject draws
            // without calling SetPass.
            WireframeRenderer gyroWire = gyro.AddComponent<WireframeRenderer>();
            GameObject gyroPoint = Model("GyrPoint2");
            gyroPoint.transform.position = new Vector3(0f, 1f, 0f);
            gyroPoint.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            WireframeRenderer gyroPointWire = gyroPoint.AddComponent<WireframeRenderer>();

            // Magnetometer model.
            GameObject magCam = Cam("MagCamera", true).gameObject;
            GameObject mag = Model("Mag");
            WireframeRenderer magWire = mag.AddComponent<WireframeRenderer>();
            GameObject magSolid = Model("MagSolid");

            // Solar wind chart.
            Camera sciCam = Cam("SciCamera", false);
            // SciData and VectorLines go on the chart camera's object, as VectorLines draws in
            // OnPostRender, which Unity calls on scripts attached to the rendering camera.
            SciData sci = sciCam.gameObject.AddComponent<SciData>();
            VectorLines lines = sciCam.gameObject.AddComponent<VectorLines>();
            // VectorLines and SciData point at each other: SetCurrentLine on the lines calls
            // UpdateText on sci, and sci reaches the lines through vectorScript.
            lines.sciScript = sci;
            lines.lineMaterial = lineMaterial;
            sci.enabled = false;
            sci.solarSummaryTex = Tex("solarSummaryTex");
            sci.loadingAnimations = Texs("loadingAnimations", 4);
            sci.solarXrayTex = Tex("solarXrayTex");
            sci.overlay = Tex("overlay", 256, 256);
            sci.guiSkin = skin;
            sci.blackTex = Tex("blackTex");
            sci.utilityScript = utilities;
            sci.vectorScript = lines;
            sci.sizeScale = new Rect(0.05f, 0.15f, 0.9f, 0.7f);
            sci.sciCam = sciCam;

            // Earth data globe.
            Camera geoCam2 = Cam("GeoCamera2", false);
            GameObject geoEarth = Model("GeoEarth");
            GeoData geoData = geoCam2.gameObject.AddComponent<GeoData>();
            geoData.downloadData = true;
            geoData.maxFrames = 3;
            geoData.guiSkin = skin;
            // mat is the very Material that Model made for GeoEarth, so GeoData and the GeoEarth
            // renderer work on one object.
            geoData.mat = geoEarth.GetComponent<Renderer>().sharedMaterial;
            geoData.black = Tex("black");
            geoData.geoEarth = geoEarth.transform;

            // Camera mode, audio, node models and the rest of the cameras.
            Camera webCam = Cam("WebCamera", true);
            // The effects start off; Main finds them through perfNoise and perfVignette below,
            // arrays taken from webCam with GetComponentsInChildren, which includes the camera's
            // own object.
            webCam.gameObject.AddComponent<NoiseEffect>().enabled = false;
            webCam.gameObject.AddComponent<Vignetting>().enabled = false;
            GameObject camScreen = Model("CamScreen");
            // WebCam goes on the screen model, since SwitchCam puts the camera texture on the
            // renderer of its own object; main.camTex gets that same renderer.
            WebCam camScript = camScreen.AddComponent<WebCam>();
            camScript.barTex = Tex("barTex");
            Camera audCamera = Cam("AudioCamera", false);
            audCamera.gameObject.AddComponent<CamScreenAdjust>();
            GameObject nGyroCam = Cam("NodeGyroCamera", true).gameObject;
            GameObject nGyroPlane = Model("NodeGyroPlane");
            GameObject nGyroObject = Model("NodeGyroObject");
            GameObject munsell = Model("Munsell");
            GameObject bakingObj = Model("BakingContrast");
            GameObject background = new GameObject("BackgroundAudio", typeof(AudioSource));
            GameObject beep = new GameObject("Beep", typeof(AudioSource));
            GameObject atlas = new GameObject("Atlas");
            atlas.AddComponent<StitchPixels>().textures = Texs("textures", 3);
            atlas.AddComponent<RenderTexture1>();

            weather.guiSkin = skin;
            weather.weatherLCARS = Texs("weatherLCARS", 2);
            weather.weatherIcons = Texs("weatherIcons", 25);
            node.correlateScript = correlate;
            node.bakingContrast = baking;
            // The Munsell table comes from Resources beside the program, read whole into a
            // TextAsset; a missing file throws here, after most objects exist.
            correlate.munsellTable = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "MunsellTable.txt"))) { name = "MunsellTable" };

            main.rendTex = new RenderTexture { name = "rendTex" };
            main.blinky = Texs("blinky", 2);
            main.backgroundAudio = background.GetComponent<AudioSource>();
            main.beeps = beep;
            main.openSoundTri = new GameObject("OpenSoundTri");
            main.devClip1 = new GameObject("DevClip1");
            main.devClip2 = new GameObject("DevClip2");
            main.devClip3 = new GameObject("DevClip3");
            main.perfNoise = webCam.GetComponentsInChildren<NoiseEffect>();
            main.perfVignette = webCam.GetComponentsInChildren<Vignetting>();
            main.guiSkin = skin;
            main.audCamera = audCamera;
            main.gyroPoint = gyroPoint.transform;
            main.solarLineScript = lines;
            main.thermScript = therm;
            main.nodeScript = node;
            main.camScript = camScript;
            main.starfieldScroll = scroll;
            main.plotPoints = plot;
            main.gpsObj = glow.GetComponent<Renderer>();
            main.camTex = camScreen.GetComponent<Renderer>();
            main.magObj = new[] { mag.GetComponent<Renderer>() };
            main.magCam = magCam;
            main.magRenderer = magWire;
            main.magRenderer2 = magSolid.GetComponent<Renderer>();
            main.gyroCam = gyroCam;
            main.gyroRenderer = gyroWire;
            main.gyroRenderer2 = gyro.GetComponent<Renderer>();
            main.gyroPointRenderer = gyroPointWire;
            main.gyroPointRenderer2 = gyroPoint.GetComponent<Renderer>();
            main.geoCam = geoCam.gameObject;
            main.geoRenderer = orbit.GetComponent<LineRenderer>();
            main.geoRenderer2 = geoRenderer;
            main.geoRenderer3 = shade.GetComponent<Renderer>();
            main.nGyroObject = nGyroObject;
            main.webCam = webCam;
            main.sciCam = sciCam;
            main.sciScript = sci;
            main.geoCam2 = geoCam2;
            main.geo2Renderer = geoEarth.GetComponent<Renderer>();
            main.geoScript = geoData;
            main.weatherScript = weather;
            main.gpsStarfield = starfield.GetComponent<Renderer>();
            main.munsellObj = munsell;
            main.bakingContrastObj = bakingObj;
            main.nGyroCam = nGyroCam;
            main.nGyroPlane = nGyroPlane;
            main.correlateScript = correlate;
            main.bakingContrastScript = baking;
            main.readout = new[] { Tex("readout[0]", 40, 200) };
            main.storeUI = Texs("storeUI", 3);
            main.helpBack = Texs("helpBack", 2);
            main.geoLCARS = Texs("geoLCARS", 4);
            main.triBacks = Texs("triBacks", 5);
            main.nodeTriBacks = Texs("nodeTriBacks", 2);
            // Any public Texture2D field of Main still null after the assignments above gets a
            // blank texture named after the field, so this must come after them; array fields do
            // not match the type test and are all set by hand above.
            foreach (var f in typeof(Main).GetFields().Where(f => f.FieldType == typeof(Texture2D) && f.GetValue(main) == null))
            {
                f.SetValue(main, Tex(f.Name));
            }

            // The scene starts in GPS mode: the other modes' objects and wireframes are off.
            foreach (GameObject g in new[] { gyroCam, magCam, nGyroCam, nGyroPlane, nGyroObject, munsell, bakingObj })
            {
                g.SetActive(false);
            }
            // The wireframes go off before the renderers, so if a wireframe's OnDisable runs and
            // turns its hidden renderers back on, the next loop still leaves them off.
            foreach (Behaviour b in new Behaviour[] { gyroWire, gyroPointWire, magWire, geoCam2 })
            {
                b.enabled = false;
            }
            // Besides the gyro and magnetometer models, the camera screen and the GeoEarth globe
            // start hidden.
            foreach (Renderer r in new[] { main.gyroRenderer2, main.gyroPointRenderer2, main.magObj[0], main.magRenderer2, main.camTex, main.geo2Renderer })
            {
                r.enabled = false;
            }
        }
    }
}
