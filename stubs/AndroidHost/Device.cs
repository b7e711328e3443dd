// The stand-in device: it starts the app as Android does (the [Application] class, then the
// MainLauncher activity, or the activity whose intent filter takes the link), pumps the main looper,
// and acts on the screen as a user would: taps, typing, list items, menus, dialog buttons, back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
    public sealed class Device : IDisposable
    {
        /// <summary>Raised when a device stops, so what lives for the app's process can be reset.</summary>
        public static event Action ProcessEnded;

        Device(string dataFolder) { DataFolder = dataFolder; }

        public string DataFolder { get; }
        public Application App { get; private set; }
        public Activity Current => ActivityManager.Current;

        /// <summary>
        /// Starts the app over the data folder. With a link, the intent is a VIEW of it, handled by the
        /// activity whose intent filter takes it (the launcher's filters take the app's own links).
        /// </summary>
        public static Device Start(string dataFolder, string link = null, Bundle extras = null)
        {
            Directory.CreateDirectory(dataFolder);
            Context.DataFolder = dataFolder;
            // The app's personal folder (Environment.SpecialFolder.Personal) is its files folder.
            System.Environment.SetEnvironmentVariable("HOME", Context.HostFolder("files").Path);
            System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Context.HostFolder("files").Path);
            Looper.MainLooper.Attach();

            var device = new Device(dataFolder);
            Assembly.Load("Zendelix.Android");
            var appType = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .First(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            var ctor = appType.GetConstructor(new[] { typeof(IntPtr), typeof(JniHandleOwnership) });
            device.App = (Application)(ctor != null ? ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(appType));
            Application.Context = device.App;
            device.App.OnCreate();

            var launcher = ActivityManager.AppActivities().First(t => t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
            Intent intent;
            if (link != null)
            {
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(link)).AddCategory(Intent.CategoryBrowsable);
                intent.Component = ActivityManager.Resolve(intent) ?? launcher;
            }
            else
                intent = new Intent(Intent.ActionMain) { Component = launcher }.AddCategory(Intent.CategoryLauncher);
            if (extras != null)
                intent.PutExtras(extras);
            ActivityManager.StartActivity(device.App, intent, -1);
            device.Settle();
            return device;
        }

        /// <summary>A link opened while the app runs: a VIEW of it from a browser or another app.</summary>
        public void Link(string link)
        {
            ActivityManager.StartActivity(App, new Intent(Intent.ActionView, Android.Net.Uri.Parse(link)).AddCategory(Intent.CategoryBrowsable), -1);
            Settle();
        }

        /// <summary>The screen turns: the front activity hears of it when it handles orientation changes itself, else it is made anew from its saved state.</summary>
        public void Rotate()
        {
            var config = Android.Content.Res.Resources.System.Configuration;
            config.Orientation = config.Orientation == Android.Content.Res.Orientation.Landscape ? Android.Content.Res.Orientation.Portrait : Android.Content.Res.Orientation.Landscape;
            if ((Current.GetType().GetCustomAttribute<ActivityAttribute>().ConfigurationChanges & Android.Content.PM.ConfigChanges.Orientation) != 0)
                Current.OnConfigurationChanged(config);
            else
                Current.Recreate();
            Settle();
        }

        /// <summary>Ends the app's activities and its process.</summary>
        public void Dispose()
        {
            ActivityManager.Clear();
            // What the closing screens started (a player stopping) finishes before the process ends.
            Settle();
            lock (Toast.Shown) Toast.Shown.Clear();
            lock (Android.Support.Design.Widget.Snackbar.Shown) Android.Support.Design.Widget.Snackbar.Shown.Clear();
            App?.OnTerminate();
            Application.Context = null;
            ProcessEnded?.Invoke();
        }

        // Time

        /// <summary>Pumps the main looper until the condition holds; false when the time runs out.</summary>
        public bool RunUntil(Func<bool> condition, int timeoutMs = 15000) => Looper.MainLooper.RunUntil(condition, timeoutMs);

        public void Wait(int ms) => Looper.MainLooper.RunFor(ms);

        /// <summary>Pumps until nothing has run for a while (background work may still answer later).</summary>
        public void Settle(int quietMs = 150, int maxMs = 5000)
        {
            var end = SystemClock.UptimeMillis() + maxMs;
            var quietSince = SystemClock.UptimeMillis();
            while (SystemClock.UptimeMillis() < end)
            {
                if (Looper.MainLooper.RunPending() > 0) quietSince = SystemClock.UptimeMillis();
                else if (SystemClock.UptimeMillis() - quietSince >= quietMs) return;
                System.Threading.Thread.Sleep(5);
            }
        }

        // Finding views

        static int IdOf(string name)
        {
            if (name == "home") return Android.Resource.Id.Home;
            var id = Android.Content.Res.Resources.System.GetIdentifier(name, "id", null);
            if (id == 0) throw new ArgumentException("No id named " + name);
            return id;
        }

        /// <summary>The windows on screen, top first: open dialogs, then the front activity.</summary>
        public IEnumerable<ViewGroup> Windows
        {
            get
            {
                List<Dialog> dialogs;
                lock (Dialog.Open) dialogs = Dialog.Open.ToList();
                foreach (var d in Enumerable.Reverse(dialogs)) yield return d.Window.DecorView;
                if (Current != null) yield return Current.Window.DecorView;
            }
        }

        public Dialog TopDialog { get { lock (Dialog.Open) return Dialog.Open.LastOrDefault(); } }

        /// <summary>The visible view with that id in the top-most window that has one.</summary>
        public View Find(string idName)
        {
            var id = IdOf(idName);
            foreach (var window in Windows)
            {
                var view = Views(window).FirstOrDefault(v => v.Id == id && v.IsShown);
                if (view != null) return view;
            }
            throw new ArgumentException("No visible view " + idName + " on " + Current?.GetType().Name);
        }

        public T Find<T>(string idName) where T : View => (T)Find(idName);

        // Acting

        /// <summary>A tap: the view's click, or a touch at its centre for views that handle touches themselves.</summary>
        public void Tap(string idName) => Tap(Find(idName));

        public void Tap(View view)
        {
            if (view.HasOnClickListeners || view is CompoundButton || view.Width == 0)
                view.PerformClick();
            else
                Touch(view, view.Width / 2f, view.Height / 2f);
            Settle();
        }

        public void LongPress(string idName)
        {
            var view = Find(idName);
            if (!view.PerformLongClick())
                Touch(view, view.Width / 2f, view.Height / 2f, 700);
            Settle();
        }

        /// <summary>Row N of a list held down, as a user's long press on it.</summary>
        public void LongPressItem(string idName, int n)
        {
            var list = Find<AbsListView>(idName);
            var row = Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt).FirstOrDefault(v => list.GetPositionForView(v) == n)
                ?? throw new ArgumentException(idName + " has no row " + n);
            Touch(row, row.Width / 2f, row.Height / 2f, 700);
            Settle();
        }

        /// <summary>A touch at (x, y) in the view: down, a held move when long, up, sent through its window as the screen does.</summary>
        public void Touch(string idName, float x, float y) { Touch(Find(idName), x, y); Settle(); }

        public void Touch(View view, float x, float y, int holdMs = 0)
        {
            var location = new int[2];
            view.GetLocationOnScreen(location);
            var root = view.RootView;
            var down = SystemClock.UptimeMillis();
            float sx = location[0] + x, sy = location[1] + y;
            root.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, sx, sy, 0));
            if (holdMs > 0)
            {
                Wait(holdMs);
                root.DispatchTouchEvent(MotionEvent.Obtain(down, SystemClock.UptimeMillis(), MotionEventActions.Move, sx, sy, 0));
            }
            root.DispatchTouchEvent(MotionEvent.Obtain(down, SystemClock.UptimeMillis(), MotionEventActions.Up, sx, sy, 0));
        }

        /// <summary>A long press at (x1, y1) in the view, held and dragged to (x2, y2), as a selection is drawn.</summary>
        public void Drag(string idName, float x1, float y1, float x2, float y2)
        {
            var view = Find(idName);
            var location = new int[2];
            view.GetLocationOnScreen(location);
            var root = view.RootView;
            var down = SystemClock.UptimeMillis();
            root.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, location[0] + x1, location[1] + y1, 0));
            Wait(700);
            root.DispatchTouchEvent(MotionEvent.Obtain(down, SystemClock.UptimeMillis(), MotionEventActions.Move, location[0] + x1, location[1] + y1, 0));
            root.DispatchTouchEvent(MotionEvent.Obtain(down, SystemClock.UptimeMillis(), MotionEventActions.Move, location[0] + x2, location[1] + y2, 0));
            root.DispatchTouchEvent(MotionEvent.Obtain(down, SystemClock.UptimeMillis(), MotionEventActions.Up, location[0] + x2, location[1] + y2, 0));
            Settle();
        }

        /// <summary>Types into an edit text (or the front Forms page's first search bar or entry, "forms"): it takes the focus and the whole text.</summary>
        public void Type(string idName, string text)
        {
            if (idName == "forms")
            {
                var input = FormsElements().First(e => e is Xamarin.Forms.SearchBar || e is Xamarin.Forms.Entry);
                if (input is Xamarin.Forms.SearchBar bar) bar.Text = text; else ((Xamarin.Forms.Entry)input).Text = text;
                Settle();
                return;
            }
            var edit = Find<TextView>(idName);
            edit.RequestFocus();
            edit.Text = text;
            Settle();
        }

        /// <summary>Item N of a list, grid, recycler, spinner, pager, the top dialog's list ("dialog"), the action bar's tabs ("tabs") or the front Forms page's first list ("forms").</summary>
        public void TapItem(string idName, int n)
        {
            if (idName == "forms")
            {
                var list = FormsElements().OfType<Xamarin.Forms.ListView>().First();
                list.SelectedItem = list.ItemsSource.Cast<object>().ElementAt(n);
            }
            else if (idName == "dialog")
                ((AlertDialog)TopDialog).ChooseItem(n);
            else if (idName == "tabs")
                ((Android.Support.V7.App.AppCompatActivity)Current).SupportActionBar.SelectTab(((Android.Support.V7.App.AppCompatActivity)Current).SupportActionBar.GetTabAt(n));
            else
            {
                var view = Find(idName);
                switch (view)
                {
                    case AbsListView list: list.TapItem(n); break;
                    case Spinner spinner: spinner.Choose(n); break;
                    case Android.Support.V7.Widget.RecyclerView recycler: Tap(recycler.Holders[n].ItemView); break;
                    case Android.Support.V4.View.ViewPager pager: pager.SetCurrentItem(n, true); break;
                    default: throw new ArgumentException(idName + " is no list");
                }
            }
            Settle();
        }

        /// <summary>An item of the open action mode, pop-up menu, or the activity's options menu.</summary>
        public void Menu(string idName)
        {
            var id = IdOf(idName);
            var pressed = (Current as Android.Support.V7.App.AppCompatActivity)?.CurrentActionMode?.PressItem(id) == true
                || Android.Support.V7.Widget.PopupMenu.Shown?.PressItem(id) == true
                || Current?.PressMenuItem(id) == true;
            if (!pressed) throw new ArgumentException("No menu item " + idName);
            Settle();
        }

        /// <summary>Scrolls a recycler view down by its height, as a user's swipe does.</summary>
        public void Scroll(string idName)
        {
            var list = Find<Android.Support.V7.Widget.RecyclerView>(idName);
            list.ScrollByUser(0, list.Height);
            Settle();
        }

        /// <summary>Submits the open search box: the asking activity's searchable activity gets a SEARCH intent with the query and the app's data.</summary>
        public void Search(string query)
        {
            var request = SearchManager.Requested ?? throw new InvalidOperationException("No search box open");
            SearchManager.Requested = null;
            var searchable = request.From.GetType().GetCustomAttributes<MetaDataAttribute>().FirstOrDefault(m => m.Name == "android.app.default_searchable")?.Value;
            var intent = new Intent(Intent.ActionSearch) { Component = searchable == null ? request.From.GetType() : ActivityManager.AppActivities().First(t => t.GetCustomAttribute<ActivityAttribute>().Name == searchable) };
            intent.PutExtra(SearchManager.Query, query);
            if (request.AppData != null) intent.PutExtra(SearchManager.AppData, request.AppData);
            ActivityManager.StartActivity(request.From, intent, -1);
            Settle();
        }

        /// <summary>A drag-sort list's row dragged to another place: where the list drags and its controller sorts, the list's drop listener hears it, as the Java library tells it.</summary>
        public void Drop(string idName, int from, int to)
        {
            var list = Find<Com.Selvanor.Android.Dslv.DragSortListView>(idName);
            if (list.DragEnabled && JNIEnv.Property<bool>(((Java.Lang.Object)list.TouchListener)?.Handle ?? IntPtr.Zero, "SortEnabled"))
                Java.Interop.EventHelper.Listener<Com.Selvanor.Android.Dslv.DragSortListView.IDropListener>(list)?.Drop(from, to);
            Settle();
        }

        /// <summary>A drag-sort list's row flung away: where the list drags and its controller removes, the list's remove listener hears it, as the Java library tells it.</summary>
        public void Fling(string idName, int n)
        {
            var list = Find<Com.Selvanor.Android.Dslv.DragSortListView>(idName);
            if (list.DragEnabled && JNIEnv.Property<bool>(((Java.Lang.Object)list.TouchListener)?.Handle ?? IntPtr.Zero, "RemoveEnabled"))
                Java.Interop.EventHelper.Listener<Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener>(list)?.Remove(n);
            Settle();
        }

        /// <summary>A button by its label: of the top dialog, a snackbar's action, a Forms toolbar item, a visible button, or a drawn button's label.</summary>
        public void Button(string text)
        {
            if (TopDialog is AlertDialog alert && alert.Press(text)) { Settle(); return; }
            Android.Support.Design.Widget.Snackbar snack;
            lock (Android.Support.Design.Widget.Snackbar.Shown) snack = Android.Support.Design.Widget.Snackbar.Shown.LastOrDefault(s => s.ActionText != null && string.Equals(s.ActionText, text, StringComparison.OrdinalIgnoreCase));
            if (snack != null) { snack.PressAction(); Settle(); return; }
            if (Current is Xamarin.Forms.Platform.Android.FormsAppCompatActivity forms && forms.CurrentPage is Xamarin.Forms.Page page)
            {
                var item = page.ToolbarItems.FirstOrDefault(t => string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase));
                if (item != null) { ((Xamarin.Forms.IMenuItemController)item).Activate(); Settle(); return; }
            }
            foreach (var window in Windows)
            {
                var button = Views(window).OfType<TextView>().FirstOrDefault(v => v.IsShown && v.Clickable && string.Equals(v.Text, text, StringComparison.OrdinalIgnoreCase));
                if (button != null) { Tap(button); return; }
            }
            // A drawn button's label (the editors' toolboxes): the button around it takes the tap.
            foreach (var window in Windows)
            {
                View label = Views(window).OfType<TextView>().FirstOrDefault(v => v.IsShown && v.Text == text);
                if (label == null) continue;
                while (label.Width == 0 && label.Parent is View parent) label = parent;
                Tap(label);
                return;
            }
            throw new ArgumentException("No button " + text);
        }

        public void Back()
        {
            var top = TopDialog;
            if (top != null) top.OnBackPressed();
            else if ((Current as Android.Support.V7.App.AppCompatActivity)?.CurrentActionMode is Android.Support.V7.View.ActionMode mode) mode.Finish();
            else ActivityManager.PressBack();
            Settle();
        }

        // Reading the screen

        static IEnumerable<View> Views(View root)
        {
            yield return root;
            if (root is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var v in Views(group.GetChildAt(i)))
                        yield return v;
        }

        static string IdName(View v)
        {
            if (v.Id == View.NoId || v.Id == 0) return null;
            try { return Android.Content.Res.Resources.System.GetResourceEntryName(v.Id); }
            catch (Android.Content.Res.Resources.NotFoundException) { return null; }
        }

        /// <summary>The screen as text: the front activity, its visible views with ids and texts, dialogs, messages and outside intents.</summary>
        public string Dump()
        {
            var sb = new StringBuilder();
            var activity = Current;
            sb.AppendLine("activity: " + (activity?.GetType().Name ?? "(none)") + (activity?.Title != null ? " \"" + activity.Title + "\"" : ""));
            if (activity is Xamarin.Forms.Platform.Android.FormsAppCompatActivity forms && forms.CurrentPage != null)
                DumpPage(sb, forms.CurrentPage);
            if (activity != null) DumpViews(sb, activity.Window.DecorView, "  ");
            var bar = (activity as Android.Support.V7.App.AppCompatActivity)?.SupportActionBar;
            for (var i = 0; i < (bar?.TabCount ?? 0); i++) sb.AppendLine("  tab " + i + " \"" + bar.GetTabAt(i).Text + "\"");
            var mode = (activity as Android.Support.V7.App.AppCompatActivity)?.CurrentActionMode;
            if (mode != null) sb.AppendLine("  action mode" + (mode.Title != null ? " \"" + mode.Title + "\"" : ""));
            if ((mode?.Menu ?? activity?.OptionsMenu) is IMenu menu)
                for (var i = 0; i < menu.Size(); i++)
                {
                    var item = menu.GetItem(i);
                    if (item.IsVisible) sb.AppendLine("  menu " + (IdNameOf(item.ItemId) ?? item.ItemId.ToString()) + " \"" + item.TitleFormatted + "\"");
                }
            List<Dialog> dialogs;
            lock (Dialog.Open) dialogs = Dialog.Open.ToList();
            foreach (var d in dialogs)
            {
                sb.AppendLine("dialog: " + d.GetType().Name + (d.TitleText != null ? " \"" + d.TitleText + "\"" : ""));
                if (d is AlertDialog a)
                {
                    if (a.Message != null) sb.AppendLine("  message \"" + a.Message + "\"");
                    if (a.Items != null) for (var i = 0; i < a.Items.Length; i++) sb.AppendLine("  item " + i + " \"" + a.Items[i] + "\"");
                    foreach (var b in a.ButtonTexts) sb.AppendLine("  button \"" + b + "\"");
                }
                DumpViews(sb, d.Window.DecorView, "  ");
            }
            lock (Toast.Shown) { foreach (var t in Toast.Shown) sb.AppendLine("toast \"" + t + "\""); Toast.Shown.Clear(); }
            lock (Android.Support.Design.Widget.Snackbar.Shown)
                foreach (var s in Android.Support.Design.Widget.Snackbar.Shown)
                    sb.AppendLine("snackbar \"" + s.Text + "\"" + (s.ActionText != null ? " [" + s.ActionText + "]" : ""));
            lock (ActivityManager.OutsideIntents) foreach (var i in ActivityManager.OutsideIntents) sb.AppendLine("outside " + i);
            if (SearchManager.Requested != null) sb.AppendLine("search box open");
            return sb.ToString();
        }

        static string IdNameOf(int id)
        {
            if (id == Android.Resource.Id.Home) return "home";
            try { return Android.Content.Res.Resources.System.GetResourceEntryName(id); }
            catch (Android.Content.Res.Resources.NotFoundException) { return null; }
        }

        static void DumpViews(StringBuilder sb, View view, string indent)
        {
            if (view.Visibility != ViewStates.Visible) return;
            var id = IdName(view);
            var text = (view as TextView)?.Text;
            var state = (view as ICheckable)?.Checked == true ? " checked" : "";
            state += view.Enabled ? "" : " disabled";
            if (view is ProgressBar bar && !bar.Indeterminate) state += " " + bar.Progress + "/" + bar.Max;
            if (id != null || !string.IsNullOrEmpty(text))
                sb.AppendLine(indent + view.GetType().Name + (id != null ? " #" + id : "") + (string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"") + state);
            if (view is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++)
                    DumpViews(sb, g.GetChildAt(i), id != null ? indent + "  " : indent);
        }

        /// <summary>What a Forms list's row shows for an item: the labels of its template's cell, bound to it.</summary>
        static string ItemText(Xamarin.Forms.ListView list, object item)
        {
            if (!(list.ItemTemplate?.CreateContent() is Xamarin.Forms.ViewCell cell)) return item.ToString();
            cell.BindingContext = item;
            var labels = new[] { cell.View }.Concat(cell.View.Descendants()).OfType<Xamarin.Forms.Label>().Select(l => l.Text);
            return string.Join(" ", labels.Where(t => !string.IsNullOrEmpty(t)));
        }

        /// <summary>The elements of the front Forms page, depth first.</summary>
        IEnumerable<Xamarin.Forms.Element> FormsElements(Xamarin.Forms.Element element = null)
        {
            element = element ?? (Current as Xamarin.Forms.Platform.Android.FormsAppCompatActivity)?.CurrentPage;
            if (element == null) yield break;
            yield return element;
            foreach (var child in ((Xamarin.Forms.IElementController)element).LogicalChildren)
                foreach (var e in FormsElements(child)) yield return e;
        }

        static void DumpPage(StringBuilder sb, Xamarin.Forms.Element element, string indent = "  ")
        {
            if (element is Xamarin.Forms.VisualElement ve && !ve.IsVisible) return;
            var name = element.AutomationId ?? element.StyleId;
            var text = (element as Xamarin.Forms.Label)?.Text ?? (element as Xamarin.Forms.Button)?.Text ?? (element as Xamarin.Forms.Entry)?.Text
                ?? (element as Xamarin.Forms.SearchBar)?.Text ?? (element as Xamarin.Forms.Page)?.Title;
            if (name != null || !string.IsNullOrEmpty(text) || element is Xamarin.Forms.Page)
                sb.AppendLine(indent + "forms " + element.GetType().Name + (name != null ? " #" + name : "") + (string.IsNullOrEmpty(text) ? "" : " \"" + text + "\""));
            if (element is Xamarin.Forms.Page p)
                foreach (var item in p.ToolbarItems) sb.AppendLine(indent + "  button \"" + item.Text + "\"");
            if (element is Xamarin.Forms.WebView web && web.Source is Xamarin.Forms.UrlWebViewSource url)
                sb.AppendLine(indent + "  web " + url.Url);
            if (element is Xamarin.Forms.ListView list && list.ItemsSource != null)
            {
                var i = 0;
                foreach (var item in list.ItemsSource) sb.AppendLine(indent + "  item " + i++ + " \"" + ItemText(list, item) + "\"");
            }
            foreach (var child in ((Xamarin.Forms.IElementController)element).LogicalChildren)
                DumpPage(sb, child, indent + "  ");
        }
    }
}
