using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FrameIsDrawnInGpsModeAndEscapeQuits()
        {
            Play play = new Play();
            play.Run("wait 3\nshow\nkey Escape\nwait 5\nshow\n");
            Assert.True(play.Has("texture triBacks[0] 0 0 1200 423"));
            Assert.True(play.Has("texture geoLCARS 456 417 648 486"));
            Assert.True(play.Has("button \"MORE FREE APPS\" AdButton"));
            Assert.True(play.Has("button \"UNLOCK\" AdButton"));
            Assert.True(play.Has("label \"FREE\" FreeLabelSmall 345 1202"));
            Assert.Contains("Application.Quit", play.Output);
            Assert.Single(play.Shows);
            Assert.Contains("appOpens=1", play.Prefs);
            play.NoException();
        }
    }
}
