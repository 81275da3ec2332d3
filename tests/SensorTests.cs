/*
 * Runs the player in its non-node modes with simulated sensors: `location`, `compass`, `accel` and
 * `gyro` lines set readings, while `drag`, `tap` and `scroll` stand for input, and assertions read
 * the frame dump printed at each `show`. Most tests start from empty prefs, so paid modes stay
 * locked unless a test writes prefs first.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class SensorTests
    {
        /// <summary>
        /// First throws when no line of that dump starts with the prefix, so a missing object fails
        /// the test there.
        /// </summary>
        static string Line(Play play, string start, int n = -1)
        {
            return play.Shown(n).First(l => l.StartsWith(start));
        }

        [Fact]
        public void GpsFixShowsReadoutAndMarkerAndDragTurnsGlobe()
        {
            Play play = new Play();
            play.Run("location 48.8566 2.3522 35\nwait 2.5\nshow\ndrag 200 0\nshow\n");
            // The readout lists longitude, latitude and altitude, separated by escaped newlines
            // inside the printed label.
            Assert.True(play.Has("label \"2.3522\\n48.8566\\n35\" GlobeReadout", 0));
            Assert.True(play.Has("label \"ON\" GpsReadout", 0));
            // sin(48.8566 degrees): the marker sits on the unit globe at Paris's latitude.
            Assert.Contains("position (", Line(play, "object Point", 0));
            Assert.Matches("object Point on position \\([0-9.-]+, 0\\.753, ", Line(play, "object Point", 0));
            // Comparing only what follows rotation checks that the drag turned the Earth itself.
            Assert.NotEqual(Line(play, "object Earth", 0).Split("rotation")[1], Line(play, "object Earth", 1).Split("rotation")[1]);
            float x(int n) => float.Parse(Regex.Match(Line(play, "object Point", n), "position \\(([0-9.-]+),").Groups[1].Value);
            Assert.True(System.Math.Abs(x(0) - x(1)) > 0.1f, "the marker turns with the globe");
            play.NoException();
        }

        [Fact]
        public void LocationOffShowsOffAndLeavesMarker()
        {
            Play play = new Play();
            play.Run("location off\nwait 2.5\nshow\n");
            Assert.True(play.Has("label \"OFF\" GpsReadout"));
            Assert.Contains("object Point on position (0.000, 0.000, 0.000)", play.Output);
            play.NoException();
        }

        [Fact]
        public void AltButtonStepsGeoCompassGlobeAndRoseFollowsHeading()
        {
            Play play = new Play();
            // The alt tap at 55 1040 steps geo, compass, globe and back to geo. Shows 0 and 1 are
            // compass, with 123.4 shown as 123 and the rose turned by -123; show 2 has neither
            // texture, and show 3 is geo again.
            play.Run("compass 10 20 -30 123.4\nwait 0.5\ntap 55 1040\nshow\ncompass 10 20 -30 200\nwait 0.2\nshow\ntap 55 1040\nshow\ntap 55 1040\nshow\n");
            Assert.True(play.Has("label \"123\" Compass", 0));
            Assert.True(play.Has("texture compassLCARS_b 650.5 525.5 262 262 rotated -123", 0));
            Assert.True(play.Has("label \"200\" Compass", 1));
            Assert.False(play.Has("texture compassLCARS", 2));
            Assert.False(play.Has("texture geoLCARS", 2));
            Assert.True(play.Has("texture geoLCARS", 3));
        }

        [Fact]
        public void DeviceInfoShowsThisMachine()
        {
            Play play = new Play();
            play.Run("wait 0.3\ntap 14 786\nshow\ntap 55 1040\nshow\n");
            Assert.True(play.Has("texture devLCARSB", 0));
            Assert.True(play.Has("label \"" + System.Runtime.InteropServices.RuntimeInformation.OSDescription.ToUpper() + "\" DeviceReadout", 0));
            Assert.True(play.Has("label \"" + System.Environment.ProcessorCount + "\" DeviceReadout 640 714", 1));
            Assert.Matches("label \"[1-9][0-9]* MB\" DeviceReadoutB 475 508", string.Join("\n", play.Shown(1)));
        }

        [Fact]
        public void GyroModelFollowsAttitudeAndAltShowsPoint()
        {
            Play play = new Play();
            play.Run("accel 0 -1 0\ncompass 0 20 -30 10\nwait 0.3\ntap 16 626\nwait 0.2\nshow\ngyro 0.7071068 0 0 0.7071068\nwait 0.2\ntap 55 1040\nshow\n");
            Assert.Equal(144, play.LineVertices(0));
            // The right-handed attitude in Unity's left-handed frame: a turn about x goes the other way.
            Assert.Matches("rotation \\(0\\.707, 0\\.000, -?0\\.000, -0\\.707\\)", Line(play, "object Gyro ", 1));
            // After the alt tap, the readout shows MAG/ACC and the accel y of -1 set at the start.
            Assert.True(play.Has("label \"MAG/ACC\" MagReadout", 1));
            Assert.True(play.Has("label \"-1\" MagReadout 745 614", 1));
            play.NoException();
        }

        [Fact]
        public void MagnetometerIsPaidAndShowsRawVector()
        {
            Play free = new Play();
            free.Run("wait 0.3\ntap 556 1130\nshow\n");
            // Without boughtMag, the mode button leads to the store texture instead of the
            // magnetometer.
            Assert.True(free.Has("texture storeUI[0]"));
            Assert.False(free.Has("texture magLCARSA"));

            Play paid = new Play().File("prefs.txt", "boughtMag=1\n");
            paid.Run("compass 3.4 -20.6 -30.2 10\nwait 0.3\ntap 556 1130\nshow\ntap 55 1040\nshow\n");
            Assert.True(paid.Has("texture magLCARSA", 0));
            Assert.Equal(72, paid.LineVertices(0));
            // 37 is the length of (3.4, -20.6, -30.2), √1347.96 ≈ 36.7 rounded, and -21 is the y
            // value -20.6 rounded.
            Assert.True(paid.Has("label \"37\" MagReadout 561 503", 1));
            Assert.True(paid.Has("label \"-21\" MagReadout 562 614", 1));
        }

        [Fact]
        public void SmallComponentsDoWhatTheirCodeSays()
        {
            Play play = new Play();
            play.Run("screen 1080 1920\norientation PortraitUpsideDown\nwait 0.6\nshow\nsend \"Main Camera\" Detect\nsend \"Main Camera\" Switch\naccel -0.5 0 0\nwait 0.1\nshow\nwait 0.01\nshow\naccel 0.5 0 0\nwait 0.1\nshow\nsend \"Main Camera\" ToggleControl true\nscroll 1\nshow\n");
            Assert.True(play.Has("camera AudioCamera off fov 60.00 rect 0 0 0.52 ", 0));
            // Shows 0 to 2 keep PortraitUpsideDown while accel x is -0.5, after 0.1 s and again
            // after a further 0.01 s; after accel 0.5 and 0.1 s, show 3 lists screen Portrait.
            Assert.True(play.Has("screen PortraitUpsideDown", 0));
            Assert.True(play.Has("screen PortraitUpsideDown", 1));
            Assert.True(play.Has("screen PortraitUpsideDown", 2));
            Assert.Contains("screen Portrait", play.Shown(3));
            // With control switched on, scroll 1 leaves the main camera at fov 58.
            Assert.True(play.Has("camera Main Camera on fov 58.00", 4));
            Assert.Matches("Main: 1\n", play.Output);
            // 192 is a tenth of the 1920 height, and 1728 = 1920 - 192, so the bar fills the last
            // 192 pixels of the screen's height.
            Assert.True(play.Has("texture blackTex 0 1728 1080 192"));
            play.NoException();
        }
    }
}
