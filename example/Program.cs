/*
 * Runs one bundle hot update from the command line and turns its outcome into an exit code. Main
 * builds the launch settings and passes them, with a console logger, to a BundleUpdateManager. It
 * starts the update with a callback that stores the result. It then steps the engine and the
 * manager once per frame until that callback has run, printing the progress line whenever it
 * changes.
 */
using System;
using System.Threading;
using client_main_interface;
using client_update_manager;
using client_utils;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the bundle hot update as the game's launcher does: launch settings from the command
    /// line, then BundleUpdateManager driven frame by frame until it calls back.
    /// Usage: Example ADDRESS PORT [cache]; "cache" uses the engine cache instead of own files.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Fewer than two arguments exits with 2, which keeps it apart from the 0 and 1 that a
            // finished update gives.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Example ADDRESS PORT [cache]");
                return 2;
            }
            string address = args[0];
            // A port that ushort.Parse cannot read as a number in 0..65535 throws, and nothing
            // here catches it.
            ushort port = ushort.Parse(args[1]);
            // Only the exact lowercase word cache as the third argument turns caching on.
            bool useCaching = args.Length > 2 && args[2] == "cache";

            // The resource server's address and port, use_caching and four download threads; the
            // rest are the launcher's plain defaults.
            GameInitParamManager.Init("", 1f, false, true, false, false, 0, false, false, false, false, false, false, true,
                false, false, false, false, 0, address, address, port, "", "", 0, false, false, false, useCaching, false, true, true, 4, 2, 2);
            GameInitParams settings = GameInitParamManager.GameInitParams;

            BundleUpdateManager manager = new BundleUpdateManager();
            manager.Init(VersionUtil.MobileOSType.Android, settings.use_caching, GameInitParamManager.VERSION_KEY,
                GameInitParamManager.VERSION_FILE, GameInitParamManager.BUNDLE_HASH_FILE, GameInitParamManager.ResourceServerIP,
                GameInitParamManager.ResourceServerPort, settings.load_bundle_thread_num, new ConsoleLogger(),
                GameInitParamManager.CACHE_FOLDER, GameInitParamManager.DOWNLOADED_BUNDLE_LIST);

            // Null means the callback has not run yet, and that is what keeps the loop below
            // going.
            BundleUpdateErrorCode? result = null;
            string resultMessage = null;
            manager.StartUpdate((code, message) =>
            {
                result = code;
                resultMessage = message;
            });

            // Holds the last line printed, so an unchanged progress line is not repeated every
            // frame.
            string shown = null;
            while (result == null)
            {
                PlayerLoop.Frame(1f / GameInitParamManager.FRAME_RATE);
                manager.Update();
                string progress = string.Format("{0}: {1}/{2} bundles, {3}/{4} bytes", manager.CurrentState,
                    manager.LoadedCount, manager.TotalCount, manager.LoadedBytes, manager.TotalBytes);
                if (progress != shown)
                {
                    Console.WriteLine(progress);
                    shown = progress;
                }
                // Sleeps one frame's time after the frame's work, so a slow frame makes the loop
                // run below FRAME_RATE.
                Thread.Sleep((int)(1000 / GameInitParamManager.FRAME_RATE));
            }

            Console.WriteLine("{0} {1}", result, resultMessage);
            return result == BundleUpdateErrorCode.OK || result == BundleUpdateErrorCode.OK_SAME_VERSION ? 0 : 1;
        }

        private sealed class ConsoleLogger : ILogger
        {
            public void Log(string formatText, params object[] args)
            {
                Console.WriteLine(formatText, args);
            }

            public void LogWarning(string formatText, params object[] args)
            {
                // The prefix is joined before formatting, so the placeholders in formatText still
                // match args.
                Console.WriteLine("warning: " + formatText, args);
            }

            public void LogError(string formatText, params object[] args)
            {
                Console.Error.WriteLine("error: " + formatText, args);
            }

            public void LogException(Exception message)
            {
                Console.Error.WriteLine(message);
            }
        }
    }
}
