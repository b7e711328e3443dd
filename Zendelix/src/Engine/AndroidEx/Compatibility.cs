/*
 * Static Android helpers used by the audio engine and storage code: OS version and device checks,
 * core counts, free space, choosing files and cache directories by StorageType, and deriving
 * sample rate and buffer size from AudioManager properties. The storage lookups chain together.
 * GetPathToSpecificFile and GetDataDirectoryForExpectedFreeSpace go through StorageType values via
 * GetFilesDirectory, which returns internal storage or null when external media is unavailable.
 * All version properties go through GetVersion. AndroidSequencer uses NumberOfCores,
 * GetMinimumBufferSize and the recommended values when it creates its engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Telephony;
using Java.IO;
using Java.Util.Regex;
using Environment = Android.OS.Environment;
using SDKVersion = Android.OS.Build.VERSION;

using File = Java.IO.File;
using Settings = Zendelix.Services.Settings;
using Zendelix.Services;
using Zendelix.Engine.AndroidEx;

namespace Zendelix.Engine.AndroidEx
{
    public class Compatibility
    {
        public static string Device
        {
            get
            {
                return Build.Model + " " + Build.Manufacturer;
            }
        }

        /// <summary>
        /// Returns normally when an active, connected network exists; otherwise throws
        /// WebException.
        /// </summary>
        public static void CheckNetwork()
        {
            var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);

            var activeConnection = connectivityManager.ActiveNetworkInfo;
            if ((activeConnection == null) || !activeConnection.IsConnected)
                throw new WebException("No network");
        }

        /// <summary>
        /// Goes through every StorageType value except the last, in ascending value order, and
        /// returns the first existing file of at least size bytes. Smaller copies are skipped; null
        /// means none qualifies.
        /// </summary>
        public static string GetPathToSpecificFile(string fileName, long size)
        {
            var values = Enum.GetValues(typeof(StorageType));
            for (var i = 0; i < values.Length - 1; i++)
            {
                var dir = GetFilesDirectory((StorageType)values.GetValue(i));
                if (!string.IsNullOrEmpty(dir))
                {
                    var file = new File(Path.Combine(dir, fileName));
                    if (file.Exists() && file.Length() >= size)
                        return file.Path;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps each available directory to its free bytes; a directory returned twice keeps one
        /// entry. The directory with the most space wins, with ties keeping the earlier one, and it
        /// is returned only if it meets the request. For example, 500 MB and 2 GB against 1 GB
        /// gives the second. With no directories, Aggregate throws InvalidOperationException.
        /// </summary>
        public static string GetDataDirectoryForExpectedFreeSpace(long expectedFreeSpace)
        {
            var freeSpaceDictionary = new Dictionary<string, long>();
            var values = Enum.GetValues(typeof(StorageType));
            for (var i = 0; i < values.Length - 1; i++)
            {
                var dir = GetFilesDirectory((StorageType)values.GetValue(i));
                if (dir != null)
                    freeSpaceDictionary[dir] = FreeSpace(dir);
            }
            var maxFreeSpace = freeSpaceDictionary.Aggregate((b1, b2) => b1.Value >= b2.Value ? b1 : b2);
            return maxFreeSpace.Value >= expectedFreeSpace ? maxFreeSpace.Key : null;
        }

        public static long FreeSpace(string path)
        {
            var fs = new StatFs(path);
            // Older APIs return int counts, so one operand is cast to long first. For example,
            // 1,000,000 blocks × 4096 bytes = 4,096,000,000, which exceeds int.MaxValue.
            var size = IsJellyBeanMr2AndGreater ? fs.AvailableBlocksLong * fs.BlockSizeLong : (long)fs.AvailableBlocks * fs.BlockSize;
            return size;
        }

        /// <summary>
        /// Store the device files directory. The value is depending on preferred storage. 
        /// </summary>
        /// <returns></returns>
        public static string GetFilesDirectory(StorageType prefStorage = StorageType.Auto)
        {
            var context = Application.Context;
            var externalStorageState = Environment.ExternalStorageState;
            switch (prefStorage)
            {
                // Auto uses external storage when it is mounted or not removable, and otherwise
                // falls back to internal storage.
                case StorageType.Auto:
                    if (externalStorageState == Environment.MediaMounted ||
                        !Environment.IsExternalStorageRemovable)
                        return GetExternalFilesDirectory(context, prefStorage);
                    return context.FilesDir.Path;
                case StorageType.Internal:
                    return context.FilesDir.Path;
                case StorageType.External:
                    if (externalStorageState == Environment.MediaMounted ||
                        !Environment.IsExternalStorageRemovable)
                        return GetExternalFilesDirectory(context, prefStorage);
                    // Unlike Auto, the external choices yield null when external storage is
                    // unavailable, with no internal fallback.
                    break;
                case StorageType.ExternalAlternative: // "sdcard2" https://code.google.com/p/android/issues/detail?id=34923
                    if (externalStorageState == Environment.MediaMounted ||
                        !Environment.IsExternalStorageRemovable)
                        return GetExternalFilesDirectory(context, prefStorage);
                    break;
            }

            return null;
        }

        /// <summary>
        /// On KitKat and later, GetExternalFilesDirs lists the primary volume first and any
        /// secondary volumes after it. Auto prefers the second entry, then the first, then the
        /// single-directory API. ExternalAlternative accepts only the second entry and otherwise
        /// returns null.
        /// </summary>
        static string GetExternalFilesDirectory(Context context, StorageType prefStorage = StorageType.Auto)
        {
            switch (prefStorage)
            {
                case StorageType.Auto:
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                    {
                        var files = context.GetExternalFilesDirs(Environment.DataDirectory.Path);
                        if (files.Length > 1 && files[1] != null)
                            return files[1].Path;
                        if (files.Length > 0 && files[0] != null)
                            return files[0].Path;
                        return context.GetExternalFilesDir(Environment.DataDirectory.Path)?.Path;
                    }
                    return context.GetExternalFilesDir(Environment.DataDirectory.Path)?.Path;
                case StorageType.External:
                    return context.GetExternalFilesDir(Environment.DataDirectory.Path)?.Path;
                case StorageType.ExternalAlternative:
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                    {
                        var files = context.GetExternalFilesDirs(Environment.DataDirectory.Path);
                        if (files.Length > 1 && files[1] != null)
                            return files[1].Path;
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Mirrors GetFilesDirectory, except that Auto also falls back to the internal cache when
        /// no external cache directory is returned.
        /// </summary>
        public static string GetCacheDirectory(StorageType prefStorage = StorageType.Auto)
        {
            var context = Application.Context;
            var externalStorageState = Environment.ExternalStorageState;
            switch (prefStorage)
            {
                case StorageType.Auto:
                    if (externalStorageState == Environment.MediaMounted ||
                        !Environment.IsExternalStorageRemovable)
                        return GetExternalCacheDirectory(context, prefStorage) ?? context.CacheDir.Path;
                    return context.CacheDir.Path;
                case StorageType.Internal:
                    return context.CacheDir.Path;
                case StorageType.External:
                    if (externalStorageState == Environment.MediaMounted ||
                        !Environment.IsExternalStorageRemovable)
                        return GetExternalCacheDirectory(context, prefStorage);
                    break;
                case StorageType.ExternalAlternative: // "sdcard2" https://code.google.com/p/android/issues/detail?id=34923
                    if (externalStorageState == Environment.MediaMounted ||
                        !Environment.IsExternalStorageRemovable)
                        return GetExternalCacheDirectory(context, prefStorage);
                    break;
            }

            return null;
        }

        /// <summary>
        /// Checks write access by creating and removing a subdirectory named from the current tick
        /// count. Returns the path on success and null on UnauthorizedAccessException; other IO
        /// errors propagate.
        /// </summary>
        static string CheckDir(string path)
        {
            try
            {
                var dir = System.IO.Path.Combine(path, System.Environment.TickCount.ToString());
                System.IO.Directory.CreateDirectory(dir);
                System.IO.Directory.Delete(dir);
                return path;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// Auto returns the first writable cache directory from all volumes, in the order
        /// GetExternalCacheDirs lists them, then falls back to ExternalCacheDir.
        /// ExternalAlternative runs the same scan with no fallback, so it can also return the
        /// primary volume.
        /// </summary>
        static string GetExternalCacheDirectory(Context context, StorageType prefStorage = StorageType.Auto)
        {
            switch (prefStorage)
            {
                case StorageType.Auto:
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                        foreach (var cacheDir in context.GetExternalCacheDirs())
                        {
                            if (cacheDir == null)
                                continue;
                            var dir = CheckDir(cacheDir.Path);
                            if (dir != null)
                                return dir;
                        }
                    return context.ExternalCacheDir?.Path;
                case StorageType.External:
                    return context.ExternalCacheDir?.Path;
                case StorageType.ExternalAlternative:
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                        foreach (var cacheDir in context.GetExternalCacheDirs())
                        {
                            if (cacheDir == null)
                                continue;
                            var dir = CheckDir(cacheDir.Path);
                            if (dir != null)
                                return dir;
                        }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Returns 3 when the string SDK field equals "3", otherwise the numeric SdkInt; every
        /// version property below compares against this value.
        /// </summary>
        public static int GetVersion()
        {
            if (SDKVersion.Sdk.Equals("3"))
            {
                return 3;
            }

            return (int)Build.VERSION.SdkInt;
        }

        static bool IsAmazon()
        {
            return Build.Manufacturer != null && string.Compare(Build.Manufacturer, "Amazon", true) == 0;
        }


        public static bool IsForAmazon()
        {
            var isAmazon = IsAmazon();
            if (!isAmazon)
            {
                var packageName = Application.Context.PackageName;
                var uri = Android.Net.Uri.Parse("amzn://apps/android?p=" + packageName);
                var goAppstoreIntent = new Intent(Intent.ActionView, uri);
                isAmazon = Application.Context.PackageManager.QueryIntentActivities(goAppstoreIntent, 0).Count > 0;
            }
            return isAmazon;
        }


        public static bool IsJellyBeanPlus
        {
            get
            {
                var sdk = GetVersion();
                return sdk >= 16;
            }
        }

        public static bool IsJellyBeanMr2AndGreater
        {
            get
            {
                var sdk = GetVersion();
                return sdk >= 18;
            }
        }

        public static bool IsJellyBeanMr1AndGreater
        {
            get
            {
                var sdk = GetVersion();
                return sdk >= 17;
            }
        }

        /// <summary>
        /// Strictly greater than 11, unlike IsHoneycombAndGreater, which includes 11.
        /// </summary>
        public static bool IsGreaterThanHoneycomb
        {
            get
            {
                var sdk = GetVersion();
                return sdk > 11;
            }
        }

        public static bool IsMarshmallowAndGreater
        {
            get
            {
                var sdk = GetVersion();
                return sdk >= 23;
            }
        }

        public static bool IsLollipopAndGreater
        {
            get
            {
                var sdk = GetVersion();
                return sdk >= 21;
            }
        }

        public static bool IsOAndGreater
        {
            get
            {
                var sdk = GetVersion();
                return sdk >= 26;
            }
        }

        public static bool IsHoneycombAndGreater
        {
            get
            {
                var sdk = GetVersion();
                return sdk >= 11;
            }
        }

        /// <summary>
        /// API 17 and later ask the Java runtime; older versions count CPU entries in sysfs.
        /// </summary>
        public static int NumberOfCores
        {
            get
            {
                if (GetVersion() >= 17)
                    return Java.Lang.Runtime.GetRuntime().AvailableProcessors();
                return GetNumCoresOldPhones();
            }
        }

        /// <summary>
        /// Counts entries whose whole name matches cpu[0-9]+, so cpu0..cpu3 give 4 while names like
        /// cpufreq or cpuidle don't count. Any failure, including an unlistable directory, yields
        /// 1.
        /// </summary>
        private static int GetNumCoresOldPhones()
        {
            try
            {
                // Get directory containing CPU info
                var dir = new File("/sys/devices/system/cpu/");
                var files = dir.ListFiles();
                // Filter to only list the devices we care about
                return files.Count(t => Pattern.Matches("cpu[0-9]+", t.Name));
            }
            catch (Exception)
            {
                return 1;
            }
        }


        /// <summary>
        /// Reads the output sample rate property on API 17 and later. A missing property or older
        /// API gives defaultSampleRate; a value that fails to parse is logged and also gives the
        /// default.
        /// </summary>
        public static int GetRecommendedSampleRate(int defaultSampleRate = 44100)
        {
            string v = null;
            if (IsJellyBeanMr1AndGreater)
            {
                var am = (AudioManager)Application.Context.GetSystemService(Context.AudioService);
                v = am.GetProperty(AudioManager.PropertyOutputSampleRate);
            }
            try
            {
                return v != null ? int.Parse(v) : defaultSampleRate;
            }
            catch (Exception ex)
            {
                Logger.Error("GetRecommendedSampleRate", ex);
                return defaultSampleRate;
            }
        }

        /// <summary>
        /// (n*16+7)&gt;&gt;3 works out to twice the frame count, e.g. 256 frames gives
        /// 4103&gt;&gt;3 = 512. Older APIs use AudioTrack's minimum buffer size for mono 16-bit
        /// output instead, and a parse failure is logged and gives 256.
        /// </summary>
        public static int GetRecommendedBufferSize(int sr)
        {
            string v = null;
            if (IsJellyBeanMr1AndGreater)
            {
                var am = (AudioManager)Application.Context.GetSystemService(Context.AudioService);
                v = am.GetProperty(AudioManager.PropertyOutputFramesPerBuffer);
            }
            try
            {
                return v != null ? (int.Parse(v) * 16 + 7) >> 3 : AudioTrack.GetMinBufferSize(sr, ChannelOut.Mono, Encoding.Pcm16Bit);
            }
            catch (Exception ex)
            {
                Logger.Error("GetRecommendedBufferSize", ex);
                return 256;
            }
        }

        /// <summary>
        /// Takes a quarter of the recommended size, halves it until it is at most 128, then doubles
        /// it once if it fell below 64. For example, 1920 → 480 → 240 → 120, kept; 200 → 50 → 100.
        /// </summary>
        public static int GetMinimumBufferSize(int sr)
        {
            var size = GetRecommendedBufferSize(sr) / 4;
            for (; size > 128; size /= 2);
            if (size < 64)
                size *= 2;
            return size;
        }

    }

}
