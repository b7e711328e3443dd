/*
 * Turns the support drawer toggle's open and close callbacks into events, so other code can react
 * without subclassing. Each callback raises its event with the drawer view, then runs the base
 * handling.
 */
using Android.App;
using Android.Support.V4.Widget;
using Android.Views;
using Zendelix.Helpers;

namespace Zendelix.Droid.BroadcastReceivers
{
    /// <summary>
    /// The home screen's drawer toggle; it raises the drawer callbacks as events.
    /// </summary>
    public class MyActionBarDrawerToggle : Android.Support.V4.App.ActionBarDrawerToggle
    {
        public event ActionBarDrawerChangedEventHandler DrawerClosed;
        public event ActionBarDrawerChangedEventHandler DrawerOpened;

        public MyActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, drawerImageRes, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }

        public override void OnDrawerClosed(View drawerView)
        {
            // The event fires before the base call, so handlers run before the toggle's own
            // handling.
            DrawerClosed?.Invoke(this, new ActionBarDrawerEventArgs { DrawerView = drawerView });
            base.OnDrawerClosed(drawerView);
        }

        public override void OnDrawerOpened(View drawerView)
        {
            DrawerOpened?.Invoke(this, new ActionBarDrawerEventArgs { DrawerView = drawerView });
            base.OnDrawerOpened(drawerView);
        }
    }
}
