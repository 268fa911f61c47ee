/*
 * Checks a remote server for newer asset bundles and downloads the ones whose hashes changed,
 * either into Unity's built-in cache or as files under a folder in the persistent data path.
 * StartUpdate takes the local version from a bundled JSON resource and PlayerPrefs, then sends a
 * version request. Each later Update call polls the one stage in flight: the version request, then
 * the hash-file request, then a pool of bundle downloads capped by threadCount, then any pending
 * asynchronous file writes. The version comparison decides whether to stop early or fetch the
 * remote hash list. That list is compared with the previously saved one to build the download
 * queue, and only a run with no failures saves the new list and stores the new version.
 */
#region Using

using client_utils;
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VersionUtil = client_utils.VersionUtil;
using ILogger = client_utils.ILogger;

#endregion

namespace client_update_manager
{
    /// <summary>
    /// Result codes handed to the finish callback; CONNECTION_UNREACHED covers a failed version or
    /// hash-file request, and BUNDLE_DOWNLOAD_ERROR is used when any bundle failed to download or
    /// be cached.
    /// </summary>
    public enum BundleUpdateErrorCode
    {
        OK = 0,
        VERSION_FORMAT_ERROR,
        REMOTE_APP_VERSION_HIGHER,
        REMOTE_APP_VERSION_LOWER,
        REMOTE_BUNDLE_VERSION_LOWER,
        BUNDLE_DOWNLOAD_ERROR,
        /// <summary>
        /// Sent when both the app part and the bundle part of the remote version match the local
        /// one, so no hash list is fetched and PlayerPrefs is left as it was.
        /// </summary>
        OK_SAME_VERSION,
        BUNDLE_HASH_FILE_CACHE_FAILED,
        BUNDLE_DOWNLOADED_LIST_CACHE_FAILED,
        CONNECTION_UNREACHED,
    }

    /// <summary>
    /// errorMessage is an empty string for OK and OK_SAME_VERSION and carries the collected failure
    /// text otherwise.
    /// </summary>
    public delegate void BundleUpdateFinishedCallback(BundleUpdateErrorCode errorCode, string errorMessage);

    /// <summary>
    /// Ready is set by StartUpdate and stays while the version request is out, Checking while the
    /// hash file is fetched, Downloading once bundle requests start, and Completed is set before
    /// every callback invocation.
    /// </summary>
    public enum BundleUpdateState
    {
        Ready = 0,
        Checking,
        Downloading,
        Completed,
    }

    /// <summary>
    /// Init must run before StartUpdate, and Update has to be called repeatedly, for example once
    /// per frame, because no stage advances unless Update polls it.
    /// </summary>
    public interface IBundleUpdateManager
    {
        bool IsUpdating { get; }
        void Update();
        int LoadedCount { get; }
        int TotalCount { get; }
        long LoadedBytes { get; }
        long TotalBytes { get; }
        BundleUpdateState CurrentState { get; }

        void Init(VersionUtil.MobileOSType type, bool useInnerCache, string versionKey, string versionFile, string bundleHashFile, string serverIp, ushort serverPort, int threadCount, ILogger logger, string cacheFolder, string bundleDownloadListName);
        void StartUpdate(BundleUpdateFinishedCallback callback);

        void Dispose();
    }

    public class BundleUpdateManager : IBundleUpdateManager
    {
        #region Const Fields

        private const string PROTOCOL_HEAD = "http://";

        #endregion Const Fields

        #region Private Fields

        /// <summary>
        /// PlayerPrefs key under which the version of the last fully applied update is kept.
        /// </summary>
        private string versionKey = string.Empty;
        private string versionFile = string.Empty;
        private string bundleHashFile = string.Empty;
        private string url = string.Empty;
        /// <summary>
        /// Local version read by InitVersion at the start of each run and compared with the remote
        /// one.
        /// </summary>
        private string version = string.Empty;
        /// <summary>
        /// Remote version; it becomes the folder segment of hash-file and bundle URLs and is
        /// written to PlayerPrefs only after a run with no failures.
        /// </summary>
        private string newVersion = string.Empty;
        /// <summary>
        /// Taken from the downloaded hash file; in inner-cache mode it is also the folder segment
        /// of bundle URLs and the name under which the manifest is queued.
        /// </summary>
        private string manifestName = string.Empty;
        /// <summary>
        /// Downloaded hash-list text, kept until BundleUpdateFinished so it is saved only when
        /// every bundle succeeded.
        /// </summary>
        private string loadedHashFileContent = string.Empty;
        private string cacheFolder = string.Empty;
        private string bundleDownloadListName = string.Empty;
        /// <summary>
        /// Set only when the built-in cache is not used; it stays empty otherwise.
        /// </summary>
        private string bundlesSavingPath = string.Empty;

