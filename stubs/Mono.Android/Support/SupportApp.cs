// Stand-in for the Android Support libraries' app parts: v4 fragments (their manager, transactions
// and lifecycle that follows the activity), FragmentActivity, pager adapters, the compat helpers,
// and v7 AppCompat (AppCompatActivity, its action bar with tabs, action modes, AlertDialog).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;
    public partial class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        protected Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public Android.Content.Res.Resources Resources => (Activity ?? Android.App.Application.Context).Resources;
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public Bundle Arguments { get; set; }
        public View View { get; internal set; }
        public bool IsAdded => Manager != null && Activity != null;
        public bool IsDetached { get; internal set; }
        public bool IsRemoving { get; internal set; }
        public bool IsHidden { get; internal set; }
        public bool IsVisible => IsAdded && !IsHidden && View != null;
        public bool IsResumed => State == LifecycleState.Resumed;
        /// <summary>
        /// Always false here, while Android answers true for a fragment inflated from a fragment
        /// tag in a layout.
        /// </summary>
        public bool IsInLayout => false;
        bool _hasOptionsMenu;
        public bool HasOptionsMenu { get => _hasOptionsMenu; set { _hasOptionsMenu = value; Activity?.SupportInvalidateOptionsMenu(); } }
        public bool RetainInstance { get; set; }
        public bool UserVisibleHint { get; set; } = true;
        public bool MenuVisibility { get; private set; } = true;
        internal FragmentManager Manager { get; set; }
        public FragmentManager FragmentManager => Manager;
        FragmentManager _child;
        public FragmentManager ChildFragmentManager => _child ?? (_child = new FragmentManager(Activity, this));
        public Fragment ParentFragment { get; internal set; }
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }
        public LayoutInflater LayoutInflater => OnGetLayoutInflater(null);
        public virtual LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState) => new LayoutInflater(Activity) { Owner = this };
        internal LifecycleState State { get; set; } = (LifecycleState)(-1);
        internal int ContainerId { get; set; }

        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;
        public void SetMenuVisibility(bool visible) => MenuVisibility = visible;
        public void SetTargetFragment(Fragment fragment, int requestCode) { TargetFragment = fragment; TargetRequestCode = requestCode; }
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");
        public Context RequireContext() => RequireActivity();

        public virtual void OnAttach(Context context) { }
        public virtual void OnAttach(Android.App.Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnLowMemory() { }
        public virtual void SetUserVisibleHint(bool isVisibleToUser) => UserVisibleHint = isVisibleToUser;

        public void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().StartActivityFromFragment(this, intent, requestCode);
        public void RequestPermissions(string[] permissions, int requestCode)
            => Looper.MainLooper.Enqueue(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(Android.App.ActivityManager.Ask).ToArray()));

        /// <summary>Brings the fragment up to the state (attach, create, view, start, resume) or down from it.</summary>
        internal void MoveTo(LifecycleState target, ViewGroup container)
        {
            if (target == LifecycleState.Destroyed || target == LifecycleState.Stopped || target == LifecycleState.Paused)
            {
                if (State == LifecycleState.Resumed) { OnPause(); State = LifecycleState.Paused; _child?.DispatchAll(LifecycleState.Paused); }
                if (target == LifecycleState.Paused) return;
                if (State == LifecycleState.Paused || State == LifecycleState.Started) { OnStop(); State = LifecycleState.Stopped; _child?.DispatchAll(LifecycleState.Stopped); }
                if (target == LifecycleState.Stopped) return;
                if (State != LifecycleState.Destroyed && State >= 0)
                {
                    _child?.DispatchAll(LifecycleState.Destroyed);
                    if (View != null) { OnDestroyView(); (View.Parent as ViewGroup)?.RemoveView(View); View = null; }
                    OnDestroy();
                    OnDetach();
                    State = LifecycleState.Destroyed;
                }
                return;
            }
            if (State < 0 || State == LifecycleState.Destroyed)
            {
                OnAttach((Context)Activity);
                // Both overloads are called here, so a subclass whose OnAttach(Context) skips the
                // base call still gets OnAttach(Activity); on Android only onAttach(Context) is
                // called, and its base reaches onAttach(Activity).
                OnAttach((Android.App.Activity)Activity);
                OnCreate(null);
                var view = OnCreateView(LayoutInflater, container, null);
                if (view != null)
                {
                    View = view;
                    if (container != null && !IsHidden && view.Parent == null) container.AddView(view);
                    OnViewCreated(view, null);
                }
                OnActivityCreated(null);
                OnViewStateRestored(null);
                State = LifecycleState.Created;
                _child?.DispatchAll(LifecycleState.Created);
            }
            if (target == LifecycleState.Created) return;
            if (State == LifecycleState.Created || State == LifecycleState.Stopped) { OnStart(); State = LifecycleState.Started; _child?.DispatchAll(LifecycleState.Started); }
            if (target == LifecycleState.Started) return;
            if (State == LifecycleState.Started || State == LifecycleState.Paused) { OnResume(); State = LifecycleState.Resumed; _child?.DispatchAll(LifecycleState.Resumed); }
        }

        public override string ToString() => GetType().Name + "{" + Tag + "}";
    }

    public partial class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        public const int StyleNormal = 0, StyleNoTitle = 1, StyleNoFrame = 2, StyleNoInput = 3;

        public DialogFragment() { }
        protected DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;
        public int Theme { get; private set; }
        /// <summary>
        /// The style argument is dropped and only the theme is kept, while Android uses the style,
        /// such as StyleNoTitle, to shape the dialog.
        /// </summary>
        public void SetStyle(int style, int theme) => Theme = theme;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity, Theme);
        public virtual void OnCancel(IDialogInterface dialog) { }
        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (IsAdded && !_dismissing) DismissInternal();
        }

        bool _dismissing, _dialogShown;

        /// <summary>As Android, the dialog is made before the fragment's view, which may set it up.</summary>
        public override LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState)
        {
            if (ShowsDialog && Dialog == null) Dialog = OnCreateDialog(savedInstanceState);
            return base.OnGetLayoutInflater(savedInstanceState);
        }

        public virtual void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();
        public int Show(FragmentTransaction transaction, string tag) { transaction.Add(this, tag); return transaction.Commit(); }
        public virtual void Dismiss() => DismissInternal();
        public void DismissAllowingStateLoss() => DismissInternal();

        void DismissInternal()
        {
            if (_dismissing) return;
            _dismissing = true;
            Dialog?.Dismiss();
            Manager?.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }

        /// <summary>The dialog holds the fragment's view and opens when the fragment starts.</summary>
        internal void ShowDialog()
        {
            if (!ShowsDialog || _dialogShown) return;
            _dialogShown = true;
            Dialog = Dialog ?? OnCreateDialog(null);
            if (View != null) Dialog.SetContentView(View);
            Dialog.SetCancelable(Cancelable);
            Dialog.DismissEvent += (s, e) => OnDismiss(Dialog);
            Dialog.CancelEvent += (s, e) => OnCancel(Dialog);
            Dialog.Show();
        }

        internal void CloseDialog()
        {
            var d = Dialog;
            if (d == null) return;
            _dismissing = true;
            d.Dismiss();
        }
    }


    /// <summary>The fragments of an activity (or of a parent fragment) and their back stack.</summary>
    public partial class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> _fragments = new List<Fragment>();
        readonly List<(string name, List<Action> undo)> _backStack = new List<(string, List<Action>)>();
        readonly Fragment _parent;

        public FragmentManager(FragmentActivity activity, Fragment parent = null) { Activity = activity; _parent = parent; }

        internal FragmentActivity Activity { get; }

        public IList<Fragment> Fragments => _fragments.ToList();
        public int BackStackEntryCount => _backStack.Count;
        public bool IsDestroyed => Activity?.IsDestroyed ?? false;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentByTag(string tag) => _fragments.LastOrDefault(f => f.Tag == tag);
        public Fragment FindFragmentById(int id) => _fragments.LastOrDefault(f => f.Id == id || f.ContainerId == id);
        internal readonly List<FragmentTransaction> Pending = new List<FragmentTransaction>();
        /// <summary>Runs the committed transactions that still wait for the looper.</summary>
        public bool ExecutePendingTransactions()
        {
            var any = Pending.Count > 0;
            while (Pending.Count > 0) { var t = Pending[0]; Pending.RemoveAt(0); t.Run(); }
            return any;
        }
        public event EventHandler BackStackChanged;

        LifecycleState HostState => _parent != null ? (_parent.State < 0 ? LifecycleState.Created : _parent.State) : Activity.State;

        ViewGroup ContainerOf(Fragment f)
        {
            if (f.ContainerId == 0) return null;
            return (_parent?.View?.FindViewById(f.ContainerId) ?? Activity.FindViewById(f.ContainerId)) as ViewGroup;
        }

        internal void Add(Fragment fragment, string tag, int containerId)
        {
            if (_fragments.Contains(fragment)) return;
            fragment.Activity = Activity;
            fragment.Manager = this;
            fragment.ParentFragment = _parent;
            fragment.Tag = tag ?? fragment.Tag;
            fragment.ContainerId = containerId;
            fragment.Id = containerId;
            fragment.IsRemoving = false;
            _fragments.Add(fragment);
            var state = HostState;
            if (state >= 0 && state != LifecycleState.Destroyed) Bring(fragment, state);
            Activity.SupportInvalidateOptionsMenu();
        }

        void Bring(Fragment fragment, LifecycleState state)
        {
            var target = state == LifecycleState.Paused ? LifecycleState.Started : state;
            fragment.MoveTo(target, ContainerOf(fragment));
            if (fragment is DialogFragment d && (target == LifecycleState.Started || target == LifecycleState.Resumed)) d.ShowDialog();
        }

        internal void Remove(Fragment fragment)
        {
            if (!_fragments.Remove(fragment)) return;
            fragment.IsRemoving = true;
            if (fragment is DialogFragment d) d.CloseDialog();
            fragment.MoveTo(LifecycleState.Destroyed, null);
            fragment.Manager = null;
            Activity.SupportInvalidateOptionsMenu();
        }

        internal void SetHidden(Fragment fragment, bool hidden)
        {
            if (fragment.IsHidden == hidden) return;
            fragment.IsHidden = hidden;
            if (fragment.View != null) fragment.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            fragment.OnHiddenChanged(hidden);
        }

        internal void PushBackStack(string name, List<Action> undo) { _backStack.Add((name, undo)); BackStackChanged?.Invoke(this, EventArgs.Empty); }

        public bool PopBackStackImmediate()
        {
            if (_backStack.Count == 0) return false;
            var entry = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            for (var i = entry.undo.Count - 1; i >= 0; i--) entry.undo[i]();
            BackStackChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public void PopBackStack() => Looper.MainLooper.Enqueue(() => PopBackStackImmediate());
        /// <summary>
        /// Name and flags are ignored and one entry is popped later on the looper, while Android
        /// pops back to the named entry, also removing it when the inclusive flag is given.
        /// </summary>
        public void PopBackStack(string name, int flags) => PopBackStack();

        internal void DispatchAll(LifecycleState state)
        {
            foreach (var f in _fragments.ToList())
            {
                if (state == LifecycleState.Destroyed || state == LifecycleState.Stopped || state == LifecycleState.Paused) f.MoveTo(state, null);
                else Bring(f, state);
            }
        }
    }

    public partial class FragmentTransaction : Java.Lang.Object
    {
        public const int TransitFragmentFade = 4099, TransitFragmentOpen = 4097, TransitFragmentClose = 8194, TransitNone = 0;

        readonly FragmentManager _manager;
        readonly List<Action> _ops = new List<Action>();
        readonly List<Action> _undo = new List<Action>();
        string _backStackName;
        bool _addToBackStack, _committed;

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            _ops.Add(() => { _manager.Add(fragment, tag, containerViewId); _undo.Add(() => _manager.Remove(fragment)); });
            return this;
        }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _ops.Add(() =>
            {
                foreach (var old in _manager.Fragments.Where(f => f.ContainerId == containerViewId && f != fragment).ToList())
                {
                    _manager.Remove(old);
                    _undo.Add(() => _manager.Add(old, old.Tag, containerViewId));
                }
                _manager.Add(fragment, tag, containerViewId);
                _undo.Add(() => _manager.Remove(fragment));
            });
            return this;
        }
        public FragmentTransaction Remove(Fragment fragment)
        {
            _ops.Add(() => { var container = fragment.ContainerId; var tag = fragment.Tag; _manager.Remove(fragment); _undo.Add(() => _manager.Add(fragment, tag, container)); });
            return this;
        }
        public FragmentTransaction Hide(Fragment fragment) { _ops.Add(() => { _manager.SetHidden(fragment, true); _undo.Add(() => _manager.SetHidden(fragment, false)); }); return this; }
        public FragmentTransaction Show(Fragment fragment) { _ops.Add(() => { _manager.SetHidden(fragment, false); _undo.Add(() => _manager.SetHidden(fragment, true)); }); return this; }
        /// <summary>
        /// Detach fully removes the fragment here, running OnDestroyView, OnDestroy and OnDetach
        /// and never setting IsDetached; Android keeps a detached fragment in its manager and only
        /// destroys its view, so Attach restores it without making it anew.
        /// </summary>
        public FragmentTransaction Detach(Fragment fragment) => Remove(fragment);
        public FragmentTransaction Attach(Fragment fragment) => Add(fragment.ContainerId, fragment, fragment.Tag);
        public FragmentTransaction AddToBackStack(string name) { _addToBackStack = true; _backStackName = name; return this; }
        /// <summary>
        /// Transitions and custom animations are ignored and the transaction is returned unchanged;
        /// Android animates the fragments' views with them.
        /// </summary>
        public FragmentTransaction SetTransition(int transit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        /// <summary>
        /// Does nothing here, while Android marks the transaction so that a later AddToBackStack
        /// throws IllegalStateException.
        /// </summary>
        public FragmentTransaction DisallowAddToBackStack() => this;
        public bool IsEmpty => _ops.Count == 0;

        internal void Run()
        {
            // A destroyed activity's manager drops what was still pending.
            if (_manager.IsDestroyed) return;
            foreach (var op in _ops) op();
            if (_addToBackStack) _manager.PushBackStack(_backStackName, _undo);
        }

        /// <summary>Commits on the main looper, as Android does.</summary>
        public int Commit()
        {
            if (_committed) throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
            _manager.Pending.Add(this);
            Looper.MainLooper.Enqueue(() => _manager.ExecutePendingTransactions());
            // Always 0 here, while Android returns the back stack entry's identifier when
            // AddToBackStack was called and a negative number otherwise.
            return 0;
        }

        public int CommitAllowingStateLoss() => Commit();
        /// <summary>
        /// Runs at once and still pushes a back stack entry when AddToBackStack was called, while
        /// Android's commitNow throws IllegalStateException for a transaction added to the back
        /// stack.
        /// </summary>
        public void CommitNow() { _committed = true; Run(); }
        public void CommitNowAllowingStateLoss() => CommitNow();
    }

    public partial class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() { SupportFragmentManager = new FragmentManager(this); }
        protected FragmentActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        public FragmentManager SupportFragmentManager { get; }

        internal override void DispatchLifecycle(LifecycleState state) => SupportFragmentManager.DispatchAll(state);

        /// <summary>As Android, the committed fragment transactions run when the activity starts.</summary>
        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.ExecutePendingTransactions();
        }

        public virtual void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();

        internal override void RebuildOptionsMenu() => base.RebuildOptionsMenu();

        /// <summary>The menu is the activity's items and those of its visible fragments that have one.</summary>
        internal bool AddFragmentMenus(IMenu menu)
        {
            foreach (var f in MenuFragments()) f.OnCreateOptionsMenu(menu, MenuInflater);
            return true;
        }

        IEnumerable<Fragment> MenuFragments(FragmentManager manager = null)
        {
            foreach (var f in (manager ?? SupportFragmentManager).Fragments)
            {
                if (!f.IsAdded || f.IsHidden || !f.MenuVisibility) continue;
                if (f.HasOptionsMenu) yield return f;
                foreach (var inner in MenuFragments(f.ChildFragmentManager)) yield return inner;
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu) => AddFragmentMenus(menu);

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            foreach (var f in MenuFragments()) f.OnPrepareOptionsMenu(menu);
            return true;
        }

        public override bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            if (OnOptionsItemSelected(item)) return true;
            foreach (var f in MenuFragments())
                if (f.OnOptionsItemSelected(item)) return true;
            return false;
        }

        internal readonly Dictionary<int, Fragment> FragmentRequests = new Dictionary<int, Fragment>();

        public void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
        {
            // A request code of 5 becomes 0x10005, is stored, and OnActivityResult subtracts
            // 0x10000 to give the fragment 5 again; a negative code becomes -1 and is not stored.
            // Android packs the fragment's index into the upper 16 bits and throws
            // IllegalArgumentException for a code above 0xFFFF, and no such check is made here.
            var code = requestCode < 0 ? -1 : 0x10000 + requestCode;
            if (code >= 0) FragmentRequests[code] = fragment;
            StartActivityForResult(intent, code);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (FragmentRequests.TryGetValue(requestCode, out var fragment))
            {
                FragmentRequests.Remove(requestCode);
                fragment.OnActivityResult(requestCode - 0x10000, (int)resultCode, data);
            }
        }
    }

    public abstract partial class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager _manager;
        readonly Dictionary<int, Fragment> _made = new Dictionary<int, Fragment>();

        protected FragmentPagerAdapter(FragmentManager fm) { _manager = fm; }
        protected FragmentPagerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public abstract Fragment GetItem(int position);
        public virtual long GetItemId(int position) => position;

        /// <summary>The page's fragment, added to the manager in the pager (made once per position).</summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (!_made.TryGetValue(position, out var fragment))
            {
                fragment = GetItem(position);
                _made[position] = fragment;
                _manager.BeginTransaction().Add(container.Id, fragment, "android:switcher:" + container.Id + ":" + GetItemId(position)).CommitNow();
            }
            return fragment;
        }

        /// <summary>
        /// Does nothing, so every page's fragment stays added and cached in _made, while Android's
        /// FragmentPagerAdapter detaches the fragment of a page that leaves the pager.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue) { }
        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object objectValue) => (objectValue as Fragment)?.View == view;
        internal override Android.Views.View PageView(Java.Lang.Object item) => (item as Fragment)?.View;
    }

    public abstract partial class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Behaves exactly as FragmentPagerAdapter here, while Android's version removes fragments
        /// that leave the pager and keeps only their saved state.
        /// </summary>
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm) { }
    }

    public static partial class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
        /// <summary>
        /// Fixed at false, while Android answers true after the user has denied the permission
        /// without asking not to be asked again.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => false;
        public static void FinishAffinity(Android.App.Activity activity) => activity.FinishAffinity();
        public static void InvalidateOptionsMenu(Android.App.Activity activity) => activity.InvalidateOptionsMenu();
    }

    /// <summary>The v4 drawer toggle, which also takes the drawer indicator image.</summary>
    public partial class ActionBarDrawerToggle : Android.Support.V7.App.ActionBarDrawerToggle
    {
        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
            DrawerImageResource = drawerImageRes;
        }

        public int DrawerImageResource { get; }
    }
}

