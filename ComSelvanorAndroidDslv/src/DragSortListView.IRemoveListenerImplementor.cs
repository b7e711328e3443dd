/*
 * Lets C# event handlers act as a Java remove listener: the constructor creates the Java peer and
 * keeps the sender, Remove wraps the single int in RemoveEventArgs for Handler, and __IsEmpty
 * reports when no handler is left.
 */
using System;
using Android.Runtime;

namespace Com.Selvanor.Android.Dslv
{
	public partial class DragSortListView {

		[global::Android.Runtime.Register ("mono/com/selvanor/android/dslv/DragSortListView_RemoveListenerImplementor")]
		internal sealed partial class IRemoveListenerImplementor : global::Java.Lang.Object, global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener {
			object sender;

			public IRemoveListenerImplementor (object sender) : base (
					global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/selvanor/android/dslv/DragSortListView_RemoveListenerImplementor", "()V"), JniHandleOwnership.TransferLocalRef)
			{
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
				this.sender = sender;

			}
			public EventHandler<DragSortListView.RemoveEventArgs> Handler;

			public void Remove (int p0)
			{
				// Taking Handler into a local makes the null check and the call see the same
				// delegate.
				var __h = Handler;
				if (__h != null)
					__h (sender, new DragSortListView.RemoveEventArgs (p0));
			}

			internal static bool __IsEmpty (IRemoveListenerImplementor value)
			{
				return value.Handler == null;
			}
		}
	}
}
