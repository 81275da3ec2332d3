/*
 * Test harness: each Play owns a fresh temp folder, writes files such as prefs into it, runs the
 * built player there on a session script and keeps its standard output, which Shows cuts into the
 * frame dumps printed at each show. Repeated Run calls reuse the folder, so prefs the player wrote
 * carry over.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the player on a session in a folder of its own and returns what it printed.
    /// </summary>
    public class Play
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("session").FullName;
        public string Output = "";
        public string Locale;

        static readonly DirectoryInfo output = new DirectoryInfo(AppContext.BaseDirectory);
        /// <summary>
        /// From &lt;tests&gt;/bin/&lt;config&gt;/&lt;framework&gt;, four Parent steps reach the
        /// folder that holds tests, and the player is taken from player/bin under the same config
        /// and framework.
        /// </summary>
        static readonly string player = Path.Combine(output.Parent.Parent.Parent.Parent.FullName, "player", "bin", output.Parent.Name, output.Name, "Player.dll");

        public Play File(string name, string text)
        {
            System.IO.File.WriteAllText(Path.Combine(Folder, name), text);
            return this;
        }

        public Play File(string name, byte[] data)
        {
            System.IO.File.WriteAllBytes(Path.Combine(Folder, name), data);
            return this;
        }

        public string Run(string session)
        {
            // Sessions start with a 1200 × 1800 screen and prefs.txt; later session lines can set
            // the screen again.
            File("session.txt", "screen 1200 1800\nprefs prefs.txt\n" + session);
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + player + "\" session.txt")
            {
                WorkingDirectory = Folder,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            if (Locale != null)
            {
                start.Environment["LC_ALL"] = Locale;
            }
            using (Process p = Process.Start(start))
            {
                string errors = p.StandardError.ReadToEndAsync().Result;
                Output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, errors + Output);
            }
            return Output;
        }

        /// <summary>The lines of the n-th `show` (0 first, -1 last).</summary>
        public string[] Shows
        {
            get { return Regex.Split(Output, "--- show, frame \\d+\n").Skip(1).ToArray(); }
        }

        public string[] Shown(int n = -1)
        {
            string[] shows = Shows;
            // Lines from the first one starting with --- onward, such as later headers, are left
            // out of the dump.
            return shows[n < 0 ? shows.Length + n : n].Split('\n').TakeWhile(l => !l.StartsWith("---")).ToArray();
        }

        public int LineVertices(int n = -1)
        {
            // 17 is the length of "gl line vertices "; a dump without that line throws.
            return int.Parse(Shown(n).First(l => l.StartsWith("gl line vertices ")).Substring(17));
        }

        public bool Has(string line, int n = -1)
        {
            return Shown(n).Any(l => l.StartsWith(line));
        }

        public string Prefs
        {
            get { return System.IO.File.ReadAllText(Path.Combine(Folder, "prefs.txt")); }
        }

        public void NoException()
        {
            Assert.DoesNotMatch("Exception|Error:", Output);
        }
    }
}
