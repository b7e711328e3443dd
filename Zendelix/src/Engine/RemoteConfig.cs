/*
 * Wraps Firebase Remote Config in a single shared instance. Fetch checks the network first, then
 * fetches through an Android task listener adapter and activates the new values before reporting
 * success. Reads go through GetString, which turns errors into null, and GetCourses builds the
 * course list from the "courses" value.
 */
using System;
using System.Collections.Generic;
using Android.Gms.Tasks;
using Firebase.RemoteConfig;
using Zendelix.Dto;
using Zendelix.Helper;
using Zendelix.Services;

#pragma warning disable CS1591
namespace Zendelix.Engine
{
	/// <summary>
	/// Adapts an Android task completion to a .NET callback, passing null on success and the task's
	/// exception on failure.
	/// </summary>
	public class RemoteConfigCompletionHandler : Java.Lang.Object, IOnCompleteListener
	{
		readonly Action<Exception> action;

		public RemoteConfigCompletionHandler(Action<Exception> action)
		{
			this.action = action;
		}

		public void OnComplete(Task task)
		{
			action(task.IsSuccessful ? null : task.Exception);
		}

		public void Dispose()
		{
		}
	}

	public static class FirebaseExtensions
	{
		public static void Fetch(this FirebaseRemoteConfig remoteConfig, Action<Exception> action)
		{
			// Passed to Firebase as the cache expiration in seconds, so values fetched within the
			// last 4200 seconds are reused.
			int rcCacheExpiration = 4200;
			remoteConfig.Fetch(rcCacheExpiration).AddOnCompleteListener(new RemoteConfigCompletionHandler(action));
		}
	}

	public class RemoteConfig : IRemoteConfig
	{
		public static readonly RemoteConfig Instance = new RemoteConfig();

		readonly FirebaseRemoteConfig _config;

		private RemoteConfig()
		{
			_config = FirebaseRemoteConfig.Instance;

			FirebaseRemoteConfigSettings configSettings = new FirebaseRemoteConfigSettings.Builder()
				.SetDeveloperModeEnabled(false)
				.Build();

			_config.SetConfigSettings(configSettings);
		}

		public void Fetch(Action<bool> callback)
		{
			if (!Container.Instance.Resolve<INetworkService>().IsNetworkConnected)
			{
				// Offline, the callback runs at once with false and no fetch is started.
				callback(false);
				return;
			}

			_config.Fetch(error =>
			{
				if (error != null)
				{
					callback(false);
				}
				else
				{
					// Activation comes before the callback so reads made inside it already see the
					// fetched values.
					_config.ActivateFetched();
					callback(true);
				}
			});
		}
			
		public string GetString(string name)
		{
			try
			{
				return _config.GetString(name);
			}
			catch (Exception ex)
			{
				// Errors are reported to analytics without rethrowing; callers must cope with
				// null.
				Analytics.TrackException("GetString", ex, false, null);
				return null;
			}
		}

		public List<CourseDto> GetCourses()
		{
			string coursesString = GetString("courses");

			if (!string.IsNullOrEmpty(coursesString))
			{
				return Container.Instance.Resolve<ISerializer>().FromString<List<CourseDto>>(coursesString);
			}
			// A missing or empty value gives an empty list.
			return new List<CourseDto>();
		}
	}
}