namespace Android.Support.V4.Content
{
    using View = Android.Views.View;
    public static partial class ContextCompat
    {
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
        public static Android.Graphics.Color GetColor(Context context, int id) => context.Resources.GetColor(id);
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => Android.App.ActivityManager.PermissionOf(permission);
        public static Java.IO.File[] GetExternalFilesDirs(Context context, string type) => context.GetExternalFilesDirs(type);
    }

    /// <summary>Shares app files through content URIs that the content resolver maps back to the files.</summary>
    public static partial class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // The URI holds only the authority and the escaped file name, so two files of one name
            // in different folders map to the same entry; Android builds the path from the
            // provider's configured roots and throws IllegalArgumentException for a file outside
            // them.
            var uri = Android.Net.Uri.Parse("content://" + authority + "/" + Uri.EscapeDataString(file.Name));
            lock (ContentResolver.Files) ContentResolver.Files[uri.ToString()] = file.AbsolutePath;
            return uri;
        }
    }
}

namespace Android.Support.V4.Util
{
    using View = Android.Views.View;
    /// <summary>A cache of a fixed total size that drops the least recently used entries.</summary>
    public partial class LruCache : Java.Lang.Object
    {
        readonly LinkedList<(Java.Lang.Object key, Java.Lang.Object value)> _order = new LinkedList<(Java.Lang.Object, Java.Lang.Object)>();
        int _size;

