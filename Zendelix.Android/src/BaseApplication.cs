/*
 * Sets up the Android process once at start: the native SQLite provider, logging of unhandled
 * exceptions, activity lifecycle tracking, a connectivity broadcast receiver and crash reporting.
 * Activities call the static ActivityCreated and ActivityDestroyed methods themselves to keep a
 * shared count, and when that count falls to zero, the cache and local storage are cleaned up. The
 * lifecycle callbacks keep CrossCurrentActivity pointed at whichever activity was last created,
 * started or resumed.
 */
using System;
using Android.App;
using Android.Runtime;
using CrashlyticsKit;
using FabricSdk;
using SQLitePCL;
using Zendelix.Engine;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Services;
using Plugin.CurrentActivity;

namespace Zendelix
{
	[Application]
	public class BaseApplication : Application, Application.IActivityLifecycleCallbacks
	{
		static int _activityInstanceCount;

		readonly Droid.BroadcastReceivers.NetworkStateReceiver _networkReceiver = new Droid.BroadcastReceivers.NetworkStateReceiver();

		static int ActivityInstanceCount
		{
			get => _activityInstanceCount;
			set
			{
				// Negative values are stored as zero, so an extra ActivityDestroyed call at zero
				// leaves the count at 0 instead of -1.
				_activityInstanceCount = value >= 0 ? value : 0;

				// Tests the unclamped value, so cleanup runs on every decrement that reaches zero
				// or below, including repeated ones.
				if (value <= 0)
				{
					CacheFactory.CleanUp();
					LocalStorage.CleanUp();
				}
			}
		}

		public static bool HasActivityInstance => _activityInstanceCount > 0;

		public BaseApplication(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{ }

		public override void OnLowMemory()
		{
			Analytics.TrackEvent("Application", "MemoryWarning");
		}

		public override void OnCreate()
		{
			base.OnCreate();

			// Using native 'e_sqlite3'
			raw.SetProvider(new SQLite3Provider_e_sqlite3());

			AndroidEnvironment.UnhandledExceptionRaiser += (sender, e) => Logger.Error(e.Exception);
			// Registers this object for the callbacks below, which update the current activity for
			// the plugin.
			RegisterActivityLifecycleCallbacks(this);
			// The network coming back lets the screen in front sync what was saved off line.
			RegisterReceiver(_networkReceiver, new Android.Content.IntentFilter(Android.Net.ConnectivityManager.ConnectivityAction));

			CrashlyticsKit.Initializer.Initialize(Crashlytics.Instance);
			Fabric.Instance.Debug = true;
			FabricSdk.Initializer.Initialize(Fabric.Instance, this);
		}

		public override void OnTerminate()
		{
			base.OnTerminate();

			UnregisterActivityLifecycleCallbacks(this);
			// Undoes the two registrations made in OnCreate, using the same receiver instance.
			UnregisterReceiver(_networkReceiver);
		}

		public static void ActivityCreated()
		{
			// The OnActivityCreated callback does not call this, so each activity must pair this
			// call with one ActivityDestroyed call.
			ActivityInstanceCount++;
		}

		public static void ActivityDestroyed()
		{
			ActivityInstanceCount--;
		}

		public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState)
		{
			CrossCurrentActivity.Current.Activity = activity;
		}

		public void OnActivityDestroyed(Activity activity)
		{

		}

		public void OnActivityPaused(Activity activity)
		{

		}

		public void OnActivityResumed(Activity activity)
		{
			CrossCurrentActivity.Current.Activity = activity;
		}

		public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState)
		{

		}

		public void OnActivityStarted(Activity activity)
		{
			CrossCurrentActivity.Current.Activity = activity;
		}

		public void OnActivityStopped(Activity activity)
		{

		}
	}
}
