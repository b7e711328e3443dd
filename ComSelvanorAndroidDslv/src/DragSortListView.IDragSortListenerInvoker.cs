/*
 * Lets C# call a Java DragSortListener, which has drag, drop and remove, and lets Java reach a C#
 * IDragSortListener through n_Drag_II, n_Drop_II and n_Remove_I. Each outgoing method caches its
 * method ID per instance and calls it on Handle. Each incoming callback finds the managed peer and
 * casts it to IDragListener, IDropListener or IRemoveListener before calling, so the call goes
 * through the interface that declares that member.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Com.Selvanor.Android.Dslv {

	public partial class DragSortListView {

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.DragSortListener']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$DragSortListener", DoNotGenerateAcw=true)]
		internal partial class IDragSortListenerInvoker : global::Java.Lang.Object, IDragSortListener {

			/// <summary>
			/// Shared for the lifetime of the type; Validate compares each incoming handle against
			/// it.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$DragSortListener");
			IntPtr class_ref;

			public static new global::Com.Selvanor.Android.Dslv.DragSortListView.IDragSortListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<Com.Selvanor.Android.Dslv.DragSortListView.IDragSortListener> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				// A handle that is not a DragSortListener throws InvalidCastException before the
				// base constructor takes it.
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref)) 
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.", 
								JNIEnv.GetClassNameFromInstance (handle), "com.selvanor.android.dslv.DragSortListView.DragSortListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// Frees the global class reference and zeroes it, so repeated Dispose calls skip
				// the delete.
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IDragSortListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// Method lookups use the concrete class, not java_class_ref; its local reference
				// is dropped once a global one exists.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			protected override IntPtr ThresholdClass {
				get { return this.class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IDragSortListenerInvoker); }
			}





			static Delegate cb_drag_II;
#pragma warning disable 0169
			static Delegate GetDrag_IIHandler ()
			{
				// Cached in a static field, so one delegate serves every instance once the runtime
				// has asked for it.
				if (cb_drag_II == null)
					cb_drag_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_Drag_II);
				return cb_drag_II;
			}

			static void n_Drag_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
			{
				// The peer is looked up without taking ownership of native__this, then cast to
				// IDragListener so that Drag runs through that interface's member.
				global::Com.Selvanor.Android.Dslv.DragSortListView.IDragSortListener __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IDragSortListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				((global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListener)__this).Drag (p0, p1);
			}
#pragma warning restore 0169

			IntPtr id_drag_II;
			public unsafe void Drag (int p0, int p1)
			{
				// (II)V means two ints and no result; the ID is looked up on the first call only.
				if (id_drag_II == IntPtr.Zero)
					id_drag_II = JNIEnv.GetMethodID (class_ref, "drag", "(II)V");
				JNIEnv.CallVoidMethod (Handle, id_drag_II, new JValue (p0), new JValue (p1));
			}
			static Delegate cb_drop_II;
#pragma warning disable 0169
			static Delegate GetDrop_IIHandler ()
			{
				// Same lazy caching as the drag handler.
				if (cb_drop_II == null)
					cb_drop_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_Drop_II);
				return cb_drop_II;
			}

			static void n_Drop_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
			{
				// The cast to IDropListener selects the drop member; both ints pass through in
				// order.
				global::Com.Selvanor.Android.Dslv.DragSortListView.IDragSortListener __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IDragSortListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				((global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListener)__this).Drop (p0, p1);
			}
#pragma warning restore 0169

			IntPtr id_drop_II;
			public unsafe void Drop (int p0, int p1)
			{
				// Looked up once per instance on class_ref.
				if (id_drop_II == IntPtr.Zero)
					id_drop_II = JNIEnv.GetMethodID (class_ref, "drop", "(II)V");
				JNIEnv.CallVoidMethod (Handle, id_drop_II, new JValue (p0), new JValue (p1));
			}
			static Delegate cb_remove_I;
#pragma warning disable 0169
			static Delegate GetRemove_IHandler ()
			{
				// Lazy delegate for the single-int remove callback.
				if (cb_remove_I == null)
					cb_remove_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_Remove_I);
				return cb_remove_I;
			}

			static void n_Remove_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				// The cast to IRemoveListener selects remove; p0 passes through unchanged.
				global::Com.Selvanor.Android.Dslv.DragSortListView.IDragSortListener __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IDragSortListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				((global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener)__this).Remove (p0);
			}
#pragma warning restore 0169

			IntPtr id_remove_I;
			public unsafe void Remove (int p0)
			{
				// (I)V means one int and no result; the ID is cached after the first lookup.
				if (id_remove_I == IntPtr.Zero)
					id_remove_I = JNIEnv.GetMethodID (class_ref, "remove", "(I)V");
				JNIEnv.CallVoidMethod (Handle, id_remove_I, new JValue (p0));
			}

		}
	}

}