        public LruCache(int maxSize) { MaxSize = maxSize; }
        protected LruCache(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int MaxSize { get; private set; }
        public int Size() => _size;
        protected virtual int SizeOf(Java.Lang.Object key, Java.Lang.Object value) => 1;
        protected virtual void EntryRemoved(bool evicted, Java.Lang.Object key, Java.Lang.Object oldValue, Java.Lang.Object newValue) { }

        LinkedListNode<(Java.Lang.Object key, Java.Lang.Object value)> Find(Java.Lang.Object key)
        {
            for (var n = _order.First; n != null; n = n.Next) if (Equals(n.Value.key, key)) return n;
            return null;
        }

        public Java.Lang.Object Get(Java.Lang.Object key)
        {
            lock (_order)
            {
                var n = Find(key);
                if (n == null) return null;
                _order.Remove(n); _order.AddFirst(n);
                return n.Value.value;
            }
        }

        /// <summary>
        /// Null keys and values are accepted here, while Android's LruCache.put throws
        /// NullPointerException for either.
        /// </summary>
        public Java.Lang.Object Put(Java.Lang.Object key, Java.Lang.Object value)
        {
            lock (_order)
            {
                var old = Find(key);
                Java.Lang.Object previous = null;
                if (old != null) { previous = old.Value.value; _order.Remove(old); _size -= SizeOf(key, previous); }
                _order.AddFirst((key, value));
                _size += SizeOf(key, value);
                if (previous != null) EntryRemoved(false, key, previous, value);
                TrimToSize(MaxSize);
                return previous;
            }
        }

        public Java.Lang.Object Remove(Java.Lang.Object key)
        {
            lock (_order)
            {
                var n = Find(key);
                if (n == null) return null;
                _order.Remove(n);
                _size -= SizeOf(key, n.Value.value);
                EntryRemoved(false, key, n.Value.value, null);
                return n.Value.value;
            }
        }

        public void TrimToSize(int maxSize)
        {
            while (_size > maxSize && _order.Last != null)
            {
                var last = _order.Last.Value;
                _order.RemoveLast();
                _size -= SizeOf(last.key, last.value);
                EntryRemoved(true, last.key, last.value, null);
            }
        }

        public void EvictAll() => TrimToSize(-1);
    }
}

namespace Android.Support.V7.App
{
    using View = Android.Views.View;
    using Android.Support.V4.App;

