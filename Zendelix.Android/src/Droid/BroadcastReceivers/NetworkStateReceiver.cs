using System;
using Android.Content;
using Zendelix.Services;

namespace Zendelix.Droid.BroadcastReceivers
{
    /// <summary>
    /// Registered by the application for connectivity changes: once the device is on line again,
    /// the workspace raises NetworkConnected, on which the screen in front syncs the local items.
    /// </summary>
    public class NetworkStateReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // The services exist once the first screen has started the engine.
            if (Container.Instance.HasService<Workspace>() && Container.Instance.Resolve<INetworkService>().IsNetworkConnected)
            {
                Container.Instance.Resolve<Workspace>().OnNetworkConnected(EventArgs.Empty);
            }
        }
    }
}
