/*
 * Copies a broadcast's autoLogin extra, false when absent, onto the receiving BaseBarActivity,
 * whose next OnResume then runs the login command.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.Widget;

namespace Zendelix
{
    public class AutoLoginReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            bool autoLogin = intent.GetBooleanExtra("autoLogin", false);
            
            (context as BaseBarActivity).NeedsLoginOnResume = autoLogin;
        }
    }
}