    public partial class AppCompatActivity : FragmentActivity
    {
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ActionBar SupportActionBar { get; private set; } = new ActionBar();

        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => SupportActionBar = new ActionBar { Toolbar = toolbar };

        public override string Title { get => SupportActionBar.Title; set => SupportActionBar.Title = value; }

        /// <summary>The action mode that is open, if any.</summary>
        public Android.Support.V7.View.ActionMode CurrentActionMode { get; private set; }

        /// <summary>
        /// Neither OnSupportActionModeStarted nor OnSupportActionModeFinished is ever called, while
        /// AppCompat calls both around an action mode's life.
        /// </summary>
        public Android.Support.V7.View.ActionMode StartSupportActionMode(Android.Support.V7.View.ActionMode.ICallback callback)
        {
            CurrentActionMode?.Finish();
            var mode = new Android.Support.V7.View.ActionMode(this, callback);
            if (!callback.OnCreateActionMode(mode, mode.Menu)) return null;
            callback.OnPrepareActionMode(mode, mode.Menu);
            CurrentActionMode = mode;
            mode.Finished += (s, e) => { if (CurrentActionMode == mode) CurrentActionMode = null; };
            return mode;
        }

        public bool SupportRequestWindowFeature(int featureId) => true;
        public virtual void OnSupportActionModeStarted(Android.Support.V7.View.ActionMode mode) { }
        public virtual void OnSupportActionModeFinished(Android.Support.V7.View.ActionMode mode) { }
        public virtual bool OnSupportNavigateUp() { OnBackPressed(); return true; }
    }

