/*
 * Drives the app through scripted sessions of waits, taps and show snapshots, then checks the
 * store, the screen shown without billing, the ad button, the review prompt, the audio readout,
 * the camera and the purchase receipt against drawn lines, console output and saved prefs. Each
 * test builds a Play, may seed files such as prefs.txt, runs a newline-separated script, and reads
 * snapshots by index, pairing index n with the n-th show in its script. Wav builds the tone file
 * for the audio test. The last test skips Play.Run and runs a session file against a local
 * FileServer with purchases forced to succeed.
 */
using System;
using System.IO;
using System.Linq;
using Services;
using Xunit;

namespace Tests
{
    public class StoreTests
    {
        [Fact]
        public void StoreOpensWithPricesPagesAndClosesAndPurchasesFail()
        {
            Play play = new Play();
            // Both prices are set before the store opens. The later shows follow taps on the $4.99
            // button, the node page, two more pages, a close and a locked mode. Purchases are not
            // forced to succeed here, so the tap at 580 120 logs a False result.
            play.Run("price lcars.all $4.99\nprice lcars.geo $0.99\nwait 0.5\ntap 260 1610\nshow\ntap 580 120\ntap 1030 340\nshow\ntap 1030 340\nshow\ntap 1030 535\nshow\ntap 1030 1140\nshow\ntap 14 473\nshow\n");
            Assert.True(play.Has("texture storeUI[0] 0 0 1200 1800", 0));
            Assert.True(play.Has("button \"$4.99\" StoreB 580 120", 0));
            Assert.True(play.Has("button \"$0.99\" StoreA 60 720", 0));
            Assert.Contains("purchasing product lcars.all result: False", play.Output);
            Assert.True(play.Has("texture storeUI[1]", 1));
            Assert.True(play.Has("texture storeUI[1]", 2), "the node page stays locked until something is bought");
            Assert.True(play.Has("texture storeUI[0]", 3));
            // Snapshot 4 follows the tap at 1030 1140, and no store texture may be drawn in it.
            Assert.False(play.Has("texture storeUI", 4));
            Assert.True(play.Has("texture storeUI[0]", 5), "a locked mode opens the store");
            // The failed purchase must leave no bought key in the saved prefs.
            Assert.DoesNotContain("bought", play.Prefs);
        }

        [Fact]
        public void WithoutBillingTheStoreWaitsAndReturnsHome()
        {
            Play play = new Play();
            // With billing removed, opening the store shows a waiting button, and tapping it must
            // clear that screen.
            play.Run("billing none\nwait 0.5\ntap 260 1610\nshow\ntap 600 900\nshow\n");
            Assert.True(play.Has("button \"WAITING FOR GOOGLE PLAY TO LOAD", 0));
            Assert.False(play.Has("button \"WAITING", 1));
        }

        [Fact]
        public void AdButtonOpensTheLinkThenTheWallet()
        {
            Play play = new Play();
            // The same spot is tapped twice, two seconds apart, so the test compares where the two
            // log entries fall in Output: the ad first, the wallet second.
            play.Run("wait 0.6\ntap 260 1500\nwait 2\ntap 260 1500\n");
            Assert.Contains("Session started.", play.Output);
            Assert.True(play.Output.IndexOf("Ad displayed.") < play.Output.IndexOf("Hangit wallet opened"));
        }

        [Fact]
        public void ReviewPromptShowsOnceWhenTheRuleHolds()
        {
            // The seeded prefs meet the prompt's rule with seven app opens; the early case below
            // differs only in appOpens=3, which must keep the prompt hidden.
            Play play = new Play().File("prefs.txt", "boughtAll=1\nappOpens=7\nnewInstall=1\nreviewOk=1\n");
            play.Run("wait 0.3\nshow\ntap 400 665\nshow\n");
            Assert.True(play.Has("label \"IF YOU LIKE THIS APP", 0));
            Assert.Contains("OpenURL: market://details?id=", play.Output);
            Assert.False(play.Has("label \"IF YOU LIKE THIS APP", 1));
            // A second script on the same Play must not bring the prompt back, since it shows only
            // once.
            play.Run("wait 0.3\nshow\n");
            Assert.False(play.Has("label \"IF YOU LIKE THIS APP"));

            Play early = new Play().File("prefs.txt", "boughtAll=1\nappOpens=3\nnewInstall=1\nreviewOk=1\n");
            early.Run("wait 0.3\nshow\n");
            Assert.False(early.Has("label \"IF YOU LIKE THIS APP"));
        }

