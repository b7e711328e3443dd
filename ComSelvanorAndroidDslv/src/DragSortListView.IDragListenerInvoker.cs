/*
 * Lets C# call a Java object that implements DragListener, and holds the callback Java uses to
 * reach a C# IDragListener. Outgoing calls go through Drag, which finds the drag method on the
 * object's own class. Incoming calls enter at n_Drag_II, whose delegate GetDrag_IIHandler supplies
 * once the IDragListener Register attribute names it.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Com.Selvanor.Android.Dslv {
	public partial class DragSortListView {

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.DragListener']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$DragListener", DoNotGenerateAcw=true)]
		internal partial class IDragListenerInvoker : global::Java.Lang.Object, IDragListener {

			/// <summary>
			/// Looked up once, when the type is first used, and shared by every invoker; Validate
			/// checks handles against it.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$DragListener");
			IntPtr class_ref;

			public static new global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<Com.Selvanor.Android.Dslv.DragSortListView.IDragListener> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				// Validate runs as the base-constructor argument, so a handle of the wrong Java
				// type throws InvalidCastException before the wrapper is built.
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref)) 
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.", 
								JNIEnv.GetClassNameFromInstance (handle), "com.selvanor.android.dslv.DragSortListView.DragListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// Deletes the global class reference once; zeroing it lets a repeated Dispose skip
				// the delete.
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IDragListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// Keeps a global reference to the object's concrete class for method lookups, and
				// deletes the local one at once so the JNI local table does not grow.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			protected override IntPtr ThresholdClass {
				get { return this.class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IDragListenerInvoker); }
			}




			static Delegate cb_drag_II;
#pragma warning disable 0169
			static Delegate GetDrag_IIHandler ()
			{
				if (cb_drag_II == null)
					cb_drag_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_Drag_II);
				return cb_drag_II;
			}

			static void n_Drag_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
			{
				// DoNotTransfer: the native__this reference belongs to the calling JNI frame and
				// must not be freed here.
				global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListener __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Drag (p0, p1);
			}
#pragma warning restore 0169

			IntPtr id_drag_II;
			public unsafe void Drag (int p0, int p1)
			{
				// Cached per invoker instance on the first call and looked up on class_ref.
				if (id_drag_II == IntPtr.Zero)
					id_drag_II = JNIEnv.GetMethodID (class_ref, "drag", "(II)V");
				JNIEnv.CallVoidMethod (Handle, id_drag_II, new JValue (p0), new JValue (p1));
			}

		}
	}

}