    /// <summary>The AppCompat action bar: title, home button, custom view and tabs.</summary>
    public partial class ActionBar : Java.Lang.Object
    {
        public const int NavigationModeStandard = 0, NavigationModeList = 1, NavigationModeTabs = 2;
        public const int DisplayShowHome = 2, DisplayHomeAsUp = 4, DisplayShowTitle = 8, DisplayShowCustom = 16;

        readonly List<Tab> _tabs = new List<Tab>();

        internal Android.Support.V7.Widget.Toolbar Toolbar { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public void SetTitle(int resId) => Title = Android.App.Application.Context.GetString(resId);
        public bool IsShowing { get; private set; } = true;
        /// <summary>
        /// Fixed at 56dp scaled by the system density, so 168 pixels at density 3, while the real
        /// bar takes its height from the theme and configuration.
        /// </summary>
        public int Height { get; } = (int)(56 * Android.Content.Res.Resources.System.DisplayMetrics.Density);
        public float Elevation { get; set; }
        public bool HomeAsUpEnabled { get; private set; }
        public Android.Views.View CustomView { get; private set; }
        public int NavigationMode { get; set; }
        public int DisplayOptions { get; set; }
        public void Show() => IsShowing = true;
        public void Hide() => IsShowing = false;
        /// <summary>
        /// Only HomeAsUpEnabled changes here, and DisplayOptions keeps its value, while Android
        /// sets or clears DisplayHomeAsUp in the display options.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUpEnabled = showHomeAsUp;
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetDisplayShowCustomEnabled(bool showCustom) { }
        public void SetDisplayUseLogoEnabled(bool useLogo) { }
        public void SetHomeAsUpIndicator(int resId) { }
        public void SetHomeAsUpIndicator(Android.Graphics.Drawables.Drawable indicator) { }
        public void SetIcon(int resId) { }
        public void SetLogo(int resId) { }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
        public void SetCustomView(Android.Views.View view) => CustomView = view;
        public void SetCustomView(Android.Views.View view, LayoutParams layoutParams) => CustomView = view;
        public void SetCustomView(int resId) => CustomView = LayoutInflater.From(Android.App.ActivityManager.Current).Inflate(resId, null);

        // Tabs
        public int TabCount => _tabs.Count;
        public Tab SelectedTab { get; private set; }
        public int SelectedNavigationIndex => SelectedTab?.Position ?? -1;
        public Tab NewTab() => new Tab(this);
        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;
        public void AddTab(Tab tab) => AddTab(tab, _tabs.Count == 0);
        public void AddTab(Tab tab, bool setSelected)
        {
            _tabs.Add(tab);
            Renumber();
            if (setSelected) SelectTab(tab);
        }
        public void RemoveAllTabs() { _tabs.Clear(); SelectedTab = null; }
        /// <summary>
        /// When the selected tab is removed, SelectedTab still points to it and no other tab is
        /// selected, while Android selects a remaining tab.
        /// </summary>
        public void RemoveTabAt(int position) { _tabs.RemoveAt(position); Renumber(); }
        void Renumber() { for (var i = 0; i < _tabs.Count; i++) _tabs[i].Position = i; }

        public void SetSelectedNavigationItem(int position) => SelectTab(GetTabAt(position));

        /// <summary>Selects a tab, as a tap on it does: the listeners hear unselected, selected or reselected.</summary>
        public void SelectTab(Tab tab)
        {
            if (tab == null) return;
            var old = SelectedTab;
            if (old == tab) { tab.Listener?.OnTabReselected(tab, null); tab.RaiseReselected(); return; }
            if (old != null) { old.Listener?.OnTabUnselected(old, null); old.RaiseUnselected(); }
            SelectedTab = tab;
            // Listeners receive a null transaction here, while AppCompat hands them a fragment
            // transaction and commits it after the callback.
            tab.Listener?.OnTabSelected(tab, null);
            tab.RaiseSelected();
        }

        public partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public GravityFlags Gravity { get; set; }
        }

