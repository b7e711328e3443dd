/*
 * Lets C# call a Java FloatViewManager and lets Java call a C# one, for its three methods.
 * OnCreateFloatView takes an int and returns a View, OnDestroyFloatView takes a View, and
 * OnDragFloatView takes a View and two Points. Outgoing calls look up each method ID once per
 * instance on the object's concrete class and wrap the objects they get back. Incoming callbacks
 * wrap each Java argument without taking ownership and, for OnCreateFloatView, turn the C# View
 * back into a JNI handle.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Com.Selvanor.Android.Dslv {
	public partial class DragSortListView {

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.FloatViewManager']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$FloatViewManager", DoNotGenerateAcw=true)]
		internal partial class IFloatViewManagerInvoker : global::Java.Lang.Object, IFloatViewManager {

			/// <summary>
			/// Shared class handle, used only to validate incoming handles.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$FloatViewManager");
			IntPtr class_ref;

			public static new global::Com.Selvanor.Android.Dslv.DragSortListView.IFloatViewManager GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<Com.Selvanor.Android.Dslv.DragSortListView.IFloatViewManager> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				// Rejects handles that are not FloatViewManager instances with
				// InvalidCastException before the base constructor runs.
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref)) 
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.", 
								JNIEnv.GetClassNameFromInstance (handle), "com.selvanor.android.dslv.DragSortListView.FloatViewManager"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// Deletes the class reference once and zeroes it for repeated Dispose calls.
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IFloatViewManagerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// Keeps a global reference to the concrete class; the local reference is released
				// at once.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			protected override IntPtr ThresholdClass {
				get { return this.class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IFloatViewManagerInvoker); }
			}




			static Delegate cb_onCreateFloatView_I;
#pragma warning disable 0169
			static Delegate GetOnCreateFloatView_IHandler ()
			{
				// Cached on first request, so one delegate serves all instances.
				if (cb_onCreateFloatView_I == null)
					cb_onCreateFloatView_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_OnCreateFloatView_I);
				return cb_onCreateFloatView_I;
			}

			static IntPtr n_OnCreateFloatView_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.IFloatViewManager __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IFloatViewManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// ToLocalJniHandle gives Java a new local reference to the C# View, or IntPtr.Zero
				// (Java null) when the method returns null.
				return JNIEnv.ToLocalJniHandle (__this.OnCreateFloatView (p0));
			}
#pragma warning restore 0169

			IntPtr id_onCreateFloatView_I;
			public unsafe global::Android.Views.View OnCreateFloatView (int p0)
			{
				if (id_onCreateFloatView_I == IntPtr.Zero)
					id_onCreateFloatView_I = JNIEnv.GetMethodID (class_ref, "onCreateFloatView", "(I)Landroid/view/View;");
				// (I)Landroid/view/View; means an int in and a View out. TransferLocalRef lets the
				// wrapper take over the returned local reference, and a Java null yields a null
				// View.
				return global::Java.Lang.Object.GetObject<global::Android.Views.View> (JNIEnv.CallObjectMethod  (Handle, id_onCreateFloatView_I, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			}

			static Delegate cb_onDestroyFloatView_Landroid_view_View_;
#pragma warning disable 0169
			static Delegate GetOnDestroyFloatView_Landroid_view_View_Handler ()
			{
				// Created lazily and cached in a static field.
				if (cb_onDestroyFloatView_Landroid_view_View_ == null)
					cb_onDestroyFloatView_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnDestroyFloatView_Landroid_view_View_);
				return cb_onDestroyFloatView_Landroid_view_View_;
			}

			static void n_OnDestroyFloatView_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.IFloatViewManager __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IFloatViewManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The View argument is borrowed, so it is wrapped with DoNotTransfer and Java
				// keeps the reference.
				global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnDestroyFloatView (p0);
			}
#pragma warning restore 0169

			IntPtr id_onDestroyFloatView_Landroid_view_View_;
			public unsafe void OnDestroyFloatView (global::Android.Views.View p0)
			{
				if (id_onDestroyFloatView_Landroid_view_View_ == IntPtr.Zero)
					id_onDestroyFloatView_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "onDestroyFloatView", "(Landroid/view/View;)V");
				// JValue(p0) passes the View's handle, or Java null when p0 is null.
				JNIEnv.CallVoidMethod (Handle, id_onDestroyFloatView_Landroid_view_View_, new JValue (p0));
			}

			static Delegate cb_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_;
#pragma warning disable 0169
			static Delegate GetOnDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_Handler ()
			{
				// Same lazy caching for the three-argument callback.
				if (cb_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_ == null)
					cb_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_OnDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_);
				return cb_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_;
			}

			static void n_OnDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.IFloatViewManager __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IFloatViewManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// All three arguments are borrowed from the JNI frame and wrapped without
				// transfer; any of them comes through as null if Java passes null.
				global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p0, JniHandleOwnership.DoNotTransfer);
				global::Android.Graphics.Point p1 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (native_p1, JniHandleOwnership.DoNotTransfer);
				global::Android.Graphics.Point p2 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (native_p2, JniHandleOwnership.DoNotTransfer);
				__this.OnDragFloatView (p0, p1, p2);
			}
#pragma warning restore 0169

			IntPtr id_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_;
			public unsafe void OnDragFloatView (global::Android.Views.View p0, global::Android.Graphics.Point p1, global::Android.Graphics.Point p2)
			{
				if (id_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_ == IntPtr.Zero)
					id_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_ = JNIEnv.GetMethodID (class_ref, "onDragFloatView", "(Landroid/view/View;Landroid/graphics/Point;Landroid/graphics/Point;)V");
				// The signature
				// (Landroid/view/View;Landroid/graphics/Point;Landroid/graphics/Point;)V means a
				// View and two Points in that order, with no result. The ID is looked up on the
				// first call only.
				JNIEnv.CallVoidMethod (Handle, id_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_, new JValue (p0), new JValue (p1), new JValue (p2));
			}

		}
	}

}
