// Stand-in for the device's permission grants: a new device has granted every permission; the host
// or a test may take some back. Asking for one shows the system prompt, which the device's user
// accepts; WRITE_SETTINGS is granted on its system screen instead (Settings.ActionManageWriteSettings).
using System.Collections.Generic;
using Android.Content.PM;

namespace Android.App
{
    public static partial class ActivityManager
    {
        /// <summary>The permissions not granted yet.</summary>
        public static readonly HashSet<string> NotGranted = new HashSet<string>();

        /// <summary>The permissions the app asked the user for, in order.</summary>
        public static readonly List<string> PermissionsAsked = new List<string>();

        internal static Permission PermissionOf(string permission)
        {
            lock (NotGranted) return NotGranted.Contains(permission) ? Permission.Denied : Permission.Granted;
        }

        internal static Permission Ask(string permission)
        {
            lock (NotGranted)
            {
                PermissionsAsked.Add(permission);
                NotGranted.Remove(permission);
                return Permission.Granted;
            }
        }
    }
}