        public partial interface ITabListener : Android.Runtime.IJavaObject
        {
            void OnTabReselected(Tab tab, Android.Support.V4.App.FragmentTransaction ft);
            void OnTabSelected(Tab tab, Android.Support.V4.App.FragmentTransaction ft);
            void OnTabUnselected(Tab tab, Android.Support.V4.App.FragmentTransaction ft);
        }

        public partial class Tab : Java.Lang.Object
        {
            readonly ActionBar _bar;
            internal Tab(ActionBar bar) { _bar = bar; }

            public int Position { get; internal set; } = -1;
            public string Text { get; private set; }
            public Java.Lang.Object Tag { get; private set; }
            public Android.Views.View CustomView { get; private set; }
            internal ITabListener Listener { get; private set; }
            public Tab SetText(string text) { Text = text; return this; }
            public Tab SetText(int resId) { Text = Android.App.Application.Context.GetString(resId); return this; }
            public Tab SetTag(Java.Lang.Object tag) { Tag = tag; return this; }
            public Tab SetIcon(int resId) => this;
            public Tab SetIcon(Android.Graphics.Drawables.Drawable icon) => this;
            public Tab SetCustomView(Android.Views.View view) { CustomView = view; return this; }
            public Tab SetCustomView(int layoutResId) { CustomView = LayoutInflater.From(Android.App.ActivityManager.Current).Inflate(layoutResId, null); return this; }
            public Tab SetContentDescription(string description) => this;
            public Tab SetTabListener(ITabListener listener) { Listener = listener; return this; }
            public void Select() => _bar.SelectTab(this);

