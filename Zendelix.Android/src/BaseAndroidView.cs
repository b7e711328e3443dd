/*
 * A RelativeLayout base for views that need app services. Each service property asks the shared
 * Container for its type on every read, with nothing cached. GetString looks up localized text
 * under the lower-cased key.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using Zendelix.Services;
using Zendelix.Helpers;

namespace Zendelix
{
	internal class BaseAndroidView : RelativeLayout
	{
		public BaseAndroidView (Context context) : base (context)
		{
			Initialize ();
		}

		public BaseAndroidView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize ();
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java peer. Like the other two constructors, it
		/// runs Initialize, whose body is empty.
		/// </summary>
		public BaseAndroidView (IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
			Initialize ();
		}
			
		private void Initialize()
		{
		}

		internal Workspace Workspace
		{
			get { return Resolve<Workspace> (); }
		}

		internal Player Player
		{
			get { return Resolve<Player> (); }
		}

		internal Settings Settings
		{
			get { return Resolve<Settings> (); }
		}

		internal ChordService ChordService
		{
			get { return Resolve<ChordService> (); }
		}

		internal GuitarChordsService GuitarChordsService
		{
			get { return Resolve<GuitarChordsService> (); }
		}

		internal T Resolve<T>()
		{
			return Container.Instance.Resolve<T> ();
		}

		internal string GetString(string key)
		{
			return Container.Instance.Resolve<ILocalization>().GetString (key.ToLower());
		}
	}
}
