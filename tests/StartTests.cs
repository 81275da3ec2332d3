/*
 * Covers start-up and the frame: the GPS-mode frame, quitting, the open counter kept in prefs, the
 * help overlay, and the sound and zoom controls. Taps and holds are in pixels of the default 1200
 * × 1800 screen.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FrameIsDrawnInGpsModeAndEscapeQuits()
        {
            Play play = new Play();
            // Escape quits the player before the second show, so only one frame dump is printed.
            play.Run("wait 3\nshow\nkey Escape\nwait 5\nshow\n");
            Assert.True(play.Has("texture triBacks[0] 0 0 1200 423"));
            Assert.True(play.Has("texture geoLCARS 456 417 648 486"));
            Assert.True(play.Has("button \"MORE FREE APPS\" AdButton"));
            Assert.True(play.Has("button \"UNLOCK\" AdButton"));
            Assert.True(play.Has("label \"FREE\" FreeLabelSmall 345 1202"));
            Assert.True(play.Has("button \"\" FirstPlay"));
            Assert.Contains("Application.Quit", play.Output);
            Assert.Single(play.Shows);
            play.NoException();
        }

        [Fact]
        public void AppOpensGrowEachRun()
        {
            Play play = new Play();
            play.Run("wait 0.1\n");
            // The second run uses the same folder, so the count the first run wrote to prefs is
            // read back and raised.
            play.Run("wait 0.1\n");
            Assert.Contains("appOpens=2", play.Prefs);
        }

        [Fact]
        public void HelpOverlayPagesCloseAndMenuKey()
        {
            Play play = new Play();
            // Tap 1030 340 turns to page 1 and 1030 530 back to page 0; 1030 1140 closes the
            // overlay, and the Menu key opens it again.
            play.Run("wait 0.5\ntap 692 1430\nshow\ntap 1030 340\nshow\ntap 692 1430\nshow\ntap 1030 530\nshow\ntap 1030 1140\nshow\nkey Menu\nshow\n");
            Assert.True(play.Has("texture helpBack[0] 0 0 1200 1800", 0));
            Assert.True(play.Has("texture helpBack[1]", 1));
            Assert.True(play.Has("texture helpBack[1]", 2), "the mode buttons under the overlay take no tap");
            Assert.True(play.Has("texture helpBack[0]", 3));
            Assert.False(play.Has("texture helpBack", 4));
            Assert.True(play.Has("texture helpBack", 5));
        }

        [Fact]
        public void SoundToggleMutesAndZoomChangesFieldOfView()
        {
            Play play = new Play();
            // Holding 750 75 narrows the field of view and 950 75 widens it; after a ten-second
            // hold it reads exactly 10.
            play.Run("wait 0.5\ntap 44 62\nhold 750 75 1\nshow\nhold 950 75 0.5\nshow\nhold 750 75 10\nshow\n");
            Assert.True(play.Has("toggle off \"\" TriPower", 0));
            Assert.True(play.Has("audio BackgroundAudio muted", 0));
            float fov(int n) => float.Parse(Regex.Match(string.Join("\n", play.Shown(n)), "camera GeoCamera on fov ([0-9.]+)").Groups[1].Value);
            Assert.InRange(fov(0), 49f, 51.5f);
            Assert.InRange(fov(1), 53f, 56f);
            Assert.Equal(10f, fov(2));
        }
    }
}
