/*
 * Implements the app's logger on top of Android's Log class, writing every message under the
 * single tag in App.
 */
using Android.Util;
using Zendelix.Services;

namespace Zendelix.Engine.AndroidEx
{
	public class AndroidLogger : ILogger
	{
		public const string App = "zendelix";

		public void Debug(object message)
		{
			// Concatenating with an empty string turns a null message into an empty line instead
			// of failing.
			Log.Debug(App, message + "");
		}

		public void Debug(string format, params object[] args)
		{
			// Without arguments the text is logged as is, so braces in it are not parsed by
			// string.Format, which would throw on them.
			if (args.Length == 0)
			{
				Log.Debug(App, format);
			}
			else
			{
				Log.Debug(App, string.Format(format, args));
			}
		}

		public void Error(System.Exception e)
		{
			// The exception's ToString includes its type, message and stack trace.
			Log.Error(App, e + "");
		}

		public void Error(string format, params object[] args)
		{
			if (args.Length == 0)
			{
				Log.Error(App, format);
			}
			else
			{
				Log.Error(App, string.Format(format, args));
			}
		}
	}
}
