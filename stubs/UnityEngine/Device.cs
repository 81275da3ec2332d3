// Stand-in for the Unity engine's device side: Input (touches, keys, sensors, location) from the
// session file, Screen, Application, SystemInfo read from this machine, PlayerPrefs in a file,
// Time and Debug.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None = 0,
        Space = 32,
        B = 98,
        Escape = 27,
        Menu = 319
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown
    }

    public enum LocationServiceStatus
    {
        Stopped,
        Initializing,
        Running,
        Failed
    }

    public struct LocationInfo
    {
        public float latitude;
        public float longitude;
        public float altitude;
    }

    public class LocationService
    {
        internal bool userEnabled;
        internal LocationInfo fix;
        float runningAt = -1f;

        public bool isEnabledByUser { get { return userEnabled; } }
        public LocationInfo lastData { get { return fix; } }

        public LocationServiceStatus status
        {
            get
            {
                if (runningAt < 0f || !userEnabled)
                {
                    return LocationServiceStatus.Stopped;
                }
                return Host.Now < runningAt ? LocationServiceStatus.Initializing : LocationServiceStatus.Running;
            }
        }

        public void Start()
        {
            if (userEnabled && runningAt < 0f)
            {
                runningAt = Host.Now + 1f;
            }
        }

        public void Stop()
        {
            runningAt = -1f;
        }
    }

    public class Compass
    {
        public bool enabled;
        public Vector3 rawVector { get; internal set; }
        public float magneticHeading { get; internal set; }
    }

    public class Gyroscope
    {
        bool requested;
        internal bool reported;

        public Quaternion attitude { get; internal set; }

        public bool enabled
        {
            get { return requested && reported; }
            set { requested = value; }
        }
    }

    public static class Input
    {
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static float scroll;

        public static Vector3 acceleration { get; internal set; }
        public static Compass compass { get; } = new Compass();
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static LocationService location { get; } = new LocationService();
        public static DeviceOrientation deviceOrientation { get; internal set; } = DeviceOrientation.Portrait;
        public static bool compensateSensors { get; set; }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            // Any axis name other than the scroll wheel reads 0 in this stub, unlike Unity, which
            // reports the Input Manager's axes and throws for a name it does not define.
            return axisName == "Mouse ScrollWheel" ? scroll : 0f;
        }

        internal static void Drag(Vector2 delta)
        {
            touchList.Add(new Touch { deltaPosition = delta, phase = TouchPhase.Moved });
        }

        internal static void KeyDown(KeyCode key)
        {
            down.Add(key);
        }

        internal static void Scroll(float value)
        {
            scroll = value;
        }

        internal static void EndFrame()
        {
            touchList.Clear();
            up.Clear();
            // Each key pressed in a frame reads as released in the very next frame here, since up
            // is filled from down; Unity reports GetKeyUp only in the frame the key is really let
            // go.
            up.UnionWith(down);
            down.Clear();
            scroll = 0f;
        }
    }

    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1200;
        public static int height { get; internal set; } = 1800;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.IPhonePlayer;
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Host.quit = true;
        }

        public static void OpenURL(string url)
        {
            // The URL is only logged in this stub, whereas Unity hands it to the system to open.
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class SystemInfo
    {
        static string Read(string path, string fallback)
        {
            return File.Exists(path) ? File.ReadAllText(path).Trim() : fallback;
        }

        static string CpuInfo(string key)
        {
            string line = File.Exists("/proc/cpuinfo") ? File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith(key)) : null;
            return line == null ? RuntimeInformation.ProcessArchitecture.ToString() : line.Substring(line.IndexOf(':') + 1).Trim();
        }

        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string deviceUniqueIdentifier { get { return Read("/etc/machine-id", Environment.MachineName); } }
        public static string deviceModel { get { return Read("/sys/devices/virtual/dmi/id/product_name", RuntimeInformation.OSArchitecture.ToString()); } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string processorType { get { return CpuInfo("model name"); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        // This machine has no graphics device; Unity reports a null device then.
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
        public static int graphicsMemorySize { get { return 0; } }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string file;

        internal static void Load(string path)
        {
            file = path;
            values.Clear();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path).Where(l => l.Contains('=')))
                {
                    values[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
        }

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public static void Save()
        {
            if (file != null)
            {
                File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
            }
        }
    }

    public static class Time
    {
        static float last = -1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }

        internal static void Tick()
        {
            float now = Host.Now;
            // deltaTime is the raw gap between two ticks with no upper bound here, unlike Unity,
            // which clamps it to Time.maximumDeltaTime.
            deltaTime = last < 0f ? 1f / 60f : now - last;
            last = now;
            time = now;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
        }
    }
}