        [Fact]
        public void AudioShowsBarsThenLevelAndPitch()
        {
            // A 1000 Hz tone at amplitude 0.05 is the microphone input.
            Play play = new Play().File("prefs.txt", "boughtAll=1\n").File("tone.wav", Wav(1000, 0.05));
            play.Run("mic tone.wav\nwait 0.3\ntap 260 1610\nwait 1\nshow\ntap 55 1040\nwait 0.5\nshow\n");
            // Before the tap at 55 1040, the readout is twelve bar textures.
            Assert.Equal(12, play.Shown(0).Count(l => l.StartsWith("texture readout[0]")));
            Assert.True(play.Has("label \"-9 dB\" AudReadout", 1));
            // The pattern accepts 990 to 1019 Hz, so the measured pitch of the 1000 Hz tone need
            // not be exact.
            Assert.Matches("label \"(99[0-9]|10[0-1][0-9]) Hz\" AudReadout", string.Join("\n", play.Shown(1)));
            Assert.True(play.Has("texture audLCARSpurp 630 580", 1));
            Assert.True(play.Has("texture audLCARSblue 630 544", 1));
            Assert.True(play.Has("texture audLCARSpurp 825 580", 1));
            Assert.True(play.Has("texture audLCARSblue 825 544", 1));
        }

        /// <summary>
        /// Builds a mono 16-bit PCM WAV of two seconds at 44100 Hz: count is 88200 samples, so the
        /// data chunk is 176400 bytes and the RIFF size field is 36 more.
        /// </summary>
        static byte[] Wav(int hz, double amplitude)
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            int rate = 44100, count = rate * 2;
            w.Write("RIFF".ToCharArray());
            w.Write(36 + count * 2);
            w.Write("WAVEfmt ".ToCharArray());
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(rate);
            // The byte rate is rate * 2 because each frame is one channel of two bytes, which also
            // gives the block align of 2 below.
            w.Write(rate * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write("data".ToCharArray());
            w.Write(count * 2);
            for (int i = 0; i < count; i++)
            {
                // Samples scale to 32767, so the amplitude must stay within 1 or the product
                // leaves the short range.
                w.Write((short)(32767 * amplitude * Math.Sin(2 * Math.PI * hz * i / rate)));
            }
            return m.ToArray();
        }

        [Fact]
        public void CameraRunsInCameraModeOnly()
        {
            Play play = new Play().File("prefs.txt", "boughtAll=1\n");
            // The tap at 260 1500 enters camera mode and the tap at 16 626 leaves it. The camera
            // object must be on and playing in the first snapshot, then off and stopped in the
            // second.
            play.Run("wait 0.3\ntap 260 1500\nshow\ntap 16 626\nshow\n");
            Assert.True(play.Has("object CamScreen on position (0.000, 0.000, 0.000) rotation (0.000, 0.000, 0.000, 1.000) texture camera playing", 0));
            Assert.True(play.Has("object CamScreen off", 1));
            Assert.Contains("texture camera stopped", play.Shown(1).First(l => l.StartsWith("object CamScreen")));
        }

        [Fact]
        public void AnApprovedPurchaseSendsItsReceiptWhichTheValidatorRefuses()
        {
            Play play = new Play();
            FileServer server = FileServer.Start(play.Folder, 0);
            // The session file is written by hand so its www line points at the local server,
            // whose port is read back from server.Port after port 0 was passed.
            play.File("session.txt", "platform Android\nprefs prefs.txt\nwww http://127.0.0.1:" + server.Port + "\nwait 0.3\ntap 260 1610\ntap 580 120\nwait 0.5\n");
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            // This is a static flag, so it holds for every session run after it in the same
            // process.
            IAP.purchasesSucceed = true;
            try
            {
                Player.Session.Run(Path.Combine(play.Folder, "session.txt"));
            }
            finally
            {
                // Console output and the server are restored and stopped even if the session
                // throws.
                Console.SetOut(console);
                server.Stop();
            }
            Assert.Contains("purchasing product lcars.all result: True", output.ToString());
            // No file is served for the receipt request, so it ends in 404, and boughtAll must not
            // be saved.
            Assert.Contains("WWW Error: 404", output.ToString());
            Assert.DoesNotContain("boughtAll", play.Prefs);
        }
    }
}
