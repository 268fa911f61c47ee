// Stand-in for the Unity engine, not the real one: web requests, the bundle cache, stored
// preferences and shipped resources, written from the project's callers and Unity's documented
// behaviour. Requests are real HTTP; everything stored lives under persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// An HTTP GET that runs in the background; the frame polls isDone.
    /// </summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool done;
        private string failure;
        private byte[] data;
        private long received;
        private long expected;

        public WWW(string url) : this(url, null)
        {
        }

        /// <summary>
        /// With a cache file, a cached copy is served at once; else the download is kept there
        /// before the request counts as done.
        /// </summary>
        private WWW(string url, string cacheFile)
        {
            this.url = url;
            if (cacheFile != null && File.Exists(cacheFile))
            {
                data = File.ReadAllBytes(cacheFile);
                done = true;
            }
            else
            {
                Task.Run(() => Fetch(cacheFile));
            }
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            get { return done ? 1f : expected > 0 ? (float)Interlocked.Read(ref received) / expected : 0f; }
        }

        /// <summary>
        /// Null until done and on success; else "404 Not Found" or the connection's message.
        /// </summary>
        public string error
        {
            get { return done ? failure : null; }
        }

        public byte[] bytes
        {
            get { return done ? data : null; }
        }

        public string text
        {
            get { return data == null || !done ? string.Empty : Encoding.UTF8.GetString(data); }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, Caching.FileOf(url, version.ToString(CultureInfo.InvariantCulture)));
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url, Caching.FileOf(url, hash.ToString()));
        }

        private async Task Fetch(string cacheFile)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                        return;
                    }

                    expected = response.Content.Headers.ContentLength ?? 0;
                    MemoryStream body = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                    {
                        byte[] buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                        {
                            body.Write(buffer, 0, read);
                            Interlocked.Add(ref received, read);
                        }
                    }
                    data = body.ToArray();
                    if (cacheFile != null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                        File.WriteAllBytes(cacheFile, data);
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            finally
            {
                done = true;
            }
        }
    }

    /// <summary>
    /// The engine's bundle cache: one file per bundle name and version.
    /// </summary>
    public static class Caching
    {
        private static string Root
        {
            get { return Path.Combine(Application.persistentDataPath, "UnityCache"); }
        }

        /// <summary>
        /// A bundle is known by the last part of its URL.
        /// </summary>
        internal static string FileOf(string url, string version)
        {
            return Path.Combine(Root, url.Substring(url.LastIndexOf('/') + 1), version);
        }

        public static bool CleanCache()
        {
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
            return true;
        }

        public static bool IsVersionCached(string url, int version)
        {
            return File.Exists(FileOf(url, version.ToString(CultureInfo.InvariantCulture)));
        }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return File.Exists(FileOf(url, hash.ToString()));
        }

        public static bool MarkAsUsed(string url, int version)
        {
            return Touch(FileOf(url, version.ToString(CultureInfo.InvariantCulture)));
        }

        public static bool MarkAsUsed(string url, Hash128 hash)
        {
            return Touch(FileOf(url, hash.ToString()));
        }

        private static bool Touch(string file)
        {
            if (!File.Exists(file))
            {
                return false;
            }
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow);
            return true;
        }
    }

    public struct Hash128
    {
        private readonly ulong high;
        private readonly ulong low;

        private Hash128(ulong high, ulong low)
        {
            this.high = high;
            this.low = low;
        }

        /// <summary>
        /// 32 hex digits.
        /// </summary>
        public static Hash128 Parse(string hashString)
        {
            if (hashString == null || hashString.Length != 32)
            {
                throw new FormatException(string.Format("Hash128 needs 32 hex digits. Hash={0}", hashString));
            }
            return new Hash128(
                ulong.Parse(hashString.Substring(0, 16), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture),
                ulong.Parse(hashString.Substring(16), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            return high.ToString("x16", CultureInfo.InvariantCulture) + low.ToString("x16", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Kept in a file under persistentDataPath, written on every change, so the next start sees
    /// the values.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        public static bool HasKey(string key)
        {
            return Load().ContainsKey(key);
        }

        public static string GetString(string key)
        {
            string value;
            return Load().TryGetValue(key, out value) ? value : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The Resources folder beside the program unless the host sets another.
        /// </summary>
        public static string root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Reads `path.*` under the root as a TextAsset; null when there is none.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(root, path);
            string folder = Path.GetDirectoryName(file);
            string found = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(file) + ".*").FirstOrDefault() : null;
            if (found == null)
            {
                return null;
            }

            TextAsset asset = new TextAsset(File.ReadAllText(found));
            asset.name = Path.GetFileName(path);
            return asset as T;
        }
    }
}