        private bool useInnerCache;
        private BundleUpdateFinishedCallback finishCallback = null;
        /// <summary>
        /// Static, so all instances share it; it guards failedBundles and bundlesToSave against
        /// write callbacks that may run off the main thread.
        /// </summary>
        private static object fileOperationLock = new object();
        /// <summary>
        /// Bundle requests in flight; setting it to null marks the download stage as finished for
        /// Update.
        /// </summary>
        private List<WWW> requestList = null;
        private bool isUpdating = false;
        private int loadedCount = 0;
        private int totalCount = 0;
        private long loadedBytes = 0;
        /// <summary>
        /// Partial bytes of the unfinished requests, recomputed from zero on each progress pass.
        /// </summary>
        private long loadingBytes = 0;
        private long totalBytes = 0;
        /// <summary>
        /// Maximum number of bundle requests running at the same time.
        /// </summary>
        private int threadCount = 0;
        private BundleUpdateState currentState = BundleUpdateState.Ready;
        private WWW versionRequest = null;
        private WWW hashFileRequest = null;
        private Queue<string> bundlesToDownload = null;
        /// <summary>
        /// File-cache mode only: names whose bytes still have to be written; values are null
        /// placeholders, and the field becomes null once nothing is pending.
        /// </summary>
        private Dictionary<string, object> bundlesToSave = null;
        /// <summary>
        /// Inner-cache mode only: the hash text per bundle, parsed as Hash128 or, for the manifest,
        /// as an int CRC.
        /// </summary>
        private Dictionary<string, string> bundlesToDownloadHash = null;
        private Dictionary<string, long> bundlesToDownloadSize = null;
        /// <summary>
        /// Failure messages keyed by request URL or by bundle name, collected over one run and
        /// reported together at the end.
        /// </summary>
        private Dictionary<string, string> failedBundles = null;
        private ILogger logger = null;
        private VersionUtil.MobileOSType os = VersionUtil.MobileOSType.Unknown;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Stores configuration only and starts nothing. It must come before StartUpdate, because
        /// ClearCachedResources deletes bundlesSavingPath, which is set here. cacheFolder and
        /// bundleDownloadListName are ignored when the built-in cache is used.
        /// </summary>
        public void Init(VersionUtil.MobileOSType type, bool useInnerCache, string versionKey, string versionFile, string bundleHashFile, string serverIp, ushort serverPort, int threadCount, ILogger logger, string cacheFolder = "", string bundleDownloadListName = "")
        {
            this.os = type;
            this.useInnerCache = useInnerCache;
            this.versionKey = versionKey;
            this.versionFile = versionFile;
            this.bundleHashFile = bundleHashFile;
            this.url = PROTOCOL_HEAD + serverIp + ":" + serverPort + "/";
            this.threadCount = threadCount;
            this.logger = logger;
            if (!this.useInnerCache)
            {
                this.cacheFolder = cacheFolder;
                this.bundleDownloadListName = bundleDownloadListName;
                // For example cacheFolder "bundles" gives persistentDataPath + "/bundles"; an
                // empty cacheFolder leaves a path ending in "/".
                this.bundlesSavingPath = Application.persistentDataPath + "/" + this.cacheFolder;
            }

            this.logger.Log("BundleUpdateManager.Init: \nOSType={0} \nuseInnerCache={1} \nurl={2} \nthreadCount={3} \nversionKey={4} \nversionFile={5} \nbundleHashFile={6}",
                this.os, this.useInnerCache, this.url, this.threadCount, this.versionKey, this.versionFile, this.bundleHashFile);
       }

