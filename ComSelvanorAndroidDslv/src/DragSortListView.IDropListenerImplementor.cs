/*
 * Lets C# event handlers act as a Java drop listener: the constructor creates the Java peer and
 * stores the sender, Drop wraps the two ints in DropEventArgs for Handler, and __IsEmpty reports
 * when no handler is left.
 */
using System;
using Android.Runtime;

namespace Com.Selvanor.Android.Dslv
{
	public partial class DragSortListView {

		[global::Android.Runtime.Register ("mono/com/selvanor/android/dslv/DragSortListView_DropListenerImplementor")]
		internal sealed partial class IDropListenerImplementor : global::Java.Lang.Object, global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListener {
			object sender;

			public IDropListenerImplementor (object sender) : base (
					global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/selvanor/android/dslv/DragSortListView_DropListenerImplementor", "()V"), JniHandleOwnership.TransferLocalRef)
			{
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
				this.sender = sender;

			}
			public EventHandler<DragSortListView.DropEventArgs> Handler;

			public void Drop (int p0, int p1)
			{
				// Reading Handler once into a local keeps the null check and the call on the same
				// delegate.
				var __h = Handler;
				if (__h != null)
					__h (sender, new DragSortListView.DropEventArgs (p0, p1));
			}

			internal static bool __IsEmpty (IDropListenerImplementor value)
			{
				return value.Handler == null;
			}
		}
	}
}
