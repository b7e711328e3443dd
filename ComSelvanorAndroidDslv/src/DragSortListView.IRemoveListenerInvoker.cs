/*
 * Lets C# call a Java RemoveListener and lets Java call a C# one. Remove passes one int to the
 * Java remove method on the object's concrete class. n_Remove_I, created by GetRemove_IHandler, is
 * the entry point for Java calling a managed IRemoveListener.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Com.Selvanor.Android.Dslv {

	public partial class DragSortListView {

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.RemoveListener']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$RemoveListener", DoNotGenerateAcw=true)]
		internal partial class IRemoveListenerInvoker : global::Java.Lang.Object, IRemoveListener {

			/// <summary>
			/// Looked up once for the type; Validate checks each handle against it.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$RemoveListener");
			IntPtr class_ref;

			public static new global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				// Throws InvalidCastException for handles of another Java type before the base
				// constructor stores them.
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref)) 
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.", 
								JNIEnv.GetClassNameFromInstance (handle), "com.selvanor.android.dslv.DragSortListView.RemoveListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// Frees the global class reference once and clears the field.
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IRemoveListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// The concrete class is held by a global reference, and the local reference is
				// deleted immediately.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			protected override IntPtr ThresholdClass {
				get { return this.class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IRemoveListenerInvoker); }
			}




			static Delegate cb_remove_I;
#pragma warning disable 0169
			static Delegate GetRemove_IHandler ()
			{
				if (cb_remove_I == null)
					cb_remove_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_Remove_I);
				return cb_remove_I;
			}

			static void n_Remove_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				// native__this stays owned by the JNI frame, so there is no transfer.
				global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Remove (p0);
			}
#pragma warning restore 0169

			IntPtr id_remove_I;
			public unsafe void Remove (int p0)
			{
				// (I)V means one int and nothing returned; the ID is cached per instance.
				if (id_remove_I == IntPtr.Zero)
					id_remove_I = JNIEnv.GetMethodID (class_ref, "remove", "(I)V");
				JNIEnv.CallVoidMethod (Handle, id_remove_I, new JValue (p0));
			}

		}
	}

}