        /// <summary>
        /// Throws before touching any state when callback is null. Otherwise it resets the state,
        /// settles the local version (which may wipe cached bundles), gives the run a fresh failure
        /// map and sends the version request, which Update then polls.
        /// </summary>
        public void StartUpdate(BundleUpdateFinishedCallback callback)
        {
            if (callback != null)
            {
                currentState = BundleUpdateState.Ready;
                // Runs before any request, so a cache wipe triggered by a newer bundled version
                // cannot remove files this run downloads.
                version = InitVersion(ClearCachedResources);
                finishCallback = callback;
                isUpdating = true;
                failedBundles = new Dictionary<string, string>();
                ProcessVersion();
            }
            else
            {
                throw new Exception("callback param cannot be null.");
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Reads "version" from the bundled JSON resource. When no value is stored under
        /// versionKey, or the stored one compares below the bundled one, the bundled version is
        /// stored and clearCacheCall runs. A stored version that compares equal or higher is kept,
        /// so bundles already downloaded for it survive. The return value is whatever PlayerPrefs
        /// holds afterwards.
        /// </summary>
        private string InitVersion(Action clearCacheCall)
        {
            TextAsset text = Resources.Load<TextAsset>(versionFile);
            JsonData jsonData = LitJson.JsonMapper.ToObject(text.text);
            string versionCode = jsonData["version"].ToString();

            if (PlayerPrefs.HasKey(versionKey))
            {
                string storedVersion = PlayerPrefs.GetString(versionKey);
                if (VersionUtil.CompareVersion(storedVersion, versionCode) < 0)
                {
                    PlayerPrefs.SetString(versionKey, versionCode);
                    clearCacheCall.Invoke();
                }
            }
            else
            {
                PlayerPrefs.SetString(versionKey, versionCode);
                clearCacheCall.Invoke();
            }

            return PlayerPrefs.GetString(versionKey);
        }

        /// <summary>
        /// With the built-in cache, the whole Unity cache is cleaned, not just this manager's
        /// bundles. Otherwise the saving folder is removed recursively, together with the saved
        /// hash list and download list, so the next comparison falls back to the hash list in
        /// Resources.
        /// </summary>
        private void ClearCachedResources()
        {
            if (useInnerCache)
            {
                Caching.CleanCache();
            }
            else
            {
                if (Directory.Exists(bundlesSavingPath))
                {
                    Directory.Delete(bundlesSavingPath, true);
                }
            }
        }

        private void ProcessVersion()
        {
            // The query value is built from the first eight bytes of a new Guid, so each check
            // uses a different URL and an intermediate cache should not return a stale version
            // file.
            versionRequest = new WWW(url + versionFile + "?v=" + BitConverter.ToUInt64(Guid.NewGuid().ToByteArray(), 0));
        }

        private void ProcessBundleHash()
        {
            // The hash list is read from the folder named after the remote version, for example
            // url + newVersion + "/" + bundleHashFile.
            hashFileRequest = new WWW(url + newVersion + "/" + bundleHashFile);
        }

        /// <summary>
        /// Resets the progress counters and starts the first batch. For example, with 10 queued
        /// names and threadCount 3, three requests start here and UpdateDownloadProgress starts the
        /// other seven as slots free up.
        /// </summary>
        private void DownloadBundles()
        {
            currentState = BundleUpdateState.Downloading;
            requestList = new List<WWW>();
            totalCount = bundlesToDownload.Count;
            totalBytes = GetTotalBytes();
            loadedCount = 0;
            loadedBytes = 0;
            loadingBytes = 0;
            int dequeueCount = Mathf.Min(totalCount, threadCount);

            if (useInnerCache)
        {
            for (int i = 0; i < dequeueCount; i++)
            {
                string bundleName = bundlesToDownload.Dequeue();
                // The manifest's version field is used as an int CRC, while ordinary bundles use
                // their hash text as a Hash128.
                if (bundleName == manifestName)
                    {
                        int crc = int.Parse(bundlesToDownloadHash[bundleName]);
                        // A version already in the cache is only marked as used and gets no
                        // request, so it never adds to loadedCount or loadedBytes even though
                        // totalCount and totalBytes include it.
                        if (!Caching.IsVersionCached(bundleName, crc))
                            requestList.Add(WWW.LoadFromCacheOrDownload(url + newVersion + "/" + manifestName + "/" + bundleName, crc));
                        else
                            Caching.MarkAsUsed(bundleName, crc);
                    }
                    else
                    {
                        Hash128 hash128 = Hash128.Parse(bundlesToDownloadHash[bundleName]);
                        if (!Caching.IsVersionCached(bundleName, hash128))
                            requestList.Add(WWW.LoadFromCacheOrDownload(url + newVersion + "/" + manifestName + "/" + bundleName, hash128));
                        else
                            Caching.MarkAsUsed(bundleName, hash128);
                    }
            }
        }
        else
        {
            for (int i = 0; i < dequeueCount; i++)
            {
                string bundleName = bundlesToDownload.Dequeue();
                // Plain request; its bytes are written to disk in UpdateDownloadProgress once it
                // is done.
                requestList.Add(new WWW(url + newVersion + "/" + bundleName));
            }
        }
        }

        /// <summary>
        /// Sums the expected sizes of every queued name, including the manifest when it was queued.
        /// </summary>
        private long GetTotalBytes()
        {
            long totalBytes = 0;
            foreach (long bytes in bundlesToDownloadSize.Values)
            {
                totalBytes += bytes;
            }
            return totalBytes;
        }

        /// <summary>
        /// Handles the finished version request and chooses the next step. A negative appCode
        /// either ends with REMOTE_APP_VERSION_HIGHER, when a reinstall is needed, or goes on to
        /// the hash list. A positive appCode ends the run. With equal app parts, the sign of
        /// bundleCode chooses between REMOTE_BUNDLE_VERSION_LOWER, OK_SAME_VERSION and fetching the
        /// hash list.
        /// </summary>
        private void ProcessVersionFinished()
        {
            // The request is disposed and nulled on this path too, so a later Update does not
            // process it again.
            if (!string.IsNullOrEmpty(versionRequest.error))
            {
                string error = versionRequest.error;
                versionRequest.Dispose();
                versionRequest = null;
                isUpdating = false;
                currentState = BundleUpdateState.Completed;
                finishCallback(BundleUpdateErrorCode.CONNECTION_UNREACHED, string.Format("Bad connection. ErrorMessage={0}", error));
                return;
            }

            JsonData jsonData = LitJson.JsonMapper.ToObject(versionRequest.text);
            versionRequest.Dispose();
            versionRequest = null;
            // This local shadows the field; the field is assigned only on the branches that
            // continue to the hash list or report the same version.
            string newVersion = jsonData["version"].ToString();

            int appCode, bundleCode;
            try
            {
                // Splits the comparison into an app part and a bundle part; a version string it
                // cannot handle throws, and the run ends with VERSION_FORMAT_ERROR.
                VersionUtil.CompareVersion(version, newVersion, out appCode, out bundleCode);
            }
            catch(Exception ex)
            {
                isUpdating = false;
                currentState = BundleUpdateState.Completed;
                finishCallback(BundleUpdateErrorCode.VERSION_FORMAT_ERROR, ex.Message);
                return;
            }

            if (appCode < 0)
            {
                // Whether a higher remote app version still allows a bundle-only update is decided
                // by VersionUtil for the configured OS type.
                bool isReinstall = VersionUtil.NeedToReinstall(version, newVersion, os);
                if (isReinstall)
                {
                    isUpdating = false;
                    currentState = BundleUpdateState.Completed;
                    finishCallback(BundleUpdateErrorCode.REMOTE_APP_VERSION_HIGHER, "Remote app version code is higher and need to update main app version.");
                }
                else
                {
                    // No reinstall is needed, so the update goes on with the hash list of the
                    // remote version.
                    currentState = BundleUpdateState.Checking;
                    this.newVersion = newVersion;
                    ProcessBundleHash();
                }
                return;
            }
            else if(appCode > 0)
            {
                isUpdating = false;
                currentState = BundleUpdateState.Completed;
                finishCallback(BundleUpdateErrorCode.REMOTE_APP_VERSION_LOWER, "Remote app version code should not be lower.");
                return;
            }
            else
            {
                if (bundleCode > 0)
                {
                    isUpdating = false;
                    currentState = BundleUpdateState.Completed;
                    finishCallback(BundleUpdateErrorCode.REMOTE_BUNDLE_VERSION_LOWER, "Remote bundle version code should not be lower.");
            return;
        }
            else if (bundleCode == 0)
            {
                    isUpdating = false;
                currentState = BundleUpdateState.Completed;
                    // newVersion is recorded, but PlayerPrefs is not changed because nothing was
                    // downloaded.
                    this.newVersion = newVersion;
                    finishCallback(BundleUpdateErrorCode.OK_SAME_VERSION, "");
                    return;
            }
                else
                {
                    currentState = BundleUpdateState.Checking;
                    this.newVersion = newVersion;
                    ProcessBundleHash();
                }
            }
        }

        /// <summary>
        /// Handles the finished hash-list request. It loads the previous list from disk, or from
        /// Resources when none was saved, and queues every bundle that is new or whose hash
        /// differs. In file-cache mode it also writes the download list and registers each name as
        /// pending. It then always calls DownloadBundles, even when the queue is empty.
        /// </summary>
        private void ProcessBundleHashFinished()
        {
            if (!string.IsNullOrEmpty(hashFileRequest.error))
            {
                string error = hashFileRequest.error;
                hashFileRequest.Dispose();
                hashFileRequest = null;
                isUpdating = false;
                currentState = BundleUpdateState.Completed;
                finishCallback(BundleUpdateErrorCode.CONNECTION_UNREACHED, string.Format("Bad connection. ErrorMessage={0}", error));
                return;
            }

            // The same location SaveTextToPersistentPath writes to, so a successful run's list is
            // what the next run compares against.
            string oldHashFilePath = useInnerCache ? Application.persistentDataPath + "/" + bundleHashFile : bundlesSavingPath + "/" + bundleHashFile;
            string oldHashFileContent = string.Empty;
            if (File.Exists(oldHashFilePath))
            {
                using (StreamReader sr = new StreamReader(oldHashFilePath))
                {
                    sr.BaseStream.Position = 0;
                    oldHashFileContent = sr.ReadToEnd();
                }
            }
            else
            {
                // Used on the first run or after ClearCachedResources deleted the saving folder.
                TextAsset asset = Resources.Load<TextAsset>(bundleHashFile);
                oldHashFileContent = asset.text;
            }

            JsonData oldJsonData = LitJson.JsonMapper.ToObject(oldHashFileContent);

            loadedHashFileContent = hashFileRequest.text;
            hashFileRequest.Dispose();
            hashFileRequest = null;

            // Created here, before the download list and bundle files are written into it.
            if (!useInnerCache)
            {
                if (!Directory.Exists(bundlesSavingPath))
                {
                    Directory.CreateDirectory(bundlesSavingPath);
                }
            }

            JsonData jsonData = LitJson.JsonMapper.ToObject(loadedHashFileContent);
            JsonData manifestData = jsonData["manifest"];
            manifestName = manifestData["name"].ToString();
            string manifestHash = manifestData["version"].ToString();
            // The manifest has its own size entry, which is added to the totals only when the
            // manifest is queued.
            long manifestSize = long.Parse(manifestData["size"].ToString());

            JsonData oldBundleData = oldJsonData["bundles"];
            JsonData jBundleData = jsonData["bundles"];
            List<string> keys = new List<string>(jBundleData.Keys);
            bundlesToDownload = new Queue<string>();
            bundlesToDownloadSize = new Dictionary<string, long>();
            if (useInnerCache)
            {
                bundlesToDownloadHash = new Dictionary<string, string>();
                for (int i = 0, iMax = keys.Count; i < iMax; i++)
                {
                    string key = keys[i];
                    // For example, old bundles {a:h1, b:h2} and new {a:h1, b:h3, c:h4} queue b,
                    // because its hash changed, and c, because it is new; a is skipped.
                    if (!oldBundleData.Keys.Contains(key) || oldBundleData[key]["hash"].ToString() != jBundleData[key]["hash"].ToString())
                    {
                        bundlesToDownload.Enqueue(key);
                        bundlesToDownloadHash.Add(key, jBundleData[key]["hash"].ToString());
                        bundlesToDownloadSize.Add(key, long.Parse(jBundleData[key]["size"].ToString()));
                    }
                }

                // The manifest is appended last, and only when at least one bundle changed; in the
                // example above the queue becomes b, c, manifest.
                if (bundlesToDownload.Count > 0)
                {
                    bundlesToDownload.Enqueue(manifestName);
                    bundlesToDownloadHash.Add(manifestName, manifestHash);
                    bundlesToDownloadSize.Add(manifestName, manifestSize);
                }
            }
            else
            {
                bundlesToSave = new Dictionary<string, object>();
                // Builds {"path": savingPath, "list": [names]}, which names the same bundles that
                // are queued for download, including the manifest when present.
                JsonWriter writer = new JsonWriter();
                writer.WriteObjectStart();
                writer.WritePropertyName("path");
                writer.Write(bundlesSavingPath);
                writer.WritePropertyName("list");
                writer.WriteArrayStart();
                for (int i = 0, iMax = keys.Count; i < iMax; i++)
                {
                    string key = keys[i];
                    if (!oldBundleData.Keys.Contains(key) || oldBundleData[key]["hash"].ToString() != jBundleData[key]["hash"].ToString())
                    {
                        writer.Write(key);
                        bundlesToDownload.Enqueue(key);
                        // A placeholder entry per file that still has to be written;
                        // RemoveBundleToSave deletes entries as writes finish or fail.
                        bundlesToSave.Add(key, null);
                        bundlesToDownloadSize.Add(key, long.Parse(jBundleData[key]["size"].ToString()));
                    }
                }

                if (bundlesToDownload.Count > 0)
                {
                    writer.Write(manifestName);
                    bundlesToDownload.Enqueue(manifestName);
                    bundlesToSave.Add(manifestName, null);
                    bundlesToDownloadSize.Add(manifestName, manifestSize);
                }
                writer.WriteArrayEnd();
                writer.WriteObjectEnd();

                string content = writer.ToString();
                try
                {
                    // Written into bundlesSavingPath; any exception ends the run with
                    // BUNDLE_DOWNLOADED_LIST_CACHE_FAILED before a download starts.
                    SaveTextToPersistentPath(bundleDownloadListName, content);
                }
                catch (Exception ex)
                {
                    isUpdating = false;
                    currentState = BundleUpdateState.Completed;
                    finishCallback(BundleUpdateErrorCode.BUNDLE_DOWNLOADED_LIST_CACHE_FAILED, string.Format("Bundles downloaded list cached failed. ErrorMessage={0}, StackTrace={1}", ex.Message, ex.StackTrace));
                    return;
                }

                // With nothing changed, the pending map is dropped at once so Update does not wait
                // on it.
                if (bundlesToSave.Count == 0)
                {
                    SaveFilesFinished();
                }
            }

            // With an empty queue, requestList starts empty, the next progress pass sets it to
            // null, and the run finishes with OK, saving the new hash list.
            DownloadBundles();
        }

        /// <summary>
        /// Overwrites any existing file, because append is false; the folder matches the one
        /// ProcessBundleHashFinished reads the old hash list from.
        /// </summary>
        private void SaveTextToPersistentPath(string fileName, string content)
        {
            if(useInnerCache)
            {
                using (StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/" + fileName, false))
                {
                    sw.Write(content);
                }
            }
            else
            {
                using (StreamWriter sw = new StreamWriter(bundlesSavingPath + "/" + fileName, false))
                {
                    sw.Write(content);
                }
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file. The write is asynchronous, and the stream is
        /// closed only in FileAsyncCallback, which receives the stream and name through the state
        /// array.
        /// </summary>
        private void SaveBinaryToPersistentPath(string fileName, byte[] content)
        {
            FileStream fs = File.Open(GetBundleSavingFilePath(fileName), FileMode.Create, FileAccess.ReadWrite);
            fs.BeginWrite(content, 0, content.Length, FileAsyncCallback, new object[]{ fs, fileName });
        }

        /// <summary>
        /// Resolves the name against the saving folder and rejects results outside it. For example,
        /// base "/data/cache/" and name "../x" resolve to "/data/x", which does not start with the
        /// base, so an IOException is thrown and the caller records the failure.
        /// </summary>
        private string GetBundleSavingFilePath(string fileName)
        {
            string basePath = Path.GetFullPath(bundlesSavingPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            if (!fullPath.StartsWith(basePath, StringComparison.Ordinal))
            {
                throw new IOException(string.Format("Bundle file path is outside the cache folder. Name={0}", fileName));
            }
            return fullPath;
        }

        /// <summary>
        /// Completion callback of the asynchronous write, which may run on another thread; hence
        /// the shared lock. The nested lock taken in RemoveBundleToSave is allowed because C# locks
        /// can be re-entered by the same thread.
        /// </summary>
        private void FileAsyncCallback(IAsyncResult ar)
        {
            lock(fileOperationLock)
            {
                object[] objs = (object[])ar.AsyncState;
                FileStream fs = (FileStream)objs[0];
                string fileName = (string)objs[1];
                try
                {
                    fs.EndWrite(ar);
                    ar.AsyncWaitHandle.Close();
                    fs.Close();
                    fs.Dispose();
                    logger.Log("Bundle cached complete. Name={0}", fileName);
                }
                catch(Exception ex)
                {
                    // Failures here are keyed by bundle name, while download failures use the
                    // request URL.
                    failedBundles.Add(fileName, string.Format("Caching failed. ErrorMessage={0}. StackTrace={1}", ex.Message, ex.StackTrace));
                }
                // Runs on success and failure alike, so the pending count keeps shrinking and the
                // wait in Update can end.
                RemoveBundleToSave(fileName);
            }
        }

        /// <summary>
        /// Once the last pending entry is removed, the map is set to null, which lets Update move
        /// on to BundleUpdateFinished.
        /// </summary>
        private void RemoveBundleToSave(string fileName)
        {
            lock(fileOperationLock)
            {
                bundlesToSave.Remove(fileName);
                if (bundlesToSave.Count <= 0)
                {
                    SaveFilesFinished();
                }
            }
        }

        private void SaveFilesFinished()
        {
            bundlesToSave = null;
        }

        /// <summary>
        /// One polling pass over the active requests. Finished ones are checked, counted and
        /// removed, while unfinished ones add their partial bytes. Freed slots are then refilled
        /// from the queue. The list is set to null when it ends up empty.
        /// </summary>
        private void UpdateDownloadProgress()
        {
            loadingBytes = 0;
            int listCount = requestList.Count;
            if (useInnerCache)
            {
                for (int i = 0; i < listCount; i++)
                {
                    string bundleName = requestList[i].url;
                    // The bundle name is the last URL segment, for example ".../manifestName/ui"
                    // gives "ui", and it is the key into the size and hash maps.
                    bundleName = bundleName.Substring(bundleName.LastIndexOf('/') + 1);
                    if (requestList[i].isDone)
                        {
                            if (!string.IsNullOrEmpty(requestList[i].error))
                            {
                                failedBundles.Add(requestList[i].url, requestList[i].error);
                        }
                        else
                        {
                            // A download without an error counts only if Unity now reports that
                            // exact version as cached.
                            if (bundleName == manifestName)
                            {
                                int crc = int.Parse(bundlesToDownloadHash[bundleName]);
                                if(!Caching.IsVersionCached(bundleName, crc))
                                {
                                    failedBundles.Add(requestList[i].url, "Caching failed and free space may not be enough.");
                            }
                            else
                            {
                                    loadedBytes += bundlesToDownloadSize[bundleName];
                                    logger.Log("Download bundle complete. URL={0}", requestList[i].url);
                                }
                        }
                        else
                        {
                                Hash128 hash128 = Hash128.Parse(bundlesToDownloadHash[bundleName]);
                                if(!Caching.IsVersionCached(bundleName, hash128))
                                {
                                    failedBundles.Add(requestList[i].url, "Caching failed and free space may not be enough.");
                                }
                                else
                                {
                                    loadedBytes += bundlesToDownloadSize[bundleName];
                                    logger.Log("Download bundle complete. URL={0}", requestList[i].url);
                                }
                            }
                            }
                        // Removing the entry while iterating requires stepping i and listCount
                        // back so the next element is not skipped; loadedCount also counts failed
                        // requests.
                        requestList[i].Dispose();
                            requestList[i] = null;
                            requestList.RemoveAt(i);
                            i--;
                        listCount--;
                        loadedCount++;
                    }
                    else
                    {
                        // For example, a 2000-byte bundle at progress 0.5 adds 1000; the clamp
                        // keeps a progress value above 1 from counting more than the bundle's
                        // size.
                        long progressBytes = (long)(bundlesToDownloadSize[bundleName] * requestList[i].progress);
                        progressBytes = progressBytes > bundlesToDownloadSize[bundleName] ? bundlesToDownloadSize[bundleName] : progressBytes;
                        loadingBytes += progressBytes;
                    }
                }

                // For example, threadCount 4 with one request still active and 5 names queued
                // starts 3 new requests.
                int dequeueCount = Mathf.Min(threadCount - requestList.Count, bundlesToDownload.Count);
                for (int i = 0; i < dequeueCount; i++)
                {
                    string bundleName = bundlesToDownload.Dequeue();
                    if (bundleName == manifestName)
                        {
                            int crc = int.Parse(bundlesToDownloadHash[bundleName]);
                            if (!Caching.IsVersionCached(bundleName, crc))
                            requestList.Add(WWW.LoadFromCacheOrDownload(url + newVersion + "/" + manifestName + "/" + bundleName, crc));
                        else
                            Caching.MarkAsUsed(bundleName, crc);
                    }
                    else
                    {
                            Hash128 hash128 = Hash128.Parse(bundlesToDownloadHash[bundleName]);
                            if (!Caching.IsVersionCached(bundleName, hash128))
                            requestList.Add(WWW.LoadFromCacheOrDownload(url + newVersion + "/" + manifestName + "/" + bundleName, hash128));
                        else
                            Caching.MarkAsUsed(bundleName, hash128);
                        }
                    }
                }
            else
            {
                for (int i = 0; i < listCount; i++)
                {
                    string bundleName = requestList[i].url;
                    bundleName = bundleName.Substring(bundleName.LastIndexOf('/') + 1);
                    if (requestList[i].isDone)
                        {
                            if (!string.IsNullOrEmpty(requestList[i].error))
                            {
                                // Locked because FileAsyncCallback can add to the same map from
                                // another thread.
                                lock(fileOperationLock)
                                {
                                    failedBundles.Add(requestList[i].url, requestList[i].error);
                                }
                                // A failed download will never be written, so its pending entry is
                                // removed here.
                                RemoveBundleToSave(bundleName);
                            }
                            else
                            {
                                // Bytes count as loaded as soon as the download finishes, before
                                // the file write has completed.
                                loadedBytes += bundlesToDownloadSize[bundleName];
                                logger.Log("Download bundle complete. URL={0}", requestList[i].url);
                                try
                                {
                                    // Can throw at once, from the path check or File.Open, and
                                    // that case is handled the same way as a failed download.
                                    SaveBinaryToPersistentPath(bundleName, requestList[i].bytes);
                                }
                                catch(Exception ex)
                                {
                                    lock(fileOperationLock)
                                    {
                                        failedBundles.Add(requestList[i].url, string.Format("Caching failed. ErrorMessage={0}. StackTrace={1}", ex.Message, ex.StackTrace));
                                    }
                                    RemoveBundleToSave(bundleName);
                                }
                        }
                        requestList[i].Dispose();
                        requestList[i] = null;
                        requestList.RemoveAt(i);
                        i--;
                        listCount--;
                        loadedCount++;
                    }
                    else
                    {
                        long progressBytes = (long)(bundlesToDownloadSize[bundleName] * requestList[i].progress);
                        progressBytes = progressBytes > bundlesToDownloadSize[bundleName] ? bundlesToDownloadSize[bundleName] : progressBytes;
                        loadingBytes += progressBytes;
                    }
                }

                int dequeueCount = Mathf.Min(threadCount - requestList.Count, bundlesToDownload.Count);
                for (int i = 0; i < dequeueCount; i++)
                {
                    string bundleName = bundlesToDownload.Dequeue();
                    requestList.Add(new WWW(url + newVersion + "/" + bundleName));
                }
            }

            // A null list ends the download stage; Update then waits for pending writes or
            // finishes.
            if (requestList.Count == 0)
            {
                requestList = null;
            }
        }

        /// <summary>
        /// Ends the run. Any failure reports all collected messages and leaves the saved hash list
        /// and PlayerPrefs version unchanged, so the next run compares against the old list again.
        /// Otherwise it saves the new list, stores newVersion and reports OK.
        /// </summary>
        private void BundleUpdateFinished()
        {
            currentState = BundleUpdateState.Completed;
            isUpdating = false;
            if (failedBundles.Count > 0)
            {
                string errorMsg = "";
                foreach(var kv in failedBundles)
                {
                    // Each entry becomes one line, "fileName=<key>errorMsg=<message>", with no
                    // separator between the two parts.
                    errorMsg += "fileName=" + kv.Key + "errorMsg=" + kv.Value + "\n";
                }
                finishCallback(BundleUpdateErrorCode.BUNDLE_DOWNLOAD_ERROR, errorMsg);
            }
            else
            {
                try
            {
                        // A failed save is only logged as a warning and the run still reports OK,
                        // but the next run then compares against the older list.
                        SaveTextToPersistentPath(bundleHashFile, loadedHashFileContent);
                    }
                catch (Exception ex)
                {
                    logger.LogWarning("Fail to save the downloaded hash file. FileName={0}, ErrorMessage={1}. StackTrace={2}", bundleHashFile, ex.Message, ex.StackTrace);
                }
                PlayerPrefs.SetString(versionKey, newVersion);
                finishCallback(BundleUpdateErrorCode.OK, "");
            }
        }

        #endregion Private Methods

        #region Public Properties

        public bool IsUpdating
        {
            get
            {
                return isUpdating;
            }
        }

        public int LoadedCount
        {
            get
            {
                return loadedCount;
            }
        }

        public int TotalCount
        {
            get
            {
                return totalCount;
            }
        }

        /// <summary>
        /// Checks the stages in order and handles at most one per call. Each stage nulls its field
        /// when done, which exposes the next check. The last branch is reached only when all four
        /// fields are null.
        /// </summary>
        public void Update()
        {
            if (isUpdating)
            {
                if (versionRequest != null)
                {
                    if (versionRequest.isDone)
                    {
                        ProcessVersionFinished();
                    }
                }
                else if (hashFileRequest != null)
                {
                    if (hashFileRequest.isDone)
                    {
                        ProcessBundleHashFinished();
                    }
                }
                else if (requestList != null)
                {
                    UpdateDownloadProgress();
                }
                else if (bundlesToSave != null)
                {
                    //等待文件存储到本地再结束
                }
                else
                {
                    // Reached once the version request, hash request, active downloads and pending
                    // writes are all gone.
                    BundleUpdateFinished();
                }
            }
        }

        /// <summary>
        /// Disposes outstanding requests and clears every per-run field and setting, including the
        /// logger and the URL, so Init must be called again before another StartUpdate.
        /// currentState, useInnerCache and the OS type are left as they were.
        /// </summary>
        public void Dispose()
        {
            versionKey = string.Empty;
            versionFile = string.Empty;
            bundleHashFile = string.Empty;
            cacheFolder = string.Empty;
            bundleDownloadListName = string.Empty;
            url = string.Empty;
            version = string.Empty;
            newVersion = string.Empty;
            bundlesSavingPath = string.Empty;
            loadedHashFileContent = string.Empty;
            finishCallback = null;
            if (requestList != null)
                requestList.ForEach(request => request.Dispose());
            requestList = null;
            isUpdating = false;
            loadedCount = 0;
            totalCount = 0;
            loadedBytes = 0;
            loadingBytes = 0;
            totalBytes = 0;
            threadCount = 0;
            if (versionRequest != null)
                versionRequest.Dispose();
            versionRequest = null;
            if (hashFileRequest != null)
                hashFileRequest.Dispose();
            hashFileRequest = null;
            bundlesToDownload = null;
            bundlesToSave = null;
            bundlesToDownloadHash = null;
            bundlesToDownloadSize = null;
            failedBundles = null;
            logger = null;
        }

        /// <summary>
        /// Adds the partial bytes of unfinished requests to the bytes of completed ones, so
        /// progress moves smoothly between completions.
        /// </summary>
        public long LoadedBytes
        {
            get
            {
                return loadedBytes + loadingBytes;
            }
        }

        public long TotalBytes
        {
            get
            {
                return totalBytes;
            }
        }

        public BundleUpdateState CurrentState
        {
            get
            {
                return currentState;
            }
        }

        #endregion
    }
}