            public event EventHandler<TabEventArgs> TabSelected;
            public event EventHandler<TabEventArgs> TabUnselected;
            public event EventHandler<TabEventArgs> TabReselected;
            internal void RaiseSelected() => TabSelected?.Invoke(this, new TabEventArgs(null));
            internal void RaiseUnselected() => TabUnselected?.Invoke(this, new TabEventArgs(null));
            internal void RaiseReselected() => TabReselected?.Invoke(this, new TabEventArgs(null));
            public override string ToString() => Text;
        }

        public partial class TabEventArgs : EventArgs
        {
            public TabEventArgs(Android.Support.V4.App.FragmentTransaction ft) { FragmentTransaction = ft; }
            public Android.Support.V4.App.FragmentTransaction FragmentTransaction { get; }
        }
    }

    public partial class AlertDialog : Android.App.AlertDialog
    {
        protected AlertDialog(Context context) : base(context) { }

        public new partial class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context) { }
            /// <summary>
            /// The theme argument is ignored.
            /// </summary>
            public Builder(Context context, int theme) : base(context) { }

            protected override Android.App.AlertDialog NewDialog(Context context) => new AlertDialog(context);

            public new Builder SetTitle(string title) { base.SetTitle(title); return this; }
            public new Builder SetTitle(int resId) { base.SetTitle(resId); return this; }
            public new Builder SetMessage(string message) { base.SetMessage(message); return this; }
            public new Builder SetMessage(int resId) { base.SetMessage(resId); return this; }
            public new Builder SetIcon(int iconId) { base.SetIcon(iconId); return this; }
            public new Builder SetIcon(Android.Graphics.Drawables.Drawable icon) { base.SetIcon(icon); return this; }
            public new Builder SetCancelable(bool cancelable) { base.SetCancelable(cancelable); return this; }
            public new Builder SetView(Android.Views.View view) { base.SetView(view); return this; }
            public new Builder SetView(int layoutResId) { base.SetView(layoutResId); return this; }
            public new Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { base.SetPositiveButton(text, handler); return this; }
            public new Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { base.SetNegativeButton(text, handler); return this; }
            public new Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { base.SetNeutralButton(text, handler); return this; }
            public new Builder SetPositiveButton(int resId, EventHandler<DialogClickEventArgs> handler) { base.SetPositiveButton(resId, handler); return this; }
            public new Builder SetNegativeButton(int resId, EventHandler<DialogClickEventArgs> handler) { base.SetNegativeButton(resId, handler); return this; }
            public new Builder SetNeutralButton(int resId, EventHandler<DialogClickEventArgs> handler) { base.SetNeutralButton(resId, handler); return this; }
            public new Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { base.SetItems(items, handler); return this; }
            public new Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { base.SetSingleChoiceItems(items, checkedItem, handler); return this; }
            public new Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { base.SetOnDismissListener(listener); return this; }
            public new AlertDialog Create() => (AlertDialog)base.Create();
            public new AlertDialog Show() => (AlertDialog)base.Show();
        }
    }

    /// <summary>The drawer toggle of the action bar's home button.</summary>
    public partial class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        readonly Android.App.Activity _activity;
        readonly Android.Support.V4.Widget.DrawerLayout _drawer;

        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _activity = activity; _drawer = drawerLayout;
        }

        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : this(activity, drawerLayout, openDrawerContentDescRes, closeDrawerContentDescRes) { }

        public bool DrawerIndicatorEnabled { get; set; } = true;
        public void SyncState() { }
        public void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }

        /// <summary>The home button opens or closes the drawer.</summary>
        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item?.ItemId != Android.Resource.Id.Home || !DrawerIndicatorEnabled) return false;
            if (_drawer.IsDrawerOpen((int)GravityFlags.Start)) _drawer.CloseDrawers(); else _drawer.OpenDrawer((int)GravityFlags.Start);
            return true;
        }

        public virtual void OnDrawerOpened(Android.Views.View drawerView) { }
        public virtual void OnDrawerClosed(Android.Views.View drawerView) { }
        public virtual void OnDrawerSlide(Android.Views.View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
    }
}

