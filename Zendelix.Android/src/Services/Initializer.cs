/*
 * Startup wiring. InitServices sets up crash reporting and analytics, then registers services in
 * the shared container in dependency order, loads settings and attaches the form presenter.
 * RunStartupCommands queues the welcome screen and the draft check on the workspace.
 */
using System.Linq;
using Zendelix.Midi;
using Zendelix.Engine;
using Zendelix.Commands;
using Zendelix.Helpers;
using Android.App;
using Android.Content;

namespace Zendelix.Services
{
    public class Initializer
    {
        public static void RunStartupCommands()
        {
            var workspace = Container.Instance.Resolve<Workspace>();

            // Queued in this order, so the welcome command is postponed ahead of the draft prompt.
            new ICommand[] {
                    new ShowWelcomeScreenCommand(),
                    new CheckDraftCommand()
                }
                .ToList()
                .ForEach(c =>
                {
                    workspace.PostponeCommand(c);
                });
        }

        public static void InitServices(Context context)
        {
            CrashlyticsKit.Initializer.Initialize(CrashlyticsKit.Crashlytics.Instance);

            FabricSdk.Initializer.Initialize(FabricSdk.Fabric.Instance, context);

            var container = Container.Instance;

            container.Register<ISerializer>(new ServiceStackSerializer());

            container.Register<UrlParser>(c => new UrlParser(
                c.Resolve<Workspace>(),
                c.Resolve<SongService>()));

            CacheFactory.Init(new AndroidCacheProvider());

            container.Register<ISettingsManager>(new Zendelix.SettingsManager(Application.Context));

            container.Register<ILocalization>(new Helper.Localization(Application.Context));

            // Settings manager and localization are registered before Init, and Workspace is
            // created only after it, from the Profile resolved at that point.
            container.Init(SettingsManager.IsTestDriven);

            container.Register(new Workspace(container.Resolve<Profile>(), "Zendelix", "com.zendelix.android")
            {
                FeedbackEmail = "feedback@app-support.example"
            });

            Helper.Analytics.AddHandler(new Helper.FirebaseAnalyticsHandler());

            // The backend address comes from the ZENDELIX_SERVICE_URL environment variable when it
            // is set; otherwise a built-in default is used.
            container.Register<ServiceClient>(t => new ServiceClient(System.Environment.GetEnvironmentVariable("ZENDELIX_SERVICE_URL") ?? "https://www.app-backend.example", t.Resolve<ISerializer>(), container.Resolve<Workspace>()));

            container.Register<Player>(t => new Helper.PlatformPlayer(t.Resolve<Workspace>(), t.Resolve<MidiService>(), t.Resolve<Settings>()));

            container.Register<AbstractPaymentService>(t => new PaymentService(t.Resolve<ServiceClient>(), t.Resolve<Workspace>(), t.Resolve<ILocalization>()));

			// Settings load and the form presenter is attached only after every service above has
			// been registered.
			Container.Instance.Resolve<Settings>().Load();
            container.Resolve<Workspace>().FormPresenter = new FormPresenter(container.Resolve<Workspace>(), container.Resolve<ILocalization>());

            container.Register<AppRater>(t => new AppRater(t.Resolve<ISettingsManager>(), t.Resolve<ILocalization>(), t.Resolve<Workspace>(), 5));
            // AppRater is registered and then told the app has started, as the last startup step.
            container.Resolve<AppRater>().Started();
        }
    }
}
