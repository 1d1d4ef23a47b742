using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Common.General
{
    /// <summary>
    /// Downloads a video once into a cache under the persistent data path and calls back, on the
    /// main thread, with the local file's URL; a cached file is used without downloading.
    /// Disposing the returned handle drops the callback of a download still under way.
    /// </summary>
    public static class VideoLoader
    {
        private const string CACHE_FOLDER = "videos";

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static IDisposable Load(string url, Action<string> onLoaded)
        {
            if (string.IsNullOrEmpty(url))
            {
                return UniRx.Disposable.Empty;
            }

            string folder = Path.Combine(Application.persistentDataPath, CACHE_FOLDER);
            string path = Path.Combine(folder, CacheName(url));
            if (File.Exists(path))
            {
                onLoaded(new Uri(path).AbsoluteUri);
                return UniRx.Disposable.Empty;
            }

            bool cancelled = false;
            Task.Run(async () =>
            {
                try
                {
                    byte[] data = await client.GetByteArrayAsync(url);
                    Directory.CreateDirectory(folder);
                    File.WriteAllBytes(path, data);
                    UniRx.Scheduler.MainThread.Schedule(() =>
                    {
                        if (!cancelled)
                        {
                            onLoaded(new Uri(path).AbsoluteUri);
                        }
                    });
                }
                catch (Exception exception)
                {
                    UniRx.Scheduler.MainThread.Schedule(() => Debug.LogWarning(string.Format("Video {0} isn't loaded: {1}", url, exception.Message)));
                }
            });
            return UniRx.Disposable.Create(() => cancelled = true);
        }

        private static string CacheName(string url)
        {
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(url));
                return BitConverter.ToString(hash).Replace("-", string.Empty) + Path.GetExtension(new Uri(url).AbsolutePath);
            }
        }
    }
}
