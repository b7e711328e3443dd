// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init gives Xamarin.Forms (the real package)
// its platform services on the stand-in's main looper, and FormsAppCompatActivity shows the
// application's page, which the host reads and acts on. Renderers keep their element and control.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static partial class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized) return;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { Handler = handler; Target = target; }
        public Type Handler { get; }
        public Type Target { get; }
    }

    sealed partial class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize { get { var m = Android.Content.Res.Resources.System.DisplayMetrics; return new Size(m.WidthPixels, m.HeightPixels); } }
        public override Size ScaledScreenSize { get { var m = Android.Content.Res.Resources.System.DisplayMetrics; return new Size(m.WidthPixels / m.Density, m.HeightPixels / m.Density); } }
        public override double ScalingFactor => Android.Content.Res.Resources.System.DisplayMetrics.Density;
    }

    /// <summary>What Xamarin.Forms asks of the platform, done with the stand-in's main looper and .NET.</summary>
    sealed partial class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => Looper.MainLooper.Thread != null && !Looper.MainLooper.IsCurrentThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// This stub always reports the light theme, unlike Xamarin.Forms on Android, which follows
        /// the device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Enqueue(action);
        public Ticker CreateTicker() => new LooperTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 96;
                default: return 18;
            }
        }
        public Color GetNamedColor(string name) => Color.Default;
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
            }
        }
        /// <summary>
        /// This stub always throws, unlike Xamarin.Forms on Android, which gives the app's isolated
        /// storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Android.App.ActivityManager.StartActivity(Forms.Context, new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())), -1);
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick() { if (callback()) Looper.MainLooper.Enqueue(Tick, (long)interval.TotalMilliseconds); }
            Looper.MainLooper.Enqueue(Tick, (long)interval.TotalMilliseconds);
        }
        public void QuitApplication() => Android.App.ActivityManager.Clear();
        /// <summary>
        /// This stub always gives a zero size and measures no native view, unlike Xamarin.Forms on
        /// Android.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>The platform's styles and resources that pages can name: none on the stand-in.</summary>
    sealed partial class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Animation frames: every 16 ms on the main looper while enabled.</summary>
    sealed partial class LooperTicker : Ticker
    {
        bool _enabled;
        protected override void EnableTimer()
        {
            _enabled = true;
            void Frame() { if (!_enabled) return; SendSignals(); Looper.MainLooper.Enqueue(Frame, 16); }
            Looper.MainLooper.Enqueue(Frame, 16);
        }
        protected override void DisableTimer() => _enabled = false;
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>An activity that shows a Xamarin.Forms application's main page.</summary>
    public partial class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        public FormsAppCompatActivity() { }
        protected FormsAppCompatActivity(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }

        public Xamarin.Forms.Application FormsApplication { get; private set; }

        /// <summary>The page in front: the top of the navigation stack of the main page.</summary>
        public Page CurrentPage
        {
            get
            {
                var page = FormsApplication?.MainPage;
                while (page is NavigationPage nav && nav.CurrentPage != null) page = nav.CurrentPage;
                var modal = FormsApplication?.MainPage?.Navigation?.ModalStack?.LastOrDefault();
                return modal ?? page;
            }
        }

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            FormsApplication = application;
            Xamarin.Forms.Application.Current = application;
            global::Android.OS.Looper.MainLooper.Enqueue(() =>
            {
                if (application.MainPage != null) SendAppearing(application.MainPage);
            });
        }

        static void SendAppearing(Page page)
        {
            typeof(Page).GetMethod("SendAppearing", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(page, null);
            if (page is NavigationPage nav && nav.CurrentPage != null) SendAppearing(nav.CurrentPage);
        }

        public override void OnBackPressed()
        {
            var main = FormsApplication?.MainPage;
            if (main is NavigationPage nav && nav.Navigation.NavigationStack.Count > 1)
            {
                nav.PopAsync();
                return;
            }
            base.OnBackPressed();
        }
    }

    public partial class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract partial class VisualElementRenderer<TElement> : global::Android.Widget.FrameLayout where TElement : VisualElement
    {
        protected VisualElementRenderer() : base(Forms.Context ?? global::Android.App.Application.Context) { }
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }

        public void SetElement(TElement element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) { }
    }

    public abstract partial class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer() { }
        protected ViewRenderer(Context context) : base(context) { }
        public TNativeView Control { get; private set; }
        protected void SetNativeControl(TNativeView control) { Control = control; RemoveAllViews(); AddView(control); }
    }

    public partial class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer() { }
        public WebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (Control == null && e.NewElement != null) SetNativeControl(new global::Android.Webkit.WebView(Context));
            if (e.NewElement?.Source is UrlWebViewSource url) Control.LoadUrl(url.Url);
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public partial class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationPageRenderer() { }
        public NavigationPageRenderer(Context context) : base(context) { }
    }
}

namespace Android.Webkit
{
    public partial class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public int MinimumFontSize { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool DomStorageEnabled { get; set; }
    }

    /// <summary>A web view: it keeps the address it is asked to load.</summary>
    public partial class WebView : Android.Widget.AbsoluteLayout
    {
        public WebView(Context context) : base(context) { }
        public WebView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public void LoadUrl(string url) => Url = url;
        public void StopLoading() { }
        public void Reload() { }
    }
}
