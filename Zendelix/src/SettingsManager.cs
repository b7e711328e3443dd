/*
 * Stores settings in the default Android SharedPreferences for the given Context: strings go in
 * directly, and objects are stored as ServiceStack JSON strings under the same keys. Each call
 * fetches the preferences again, and each write commits before it returns.
 */
using System.Text;
using Android.Content;
using Android.Preferences;
using ServiceStack;
using ServiceStack.Text;
using Zendelix.Services;

namespace Zendelix
{
    public class SettingsManager : ISettingsManager
    {
        private Context _context;

        public SettingsManager(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Static, so all instances share it; it stays false unless set.
        /// </summary>
        public static bool IsTestDriven { get; set; } = false;

        public string GetString(string key, string defaultValue = null)
        {
            var prfs = PreferenceManager.GetDefaultSharedPreferences(_context);
            return prfs.GetString(key, defaultValue);
        }

        public void SetString(string key, string value)
        {
            var ed = PreferenceManager.GetDefaultSharedPreferences(_context).Edit();
            ed.PutString(key, value);
            ed.Commit();
        }

        public void SetObject(string key, object value)
        {
            // A null value stores null, which Android treats as removing the key, so GetObject
            // then returns default(T).
            SetString(key, value == null ? null : value.ToJson());
        }

        public T GetObject<T>(string key)
        {
            var raw = GetString(key);
            // A missing key yields default(T), which is null for classes and zero for numbers;
            // otherwise the stored JSON is deserialized into T.
            return raw == null ? default(T) : raw.FromJson<T>();
        }
    }
}
