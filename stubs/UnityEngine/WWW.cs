// Stand-in for UnityEngine (WWW): not the package itself; only the members this project calls.
// Downloads with HttpClient (http/https) or reads the file (file://) in the background.
// Frames are simulated time, so `yield return www` blocks its check on the real download (up to
// the 30 s timeout) and the coroutine goes on in the next frame.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Task<byte[]> download;

        public WWW(string url)
        {
            download = Task.Run(() => Fetch(url));
        }

        public bool isDone { get { return download.IsCompleted; } }

        public override bool keepWaiting
        {
            get
            {
                download.Wait(TimeSpan.FromSeconds(35));
                return !isDone;
            }
        }

        // The downloaded bytes; empty while running or after an error (the error is logged).
        public byte[] bytes
        {
            get { return download.IsCompleted ? download.Result : new byte[0]; }
        }

        // A new texture holding the downloaded image.
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                LoadImageIntoTexture(tex);
                return tex;
            }
        }

        // Replaces the texture's contents with the downloaded image (left as it is when the data is no image).
        public void LoadImageIntoTexture(Texture2D texture)
        {
            texture.LoadImage(bytes);
        }

        private static async Task<byte[]> Fetch(string url)
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                {
                    return await File.ReadAllBytesAsync(uri.LocalPath);
                }
                using (HttpResponseMessage response = await client.GetAsync(uri))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("WWW " + url + ": " + e.Message);
                return new byte[0];
            }
        }
    }
}
