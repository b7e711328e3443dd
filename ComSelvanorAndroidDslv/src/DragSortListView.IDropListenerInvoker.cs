/*
 * Lets C# call a Java DropListener and lets Java call a C# one. Drop sends two ints to the Java
 * drop method found on the object's own class. n_Drop_II, supplied through GetDrop_IIHandler, is
 * where Java calls into a managed IDropListener.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Com.Selvanor.Android.Dslv {
	public partial class DragSortListView {

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.DropListener']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$DropListener", DoNotGenerateAcw=true)]
		internal partial class IDropListenerInvoker : global::Java.Lang.Object, IDropListener {

			/// <summary>
			/// Resolved once for the type; only Validate uses it.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$DropListener");
			IntPtr class_ref;

			public static new global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<Com.Selvanor.Android.Dslv.DragSortListView.IDropListener> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				// Fails with InvalidCastException, naming the actual class, before the base
				// constructor keeps the handle.
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref)) 
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.", 
								JNIEnv.GetClassNameFromInstance (handle), "com.selvanor.android.dslv.DragSortListView.DropListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// The global reference is deleted once and the field zeroed, so calling Dispose
				// twice skips the delete.
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IDropListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// Global reference to the concrete class for method lookups; the temporary local
				// reference is freed.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			protected override IntPtr ThresholdClass {
				get { return this.class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IDropListenerInvoker); }
			}




			static Delegate cb_drop_II;
#pragma warning disable 0169
			static Delegate GetDrop_IIHandler ()
			{
				if (cb_drop_II == null)
					cb_drop_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_Drop_II);
				return cb_drop_II;
			}

			static void n_Drop_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
			{
				// The borrowed native__this reference is not transferred, so the JNI frame keeps
				// ownership.
				global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListener __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Drop (p0, p1);
			}
#pragma warning restore 0169

			IntPtr id_drop_II;
			public unsafe void Drop (int p0, int p1)
			{
				// (II)V, cached per instance after the first call.
				if (id_drop_II == IntPtr.Zero)
					id_drop_II = JNIEnv.GetMethodID (class_ref, "drop", "(II)V");
				JNIEnv.CallVoidMethod (Handle, id_drop_II, new JValue (p0), new JValue (p1));
			}

		}
	}

}
