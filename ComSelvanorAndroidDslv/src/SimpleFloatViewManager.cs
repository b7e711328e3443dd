using System;
using Android.Runtime;

namespace Com.Selvanor.Android.Dslv {
	/// <summary>
	/// <para>Simple implementation of the FloatViewManager class. Uses list items as they appear in the ListView to create the floating View.  </para>
	/// </summary>
	/// <remarks>
	/// <para>Simple implementation of the FloatViewManager class. Uses list items as they appear in the ListView to create the floating View.  </para>
	/// </remarks>
	/// <since version="?" />
	[global::Android.Runtime.Register ("com/selvanor/android/dslv/SimpleFloatViewManager", DoNotGenerateAcw=true)]
	public class SimpleFloatViewManager : global::Java.Lang.Object, global::Com.Selvanor.Android.Dslv.DragSortListView.IFloatViewManager {

		internal	new	static IntPtr java_class_handle;
		/// <summary>
		/// FindClass resolves the Java class once and stores the global handle in
		/// java_class_handle, so later reads reuse it.
		/// </summary>
		internal	static IntPtr class_ref {
			get {
				return global::Android.Runtime.JNIEnv.FindClass ("com/selvanor/android/dslv/SimpleFloatViewManager", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the binding which Java class and .NET type mark
		/// the end of the binding chain; calls for other types go non-virtually to this class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SimpleFloatViewManager); }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java object; transfer says whether the wrapper
		/// takes over the reference.
		/// </summary>
		protected SimpleFloatViewManager (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Landroid_widget_ListView_;
		/// <summary>
		/// <para>Constructs a SimpleFloatViewManager object.</para>
		/// </summary>
		/// <remarks>
		/// <para>Constructs a SimpleFloatViewManager object.</para>
		/// </remarks>
		/// <since version="?" />
		[global::Android.Runtime.Register (".ctor", "(Landroid/widget/ListView;)V", "")]
		public SimpleFloatViewManager (global::Android.Widget.ListView p0) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means the object is being wrapped around an existing Java
			// instance, so no new Java object may be created here.
			if (Handle != IntPtr.Zero)
				return;

			// A .NET subclass has its own generated Java type, so the instance is created from
			// GetType() rather than from this class's constructor ID; otherwise the Java object
			// would lack the subclass's overrides.
			if (GetType () != typeof (SimpleFloatViewManager)) {
				SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Landroid/widget/ListView;)V", new global::Android.Runtime.JValue (p0)),
						JniHandleOwnership.TransferLocalRef);
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Landroid/widget/ListView;)V", new global::Android.Runtime.JValue (p0));
				return;
			}

			if (id_ctor_Landroid_widget_ListView_ == IntPtr.Zero)
				id_ctor_Landroid_widget_ListView_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/widget/ListView;)V");
			// StartCreateInstance returns a local reference; TransferLocalRef lets SetHandle take
			// ownership of it, and FinishCreateInstance then runs the Java constructor on that
			// same handle.
			SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_widget_ListView_, new global::Android.Runtime.JValue (p0)),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_widget_ListView_, new global::Android.Runtime.JValue (p0));
		}

		static Delegate cb_onCreateFloatView_I;
#pragma warning disable 0169
		/// <summary>
		/// The delegate is created once and cached in a static field so the native callback always
		/// refers to one live delegate that the garbage collector will not reclaim.
		/// </summary>
		static Delegate GetOnCreateFloatView_IHandler ()
		{
			if (cb_onCreateFloatView_I == null)
				cb_onCreateFloatView_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_OnCreateFloatView_I);
			return cb_onCreateFloatView_I;
		}

		/// <summary>
		/// Entry point called from Java; DoNotTransfer is used because the Java caller still owns
		/// the reference to this instance.
		/// </summary>
		static IntPtr n_OnCreateFloatView_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			Com.Selvanor.Android.Dslv.SimpleFloatViewManager __this = global::Java.Lang.Object.GetObject<Com.Selvanor.Android.Dslv.SimpleFloatViewManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The View returned to Java must be a fresh local reference, since the managed wrapper
			// keeps its own reference and Java releases the one it is handed.
			return JNIEnv.ToLocalJniHandle (__this.OnCreateFloatView (p0));
		}
#pragma warning restore 0169

		static IntPtr id_onCreateFloatView_I;
		/// <summary>
		/// <para> Create a floating View given the position (int) of the item below the pick point.  </para>
		/// </summary>
		/// <returns>
		/// <para> floating View, or null for none </para>
		/// </returns>
		/// <remarks>
		/// <para> Create a floating View given the position (int) of the item below the pick point.  </para>
		/// </remarks>
		/// <since version="?" />
		[global::Android.Runtime.Register ("onCreateFloatView", "(I)Landroid/view/View;", "GetOnCreateFloatView_IHandler")]
		public virtual unsafe global::Android.Views.View OnCreateFloatView (int p0)
		{
			// Method IDs are looked up lazily and cached; an ID stays valid for as long as its
			// class is loaded, so one lookup serves every call.
			if (id_onCreateFloatView_I == IntPtr.Zero)
				id_onCreateFloatView_I = JNIEnv.GetMethodID (class_ref, "onCreateFloatView", "(I)Landroid/view/View;");
			try {

				// When this is the bound class itself, a virtual call lets Java dispatch normally;
				// for a .NET subclass it calls the Java base implementation non-virtually, because
				// a virtual call would route back through the registered callback into the .NET
				// override and recurse.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Views.View> (JNIEnv.CallObjectMethod  (Handle, id_onCreateFloatView_I, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Views.View> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onCreateFloatView", "(I)Landroid/view/View;"), new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_onDestroyFloatView_Landroid_view_View_;
#pragma warning disable 0169
		static Delegate GetOnDestroyFloatView_Landroid_view_View_Handler ()
		{
			if (cb_onDestroyFloatView_Landroid_view_View_ == null)
				cb_onDestroyFloatView_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnDestroyFloatView_Landroid_view_View_);
			return cb_onDestroyFloatView_Landroid_view_View_;
		}

		static void n_OnDestroyFloatView_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			Com.Selvanor.Android.Dslv.SimpleFloatViewManager __this = global::Java.Lang.Object.GetObject<Com.Selvanor.Android.Dslv.SimpleFloatViewManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Each argument is wrapped with DoNotTransfer because Java keeps ownership of the
			// references it passes in; a null argument comes through as a null View.
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnDestroyFloatView (p0);
		}
