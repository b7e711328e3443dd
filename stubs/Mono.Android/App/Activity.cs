// Stand-in for Android.App.Activity and the system's activity manager: intents for the app's own
// [Activity] classes are started here with Android's lifecycle order and a back stack; intents for
// other apps (browser, mail, share sheet, store) are recorded for the host to show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public partial class Activity : ContextWrapper
    {
        public Activity() { }
        protected Activity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        public Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get; internal set; }
        public Activity CallingActivity { get; internal set; }
        internal int RequestCodeFromCaller = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        public Application Application => Android.App.Application.Context as Application;
        public override Context ApplicationContext => Android.App.Application.Context;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();

        public virtual void Finish() => ActivityManager.Finish(this);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityManager.StartActivity(this, intent, requestCode);

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else Looper.MainLooper.Enqueue(action);
        }

        // Lifecycle entry points for the activity manager.
        internal void PerformCreate(Bundle state) { OnCreate(state); if (state != null) OnRestoreInstanceState(state); OnPostCreate(state); }
        internal void PerformStart() => OnStart();
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() { OnResume(); OnPostResume(); }
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() { OnDestroy(); IsDestroyed = true; }
        internal void PerformSaveInstanceState(Bundle state) => OnSaveInstanceState(state);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        internal void PerformNewIntent(Intent intent) { Intent = intent; OnNewIntent(intent); }
    }

    /// <summary>Marks an activity class, as in the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
        public Type ParentActivity { get; set; }
        public bool ClearTaskOnLaunch { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public bool HardwareAccelerated { get; set; }
    }

    /// <summary>The system side of activities: start, finish, results and the back stack.</summary>
    public static class ActivityManager
    {
        /// <summary>Running activities, oldest first; the last one is in front.</summary>
        public static readonly List<Activity> BackStack = new List<Activity>();

        /// <summary>Intents for other apps, in the order the app sent them.</summary>
        public static readonly List<Intent> OutsideIntents = new List<Intent>();

        public static Activity Current => BackStack.LastOrDefault();

        /// <summary>Runs on the main looper: posted when started from another thread.</summary>
        static void OnMain(Action action)
        {
            if (Looper.MainLooper.Thread == null || Looper.MainLooper.IsCurrentThread) action();
            else Looper.MainLooper.Enqueue(action);
        }

        static Type Resolve(Intent intent)
        {
            if (intent.Component != null)
                return intent.Component;
            return null;
        }

        public static void StartActivity(Context from, Intent intent, int requestCode)
        {
            var type = Resolve(intent);
            if (type == null)
            {
                lock (OutsideIntents) OutsideIntents.Add(intent);
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(type) || type.GetCustomAttribute<ActivityAttribute>() == null)
                throw new ActivityNotFoundException("Unable to find explicit activity class " + type.FullName);
            OnMain(() => Launch(from as Activity, type, new Intent(intent), requestCode));
        }

        static void Launch(Activity caller, Type type, Intent intent, int requestCode)
        {
            var previous = Current;
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.CallingActivity = requestCode >= 0 ? caller : null;
            activity.RequestCodeFromCaller = requestCode;
            previous?.PerformPause();
            BackStack.Add(activity);
            activity.PerformCreate(null);
            if (activity.IsFinishing) { Remove(activity, previous); return; }
            activity.PerformStart();
            activity.PerformResume();
            if (previous != null && BackStack.Contains(previous))
            {
                previous.PerformSaveInstanceState(new Bundle());
                previous.PerformStop();
            }
        }

        internal static void Finish(Activity activity)
        {
            if (activity.IsFinishing) return;
            activity.IsFinishing = true;
            OnMain(() =>
            {
                if (!BackStack.Contains(activity)) return;
                if (activity == Current && !activity.IsDestroyed && BackStack.Count > 0)
                {
                    var wasInFront = true;
                    activity.PerformPause();
                    BackStack.Remove(activity);
                    var next = Current;
                    if (next != null && activity.CallingActivity == next)
                        next.PerformActivityResult(activity.RequestCodeFromCaller, activity.ResultCode, activity.ResultData);
                    if (next != null && wasInFront)
                    {
                        next.PerformRestart();
                        next.PerformStart();
                        next.PerformResume();
                    }
                    activity.PerformStop();
                    activity.PerformDestroy();
                }
                else
                {
                    BackStack.Remove(activity);
                    if (activity.CallingActivity != null && BackStack.Contains(activity.CallingActivity))
                        activity.CallingActivity.PerformActivityResult(activity.RequestCodeFromCaller, activity.ResultCode, activity.ResultData);
                    activity.PerformStop();
                    activity.PerformDestroy();
                }
            });
        }

        static void Remove(Activity activity, Activity previous)
        {
            BackStack.Remove(activity);
            activity.PerformDestroy();
            if (previous != null && previous == Current)
                previous.PerformResume();
        }

        /// <summary>Back key: the front activity handles it.</summary>
        public static void PressBack() => OnMain(() => Current?.OnBackPressed());

        /// <summary>Ends every activity, front first (the host's quit, or a test's clean-up).</summary>
        public static void Clear()
        {
            while (BackStack.Count > 0)
            {
                var a = BackStack[BackStack.Count - 1];
                BackStack.RemoveAt(BackStack.Count - 1);
                try { a.IsFinishing = true; a.PerformPause(); a.PerformStop(); a.PerformDestroy(); } catch (Exception) { }
            }
            lock (OutsideIntents) OutsideIntents.Clear();
            lock (Dialog.Open) Dialog.Open.Clear();
        }
    }
}
