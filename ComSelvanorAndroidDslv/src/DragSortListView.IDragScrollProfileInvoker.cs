/*
 * Lets C# call a Java DragScrollProfile and lets Java call a C# one through n_GetSpeed_FJ.
 * GetSpeed takes a float and a long and returns a float. The outgoing path finds getSpeed on the
 * object's concrete class and returns the Java result, while the incoming path returns the C#
 * result to Java.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Com.Selvanor.Android.Dslv {
	public partial class DragSortListView {

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.DragScrollProfile']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$DragScrollProfile", DoNotGenerateAcw=true)]
		internal partial class IDragScrollProfileInvoker : global::Java.Lang.Object, IDragScrollProfile {

			static IntPtr java_class_ref = JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$DragScrollProfile");
			IntPtr class_ref;

			public static new global::Com.Selvanor.Android.Dslv.DragSortListView.IDragScrollProfile GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<Com.Selvanor.Android.Dslv.DragSortListView.IDragScrollProfile> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				// Checked before the base constructor runs; a mismatched handle throws
				// InvalidCastException naming both classes.
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref)) 
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.", 
								JNIEnv.GetClassNameFromInstance (handle), "com.selvanor.android.dslv.DragSortListView.DragScrollProfile"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// Releases the global class reference taken in the constructor and zeroes it, so a
				// second call does nothing.
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IDragScrollProfileInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// Global reference to the concrete class; the local one is freed right away.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			protected override IntPtr ThresholdClass {
				get { return this.class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IDragScrollProfileInvoker); }
			}




			static Delegate cb_getSpeed_FJ;
#pragma warning disable 0169
			static Delegate GetGetSpeed_FJHandler ()
			{
				// Built on first request and kept in a static field shared by all instances.
				if (cb_getSpeed_FJ == null)
					cb_getSpeed_FJ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float, long, float>) n_GetSpeed_FJ);
				return cb_getSpeed_FJ;
			}

			static float n_GetSpeed_FJ (IntPtr jnienv, IntPtr native__this, float p0, long p1)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.IDragScrollProfile __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IDragScrollProfile> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The float the C# implementation returns becomes the Java return value as is.
				return __this.GetSpeed (p0, p1);
			}
#pragma warning restore 0169

			IntPtr id_getSpeed_FJ;
			public unsafe float GetSpeed (float p0, long p1)
			{
				// Signature (FJ)F means a float and a long in and a float out; JValue(p1) keeps
				// the long at 64 bits. The ID is cached per instance after the first lookup.
				if (id_getSpeed_FJ == IntPtr.Zero)
					id_getSpeed_FJ = JNIEnv.GetMethodID (class_ref, "getSpeed", "(FJ)F");
				return JNIEnv.CallFloatMethod (Handle, id_getSpeed_FJ, new JValue (p0), new JValue (p1));
			}

		}
	}

}
