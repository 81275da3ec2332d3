// Stand-in for the Unity engine's WWW and WWWForm: real HTTP, with every request pointed at the
// session's `www` address (the web services stand-in on this machine) as <www>/<host>/<path>?<query>.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        internal static string baseUrl;
        readonly Task task;
        byte[] bytes = new byte[0];
        string failure;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            task = Fetch(url, form);
        }

        async Task Fetch(string url, WWWForm form)
        {
            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            // With no www address set, the request fails at once with this fixed message, whereas
            // Unity's WWW would try the network.
            if (baseUrl == null || scheme < 0)
            {
                failure = "Could not resolve host: no network";
                return;
            }
            string target = baseUrl.TrimEnd('/') + "/" + url.Substring(scheme + 3);
            try
            {
                using (HttpResponseMessage response = form == null
                    ? await client.GetAsync(target)
                    : await client.PostAsync(target, new FormUrlEncodedContent(form.fields)))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return;
                    }
                    bytes = await response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { return isDone ? failure : null; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(bytes) : ""; } }
        public string data { get { return text; } }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (!isDone || failure != null)
            {
                return;
            }
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                Debug.LogError("LoadImageIntoTexture: the data is not a PNG or JPEG image");
                return;
            }
            tex.Resize(image.Width, image.Height);
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    int i = ((image.Height - 1 - y) * image.Width + x) * 4;
                    tex.SetPixel(x, y, new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f));
                }
            }
        }
    }

    public class WebCamTexture : Texture
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play and Stop only flip isPlaying; unlike Unity, no camera is opened, so the texture
        /// never receives frames.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