namespace Android.Support.V7.View
{
    /// <summary>A contextual action bar: its menu is built through the callback and pressed by the host.</summary>
    public partial class ActionMode : Java.Lang.Object
    {
        readonly Android.App.Activity _activity;
        readonly ICallback _callback;

        internal ActionMode(Android.App.Activity activity, ICallback callback)
        {
            _activity = activity; _callback = callback;
            Menu = new Android.Views.Menu(activity);
        }

        public partial interface ICallback : Android.Runtime.IJavaObject
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            void OnDestroyActionMode(ActionMode mode);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }

        public IMenu Menu { get; }
        public MenuInflater MenuInflater => new MenuInflater(_activity);
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public Android.Views.View CustomView { get; set; }
        public void SetTitle(int resId) => Title = _activity.GetString(resId);
        public bool IsFinished { get; private set; }
        internal event EventHandler Finished;

        public void Invalidate() => _callback.OnPrepareActionMode(this, Menu);

        public void Finish()
        {
            if (IsFinished) return;
            IsFinished = true;
            _callback.OnDestroyActionMode(this);
            Finished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Presses an item of the action bar, as a user would.</summary>
        public bool PressItem(int id)
        {
            var item = Menu.FindItem(id);
            return item != null && item.IsVisible && _callback.OnActionItemClicked(this, item);
        }
    }
}
