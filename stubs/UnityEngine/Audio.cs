// Stand-in for the Unity engine's audio: the microphone (fed from the session's WAV file),
// audio clips, audio sources with their output samples, and the spectrum of what they play.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public static class AudioSettings
    {
        /// <summary>
        /// A settable field fixed at 48000 here; in Unity it reports the output device's rate.
        /// </summary>
        public static int outputSampleRate = 48000;
    }

    public class AudioClip : Object
    {
        internal float[] wave = new float[0];
        internal int frequency;
        internal long length;
        internal bool loop;
        internal bool recording;
        internal float startTime;

        internal float Sample(long position)
        {
            if (!recording || position < 0 || wave.Length == 0 || (!loop && position >= length))
            {
                return 0f;
            }
            return wave[position % wave.Length];
        }
    }

    public static class Microphone
    {
        internal static string wavPath;
        static AudioClip current;

        public static string[] devices
        {
            // Always one fixed device name, whatever the machine has, unlike Unity, which lists
            // the real inputs.
            get { return new[] { "Built-in Microphone" }; }
        }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            End(deviceName);
            current = new AudioClip();
            current.name = "Microphone";
            current.frequency = frequency;
            current.length = (long)lengthSec * frequency;
            current.loop = loop;
            // Unity records from the device; here the samples are the file at wavPath, mixed to
            // mono and resampled to the requested frequency, and with no file the clip is silent.
            current.wave = wavPath != null && File.Exists(wavPath) ? ReadWav(wavPath, frequency) : new float[0];
            current.recording = true;
            current.startTime = Host.Now;
            return current;
        }

        public static void End(string deviceName)
        {
            if (current != null)
            {
                // After End every sample of this clip reads 0, whereas a Unity clip keeps what it
                // recorded.
                current.recording = false;
                current = null;
            }
        }

        static float[] ReadWav(string path, int frequency)
        {
            using BinaryReader reader = new BinaryReader(File.OpenRead(path));
            reader.ReadBytes(12);
            int format = 1, channels = 1, rate = 44100, bits = 16;
            byte[] data = null;
            while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
            {
                string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int size = reader.ReadInt32();
                long next = reader.BaseStream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    format = reader.ReadUInt16();
                    channels = reader.ReadUInt16();
                    rate = reader.ReadInt32();
                    reader.ReadBytes(6);
                    bits = reader.ReadUInt16();
                    if (format == 0xFFFE && size >= 26)
                    {
                        reader.ReadBytes(8);
                        format = reader.ReadUInt16();
                    }
                }
                else if (id == "data")
                {
                    data = reader.ReadBytes((int)Math.Min(size, reader.BaseStream.Length - reader.BaseStream.Position));
                }
                reader.BaseStream.Position = Math.Min(next, reader.BaseStream.Length);
            }
            int width = bits / 8;
            if (data == null || channels < 1 || rate < 1 || width < 1 || (format == 3 && bits != 32))
            {
                Debug.LogError("Microphone: unsupported WAV file " + path);
                return new float[0];
            }
            int frames = data.Length / (width * channels);
            float[] mono = new float[frames];
            for (int f = 0; f < frames; f++)
            {
                float sum = 0f;
                for (int c = 0; c < channels; c++)
                {
                    int at = (f * channels + c) * width;
                    sum += format == 3 ? BitConverter.ToSingle(data, at)
                        : bits == 8 ? (data[at] - 128) / 128f
                        : bits == 16 ? BitConverter.ToInt16(data, at) / 32768f
                        : bits == 24 ? ((data[at] | data[at + 1] << 8 | data[at + 2] << 16) << 8 >> 8) / 8388608f
                        : BitConverter.ToInt32(data, at) / 2147483648f;
                }
                mono[f] = sum / channels;
            }
            if (rate == frequency || frames < 2)
            {
                return mono;
            }
            float[] wave = new float[(int)((long)frames * frequency / rate)];
            for (int i = 0; i < wave.Length; i++)
            {
                double x = (double)i * rate / frequency;
                int j = (int)x;
                float t = (float)(x - j);
                wave[i] = mono[j] * (1f - t) + mono[(j + 1) % frames] * t;
            }
            return wave;
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip playing;

        public AudioClip clip;
        public bool mute;
        public bool ignoreListenerVolume;

        public void Play()
        {
            playing = clip;
        }

        /// <summary>
        /// Samples are read at the time since the microphone started, not since Play, and any clip
        /// not made by Microphone.Start is silent; channel is ignored.
        /// </summary>
        public void GetOutputData(float[] samples, int channel)
        {
            Array.Clear(samples);
            if (mute || !playing || playing != clip)
            {
                return;
            }
            int rate = AudioSettings.outputSampleRate;
            long end = (long)((Host.Now - playing.startTime) * rate);
            for (int i = 0; i < samples.Length; i++)
            {
                long position = end - samples.Length + i;
                samples[i] = playing.Sample(position < 0 ? -1 : position * playing.frequency / rate);
            }
        }

        // Amplitude spectrum of the latest 2N windowed samples, 2|X[k]| over the window's sum: a sine
        // of amplitude A on a bin reads A in any window.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            int n = samples.Length;
            if (n < 64 || n > 8192 || (n & (n - 1)) != 0)
            {
                Debug.LogError("GetSpectrumData failed. Number of samples must be a power of 2 between 64 and 8192");
                return;
            }
            int size = 2 * n;
            float[] input = new float[size];
            GetOutputData(input, channel);
            double[] re = new double[size];
            double[] im = new double[size];
            double gain = 0;
            for (int i = 0; i < size; i++)
            {
                double x = 2 * Math.PI * i / (size - 1);
                double w = window switch
                {
                    FFTWindow.Triangle => 1 - Math.Abs(2.0 * i / (size - 1) - 1),
                    FFTWindow.Hamming => 0.54 - 0.46 * Math.Cos(x),
                    FFTWindow.Hanning => 0.5 - 0.5 * Math.Cos(x),
                    FFTWindow.Blackman => 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x),
                    FFTWindow.BlackmanHarris => 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x),
                    _ => 1
                };
                re[i] = input[i] * w;
                gain += w;
            }
            Fft(re, im);
            for (int i = 0; i < n; i++)
            {
                samples[i] = (float)(2 * Math.Sqrt(re[i] * re[i] + im[i] * im[i]) / gain);
            }
        }

        static void Fft(double[] re, double[] im)
        {
            int size = re.Length;
            for (int i = 1, j = 0; i < size; i++)
            {
                int bit = size >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                {
                    j ^= bit;
                }
                j |= bit;
                if (i < j)
                {
                    (re[i], re[j]) = (re[j], re[i]);
                    (im[i], im[j]) = (im[j], im[i]);
                }
            }
            for (int len = 2; len <= size; len <<= 1)
            {
                double angle = -2 * Math.PI / len;
                for (int i = 0; i < size; i += len)
                {
                    for (int k = 0; k < len / 2; k++)
                    {
                        double wr = Math.Cos(angle * k), wi = Math.Sin(angle * k);
                        int a = i + k, b = i + k + len / 2;
                        double xr = re[b] * wr - im[b] * wi, xi = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - xr;
                        im[b] = im[a] - xi;
                        re[a] += xr;
                        im[a] += xi;
                    }
                }
            }
        }
    }
}
