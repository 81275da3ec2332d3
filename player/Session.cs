/*
 * Run cuts each line at its first #, splits it into words and passes them to Command. Setting
 * commands only store values; any other command first calls Begin, which builds the scene and
 * loads the game's scripts into Host on its first call only. Run calls Begin again at the end so a
 * file of settings alone still starts the game, then calls Host.Quit. Settings written after the
 * first frame-running command reach a game that is already running.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Reads a session file, one command a line (# starts a comment), and plays it on the engine
    /// stand-in: device settings and sensor readings, then taps, keys and waits frame by frame.
    /// </summary>
    public static class Session
    {
        /// <summary>
        /// Directory of the session file; prefs and mic paths in the file are relative to it.
        /// </summary>
        static string folder;
        /// <summary>
        /// Set by the first Begin so the scene is built and the scripts loaded once.
        /// </summary>
        static bool started;

        static float F(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        static string PathOf(string s)
        {
            return Path.Combine(folder, s);
        }

        public static void Run(string path)
        {
            folder = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (string raw in File.ReadAllLines(path))
            {
                // A # cuts the line even inside quotes.
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                List<string> p = new List<string>();
                // Each match is either a double-quoted span, kept without its quotes, or a run of
                // non-space characters, so node "Node A" x gives node, Node A and x.
                foreach (Match m in Regex.Matches(line, "\"([^\"]*)\"|(\\S+)"))
                {
                    p.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
                }
                Command(p.ToArray(), line);
                // quit stops the reading of further lines; the Begin below then does nothing, as
                // the quit command already started the game.
                if (Host.quit)
                {
                    break;
                }
            }
            Begin();
            Host.Quit();
        }

        static void Begin()
        {
            if (!started)
            {
                started = true;
                Scene.Build();
                // Build runs first so every object and field exists when Host loads the game's
                // scripts from Main's assembly.
                Host.Load(typeof(Main).Assembly);
            }
        }

        static string V(Vector3 v)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F3}, {1:F3}, {2:F3})", v.x, v.y, v.z);
        }

        // What a person would see of the 3D scene: the cameras that render, and the objects with a
        // renderer, where they are, which way they turn and what texture they show.
        static void ShowScene()
        {
            Console.WriteLine("screen " + Screen.orientation);
            // Only active objects are listed; one object can give a camera, an object and an audio
            // line.
            foreach (GameObject g in GameObject.list.Where(g => g.activeInHierarchy))
            {
                Camera c = g.GetComponent<Camera>();
                if (c != null)
                {
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera {0} {1} fov {2:F2} rect {3}", g.name, c.enabled ? "on" : "off", c.fieldOfView, c.rect));
                }
                Renderer r = g.GetComponent<Renderer>();
                if (r != null)
                {
                    Quaternion q = g.transform.rotation;
                    Texture t = r.material.mainTexture;
                    // A camera texture prints whether it plays; any other texture is described by
                    // GUI.Describe.
                    WebCamTexture cam = t as WebCamTexture;
                    Console.WriteLine("object " + g.name + (r.enabled ? " on" : " off") + " position " + V(g.transform.position)
                        + string.Format(CultureInfo.InvariantCulture, " rotation ({0:F3}, {1:F3}, {2:F3}, {3:F3})", q.x, q.y, q.z, q.w)
                        + (t == null ? "" : " texture " + (cam != null ? (cam.isPlaying ? "camera playing" : "camera stopped") : GUI.Describe(t))));
                }
                AudioSource a = g.GetComponent<AudioSource>();
                if (a != null && a.mute)
                {
                    Console.WriteLine("audio " + g.name + " muted");
                }
            }
        }

        static void Command(string[] p, string line)
        {
            // Settings return before Begin, so they never start the game; all other words fall
            // through to Begin and the second switch. A line with too few words throws on its
            // missing index.
            switch (p[0])
            {
                case "screen":
                    Screen.width = int.Parse(p[1]);
                    Screen.height = int.Parse(p[2]);
                    return;
                case "platform":
                    Application.platform = Enum.Parse<RuntimePlatform>(p[1]);
                    return;
                case "prefs":
                    PlayerPrefs.Load(PathOf(p[1]));
                    return;
                case "www":
                    WWW.baseUrl = p[1];
                    return;
                case "reachability":
                    // Any word but none means reachable over a local network.
                    Application.internetReachability = p[1] == "none" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    return;
                case "billing":
                    IAP.billingReachable = p[1] != "none";
                    return;
                case "price":
                    // The price is the rest of the raw line after the product word, so spaces
                    // survive: in price coins $0.99, IndexOf finds coins at 6, just past price and
                    // its space, and the text after it trims to $0.99.
                    IAP.prices[p[1]] = line.Substring(line.IndexOf(p[1], 6, StringComparison.Ordinal) + p[1].Length).Trim();
                    return;
                case "location":
                    // off disables the location service and keeps the last fix; any other first
                    // word is taken as latitude, followed by longitude and altitude.
                    Input.location.userEnabled = p[1] != "off";
                    if (p[1] != "off")
                    {
                        Input.location.fix = new LocationInfo { latitude = F(p[1]), longitude = F(p[2]), altitude = F(p[3]) };
                    }
                    return;
                case "accel":
                    Input.acceleration = new Vector3(F(p[1]), F(p[2]), F(p[3]));
                    return;
                case "compass":
                    Input.compass.rawVector = new Vector3(F(p[1]), F(p[2]), F(p[3]));
                    Input.compass.magneticHeading = F(p[4]);
                    return;
                case "gyro":
                    Input.gyro.attitude = new Quaternion(F(p[1]), F(p[2]), F(p[3]), F(p[4]));
                    Input.gyro.reported = true;
                    return;
                case "orientation":
                    Input.deviceOrientation = Enum.Parse<DeviceOrientation>(p[1]);
                    return;
                case "mic":
                    Microphone.wavPath = PathOf(p[1]);
                    return;
                case "node":
                    // Everything after the node name is rejoined with single spaces, so quotes and
                    // repeated spaces are lost.
                    Host.SetNode(p[1], p.Length > 2 ? string.Join(" ", p, 2, p.Length - 2) : "");
                    return;
            }
            Begin();
            switch (p[0])
            {
                case "tap":
                    GUI.Aim(new Vector2(F(p[1]), F(p[2])));
                    Host.Frame();
                    Host.Frame();
                    break;
                case "hold":
                    float end = Time.time + F(p[3]);
                    // Each pass sets the held point again and runs Host.RunFor(0f), until game
                    // time reaches the end or the game quits; the hold is cleared afterwards.
                    while (Time.time < end && !Host.quit)
                    {
                        GUI.hold = new Vector2(F(p[1]), F(p[2]));
                        Host.RunFor(0f);
                    }
                    GUI.hold = null;
                    break;
                case "drag":
                    Input.Drag(new Vector2(F(p[1]), F(p[2])));
                    Host.Frame();
                    break;
                case "key":
                    // The word must be a KeyCode name; Enum.Parse throws on any other.
                    Input.KeyDown(Enum.Parse<KeyCode>(p[1]));
                    Host.Frame();
                    Host.Frame();
                    break;
                case "scroll":
                    Input.Scroll(F(p[1]));
                    Host.Frame();
                    break;
                case "send":
                    Host.UnitySendMessage(p[1], p[2], p.Length > 3 ? p[3] : "");
                    Host.Frame();
                    break;
                case "wait":
                    Host.RunFor(F(p[1]));
                    break;
                case "show":
                    Console.WriteLine("--- show, frame " + Host.frames);
                    foreach (string d in GUI.drawn)
                    {
                        Console.WriteLine(d);
                    }
                    ShowScene();
                    break;
                case "quit":
                    Host.quit = true;
                    break;
                default:
                    // Unknown words are printed and skipped, though Begin has already run for
                    // them.
                    Console.WriteLine("unknown session command: " + line);
                    break;
            }
        }
    }
}
