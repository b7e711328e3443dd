// Stand-in for the UI side of Android.App.Activity: the window and its content view, the options
// menu (built through OnCreateOptionsMenu and pressed by the host), permissions (all granted),
// search requests, and the manifest attributes the app declares.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public partial class Activity
    {
        Window _window;
        public Window Window => _window ?? (_window = new Window(this));
        public IWindowManager WindowManager => Window.WindowManager;
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public View CurrentFocus => Window.CurrentFocus;
        public virtual string Title { get; set; }
        public void SetTitle(int titleId) => Title = GetString(titleId);
        public ScreenOrientation RequestedOrientation { get; set; }
        public ActionBar ActionBar { get; } = new ActionBar();
        public FragmentManager FragmentManager { get; } = new FragmentManager();
        public ContentResolver ContentResolver => Android.Content.ContentResolver.Instance;
        /// <summary>
        /// Each read gives a fresh theme from Resources.NewTheme() in this stub, unlike Android,
        /// whose getTheme returns the activity's own theme with its styles applied.
        /// </summary>
        public Android.Content.Res.Resources.Theme Theme => Resources.NewTheme();
        public Activity Parent => null;
        public bool HasWindowFocus => ActivityManager.Current == this;
        public Intent ParentActivityIntent => null;

        /// <summary>The content root: the views of SetContentView.</summary>
        public ViewGroup ContentView => Window.DecorView;

        public virtual void SetContentView(int layoutResID)
        {
            Window.DecorView.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.DecorView, true);
            OnContentChanged();
            ActivityManager.LayoutWindow(this);
        }

        public virtual void SetContentView(View view)
        {
            Window.DecorView.RemoveAllViews();
            Window.DecorView.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            OnContentChanged();
            ActivityManager.LayoutWindow(this);
        }

        public virtual void SetContentView(View view, ViewGroup.LayoutParams lp)
        {
            Window.DecorView.RemoveAllViews();
            Window.DecorView.AddView(view, lp);
            OnContentChanged();
        }

        public virtual void AddContentView(View view, ViewGroup.LayoutParams lp) => Window.DecorView.AddView(view, lp);
        public virtual void OnContentChanged() { }

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        // Options menu
        Menu _optionsMenu;
        /// <summary>The options menu as the activity last built it (null before the first build).</summary>
        public IMenu OptionsMenu => _optionsMenu;

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnOptionsMenuClosed(IMenu menu) { }
        public virtual bool OnMenuItemSelected(int featureId, IMenuItem item) => OnOptionsItemSelected(item);
        bool _menuPending;
        /// <summary>As on Android, the menu is rebuilt once on the looper's next pass, not while the caller runs.</summary>
        public virtual void InvalidateOptionsMenu()
        {
            if (_menuPending) return;
            _menuPending = true;
            Android.OS.Looper.MainLooper.Enqueue(() => { _menuPending = false; if (!IsDestroyed) RebuildOptionsMenu(); });
        }
        /// <summary>
        /// Both bodies are empty in this stub, so no menu opens or closes, unlike Android; items
        /// are reached through PressMenuItem instead.
        /// </summary>
        public void OpenOptionsMenu() { }
        public void CloseOptionsMenu() { }

        internal virtual void RebuildOptionsMenu()
        {
            var menu = new Menu(this);
            if (OnCreateOptionsMenu(menu))
            {
                OnPrepareOptionsMenu(menu);
                _optionsMenu = menu;
            }
            else _optionsMenu = null;
        }

        /// <summary>Presses an item of the options menu (or the Home button with Android.Resource.Id.Home), as a user would.</summary>
        public bool PressMenuItem(int id)
        {
            if (_optionsMenu == null) RebuildOptionsMenu();
            if (_optionsMenu != null) OnPrepareOptionsMenu(_optionsMenu);
            var item = _optionsMenu?.FindItem(id) ?? (id == Android.Resource.Id.Home ? new MenuItem(this, id, 0, 0) : null);
            if (item == null || !item.IsVisible || !item.IsEnabled) return false;
            // The item is pressed whether or not a handler says it took it.
            OnMenuItemSelected(0, item);
            return true;
        }

        // Configuration, keys and search
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }
        /// <summary>
        /// Back calls OnBackPressed here on key down, unlike Android, which only starts tracking
        /// Back in onKeyDown and calls onBackPressed from onKeyUp.
        /// </summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { if (keyCode == Keycode.Back) { OnBackPressed(); return true; } return false; }
        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;
        public virtual bool DispatchTouchEvent(MotionEvent ev) => Window.DecorView.DispatchTouchEvent(ev);
        public virtual void OnUserInteraction() { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnAttachedToWindow() { }

        /// <summary>The search request: the host opens the search box and submits its query to the app's searchable activity.</summary>
        public virtual bool OnSearchRequested() { StartSearch(null, false, null, false); return true; }
        public void StartSearch(string initialQuery, bool selectInitialQuery, Bundle appSearchData, bool globalSearch)
            => SearchManager.Requested = new SearchManager.Request(this, initialQuery, appSearchData);

        // Permissions: the device's grants (ActivityManager.NotGranted); the user accepts what is asked.
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        /// <summary>
        /// No permission dialog appears in this stub, unlike Android; each permission's result
        /// comes from ActivityManager.Ask, delivered later through ActivityManager.Post.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
            => ActivityManager.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(ActivityManager.Ask).ToArray()));
        public Permission CheckSelfPermission(string permission) => ActivityManager.PermissionOf(permission);
        /// <summary>
        /// Always false in this stub, unlike Android, which returns true after the user has denied
        /// the permission once.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        public void SetProgressBarIndeterminateVisibility(bool visible) { }
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        public void SetFinishOnTouchOutside(bool finish) { }
        /// <summary>
        /// Nothing moves here and the result is always true, unlike Android, which sends the task
        /// to the back and may return false.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) => true;
        public void FinishAffinity() { foreach (var a in ActivityManager.BackStack.ToList()) a.Finish(); }
        public void Recreate() => ActivityManager.Recreate(this);
        public void SetIntent(Intent intent) => Intent = intent;
        /// <summary>
        /// This stub always finishes and returns true, unlike Android, which goes to the parent
        /// activity's intent and returns false when there is none.
        /// </summary>
        public virtual bool OnNavigateUp() { Finish(); return true; }
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public enum TrimMemory { Complete = 80, Moderate = 60, Background = 40, UiHidden = 20, RunningCritical = 15, RunningLow = 10, RunningModerate = 5 }

    /// <summary>The framework action bar of a plain activity.</summary>
    public partial class ActionBar : Java.Lang.Object
    {
        public bool IsShowing { get; private set; } = true;
        public void Show() => IsShowing = true;
        public void Hide() => IsShowing = false;
        public string Title { get; set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
    }

    public partial class FragmentManager : Java.Lang.Object { }

    public partial class SearchManager : Java.Lang.Object
    {
        public const string AppData = "app_data";
        public const string Query = "query";

        /// <summary>The search box the app asked for, until the host submits or closes it.</summary>
        public static Request Requested { get; set; }

        public partial class Request
        {
            public Request(Activity from, string initialQuery, Bundle appData) { From = from; InitialQuery = initialQuery; AppData = appData; }
            public Activity From { get; }
            public string InitialQuery { get; }
            public Bundle AppData { get; }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed partial class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string[] DataSchemes { get; set; }
        public string DataHost { get; set; }
        public string[] DataHosts { get; set; }
        public string DataPath { get; set; }
        public string DataPathPrefix { get; set; }
        public string DataPathPattern { get; set; }
        public string DataMimeType { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public int Priority { get; set; }
        public bool AutoVerify { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
        public string Resource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed partial class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool Debuggable { get; set; }
        public bool AllowBackup { get; set; }
        public bool LargeHeap { get; set; }
        public bool HardwareAccelerated { get; set; }
        public string Name { get; set; }
        public bool SupportsRtl { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
    }
}

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ContentProviderAttribute : Attribute
    {
        public ContentProviderAttribute(string[] authorities) { Authorities = authorities; }
        public string[] Authorities { get; }
        public bool Exported { get; set; }
        public bool GrantUriPermissions { get; set; }
        public string Name { get; set; }
    }
}
