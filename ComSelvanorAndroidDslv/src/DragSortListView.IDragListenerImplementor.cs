/*
 * Lets C# event handlers act as a Java drag listener. The constructor creates the Java peer object
 * and keeps the sender. When Java calls drag, Drag passes both ints to Handler inside a
 * DragEventArgs, and __IsEmpty tells the owning event when no handler is left.
 */
using System;
using Android.Runtime;

namespace Com.Selvanor.Android.Dslv
{
	public partial class DragSortListView {

		[global::Android.Runtime.Register ("mono/com/selvanor/android/dslv/DragSortListView_DragListenerImplementor")]
		internal sealed partial class IDragListenerImplementor : global::Java.Lang.Object, global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListener {
			object sender;

			public IDragListenerImplementor (object sender) : base (
					global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/selvanor/android/dslv/DragSortListView_DragListenerImplementor", "()V"), JniHandleOwnership.TransferLocalRef)
			{
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
				this.sender = sender;

			}
			public EventHandler<DragSortListView.DragEventArgs> Handler;

			public void Drag (int p0, int p1)
			{
				// Copying Handler to a local first means a handler removed between the null check
				// and the call cannot cause a null invocation.
				var __h = Handler;
				if (__h != null)
					__h (sender, new DragSortListView.DragEventArgs (p0, p1));
			}

			internal static bool __IsEmpty (IDragListenerImplementor value)
			{
				return value.Handler == null;
			}
		}
	}
}
