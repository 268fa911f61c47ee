/*
 * Runs the update manager end to end against files served over loopback HTTP, with a fresh
 * temporary root for each test instance. The constructor points Application.persistentDataPath at
 * root/persistent and starts Serve, which answers each request from root/served or with a 404.
 * Publish lays out a version in served, using Content so that every hash and size in bundle_hash
 * matches the bytes served. Run then builds a new manager and pumps frames until its callback
 * fires, keeping the outcome code and message. Dispose stops the server and deletes the root.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using client_main_interface;
using client_update_manager;
using client_utils;
using UnityEngine;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// Runs BundleUpdateManager as its caller does, frame by frame, against a static HTTP server on
    /// 127.0.0.1 that serves a temporary folder laid out as README.md describes.
    /// </summary>
    public class BundleUpdateTests : IDisposable
    {
        /// <summary>
        /// The GUID in N format adds 32 hex digits with no hyphens, so each instance gets its own
        /// folder tree.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "bundle-update-" + Guid.NewGuid().ToString("N"));
        private readonly string served;
        private readonly HttpListener listener = new HttpListener();
        private readonly int port = FreePort();
        private BundleUpdateManager manager;
        /// <summary>
        /// Text from the last completion callback, which the error tests search for the bundle name
        /// and the cause.
        /// </summary>
        private string message;

        public BundleUpdateTests()
        {
            served = Path.Combine(root, "served");
            Directory.CreateDirectory(served);
            // The stub's getter creates this folder on first read, so every Cached path below
            // resolves under root.
            Application.persistentDataPath = Path.Combine(root, "persistent");
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            // Ends Serve: IsListening turns false, or the pending GetContextAsync throws, which
            // Serve takes as its signal to return.
            listener.Close();
            Application.persistentDataPath = null;
            Directory.Delete(root, true);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                // Maps the URL path onto served, e.g. /1.0.1/bundle_hash to
                // served/1.0.1/bundle_hash; the leading slash is trimmed because Path.Combine
                // drops the first part when the second is rooted.
                string file = Path.Combine(served, context.Request.Url.AbsolutePath.TrimStart('/'));
                if (File.Exists(file))
                {
                    byte[] body = File.ReadAllBytes(file);
                    context.Response.ContentLength64 = body.Length;
                    await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                }
                else
                {
                    // Unpublished files, such as bundles named in missing, get a 404 with an empty
                    // body.
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// Port 0 lets the OS pick a free loopback port; the probe is stopped so HttpListener can
        /// take that port.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        private static string Hash(string content)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(content))).ToLowerInvariant();
        }

        /// <summary>
        /// Serves version, version/bundle_hash and the bundles: beside bundle_hash in own-folder
        /// mode, under the manifest's name with the engine cache. Bundles named in missing are
        /// listed but not served.
        /// </summary>
        private void Publish(string version, bool engineCache, string[] bundles, params string[] missing)
        {
            File.WriteAllText(Path.Combine(served, "version"), "{\"version\":\"" + version + "\"}");
            string folder = Path.Combine(served, version);
            string bundleFolder = engineCache ? Path.Combine(folder, "AssetBundles") : folder;
            Directory.CreateDirectory(bundleFolder);

            // Each entry comes from Content: ui gives the MD5 of "bundle ui" and size 9. Names in
            // missing are listed the same way.
            string[] entries = bundles.Concat(missing).Select(name =>
                "\"" + name + "\":{\"hash\":\"" + Hash(Content(name)) + "\",\"size\":" + Content(name).Length + "}").ToArray();
            // The manifest is named AssetBundles with version 7, which the engine cache test looks
            // up in Caching; its size is that of "bundle AssetBundles", 19.
            File.WriteAllText(Path.Combine(folder, "bundle_hash"), "{\"manifest\":{\"name\":\"AssetBundles\",\"version\":\"7\",\"size\":"
                + Content("AssetBundles").Length + "},\"bundles\":{" + string.Join(",", entries) + "}}");
            foreach (string name in bundles.Append("AssetBundles"))
            {
                File.WriteAllText(Path.Combine(bundleFolder, name), Content(name));
            }
        }

        private string changedBundle;

        private string Content(string name)
        {
            // With changedBundle set to ui, Content("ui") is "bundle ui v2", 12 characters instead
            // of 9, so its hash and size change in the next Publish.
            return "bundle " + name + (name == changedBundle ? " v2" : "");
        }

        private BundleUpdateErrorCode Run(bool engineCache, VersionUtil.MobileOSType os = VersionUtil.MobileOSType.Android)
        {
            // A new manager for each run, so its counts cover this run only; what earlier runs
            // left in PlayerPrefs and in the cache folder carries over.
            manager = new BundleUpdateManager();
            manager.Init(os, engineCache, GameInitParamManager.VERSION_KEY, GameInitParamManager.VERSION_FILE,
                GameInitParamManager.BUNDLE_HASH_FILE, "127.0.0.1", (ushort)port, 2, new SilentLogger(),
                GameInitParamManager.CACHE_FOLDER, GameInitParamManager.DOWNLOADED_BUNDLE_LIST);
            BundleUpdateErrorCode? result = null;
            manager.StartUpdate((code, text) =>
            {
                result = code;
                message = text;
            });

            // A 20 second deadline turns a stuck update into the failed assertion below rather
            // than a hung test.
            DateTime deadline = DateTime.UtcNow.AddSeconds(20);
            while (result == null && DateTime.UtcNow < deadline)
            {
                // Each pass advances the engine stubs by a 0.02 second frame and lets the manager
                // step, then sleeps briefly so the server and network threads can progress.
                PlayerLoop.Frame(0.02f);
                manager.Update();
                Thread.Sleep(2);
            }
            Assert.True(result.HasValue, "The update never called back.");
            // Even with an error code, the manager is expected to end Completed and no longer
            // updating.
            Assert.Equal(BundleUpdateState.Completed, manager.CurrentState);
            Assert.False(manager.IsUpdating);
            return result.Value;
        }

        private string Cached(string name)
        {
            return Path.Combine(Application.persistentDataPath, GameInitParamManager.CACHE_FOLDER, name);
        }

        [Fact]
        public void OwnFolderUpdateSavesTheChangedBundlesThenFindsTheSameVersion()
        {
            // A stored version older than the shipped one clears what was cached.
            PlayerPrefs.SetString(GameInitParamManager.VERSION_KEY, "0.9.9");
            Directory.CreateDirectory(Cached(""));
            File.WriteAllText(Cached("stale"), "old");
            Publish("1.0.1", false, new[] { "ui", "map" });

            Assert.Equal(BundleUpdateErrorCode.OK, Run(false));

            Assert.False(File.Exists(Cached("stale")));
            Assert.Equal(Content("ui"), File.ReadAllText(Cached("ui")));
            Assert.True(File.Exists(Cached("map")) && File.Exists(Cached("AssetBundles")));
            Assert.Contains("\"map\"", File.ReadAllText(Cached(GameInitParamManager.DOWNLOADED_BUNDLE_LIST)));
            Assert.Equal(File.ReadAllText(Path.Combine(served, "1.0.1", "bundle_hash")), File.ReadAllText(Cached(GameInitParamManager.BUNDLE_HASH_FILE)));
            Assert.Equal(3, manager.TotalCount);
            Assert.Equal(3, manager.LoadedCount);
            // Bytes are the Content lengths: 9 for ui, 10 for map and 19 for the manifest, 38 in
            // all.
            Assert.Equal(new[] { "ui", "map", "AssetBundles" }.Sum(name => Content(name).Length), manager.TotalBytes);
            Assert.Equal(manager.TotalBytes, manager.LoadedBytes);
            Assert.Equal("1.0.1", PlayerPrefs.GetString(GameInitParamManager.VERSION_KEY));

            // Nothing was republished, so the served version equals the stored one.
            Assert.Equal(BundleUpdateErrorCode.OK_SAME_VERSION, Run(false));

            // Only what changed is fetched: the new ui and the manifest.
            changedBundle = "ui";
            Publish("1.0.2", false, new[] { "ui", "map" });
            Assert.Equal(BundleUpdateErrorCode.OK, Run(false));
            Assert.Equal(2, manager.TotalCount);
            Assert.Equal(Content("ui"), File.ReadAllText(Cached("ui")));
        }

        [Fact]
        public void EngineCacheUpdateKeepsTheBundlesInCachingThenFindsTheSameVersion()
        {
            Publish("1.0.1", true, new[] { "ui" });

            Assert.Equal(BundleUpdateErrorCode.OK, Run(true));

            // The bundle is expected in Caching under the Hash128 of its MD5 from bundle_hash, and
            // the manifest under its version 7.
            Assert.True(Caching.IsVersionCached("ui", Hash128.Parse(Hash(Content("ui")))));
            Assert.True(Caching.IsVersionCached("AssetBundles", 7));
            // In this mode bundle_hash is saved straight in the persistent folder, not in the
            // cache folder.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, GameInitParamManager.BUNDLE_HASH_FILE)));
            Assert.Equal(2, manager.LoadedCount);
            Assert.Equal(manager.TotalBytes, manager.LoadedBytes);

            Assert.Equal(BundleUpdateErrorCode.OK_SAME_VERSION, Run(true));
        }

        [Theory]
        [InlineData(null, "2.0.0", VersionUtil.MobileOSType.Android, BundleUpdateErrorCode.REMOTE_APP_VERSION_HIGHER)]
        [InlineData(null, "1.1.0", VersionUtil.MobileOSType.IOS, BundleUpdateErrorCode.REMOTE_APP_VERSION_HIGHER)]
        [InlineData(null, "1.1.0", VersionUtil.MobileOSType.Android, BundleUpdateErrorCode.OK)]
        [InlineData(null, "0.9.0", VersionUtil.MobileOSType.Android, BundleUpdateErrorCode.REMOTE_APP_VERSION_LOWER)]
        [InlineData("1.0.5", "1.0.3", VersionUtil.MobileOSType.Android, BundleUpdateErrorCode.REMOTE_BUNDLE_VERSION_LOWER)]
        [InlineData(null, "1.0", VersionUtil.MobileOSType.Android, BundleUpdateErrorCode.VERSION_FORMAT_ERROR)]
        public void RemoteVersionDecidesTheOutcome(string stored, string remote, VersionUtil.MobileOSType os, BundleUpdateErrorCode expected)
        {
            if (stored != null)
            {
                PlayerPrefs.SetString(GameInitParamManager.VERSION_KEY, stored);
            }
            Publish(remote, false, new[] { "ui" });

            // The rows set these expectations: remote 1.1.0 is a higher app version on iOS but OK
            // on Android, and a two-part version is a format error.
            Assert.Equal(expected, Run(false, os));
        }

        [Fact]
        public void ServerThatDoesNotAnswerIsReported()
        {
            listener.Stop();

            Assert.Equal(BundleUpdateErrorCode.CONNECTION_UNREACHED, Run(false));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MissingBundleEndsInADownloadError(bool engineCache)
        {
            // lost is listed in bundle_hash but has no file, so fetching it meets a 404, which the
            // message is expected to name.
            Publish("1.0.1", engineCache, new[] { "ui" }, "lost");

            Assert.Equal(BundleUpdateErrorCode.BUNDLE_DOWNLOAD_ERROR, Run(engineCache));
            Assert.Contains("lost", message);
            Assert.Contains("404", message);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BundleThatCannotBeSavedEndsInADownloadError(bool diskFull)
        {
            // A stored version that must survive the failed update, as the last asserts check.
            PlayerPrefs.SetString(GameInitParamManager.VERSION_KEY, "1.0.0");
            Publish("1.0.1", false, new[] { "ui" });
            // Larger than a file buffer, so on a full disk the write itself fails, not the closing flush.
            File.WriteAllText(Path.Combine(served, "1.0.1", "ui"), new string('x', 20000));
            Directory.CreateDirectory(Cached(""));
            if (diskFull)
            {
                // /dev/full can be opened, but every write to it fails for lack of space, so the
                // 20000 bytes of ui cannot be saved.
                File.CreateSymbolicLink(Cached("ui"), "/dev/full");
            }
            else
            {
                Directory.CreateDirectory(Cached("ui"));
            }

            Assert.Equal(BundleUpdateErrorCode.BUNDLE_DOWNLOAD_ERROR, Run(false));
            Assert.Contains("Caching failed", message);
            // A failed save must neither advance the stored version nor keep the new bundle_hash.
            Assert.Equal("1.0.0", PlayerPrefs.GetString(GameInitParamManager.VERSION_KEY));
            Assert.False(File.Exists(Cached(GameInitParamManager.BUNDLE_HASH_FILE)));
        }

        /// <summary>
        /// Discards every log call, so the runs print nothing.
        /// </summary>
        private sealed class SilentLogger : client_utils.ILogger
        {
            public void Log(string formatText, params object[] args)
            {
            }

            public void LogWarning(string formatText, params object[] args)
            {
            }

            public void LogError(string formatText, params object[] args)
            {
            }

            public void LogException(Exception message)
            {
            }
        }
    }
}
