/*
 * Tests the screens that fetch data by serving fixture files from a local FileServer whose folders
 * mirror host and path, then pointing the session's www line at it. Serve lets a test fill the
 * root, starts the server and returns the www line. Put writes one fixture, AceList and Neo
 * generate content, and Data reads binary fixtures copied beside the test assembly. Tests cover
 * the solar wind chart, the geo data uplink, and Earth and Mars weather, including a comma-decimal
 * locale, a missing network, a stopped server and a missing dataset.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Services;
using Xunit;

namespace Tests
{
    public class WebTests
    {
        static byte[] Data(string name)
        {
            return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", name));
        }

        /// <summary>
        /// Files are written before the server starts, so every fixture exists at the first
        /// request. The caller must stop the returned server. The line ends in a newline so it can
        /// prefix a script; callers that append a path trim it first.
        /// </summary>
        static string Serve(Play play, Action<string> files, out FileServer server)
        {
            string root = Path.Combine(play.Folder, "web");
            files(root);
            server = FileServer.Start(root, 0);
            return "www http://127.0.0.1:" + server.Port + "\n";
        }

        /// <summary>
        /// The path is relative to root and may contain folders, which are created first.
        /// </summary>
        static void Put(string root, string path, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, path)));
            File.WriteAllBytes(Path.Combine(root, path), data);
        }

        /// <summary>
        /// Writes 18 header lines, 24 hourly rows per day for days 1 to days of the current month,
        /// and 18 footer lines. Day d has density 4+2d, speed 400+50d and temperature
        /// 100000+20000d, so three days peak at 10, 550 and 160000, and two days peak at 8.
        /// </summary>
        static string AceList(int days = 3)
        {
            DateTime now = DateTime.Now;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 18; i++)
            {
                sb.Append("# header\n");
            }
            for (int day = 1; day <= days; day++)
            {
                for (int h = 0; h < 24; h++)
                {
                    sb.AppendFormat("{0} {1:00} {2:00}  {3:00}00   60000  0  0  {4}.0  {5}.0  {6}.0\n", now.Year, now.Month, day, h, 4 + day * 2, 400 + day * 50, 100000 + day * 20000);
                }
            }
            for (int i = 0; i < 18; i++)
            {
                sb.Append("# footer\n");
            }
            // The trailing newline is trimmed, so the text ends on the last footer line.
            return sb.ToString().TrimEnd('\n');
        }

        [Fact]
        public void SolarWindChartsTheAceListAndCyclesLines()
        {
            Play play = new Play().File("prefs.txt", "boughtAll=1\n");
            string www = Serve(play, root =>
            {
                // The list is named for the current year and month, the same month its rows carry.
                Put(root, "ftp.swpc.noaa.gov/pub/lists/ace2/" + DateTime.Now.ToString("yyyyMM") + "_ace_swepam_1h.txt", Encoding.ASCII.GetBytes(AceList()));
                Put(root, "sdo.gsfc.nasa.gov/assets/img/latest/latest_256_0211.jpg", Data("sun.png"));
            }, out FileServer server);
            // The first show captures the density chart. Each tap at 55 1040 then moves on: speed,
            // temperature, and a summary page with the sun image.
            play.Run(www + "wait 0.3\ntap 14 473\nwait 1.5\nshow\ntap 55 1040\nshow\ntap 55 1040\nshow\ntap 55 1040\nshow\n");
            server.Stop();
            Assert.True(play.Has("label \"PROTON DENSITY\" SolarReadout", 0));
            // The axis labels step down by 2 every 110 pixels from the peak density of 10.
            Assert.True(play.Has("label \"10\" SolarReadoutC 866 474", 0));
            Assert.True(play.Has("label \"8\" SolarReadoutC 866 584", 0));
            Assert.True(play.Has("label \"6\" SolarReadoutC 866 694", 0));
            // Apart from the axis labels, whose x coordinates start with 8, exactly three
            // SolarReadoutC labels must be drawn.
            Assert.Equal(3, play.Shown(0).Count(l => l.Contains("SolarReadoutC 8") == false && l.Contains("SolarReadoutC")));
            // A count above 100 needs most of the 72 hourly rows plotted.
            Assert.True(play.LineVertices(0) > 100);
            Assert.True(play.Has("label \"550\" SolarReadoutC 866 474", 1));
            Assert.True(play.Has("label \"160k\" SolarReadoutC 866 474", 2));
            Assert.True(play.Has("texture 256x256 481 439 332 332", 3));
            Assert.True(play.Has("label \"DENSITY: 10 p/cc\" SolarReadoutD", 3));
            Assert.True(play.Has("label \"ION TEMP: 160k K\" SolarReadoutD", 3));
            play.NoException();
        }

        [Fact]
        public void SolarWindReloadsOnReturnInACommaLocale()
        {
            Play play = new Play().File("prefs.txt", "boughtAll=1\n");
            // The German locale writes decimals with a comma, so parsing the list must not depend
            // on the culture.
            play.Locale = "de_DE.UTF-8";
            string list = "/ftp.swpc.noaa.gov/pub/lists/ace2/" + DateTime.Now.ToString("yyyyMM") + "_ace_swepam_1h.txt";
            string www = Serve(play, root =>
            {
                // Prefixes a and b hold three-day and two-day lists; the script switches between
                // them by appending /a or /b to the trimmed www line.
                Put(root, "a" + list, Encoding.ASCII.GetBytes(AceList()));
                Put(root, "b" + list, Encoding.ASCII.GetBytes(AceList(2)));
            }, out FileServer server).TrimEnd('\n');
            // The tap at 14 299 leaves the solar page, and returning must reload from /b.
            play.Run(www + "/a\nwait 0.3\ntap 14 473\nwait 1.5\nshow\ntap 14 299\n" + www + "/b\ntap 14 473\nwait 1.5\nshow\n");
            server.Stop();
            Assert.True(play.Has("label \"10\" SolarReadoutC 866 474", 0));
            // The counts follow the rows: 72 rows give 140 vertices and 48 give 92, so the reload
            // must replace the old points and not add to them.
            Assert.Equal(140, play.LineVertices(0));
            Assert.True(play.Has("label \"8\" SolarReadoutC 866 474", 1));
            Assert.Equal(92, play.LineVertices(1));
            play.NoException();
        }

        [Fact]
        public void SolarWindWithoutNetworkSaysSo()
        {
            Play play = new Play().File("prefs.txt", "boughtAll=1\n");
            // No www line is given, so the fetch fails, and the failure must be reported with the
            // loading animation ended.
            play.Run("wait 0.3\ntap 14 473\nwait 0.5\nshow\n");
            Assert.Contains("Could not connect to ACE Solar Satellite.", play.Output);
            Assert.False(play.Has("texture loadingAnimations"), "the loading animation ends");
            play.NoException();
        }

        // The four NEO datasets' pages, with so many frames each; 0 leaves that page out.
        static void Neo(string root, params int[] frames)
        {
            string[] sets = { "MOD11C1_M_LSTDA", "MYD28M", "MOD13A2_M_NDVI", "MY1DMM_CHLORA" };
            // Ids start at 101 and keep rising across all sets, so each frame has its own
            // RenderData file.
            int id = 100;
            for (int s = 0; s < sets.Length; s++)
            {
                StringBuilder page = new StringBuilder();
                for (int i = 0; i < frames[s]; i++)
                {
                    id++;
                    // The month is i % 3 + 1, so frames run January to March, and the end day is 2
                    // followed by the set index: 20 for the first set, 21 for the second.
                    page.AppendFormat("<a onclick=\"addSceneImage({0})\">{1}</a> from 2026-0{2}-01 to <strong>2026-0{2}-2{3} </strong>\n", id, sets[s], i % 3 + 1, s);
                    Put(root, "neo.sci.gsfc.nasa.gov/RenderData?si=" + id + "&cs=rgb&format=PNG&width=512&height=256", Data("frame.png"));
                }
                // A page is written only when it has frames, so 0 leaves its search URL
                // unanswered.
                if (frames[s] > 0)
                {
                    Put(root, "neo.sci.gsfc.nasa.gov/Search.html?datasetId=" + sets[s], Encoding.ASCII.GetBytes(page.ToString()));
                }
            }
        }

        [Fact]
        public void GeoDataLoadsFourDatasetsAndAnimatesThem()
        {
            Play play = new Play().File("prefs.txt", "boughtAll=1\n");
            // The second set gets 20 frames, so it is still loading when the first set is done.
            string www = Serve(play, root => Neo(root, 3, 20, 3, 3), out FileServer server);
            play.Run(www + "tap 757 1128\nwait 0.6\nshow\nwait 4.2\nshow\nwait 5.2\nshow\ntap 55 1040\nwait 0.3\nshow\n");
            server.Stop();
            Assert.Matches("label \"GEO DATA UPLINK\\\\n[0-9.]+% COMPLETE\" GeoStyle", string.Join("\n", play.Shown(0)));
            Assert.True(play.Has("label \"GEO DATA UPLINK", 1), "the sea frames are still loading");
            // The first set's frames end on day 20, so its date label reads 20.
            Assert.Matches("label \"2026\\\\n0[1-3]\\\\n20\" GeoStyle2 1008 597", string.Join("\n", play.Shown(2)));
            Assert.Contains("texture 8x4", play.Shown(2).First(l => l.StartsWith("object GeoEarth")));
            // The tap at 55 1040 moves to the second set, whose end day is 21.
            Assert.True(play.Has("texture geoLCARS[1]", 3));
            Assert.Matches("label \"2026\\\\n0[1-3]\\\\n21\" GeoStyle2", string.Join("\n", play.Shown(3)));
            play.NoException();
        }

        [Fact]
        public void GeoDataTimesOutWhenTheServerDoesNotAnswer()
        {
            Play play = new Play().File("prefs.txt", "boughtAll=1\n");
            string www = Serve(play, root => Directory.CreateDirectory(root), out FileServer server);
            // The server is stopped before the run, so no request is answered: progress stays at
            // 0% and the error label appears.
            server.Stop();
            play.Run(www + "tap 757 1128\nwait 1.5\nshow\n");
            Assert.True(play.Has("label \"GEO DATA UPLINK\\n0% COMPLETE\" GeoStyle"));
            Assert.True(play.Has("label \"IF YOU'RE SEEING THIS,"));

            Play noSea = new Play().File("prefs.txt", "boughtAll=1\n");
            // The second set has no frames and so no search page, and moving to it must show the
            // error label.
            www = Serve(noSea, root => Neo(root, 3, 0, 3, 3), out server);
            noSea.Run(www + "tap 757 1128\nwait 4.5\ntap 55 1040\nwait 0.3\nshow\n");
            server.Stop();
            Assert.True(noSea.Has("label \"IF YOU'RE SEEING THIS,"));
            noSea.NoException();
        }

        /// <summary>
        /// Returns a fixed current-weather body: 293.15 K is 20 C or 68 F, and wind of 4.1 m/s is
        /// about 9 MPH or 15 KMPH, as the assertions expect.
        /// </summary>
        static string Weather(string country)
        {
            return "{\"weather\":[{\"id\":800}],\"main\":{\"temp\":293.15,\"pressure\":1013,\"humidity\":53},\"wind\":{\"speed\":4.1},"
                + "\"clouds\":{\"all\":1},\"rain\":{\"3h\":1.5},\"sys\":{\"country\":\"" + country + "\"}}";
        }

        [Fact]
        public void EarthWeatherUsesTheCountrysUnits()
        {
            foreach (string country in new[] { "US", "FR" })
            {
                Play play = new Play().File("prefs.txt", "boughtAll=1\n");
                string www = Serve(play, root => Put(root, "api.openweathermap.org/data/2.5/weather", Encoding.ASCII.GetBytes(Weather(country))), out FileServer server);
                // A location is set first, and 3.5 seconds pass before the weather page opens.
                play.Run(www + "location 40.7 -74.0 10\nwait 3.5\ntap 14 299\nshow\n");
                server.Stop();
                int hour = DateTime.Now.Hour;
                // The icon index is 0 from 08:00 to 18:59 and 1 otherwise.
                Assert.True(play.Has("texture weatherIcons[" + (hour > 7 && hour < 19 ? 0 : 1) + "] 530 500 175 120"));
                Assert.True(play.Has(country == "US" ? "label \"68 F\" WeatherStyleLarge" : "label \"20 C\" WeatherStyleLarge"));
                Assert.True(play.Has(country == "US" ? "label \"9 MPH  \"" : "label \"15 KMPH  \""));
                Assert.True(play.Has("label \"1.5 mm\" WeatherStyleLeft"));
                Assert.True(play.Has("label \"1013 hPa\" WeatherStyle"));
                play.NoException();
            }
        }

        [Fact]
        public void MarsWeatherShowsTheRemsReport()
        {
            Play play = new Play().File("prefs.txt", "boughtAll=1\n");
            play.Locale = "de_DE.UTF-8";
            string report = "<weather_report><sol>1234</sol><magnitudes><min_temp>-81</min_temp><max_temp>-12</max_temp><pressure>845.5</pressure>"
                + "<abs_humidity>--</abs_humidity><wind_speed>null</wind_speed><atmo_opacity>Cloudy</atmo_opacity></magnitudes></weather_report>";
            string www = Serve(play, root => Put(root, "cab.inta-csic.es/rems/rems_weather.xml", Encoding.ASCII.GetBytes(report)), out FileServer server);
            play.Run(www + "wait 0.5\ntap 14 299\ntap 55 1040\nshow\n");
            server.Stop();
            Assert.True(play.Has("texture weatherLCARS[1]"));
            Assert.True(play.Has("texture weatherIcons[15]"));
            Assert.Matches("label \"-[0-9]+ C\" WeatherStyleLarge", string.Join("\n", play.Shown()));
            // The report's null wind speed must show as N/A, and its -- humidity as 0%.
            Assert.True(play.Has("label \"N/A KMPH \""));
            Assert.True(play.Has("label \"0%\" WeatherStyle"));
            Assert.True(play.Has("label \"8,45 hPa\" WeatherStyle"), "the report's decimal point is read in a comma locale");
            // The time label depends on the clock, so only its pattern is checked.
            Assert.Matches("label \"[0-2][0-9]:[0-5][0-9]:[0-5][0-9]\" WeatherStyleLeft", string.Join("\n", play.Shown()));
        }
    }
}
