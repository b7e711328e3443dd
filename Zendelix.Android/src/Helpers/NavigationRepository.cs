/*
 * Passes objects between screens through one process-wide dictionary guarded by a lock. Public
 * callers name an entry by key and guid, which are joined as "key_guid". A stored value is handed
 * out once and removed on read, so a second read of the same entry throws. RemoveObject takes the
 * joined name as it is.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Zendelix.Dto;
using Zendelix.Services;

namespace Zendelix.Helpers
{
    public static class NavigationRepository
    {
        readonly static Dictionary<string, object> _cont = new Dictionary<string, object>();

        static ISettingsManager SettingsManager{ 
            get { return Container.Instance.Resolve<ISettingsManager>(); }
        }

        static string GenerateKey (string key){
            return string.Format ("NavigationRepository.{0}", key);
        }

        /// <summary>
        /// For example, key "song" and guid "a1" address the entry "song_a1".
        /// </summary>
        public static T GetObjectOnce<T> (string key, string guid){
            return GetObjectOnce<T> (string.Format ("{0}_{1}", key, guid));
        }

        static T GetObjectOnce<T>(string key)
        {
            lock(_cont){
                if (_cont.ContainsKey (key)) {
                    // The cast throws InvalidCastException if the stored value is not a T, and in
                    // that case the entry is not removed.
                    var val = (T)_cont [key];
                    _cont.Remove (key);
                    return val;
                }

                // A missing or already consumed entry throws KeyNotFoundException rather than
                // returning a default.
                throw new KeyNotFoundException ("The key " + key + " was not presented in NavigationRepository");
            }
        }

        public static void SetOrReplaceObject (string key, object val, string guid, bool replaceExisting = true){
            SetOrReplaceObject (string.Format ("{0}_{1}", key, guid), val, replaceExisting);
        }

        static void SetOrReplaceObject(string key, object val, bool replaceExisting = true)
        {
            lock(_cont){
                if (_cont.ContainsKey (key)) {
                    // With replaceExisting false, a duplicate name throws ArgumentException and
                    // the stored value stays.
                    if (replaceExisting) {
                        _cont [key] = val;
                    } else {
                        throw new ArgumentException ("The key " + key + " already exists in NavigationRepository. Use 'replaceExisting' parameter to ignore such cases", key);
                    }
                } else {
                    _cont.Add (key, val);
                }
            }
        }

        public static bool RemoveObject(string key)
        {
            lock(_cont){
                // No guid is appended here, so to drop an entry stored through the public setter
                // the caller must pass "key_guid". Returns false when nothing was stored under
                // that name.
                return _cont.Remove (key);
            }
        }
    }
}
