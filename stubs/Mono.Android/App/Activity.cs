// Stand-in for Android.App.Activity and the system's activity manager: intents for the app's own
// [Activity] classes are started here with Android's lifecycle order and a back stack; intents for
// other apps (browser, mail, share sheet, store) are recorded for the host to show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// Runs the app's own activities in this process: StartActivity resolves an intent to an
    /// [Activity] class and posts Launch to the main looper, which builds the activity, calls its
    /// Perform steps and keeps BackStack with the front activity last. Finish and Recreate also run
    /// as posted callbacks. An intent that no activity of the app takes is recorded in
    /// OutsideIntents, then answered by Answerers or left as Pending.
    /// </summary>
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    internal enum LifecycleState { Created, Started, Resumed, Paused, Stopped, Destroyed }

    public partial class Activity : ContextWrapper
    {
        public Activity() { }
        protected Activity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        public Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get; internal set; }
        public bool IsChangingConfigurations { get; internal set; }
        internal Activity Caller { get; set; }
        public ComponentName CallingActivity => Caller == null ? null : new ComponentName(this, Caller.GetType());
        internal int RequestCodeFromCaller = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal LifecycleState State { get; private set; }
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

        public override void StartActivity(Intent intent) => ActivityManager.StartActivity(this, intent, -1);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityManager.StartActivity(this, intent, requestCode);
        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public void RunOnUiThread(Action action)
        {
            // When the main looper has no thread, the action runs at once on the calling thread.
            // On Android the main looper always has its thread, and an action from any other
            // thread is posted to it.
            if (Looper.MainLooper.Thread == null || Looper.MainLooper.IsCurrentThread) action();
            else Looper.MainLooper.Enqueue(action);
        }

        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

        /// <summary>Lifecycle step for what the activity hosts (fragments).</summary>
        internal virtual void DispatchLifecycle(LifecycleState state) { }

        // Lifecycle entry points for the activity manager.
        internal void PerformCreate(Bundle state)
        {
            State = LifecycleState.Created;
            OnCreate(state);
            DispatchLifecycle(LifecycleState.Created);
            // OnRestoreInstanceState and OnPostCreate both run here, before OnStart. On Android
            // both come after onStart, with onPostCreate last.
            if (state != null) OnRestoreInstanceState(state);
            OnPostCreate(state);
        }
        internal void PerformStart() { State = LifecycleState.Started; OnStart(); DispatchLifecycle(LifecycleState.Started); }
        internal void PerformRestart() => OnRestart();
        internal void PerformResume()
        {
            State = LifecycleState.Resumed;
            OnResume();
            DispatchLifecycle(LifecycleState.Resumed);
            OnPostResume();
            RebuildOptionsMenu();
            // Each resume measures and lays out the whole window at once, at the screen's size.
            // Android lays the window out on a later frame.
            ActivityManager.LayoutWindow(this);
        }
        internal void PerformPause() { State = LifecycleState.Paused; DispatchLifecycle(LifecycleState.Paused); OnPause(); }
        internal void PerformStop() { State = LifecycleState.Stopped; DispatchLifecycle(LifecycleState.Stopped); OnStop(); }
        internal void PerformDestroy()
        {
            State = LifecycleState.Destroyed;
            DispatchLifecycle(LifecycleState.Destroyed);
            OnDestroy();
            IsDestroyed = true;
            Window.DecorView.DispatchAttached(false);
        }
        internal void PerformSaveInstanceState(Bundle state) => OnSaveInstanceState(state);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        internal void PerformNewIntent(Intent intent) { Intent = intent; OnNewIntent(intent); }
    }

    public partial class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type) { ClassName = type.FullName; PackageName = Context.HostPackageName; }
        public ComponentName(string package, string className) { PackageName = package; ClassName = className; }
        public string ClassName { get; }
        public string PackageName { get; }
    }

    /// <summary>Marks an activity class, as in the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : Attribute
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
        public SoftInput WindowSoftInputMode { get; set; }
        public Type ParentActivity { get; set; }
        public bool ClearTaskOnLaunch { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool FinishOnTaskLaunch { get; set; }
        public string TaskAffinity { get; set; }
    }

    /// <summary>The system side of activities: start, finish, results and the back stack.</summary>
    public static partial class ActivityManager
    {
        /// <summary>Running activities, oldest first; the last one is in front.</summary>
        public static readonly List<Activity> BackStack = new List<Activity>();

        /// <summary>Intents for other apps, in the order the app sent them.</summary>
        public static readonly List<Intent> OutsideIntents = new List<Intent>();

        /// <summary>Other apps that answer an intent started for a result at once (sign-in screens).</summary>
        public static readonly List<Func<Intent, (Result result, Intent data)?>> Answerers = new List<Func<Intent, (Result, Intent)?>>();

        /// <summary>The outside intent started for a result that waits for its answer (a picker), with its caller.</summary>
        public static (Activity caller, int requestCode, Intent intent)? Pending { get; private set; }

        /// <summary>Answers the waiting outside intent, as the other app would (the host's pick of a file).</summary>
        public static void AnswerPending(Result result, Intent data)
        {
            var pending = Pending;
            Pending = null;
            if (pending != null) Post(() => pending.Value.caller.PerformActivityResult(pending.Value.requestCode, result, data));
        }

        public static Activity Current => BackStack.LastOrDefault(a => !a.IsFinishing) ?? BackStack.LastOrDefault();

        /// <summary>Raised after an activity of the app is created (the app's lifecycle callbacks use it).</summary>
        internal static event Action<Activity, LifecycleState> Lifecycle;

        /// <summary>Runs on the main looper: at once on the main thread, posted from another thread.</summary>
        internal static void OnMain(Action action)
        {
            if (Looper.MainLooper.Thread == null || Looper.MainLooper.IsCurrentThread) action();
            else Looper.MainLooper.Enqueue(action);
        }

        /// <summary>Posted to the main looper, as the system posts its callbacks.</summary>
        internal static void Post(Action action) => Looper.MainLooper.Enqueue(action);

        /// <summary>The app's activity that an intent names: its class, or the intent filter of an [Activity] that takes its action and data.</summary>
        public static Type Resolve(Intent intent)
        {
            if (intent.Component != null)
                return intent.Component;
            if (intent.Action == null || intent.Package != null && intent.Package != Context.HostPackageName)
                return null;
            foreach (var type in AppActivities())
                foreach (var filter in type.GetCustomAttributes<IntentFilterAttribute>())
                {
                    if (!filter.Actions.Contains(intent.Action)) continue;
                    var schemes = (filter.DataSchemes ?? new string[0]).Concat(filter.DataScheme == null ? new string[0] : new[] { filter.DataScheme }).ToList();
                    var hosts = (filter.DataHosts ?? new string[0]).Concat(filter.DataHost == null ? new string[0] : new[] { filter.DataHost }).ToList();
                    if (schemes.Count == 0 && intent.Data == null) return type;
                    if (intent.Data == null || schemes.Count > 0 && !schemes.Contains(intent.Data.Scheme)) continue;
                    if (hosts.Count > 0 && !hosts.Contains(intent.Data.Host)) continue;
                    if (schemes.Count > 0) return type;
                }
            return null;
        }

        static List<Type> _activities;
        public static IEnumerable<Type> AppActivities()
        {
            if (_activities == null)
            {
                var list = new List<Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    list.AddRange(types.Where(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>() != null));
                }
                _activities = list;
            }
            return _activities;
        }

        public static void StartActivity(Context from, Intent intent, int requestCode)
        {
            var type = Resolve(intent);
            if (type == null)
            {
                // No exception is thrown here; the intent is only recorded. Android throws
                // ActivityNotFoundException when no installed app takes an implicit intent.
                lock (OutsideIntents) OutsideIntents.Add(intent);
                if (requestCode >= 0 && from is Activity caller)
                {
                    foreach (var answer in Answerers.ToList())
                        if (answer(intent) is (Result result, var data))
                        {
                            Post(() => caller.PerformActivityResult(requestCode, result, data));
                            return;
                        }
                    Pending = (caller, requestCode, intent);
                }
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(type) || type.GetCustomAttribute<ActivityAttribute>() == null)
                throw new ActivityNotFoundException("Unable to find explicit activity class " + type.FullName + "; have you declared this activity in your AndroidManifest.xml?");
            Post(() => Launch(from as Activity, type, new Intent(intent) { Component = type }, requestCode));
        }

        static void Launch(Activity caller, Type type, Intent intent, int requestCode)
        {
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            var previous = Current;
            if ((attribute.LaunchMode == Android.Content.PM.LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0) && previous?.GetType() == type
                || (intent.Flags & ActivityFlags.ReorderToFront) != 0 && BackStack.Any(a => a.GetType() == type))
            {
                var existing = BackStack.Last(a => a.GetType() == type);
                if (existing != previous) { BackStack.Remove(existing); previous?.PerformPause(); BackStack.Add(existing); existing.PerformRestart(); existing.PerformStart(); }
                else if (existing.State == LifecycleState.Stopped) { existing.PerformRestart(); existing.PerformStart(); }
                else existing.PerformPause();
                existing.PerformNewIntent(intent);
                existing.PerformResume();
                return;
            }
            if ((intent.Flags & ActivityFlags.ClearTop) != 0 && BackStack.Any(a => a.GetType() == type))
            {
                while (Current != null && Current.GetType() != type) Remove(Current);
            }
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.Caller = requestCode >= 0 ? caller : null;
            activity.RequestCodeFromCaller = requestCode;
            previous?.PerformPause();
            BackStack.Add(activity);
            Lifecycle?.Invoke(activity, LifecycleState.Created);
            activity.PerformCreate(null);
            if (activity.IsFinishing) { Finished(activity, previous); return; }
            activity.PerformStart();
            Lifecycle?.Invoke(activity, LifecycleState.Started);
            if (activity.IsFinishing) { Finished(activity, previous); return; }
            activity.PerformResume();
            Lifecycle?.Invoke(activity, LifecycleState.Resumed);
            if (previous != null && BackStack.Contains(previous))
            {
                previous.PerformSaveInstanceState(new Bundle());
                previous.PerformStop();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Remove(previous);
            }
        }

        static void Finished(Activity activity, Activity previous)
        {
            BackStack.Remove(activity);
            activity.PerformDestroy();
            Deliver(activity);
            if (previous != null && previous == Current) previous.PerformResume();
        }

        static void Deliver(Activity finished)
        {
            var caller = finished.Caller;
            if (caller != null && BackStack.Contains(caller) && finished.RequestCodeFromCaller >= 0)
                caller.PerformActivityResult(finished.RequestCodeFromCaller, finished.ResultCode, finished.ResultData);
        }

        static void Remove(Activity activity)
        {
            activity.IsFinishing = true;
            var front = activity == Current;
            BackStack.Remove(activity);
            if (activity.State == LifecycleState.Resumed) activity.PerformPause();
            if (activity.State != LifecycleState.Stopped) activity.PerformStop();
            activity.PerformDestroy();
            Lifecycle?.Invoke(activity, LifecycleState.Destroyed);
        }

        internal static void Finish(Activity activity)
        {
            if (activity.IsFinishing && !BackStack.Contains(activity)) return;
            activity.IsFinishing = true;
            Post(() =>
            {
                if (!BackStack.Contains(activity)) return;
                var wasFront = activity == BackStack.Last();
                if (!wasFront)
                {
                    Remove(activity);
                    Deliver(activity);
                    return;
                }
                if (activity.State == LifecycleState.Resumed) activity.PerformPause();
                BackStack.Remove(activity);
                Deliver(activity);
                var next = BackStack.LastOrDefault();
                if (next != null && next.State != LifecycleState.Resumed)
                {
                    if (next.State == LifecycleState.Stopped) { next.PerformRestart(); next.PerformStart(); }
                    next.PerformResume();
                }
                activity.PerformStop();
                activity.PerformDestroy();
                Lifecycle?.Invoke(activity, LifecycleState.Destroyed);
            });
        }

        /// <summary>A configuration change: the activity is destroyed and made anew with its saved state.</summary>
        internal static void Recreate(Activity activity)
        {
            Post(() =>
            {
                var index = BackStack.IndexOf(activity);
                if (index < 0) return;
                var state = new Bundle();
                activity.IsChangingConfigurations = true;
                if (activity.State == LifecycleState.Resumed) activity.PerformPause();
                activity.PerformSaveInstanceState(state);
                activity.PerformStop();
                activity.PerformDestroy();
                var fresh = (Activity)Activator.CreateInstance(activity.GetType());
                fresh.Intent = activity.Intent;
                fresh.Caller = activity.Caller;
                fresh.RequestCodeFromCaller = activity.RequestCodeFromCaller;
                BackStack[index] = fresh;
                fresh.PerformCreate(state);
                fresh.PerformStart();
                if (fresh == BackStack.Last()) fresh.PerformResume();
            });
        }

        /// <summary>Back key: the front activity handles it.</summary>
        public static void PressBack() => OnMain(() => Current?.OnBackPressed());

        /// <summary>The size pass of a window: the content gets the screen's size.</summary>
        internal static void LayoutWindow(Activity activity)
        {
            var decor = activity.Window.DecorView;
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            decor.Measure(MeasureSpec.MakeMeasureSpec(metrics.WidthPixels, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(metrics.HeightPixels, MeasureSpecMode.Exactly));
            decor.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
            decor.DispatchAttached(true);
            decor.ViewTreeObserver.DispatchGlobalLayout();
        }

        /// <summary>Ends every activity, front first (the host's quit, or a test's clean-up).</summary>
        public static void Clear()
        {
            while (BackStack.Count > 0)
            {
                var a = BackStack[BackStack.Count - 1];
                try { Remove(a); } catch (Exception) { BackStack.Remove(a); }
            }
            lock (OutsideIntents) OutsideIntents.Clear();
            lock (NotGranted) { NotGranted.Clear(); PermissionsAsked.Clear(); }
            lock (Dialog.Open) Dialog.Open.Clear();
            SearchManager.Requested = null;
        }
    }
}
