using System;
using System.IO;
using Android.App;
using Android.Content;
using Zendelix.Engine;
using Zendelix.Services;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Zendelix.Tests
{
    /// <summary>
    /// The core services wired as the app's Initializer wires them, over a fresh data folder; the
    /// backend address points at a closed port, so calls to it fail as when offline.
    /// </summary>
    static class CoreServices
    {
        public static Container Start()
        {
            Context.DataFolder = Path.Combine(Path.GetTempPath(), "zendelix-tests", Guid.NewGuid().ToString("N"));
            var container = Container.Instance;
            container.Reset();
            container.Register<ISerializer>(new ServiceStackSerializer());
            container.Register<ISettingsManager>(new SettingsManager(Application.Context));
            container.Register<ILocalization>(new Helper.Localization(Application.Context));
            container.Init(true);
            container.Register(new Workspace(container.Resolve<Profile>(), "Zendelix", "com.zendelix.android"));
            container.Register<ServiceClient>(t => new ServiceClient("http://127.0.0.1:9", t.Resolve<ISerializer>(), t.Resolve<Workspace>()));
            return container;
        }
    }
}
