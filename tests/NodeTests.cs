/*
 * Drives the player through its node modes, each test starting from prefs that mark everything
 * bought and failing on any printed exception or error. `node <name> <value>` lines set what the
 * simulated node reports, taps are screen pixels, and Has and Shown pick the frame dump of each
 * `show` by its index. Connect enters node mode, scans, taps the found device and waits until it
 * is connected.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class NodeTests
    {
        const string Owned = "boughtAll=1\nboughtNode=1\n";
        /// <summary>
        /// Tap 50 1600 enters node mode, 1010 635 scans and 500 610 hits the device button; the
        /// final 0.3 s wait is what turns CONNECTING into CONNECTED in the first test.
        /// </summary>
        const string Connect = "wait 0.3\ntap 50 1600\ntap 1010 635\nwait 0.2\ntap 500 610\nwait 0.3\n";

        static Play Node(string session)
        {
            Play play = new Play().File("prefs.txt", Owned);
            play.Run(session);
            play.NoException();
            return play;
        }

        [Fact]
        public void NodeModeScansConnectsAndDisconnects()
        {
            // Shows 0 to 5 are: nothing found, the scan result, connecting, connected,
            // disconnected by a second tap on the device, and back in the frame with the Audio
            // toggle and geoLCARS after 50 1600 again.
            Play play = Node("wait 0.3\ntap 50 1600\nshow\ntap 1010 635\nwait 0.2\nshow\ntap 500 610\nshow\nwait 0.3\nshow\ntap 500 610\nwait 0.2\nshow\ntap 50 1600\nshow\n");
            Assert.True(play.Has("label \"NO DEVICES FOUND\" DeviceReadout", 0));
            Assert.True(play.Has("texture nodeTriBacks[0]", 0));
            Assert.True(play.Has("toggle off \"\" Node1 14 299", 0));
            Assert.True(play.Has("button \"NODE - UNCONNECTED\" DeviceReadout 500 610", 1));
            Assert.True(play.Has("button \"NODE - CONNECTING\"", 2));
            Assert.True(play.Has("button \"NODE - CONNECTED\"", 3));
            Assert.True(play.Has("button \"NODE - UNCONNECTED\"", 4));
            Assert.True(play.Has("toggle off \"\" Audio 14 299", 5));
            Assert.True(play.Has("texture geoLCARS", 5));
        }

        [Fact]
        public void EveryNodeModeAsksForANodeUntilConnected()
        {
            // Nine mode buttons are tapped without a connection, each followed by a show; the last
            // tap, at 870 580, gives show 9 with no devices listed.
            string taps = string.Concat(new[] { "14 299", "14 473", "16 626", "14 786", "356 1130", "556 1130", "757 1128", "260 1500", "260 1618" }.Select(t => "tap " + t + "\nshow\n"));
            Play play = Node("wait 0.3\ntap 50 1600\n" + taps + "tap 870 580\nshow\n");
            for (int i = 0; i < 9; i++)
            {
                Assert.True(play.Has("label \"\" RequiresNode 450 500 660 330", i), "mode " + i);
            }
            Assert.True(play.Has("label \"NO DEVICES FOUND\"", 9));
        }

        [Fact]
        public void ClimaShowsItsReadings()
        {
            // 71.6 °F is (71.6 - 32) × 5/9 = 22 °C, and 101325 Pa divided by 100 is 1013.25 hPa.
            Play play = Node("node climaTemp 71.6\nnode light 300\nnode humidity 40\nnode pressure 101325\n" + Connect + "tap 14 299\nwait 0.2\nshow\n");
            Assert.True(play.Has("label \"22 C\" WeatherStyleLarge"));
            Assert.True(play.Has("label \"300 lx\""));
            Assert.True(play.Has("label \"40%\""));
            Assert.True(play.Has("label \"1013.25 hPa\""));
        }

        [Fact]
        public void ThermaCyclesUnitsAndPicksElementsAtThePressure()
        {
            // The reading first appears in kelvin, 22.5 + 273.15 = 295.65; each alt tap at 55 1040
            // steps the unit, to C and then F, where 22.5 × 9/5 + 32 = 72.5. Show 3 is the picker
            // of 16 TriPower buttons, and show 4 is the view after choosing SILVER, with the
            // picker closed.
            Play play = Node("node therm 22.5\n" + Connect + "tap 14 473\nwait 0.2\nshow\ntap 55 1040\nshow\ntap 55 1040\nshow\ntap 753 376\nshow\ntap 618 438\nshow\n");
            Assert.True(play.Has("label \"295.65\" nTemp", 0));
            Assert.True(play.Has("label \"1atm\" nTempSmall", 0));
            Assert.True(play.Has("label \"373\" nTempSmall 740 514", 0));
            Assert.True(play.Has("label \"K\" SolarReadoutB", 0));
            Assert.True(play.Has("label \"22.5\" nTemp", 1));
            Assert.True(play.Has("label \"C\" SolarReadoutB", 1));
            Assert.True(play.Has("label \"72.5\" nTemp", 2));
            Assert.Equal(16, play.Shown(3).Count(l => l.StartsWith("button \"\" TriPower")));
            Assert.True(play.Has("button \"SILVER\" nTempMed 753 376", 4));
            Assert.True(play.Has("label \"4013.6\" nTempSmall 740 514", 4));
            Assert.False(play.Has("texture pickerTex", 4));
        }

        [Fact]
        public void OxaShowsModulesAAndB()
        {
            Play play = Node("node oxaALabel CO\nnode oxaBLabel NO2\nnode oxaALevels 3.5\nnode oxaBLevels 0.25\n" + Connect + "tap 16 626\nwait 0.2\nshow\ntap 55 1040\nshow\n");
            Assert.True(play.Has("label \"CO\" nTempMed", 0));
            Assert.True(play.Has("label \"3.5 PPM\" nTemp", 0));
            Assert.True(play.Has("label \"MODULE B\" GeoStyle2", 1));
            Assert.True(play.Has("label \"0.25 PPM\" nTemp", 1));
        }

        [Fact]
        public void ChromaReadsTheColourOnATap()
        {
            // After the tap at 600 700, the red channel reads 0.8 × 255 = 204, which is the CC
            // that opens the hex code.
            Play play = Node("node r 0.8\nnode g 0.2\nnode b 0.1\n" + Connect + "tap 14 786\nwait 0.2\nshow\ntap 600 700\nwait 0.2\ntap 55 1040\nshow\n");
            Assert.True(play.Has("button \"\" Help 456 417 648 486", 0));
            Assert.True(play.Has("label \"204\" CamA 450 537", 1));
            Assert.True(play.Has("texture barTex 560 541 400 50", 1));
            Assert.True(play.Has("label \"CC3319\" CamB", 1));
        }

        [Fact]
        public void KoreModesTurnTheModelAndShowRawReadings()
        {
            // Shows 2 to 4 check raw readings: accelY, then gyroX after the second tap on 757
            // 1128, and after 556 1130 the length of the magnetic vector, √(12² + 30² + 40²) =
            // √2644 ≈ 51.42.
            Play play = Node("node q0 0\nnode q1 0.7071068\nnode q2 0\nnode q3 0.7071068\nnode accelX 0.1\nnode accelY -0.98\nnode accelZ 0.05\n"
                + "node gyroX 1.5\nnode magX 12\nnode magY -30\nnode magZ 40\n" + Connect
                + "tap 757 1128\nwait 0.2\nshow\ntap 356 1130\nwait 0.2\nshow\ntap 55 1040\nshow\ntap 757 1128\nshow\ntap 556 1130\nwait 0.2\nshow\n");
            Assert.True(play.Has("camera NodeGyroCamera on fov 60.00", 0));
            Assert.Contains("Switch KoreSensors to true", play.Output);
            Assert.True(play.Has("label \"-0.98\" MagReadout 562 614", 2));
            Assert.True(play.Has("label \"1.5\" MagReadout 383 614", 3));
            Assert.True(play.Has("label \"51.42\" MagReadout 561 503", 4));
            Assert.Equal(72, play.LineVertices(4));
        }

        [Fact]
        public void MunsellNamesTheNearestChip()
        {
            // In show 1 the sample is in hex, 0.2 and 0.6 of 255 being 51 and 153, that is 33 and
            // 99; the next alt tap goes back to chip names for the grey.
            Play play = Node("node r 0.2\nnode g 0.3\nnode b 0.6\n" + Connect + "tap 260 1500\ntap 600 700\nwait 0.2\nshow\ntap 55 1040\nshow\n"
                + "tap 55 1040\nnode r 0.5\nnode g 0.5\nnode b 0.5\ntap 600 700\nwait 0.2\nshow\n");
            Assert.True(play.Has("label \"5PB 4/8\" Munsell1 620 520", 0));
            Assert.True(play.Has("label \"#334C99\" Munsell1", 1));
            Assert.True(play.Has("label \"N 5/0\" Munsell1 620 520", 2), "a grey is matched by its lightness");
        }

        [Fact]
        public void BakingContrastAveragesAndClears()
        {
            // A white and then a black sample, each taken by a tap at 500 780, give the upper
            // label 2 and the lower 1.75; the tap at 790 780 sets the upper one back to 0.
            Play play = Node("node r 1\nnode g 1\nnode b 1\n" + Connect + "tap 260 1618\ntap 500 780\nwait 0.2\nnode r 0\nnode g 0\nnode b 0\ntap 500 780\nwait 0.2\nshow\ntap 790 780\nshow\n");
            Assert.True(play.Has("label \"2\" BakingContrast 800 510", 0));
            Assert.True(play.Has("label \"1.75\" BakingContrast 800 630", 0));
            Assert.True(play.Has("label \"0\" BakingContrast 800 510", 1));
        }
    }
}