#pragma warning restore 0169

		static IntPtr id_onDestroyFloatView_Landroid_view_View_;
		/// <summary>
		/// <para> Called after the float View is dragged. This is a good place to clean up any resources associated with the float View.   </para>
		/// </summary>
		/// <remarks>
		/// <para> Called after the float View is dragged. This is a good place to clean up any resources associated with the float View.   </para>
		/// </remarks>
		/// <since version="?" />
		[global::Android.Runtime.Register ("onDestroyFloatView", "(Landroid/view/View;)V", "GetOnDestroyFloatView_Landroid_view_View_Handler")]
		public virtual unsafe void OnDestroyFloatView (global::Android.Views.View p0)
		{
			if (id_onDestroyFloatView_Landroid_view_View_ == IntPtr.Zero)
				id_onDestroyFloatView_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "onDestroyFloatView", "(Landroid/view/View;)V");
			try {

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onDestroyFloatView_Landroid_view_View_, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onDestroyFloatView", "(Landroid/view/View;)V"), new JValue (p0));
			} finally {
			}
		}

		static Delegate cb_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_;
#pragma warning disable 0169
		static Delegate GetOnDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_Handler ()
		{
			if (cb_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_ == null)
				cb_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_OnDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_);
			return cb_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_;
		}

		static void n_OnDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			Com.Selvanor.Android.Dslv.SimpleFloatViewManager __this = global::Java.Lang.Object.GetObject<Com.Selvanor.Android.Dslv.SimpleFloatViewManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Point p1 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Point p2 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (native_p2, JniHandleOwnership.DoNotTransfer);
			// The points arrive as Java objects rather than copies, so changes made by an override
			// are visible to the Java caller.
			__this.OnDragFloatView (p0, p1, p2);
		}
#pragma warning restore 0169

		static IntPtr id_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_;
		/// <summary>
		/// <para>Informs parent DSLV that the floating View has been moved.</para>
		/// </summary>
		/// <remarks>
		/// <para>Informs parent DSLV that the floating View has been moved.</para>
		/// </remarks>
		/// <since version="?" />
		[global::Android.Runtime.Register ("onDragFloatView", "(Landroid/view/View;Landroid/graphics/Point;Landroid/graphics/Point;)V", "GetOnDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_Handler")]
		public virtual unsafe void OnDragFloatView (global::Android.Views.View p0, global::Android.Graphics.Point p1, global::Android.Graphics.Point p2)
		{
			if (id_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_ == IntPtr.Zero)
				id_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_ = JNIEnv.GetMethodID (class_ref, "onDragFloatView", "(Landroid/view/View;Landroid/graphics/Point;Landroid/graphics/Point;)V");
			try {

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_, new JValue (p0), new JValue (p1), new JValue (p2));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onDragFloatView", "(Landroid/view/View;Landroid/graphics/Point;Landroid/graphics/Point;)V"), new JValue (p0), new JValue (p1), new JValue (p2));
			} finally {
			}
		}

		static Delegate cb_setBackgroundColor_I;
#pragma warning disable 0169
		static Delegate GetSetBackgroundColor_IHandler ()
		{
			if (cb_setBackgroundColor_I == null)
				cb_setBackgroundColor_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetBackgroundColor_I);
			return cb_setBackgroundColor_I;
		}

		/// <summary>
		/// The colour arrives as a plain Java int, passed through unchanged with no range check.
		/// </summary>
		static void n_SetBackgroundColor_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			Com.Selvanor.Android.Dslv.SimpleFloatViewManager __this = global::Java.Lang.Object.GetObject<Com.Selvanor.Android.Dslv.SimpleFloatViewManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetBackgroundColor (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setBackgroundColor_I;
		/// <summary>
		/// <para> Sets the background color used for the floating View. </para>
		/// </summary>
		/// <remarks>
		/// <para> Sets the background color used for the floating View. </para>
		/// </remarks>
		/// <since version="?" />
		[global::Android.Runtime.Register ("setBackgroundColor", "(I)V", "GetSetBackgroundColor_IHandler")]
		public virtual unsafe void SetBackgroundColor (int p0)
		{
			if (id_setBackgroundColor_I == IntPtr.Zero)
				id_setBackgroundColor_I = JNIEnv.GetMethodID (class_ref, "setBackgroundColor", "(I)V");
			try {

				// The int goes straight through as a JValue, so any 32-bit value, including
				// negative ones, reaches Java as given.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setBackgroundColor_I, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setBackgroundColor", "(I)V"), new JValue (p0));
			} finally {
			}
		}

	}
}
