using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Selvanor.Android.Dslv
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']"
	[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView", DoNotGenerateAcw=true)]
	public partial class DragSortListView : global::Android.Widget.ListView {
		/// <summary>
		/// Cache slot for the Java class handle: FindClass fills it on the first read of class_ref
		/// and returns it afterwards. It is declared new so this class keeps its own slot instead
		/// of the one in the ListView binding.
		/// </summary>
		internal new static IntPtr java_class_handle;
		/// <summary>
		/// Every constructor and method ID in this class is resolved against this Java class.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				// Passing the slot by ref lets FindClass store the handle there, so later reads
				// skip the lookup.
				return JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType decide how each wrapper calls Java. When GetType()
		/// equals ThresholdType the call is virtual on Handle. When the runtime type is a C#
		/// subclass, the wrapper calls the DragSortListView implementation on ThresholdClass
		/// nonvirtually, which stops Java from sending a subclass override that calls base back
		/// into that same override.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// A C# subclass never equals this type, so subclass instances take the nonvirtual branch
		/// in the wrappers below unless they override ThresholdType themselves.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (DragSortListView); }
		}

		/// <summary>
		/// Used when the runtime wraps a Java DragSortListView that already exists; transfer
		/// decides whether the wrapper owns javaReference.
		/// </summary>
		protected DragSortListView (IntPtr javaReference, JniHandleOwnership transfer) : 
				base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Static ID of the (Context, AttributeSet) constructor, resolved once and used only on the
		/// exact-type path.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/constructor[@name='DragSortListView' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet']]"
		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public DragSortListView (global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1) : 
				base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A Handle that is already set means a Java peer exists for this object, so no second
			// Java object is created.
			if (Handle != IntPtr.Zero)
				return;

			// A C# subclass needs its own Java class, so StartCreateInstance is given the managed
			// type and finds that class from it. On both paths the object is allocated and bound
			// with SetHandle before FinishCreateInstance runs the Java constructor, so calls made
			// from inside the constructor into overridden methods can find the managed peer.
			if (GetType () != typeof (DragSortListView)) {
				// TransferLocalRef hands the allocation's local reference over to the wrapper.
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;Landroid/util/AttributeSet;)V", new JValue (p0), new JValue (p1)),
						JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor with the same signature and arguments as the
				// allocation above, here the Context and the AttributeSet.
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;Landroid/util/AttributeSet;)V", new JValue (p0), new JValue (p1));
				// Without this return the code would go on and also construct a plain
				// DragSortListView below.
				return;
			}

			// Looked up once and shared by every later instance of the exact type.
			if (id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Landroid/util/AttributeSet;)V");
			// The local reference returned by the allocation passes to the wrapper through
			// TransferLocalRef.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_, new JValue (p0), new JValue (p1)),
					JniHandleOwnership.TransferLocalRef);
			// Runs the (Context, AttributeSet) constructor on the object just allocated and bound.
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_, new JValue (p0), new JValue (p1));
		}


		/// <summary>
		/// Static delegate for Java's isDragEnabled callback; it stays null until the runtime first
		/// asks for the handler.
		/// </summary>
		static Delegate cb_isDragEnabled;
#pragma warning disable 0169
		/// <summary>
		/// Named in the getter's Register attribute, so the runtime calls this when it binds
		/// isDragEnabled to managed code. The delegate is made once and reused.
		/// </summary>
		static Delegate GetIsDragEnabledHandler ()
		{
			if (cb_isDragEnabled == null)
				cb_isDragEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsDragEnabled);
			return cb_isDragEnabled;
		}

		/// <summary>
		/// Entry from Java: GetObject finds the managed peer of native__this without taking the
		/// borrowed reference, and reading the virtual DragEnabled property lets a C# override give
		/// the answer.
		/// </summary>
		static bool n_IsDragEnabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.DragEnabled;
		}
#pragma warning restore 0169

		static Delegate cb_setDragEnabled_Z;
#pragma warning disable 0169
		/// <summary>
		/// Lazily creates and caches the delegate for setDragEnabled.
		/// </summary>
		static Delegate GetSetDragEnabled_ZHandler ()
		{
			if (cb_setDragEnabled_Z == null)
				cb_setDragEnabled_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetDragEnabled_Z);
			return cb_setDragEnabled_Z;
		}

		/// <summary>
		/// Assigning through the property runs the C# setter, so an override sees exactly the
		/// boolean Java passed.
		/// </summary>
		static void n_SetDragEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.DragEnabled = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// The getter and the setter each keep their own static ID, looked up once against
		/// class_ref.
		/// </summary>
		static IntPtr id_isDragEnabled;
		static IntPtr id_setDragEnabled_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='isDragEnabled' and count(parameter)=0]"
		public virtual unsafe bool DragEnabled {
			// ()Z means no arguments and a boolean result. The cached ID is resolved even when the
			// subclass branch is taken, though only the virtual branch uses it; that branch looks
			// up a fresh ID on ThresholdClass on every read.
			[global::Android.Runtime.Register ("isDragEnabled", "()Z", "GetIsDragEnabledHandler")] get {
				if (id_isDragEnabled == IntPtr.Zero)
					id_isDragEnabled = JNIEnv.GetMethodID (class_ref, "isDragEnabled", "()Z");
				// For the exact type, CallBooleanMethod dispatches virtually in Java. For a
				// subclass, CallNonvirtualBooleanMethod runs the DragSortListView body directly,
				// so base.DragEnabled inside a C# override does not loop back into the override.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_isDragEnabled);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isDragEnabled", "()Z"));
			}
			// (Z)V means one boolean in and nothing back.
			[global::Android.Runtime.Register ("setDragEnabled", "(Z)V", "GetSetDragEnabled_ZHandler")] set {
				if (id_setDragEnabled_Z == IntPtr.Zero)
					id_setDragEnabled_Z = JNIEnv.GetMethodID (class_ref, "setDragEnabled", "(Z)V");
				// Same two-way dispatch as the getter; JValue(value) carries the boolean to Java.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setDragEnabled_Z, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDragEnabled", "(Z)V"), new JValue (value));
			}
		}


		/// <summary>
		/// Static delegate for the getFloatAlpha callback, created on first request.
		/// </summary>
		static Delegate cb_getFloatAlpha;
#pragma warning disable 0169
		static Delegate GetGetFloatAlphaHandler ()
		{
			if (cb_getFloatAlpha == null)
				cb_getFloatAlpha = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_GetFloatAlpha);
			return cb_getFloatAlpha;
		}

		/// <summary>
		/// When Java calls getFloatAlpha on a C# subclass, this returns whatever the managed
		/// FloatAlpha getter returns.
		/// </summary>
		static float n_GetFloatAlpha (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FloatAlpha;
		}
#pragma warning restore 0169

		static Delegate cb_setFloatAlpha_F;
#pragma warning disable 0169
		/// <summary>
		/// Lazily creates the setFloatAlpha delegate and keeps it.
		/// </summary>
		static Delegate GetSetFloatAlpha_FHandler ()
		{
			if (cb_setFloatAlpha_F == null)
				cb_setFloatAlpha_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetFloatAlpha_F);
			return cb_setFloatAlpha_F;
		}

		/// <summary>
		/// The float from Java reaches the C# setter unchanged.
		/// </summary>
		static void n_SetFloatAlpha_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.FloatAlpha = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// getFloatAlpha and setFloatAlpha keep separate cached IDs.
		/// </summary>
		static IntPtr id_getFloatAlpha;
		static IntPtr id_setFloatAlpha_F;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='getFloatAlpha' and count(parameter)=0]"
		public virtual unsafe float FloatAlpha {
			// ()F means no arguments and a float result.
			[global::Android.Runtime.Register ("getFloatAlpha", "()F", "GetGetFloatAlphaHandler")] get {
				if (id_getFloatAlpha == IntPtr.Zero)
					id_getFloatAlpha = JNIEnv.GetMethodID (class_ref, "getFloatAlpha", "()F");
				// A virtual call for the exact type; for a subclass the DragSortListView
				// implementation runs nonvirtually, with its ID looked up again on each read.
				if (GetType () == ThresholdType)
					return JNIEnv.CallFloatMethod  (Handle, id_getFloatAlpha);
				else
					return JNIEnv.CallNonvirtualFloatMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getFloatAlpha", "()F"));
			}
			// (F)V means a single float in and nothing back.
			[global::Android.Runtime.Register ("setFloatAlpha", "(F)V", "GetSetFloatAlpha_FHandler")] set {
				if (id_setFloatAlpha_F == IntPtr.Zero)
					id_setFloatAlpha_F = JNIEnv.GetMethodID (class_ref, "setFloatAlpha", "(F)V");
				// The exact type calls virtually; a subclass goes through CallNonvirtualVoidMethod
				// on ThresholdClass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setFloatAlpha_F, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setFloatAlpha", "(F)V"), new JValue (value));
			}
		}


		/// <summary>
		/// Delegate for getInputAdapter, cached after first use.
		/// </summary>
		static Delegate cb_getInputAdapter;
#pragma warning disable 0169
		static Delegate GetGetInputAdapterHandler ()
		{
			if (cb_getInputAdapter == null)
				cb_getInputAdapter = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetInputAdapter);
			return cb_getInputAdapter;
		}

		/// <summary>
		/// ToLocalJniHandle gives Java a new local reference to the adapter the C# property
		/// returns, or Java null when it returns null.
		/// </summary>
		static IntPtr n_GetInputAdapter (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.InputAdapter);
		}
#pragma warning restore 0169

		/// <summary>
		/// This property only has a getter, so one ID is enough.
		/// </summary>
		static IntPtr id_getInputAdapter;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='getInputAdapter' and count(parameter)=0]"
		public virtual unsafe global::Android.Widget.IListAdapter InputAdapter {
			// ()Landroid/widget/ListAdapter; means no arguments and a ListAdapter result.
			[global::Android.Runtime.Register ("getInputAdapter", "()Landroid/widget/ListAdapter;", "GetGetInputAdapterHandler")] get {
				if (id_getInputAdapter == IntPtr.Zero)
					id_getInputAdapter = JNIEnv.GetMethodID (class_ref, "getInputAdapter", "()Landroid/widget/ListAdapter;");
				// The returned local reference is taken over with TransferLocalRef and wrapped as
				// IListAdapter; a Java null becomes null.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Widget.IListAdapter> (JNIEnv.CallObjectMethod  (Handle, id_getInputAdapter), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Widget.IListAdapter> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getInputAdapter", "()Landroid/widget/ListAdapter;")), JniHandleOwnership.TransferLocalRef);
			}
		}


		/// <summary>
		/// Delegate for cancelDrag, made once.
		/// </summary>
		static Delegate cb_cancelDrag;
#pragma warning disable 0169
		static Delegate GetCancelDragHandler ()
		{
			if (cb_cancelDrag == null)
				cb_cancelDrag = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_CancelDrag);
			return cb_cancelDrag;
		}

		/// <summary>
		/// Routes a Java cancelDrag call on a C# subclass to the managed CancelDrag, so an override
		/// runs.
		/// </summary>
		static void n_CancelDrag (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.CancelDrag ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for cancelDrag, resolved on first use.
		/// </summary>
		static IntPtr id_cancelDrag;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='cancelDrag' and count(parameter)=0]"
		[global::Android.Runtime.Register ("cancelDrag", "()V", "GetCancelDragHandler")]
		public virtual unsafe void CancelDrag ()
		{
			// ()V means no arguments and no result.
			if (id_cancelDrag == IntPtr.Zero)
				id_cancelDrag = JNIEnv.GetMethodID (class_ref, "cancelDrag", "()V");
			// For the exact type this is a virtual call on Handle. For a subclass the
			// DragSortListView implementation is called nonvirtually, with its ID looked up on
			// every call.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_cancelDrag);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "cancelDrag", "()V"));
		}


		/// <summary>
		/// Delegate for listViewIntercepted, cached after the first request.
		/// </summary>
		static Delegate cb_listViewIntercepted;
#pragma warning disable 0169
		static Delegate GetListViewInterceptedHandler ()
		{
			if (cb_listViewIntercepted == null)
				cb_listViewIntercepted = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_ListViewIntercepted);
			return cb_listViewIntercepted;
		}

		/// <summary>
		/// The boolean from the managed ListViewIntercepted is returned to the Java caller.
		/// </summary>
		static bool n_ListViewIntercepted (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.ListViewIntercepted ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for listViewIntercepted.
		/// </summary>
		static IntPtr id_listViewIntercepted;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='listViewIntercepted' and count(parameter)=0]"
		[global::Android.Runtime.Register ("listViewIntercepted", "()Z", "GetListViewInterceptedHandler")]
		public virtual unsafe bool ListViewIntercepted ()
		{
			// ()Z means no arguments and a boolean result.
			if (id_listViewIntercepted == IntPtr.Zero)
				id_listViewIntercepted = JNIEnv.GetMethodID (class_ref, "listViewIntercepted", "()Z");
			// Virtual or nonvirtual, depending on whether this object is exactly a
			// DragSortListView.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_listViewIntercepted);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "listViewIntercepted", "()Z"));
		}


		/// <summary>
		/// Delegate for moveCheckState, created lazily.
		/// </summary>
		static Delegate cb_moveCheckState_II;
#pragma warning disable 0169
		static Delegate GetMoveCheckState_IIHandler ()
		{
			if (cb_moveCheckState_II == null)
				cb_moveCheckState_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_MoveCheckState_II);
			return cb_moveCheckState_II;
		}

		/// <summary>
		/// Both ints pass through in order: Java moveCheckState(2, 5) becomes MoveCheckState(2, 5)
		/// on the managed object.
		/// </summary>
		static void n_MoveCheckState_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.MoveCheckState (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for moveCheckState.
		/// </summary>
		static IntPtr id_moveCheckState_II;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='moveCheckState' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("moveCheckState", "(II)V", "GetMoveCheckState_IIHandler")]
		public virtual unsafe void MoveCheckState (int p0, int p1)
		{
			// (II)V means two ints and no result.
			if (id_moveCheckState_II == IntPtr.Zero)
				id_moveCheckState_II = JNIEnv.GetMethodID (class_ref, "moveCheckState", "(II)V");
			// Both arguments go through JValue in the same order on either branch.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_moveCheckState_II, new JValue (p0), new JValue (p1));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "moveCheckState", "(II)V"), new JValue (p0), new JValue (p1));
		}


		/// <summary>
		/// Delegate for moveItem, cached once made.
		/// </summary>
		static Delegate cb_moveItem_II;
#pragma warning disable 0169
		static Delegate GetMoveItem_IIHandler ()
		{
			if (cb_moveItem_II == null)
				cb_moveItem_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_MoveItem_II);
			return cb_moveItem_II;
		}

		/// <summary>
		/// Java moveItem calls arrive here and reach the virtual C# MoveItem with both ints
		/// unchanged.
		/// </summary>
		static void n_MoveItem_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.MoveItem (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for moveItem. It has the same (II)V shape as moveCheckState but is a different
		/// method, so it has its own slot.
		/// </summary>
		static IntPtr id_moveItem_II;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='moveItem' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("moveItem", "(II)V", "GetMoveItem_IIHandler")]
		public virtual unsafe void MoveItem (int p0, int p1)
		{
			// Resolved on class_ref the first time MoveItem is called.
			if (id_moveItem_II == IntPtr.Zero)
				id_moveItem_II = JNIEnv.GetMethodID (class_ref, "moveItem", "(II)V");
			// The exact type dispatches virtually; a subclass runs the Java base body through
			// ThresholdClass.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_moveItem_II, new JValue (p0), new JValue (p1));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "moveItem", "(II)V"), new JValue (p0), new JValue (p1));
		}


		/// <summary>
		/// Delegate for onDragTouchEvent, made on the first request.
		/// </summary>
		static Delegate cb_onDragTouchEvent_Landroid_view_MotionEvent_;
#pragma warning disable 0169
		static Delegate GetOnDragTouchEvent_Landroid_view_MotionEvent_Handler ()
		{
			if (cb_onDragTouchEvent_Landroid_view_MotionEvent_ == null)
				cb_onDragTouchEvent_Landroid_view_MotionEvent_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_OnDragTouchEvent_Landroid_view_MotionEvent_);
			return cb_onDragTouchEvent_Landroid_view_MotionEvent_;
		}

		/// <summary>
		/// The MotionEvent is borrowed from the JNI frame, so it is wrapped with DoNotTransfer; the
		/// C# result goes back to Java as the boolean.
		/// </summary>
		static bool n_OnDragTouchEvent_Landroid_view_MotionEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.MotionEvent p0 = global::Java.Lang.Object.GetObject<global::Android.Views.MotionEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnDragTouchEvent (p0);
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for onDragTouchEvent.
		/// </summary>
		static IntPtr id_onDragTouchEvent_Landroid_view_MotionEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='onDragTouchEvent' and count(parameter)=1 and parameter[1][@type='android.view.MotionEvent']]"
		[global::Android.Runtime.Register ("onDragTouchEvent", "(Landroid/view/MotionEvent;)Z", "GetOnDragTouchEvent_Landroid_view_MotionEvent_Handler")]
		protected virtual unsafe bool OnDragTouchEvent (global::Android.Views.MotionEvent p0)
		{
			// (Landroid/view/MotionEvent;)Z means a MotionEvent in and a boolean out. The member
			// is protected, so its C# callers are this class and its subclasses, while Java can
			// still reach an override through n_OnDragTouchEvent_Landroid_view_MotionEvent_.
			if (id_onDragTouchEvent_Landroid_view_MotionEvent_ == IntPtr.Zero)
				id_onDragTouchEvent_Landroid_view_MotionEvent_ = JNIEnv.GetMethodID (class_ref, "onDragTouchEvent", "(Landroid/view/MotionEvent;)Z");
			// JValue(p0) passes the event's handle; the branch is chosen the same way as in the
			// other wrappers.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_onDragTouchEvent_Landroid_view_MotionEvent_, new JValue (p0));
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onDragTouchEvent", "(Landroid/view/MotionEvent;)Z"), new JValue (p0));
		}


		/// <summary>
		/// Delegate for removeCheckState, cached after creation.
		/// </summary>
		static Delegate cb_removeCheckState_I;
#pragma warning disable 0169
		static Delegate GetRemoveCheckState_IHandler ()
		{
			if (cb_removeCheckState_I == null)
				cb_removeCheckState_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_RemoveCheckState_I);
			return cb_removeCheckState_I;
		}

		/// <summary>
		/// The single int from Java reaches RemoveCheckState unchanged.
		/// </summary>
		static void n_RemoveCheckState_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.RemoveCheckState (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for removeCheckState.
		/// </summary>
		static IntPtr id_removeCheckState_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='removeCheckState' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register ("removeCheckState", "(I)V", "GetRemoveCheckState_IHandler")]
		public virtual unsafe void RemoveCheckState (int p0)
		{
			// (I)V means one int and no result.
			if (id_removeCheckState_I == IntPtr.Zero)
				id_removeCheckState_I = JNIEnv.GetMethodID (class_ref, "removeCheckState", "(I)V");
			// A virtual call for the exact type, and a nonvirtual base call for a subclass.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_removeCheckState_I, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "removeCheckState", "(I)V"), new JValue (p0));
		}


		/// <summary>
		/// Delegate for the one-argument removeItem.
		/// </summary>
		static Delegate cb_removeItem_I;
#pragma warning disable 0169
		static Delegate GetRemoveItem_IHandler ()
		{
			if (cb_removeItem_I == null)
				cb_removeItem_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_RemoveItem_I);
			return cb_removeItem_I;
		}

		/// <summary>
		/// Sends Java removeItem(int) to the one-argument C# overload.
		/// </summary>
		static void n_RemoveItem_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.RemoveItem (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// ID for removeItem(int). The (int, float) overload below keeps its own ID, because JNI
		/// tells overloads apart only by signature.
		/// </summary>
		static IntPtr id_removeItem_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='removeItem' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register ("removeItem", "(I)V", "GetRemoveItem_IHandler")]
		public virtual unsafe void RemoveItem (int p0)
		{
			// Looked up with (I)V.
			if (id_removeItem_I == IntPtr.Zero)
				id_removeItem_I = JNIEnv.GetMethodID (class_ref, "removeItem", "(I)V");
			// Same dispatch rule, with one JValue for the int.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_removeItem_I, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "removeItem", "(I)V"), new JValue (p0));
		}


		/// <summary>
		/// Delegate for removeItem(int, float), separate from the one-argument callback.
		/// </summary>
		static Delegate cb_removeItem_IF;
#pragma warning disable 0169
		static Delegate GetRemoveItem_IFHandler ()
		{
			if (cb_removeItem_IF == null)
				cb_removeItem_IF = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, float>) n_RemoveItem_IF);
			return cb_removeItem_IF;
		}

		/// <summary>
		/// Java removeItem(int, float) lands on the two-argument C# overload, not the one-argument
		/// one.
		/// </summary>
		static void n_RemoveItem_IF (IntPtr jnienv, IntPtr native__this, int p0, float p1)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.RemoveItem (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Kept apart from id_removeItem_I: RemoveItem(3) resolves (I)V, while RemoveItem(3, 0.5f)
		/// resolves (IF)V.
		/// </summary>
		static IntPtr id_removeItem_IF;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='removeItem' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='float']]"
		[global::Android.Runtime.Register ("removeItem", "(IF)V", "GetRemoveItem_IFHandler")]
		public virtual unsafe void RemoveItem (int p0, float p1)
		{
			// (IF)V means an int, then a float, and no result.
			if (id_removeItem_IF == IntPtr.Zero)
				id_removeItem_IF = JNIEnv.GetMethodID (class_ref, "removeItem", "(IF)V");
			// Both values go through JValue in order; the branch depends on GetType() as
			// elsewhere.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_removeItem_IF, new JValue (p0), new JValue (p1));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "removeItem", "(IF)V"), new JValue (p0), new JValue (p1));
		}


		/// <summary>
		/// Delegate for setDragListener, created on the first request.
		/// </summary>
		static Delegate cb_setDragListener_Lcom_selvanor_android_dslv_DragSortListView_DragListener_;
#pragma warning disable 0169
		static Delegate GetSetDragListener_Lcom_selvanor_android_dslv_DragSortListView_DragListener_Handler ()
		{
			if (cb_setDragListener_Lcom_selvanor_android_dslv_DragSortListView_DragListener_ == null)
				cb_setDragListener_Lcom_selvanor_android_dslv_DragSortListView_DragListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetDragListener_Lcom_selvanor_android_dslv_DragSortListView_DragListener_);
			return cb_setDragListener_Lcom_selvanor_android_dslv_DragSortListView_DragListener_;
		}

		/// <summary>
		/// The listener handle is wrapped without transfer. For a listener implemented in C#,
		/// GetObject returns that managed object; for one implemented only in Java, it returns an
		/// IDragListenerInvoker, the type the IDragListener Register attribute names.
		/// </summary>
		static void n_SetDragListener_Lcom_selvanor_android_dslv_DragSortListView_DragListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListener p0 = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetDragListener (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for setDragListener.
		/// </summary>
		static IntPtr id_setDragListener_Lcom_selvanor_android_dslv_DragSortListView_DragListener_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='setDragListener' and count(parameter)=1 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView.DragListener']]"
		[global::Android.Runtime.Register ("setDragListener", "(Lcom/selvanor/android/dslv/DragSortListView$DragListener;)V", "GetSetDragListener_Lcom_selvanor_android_dslv_DragSortListView_DragListener_Handler")]
		public virtual unsafe void SetDragListener (global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListener p0)
		{
			// (Lcom/selvanor/android/dslv/DragSortListView$DragListener;)V means one DragListener
			// and no result. A null p0 is passed as Java null; the Drag event's remove accessor
			// calls this with null.
			if (id_setDragListener_Lcom_selvanor_android_dslv_DragSortListView_DragListener_ == IntPtr.Zero)
				id_setDragListener_Lcom_selvanor_android_dslv_DragSortListView_DragListener_ = JNIEnv.GetMethodID (class_ref, "setDragListener", "(Lcom/selvanor/android/dslv/DragSortListView$DragListener;)V");
			// JValue(p0) sends the listener's handle on either branch.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setDragListener_Lcom_selvanor_android_dslv_DragSortListView_DragListener_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDragListener", "(Lcom/selvanor/android/dslv/DragSortListView$DragListener;)V"), new JValue (p0));
		}


		/// <summary>
		/// Delegate for setDragScrollProfile.
		/// </summary>
		static Delegate cb_setDragScrollProfile_Lcom_selvanor_android_dslv_DragSortListView_DragScrollProfile_;
#pragma warning disable 0169
		static Delegate GetSetDragScrollProfile_Lcom_selvanor_android_dslv_DragSortListView_DragScrollProfile_Handler ()
		{
			if (cb_setDragScrollProfile_Lcom_selvanor_android_dslv_DragSortListView_DragScrollProfile_ == null)
				cb_setDragScrollProfile_Lcom_selvanor_android_dslv_DragSortListView_DragScrollProfile_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetDragScrollProfile_Lcom_selvanor_android_dslv_DragSortListView_DragScrollProfile_);
			return cb_setDragScrollProfile_Lcom_selvanor_android_dslv_DragSortListView_DragScrollProfile_;
		}

		/// <summary>
		/// The profile handle is borrowed; a Java-only profile is wrapped as an
		/// IDragScrollProfileInvoker, the type named in IDragScrollProfile's Register attribute.
		/// </summary>
		static void n_SetDragScrollProfile_Lcom_selvanor_android_dslv_DragSortListView_DragScrollProfile_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Selvanor.Android.Dslv.DragSortListView.IDragScrollProfile p0 = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IDragScrollProfile> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetDragScrollProfile (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for setDragScrollProfile.
		/// </summary>
		static IntPtr id_setDragScrollProfile_Lcom_selvanor_android_dslv_DragSortListView_DragScrollProfile_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='setDragScrollProfile' and count(parameter)=1 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView.DragScrollProfile']]"
		[global::Android.Runtime.Register ("setDragScrollProfile", "(Lcom/selvanor/android/dslv/DragSortListView$DragScrollProfile;)V", "GetSetDragScrollProfile_Lcom_selvanor_android_dslv_DragSortListView_DragScrollProfile_Handler")]
		public virtual unsafe void SetDragScrollProfile (global::Com.Selvanor.Android.Dslv.DragSortListView.IDragScrollProfile p0)
		{
			// Takes one DragScrollProfile and returns nothing.
			if (id_setDragScrollProfile_Lcom_selvanor_android_dslv_DragSortListView_DragScrollProfile_ == IntPtr.Zero)
				id_setDragScrollProfile_Lcom_selvanor_android_dslv_DragSortListView_DragScrollProfile_ = JNIEnv.GetMethodID (class_ref, "setDragScrollProfile", "(Lcom/selvanor/android/dslv/DragSortListView$DragScrollProfile;)V");
			// The exact type makes a virtual call; a subclass calls the base implementation
			// through ThresholdClass.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setDragScrollProfile_Lcom_selvanor_android_dslv_DragSortListView_DragScrollProfile_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDragScrollProfile", "(Lcom/selvanor/android/dslv/DragSortListView$DragScrollProfile;)V"), new JValue (p0));
		}


		/// <summary>
		/// Delegate for setDragScrollStart.
		/// </summary>
		static Delegate cb_setDragScrollStart_F;
#pragma warning disable 0169
		static Delegate GetSetDragScrollStart_FHandler ()
		{
			if (cb_setDragScrollStart_F == null)
				cb_setDragScrollStart_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetDragScrollStart_F);
			return cb_setDragScrollStart_F;
		}

		/// <summary>
		/// The float passes unchanged to SetDragScrollStart.
		/// </summary>
		static void n_SetDragScrollStart_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetDragScrollStart (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for the one-float setDragScrollStart, distinct from the two-float
		/// setDragScrollStarts.
		/// </summary>
		static IntPtr id_setDragScrollStart_F;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='setDragScrollStart' and count(parameter)=1 and parameter[1][@type='float']]"
		[global::Android.Runtime.Register ("setDragScrollStart", "(F)V", "GetSetDragScrollStart_FHandler")]
		public virtual unsafe void SetDragScrollStart (float p0)
		{
			// (F)V means one float and no result.
			if (id_setDragScrollStart_F == IntPtr.Zero)
				id_setDragScrollStart_F = JNIEnv.GetMethodID (class_ref, "setDragScrollStart", "(F)V");
			// Same dispatch rule as the other wrappers.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setDragScrollStart_F, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDragScrollStart", "(F)V"), new JValue (p0));
		}


		/// <summary>
		/// Delegate for setDragScrollStarts.
		/// </summary>
		static Delegate cb_setDragScrollStarts_FF;
#pragma warning disable 0169
		static Delegate GetSetDragScrollStarts_FFHandler ()
		{
			if (cb_setDragScrollStarts_FF == null)
				cb_setDragScrollStarts_FF = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float, float>) n_SetDragScrollStarts_FF);
			return cb_setDragScrollStarts_FF;
		}

		/// <summary>
		/// Both floats keep their order: setDragScrollStarts(0.3f, 0.4f) from Java becomes
		/// SetDragScrollStarts(0.3f, 0.4f).
		/// </summary>
		static void n_SetDragScrollStarts_FF (IntPtr jnienv, IntPtr native__this, float p0, float p1)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetDragScrollStarts (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for the two-float variant.
		/// </summary>
		static IntPtr id_setDragScrollStarts_FF;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='setDragScrollStarts' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
		[global::Android.Runtime.Register ("setDragScrollStarts", "(FF)V", "GetSetDragScrollStarts_FFHandler")]
		public virtual unsafe void SetDragScrollStarts (float p0, float p1)
		{
			// (FF)V means two floats and no result.
			if (id_setDragScrollStarts_FF == IntPtr.Zero)
				id_setDragScrollStarts_FF = JNIEnv.GetMethodID (class_ref, "setDragScrollStarts", "(FF)V");
			// Both floats are wrapped in JValue in the order received.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setDragScrollStarts_FF, new JValue (p0), new JValue (p1));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDragScrollStarts", "(FF)V"), new JValue (p0), new JValue (p1));
		}


		/// <summary>
		/// Delegate for setDragSortListener.
		/// </summary>
		static Delegate cb_setDragSortListener_Lcom_selvanor_android_dslv_DragSortListView_DragSortListener_;
#pragma warning disable 0169
		static Delegate GetSetDragSortListener_Lcom_selvanor_android_dslv_DragSortListView_DragSortListener_Handler ()
		{
			if (cb_setDragSortListener_Lcom_selvanor_android_dslv_DragSortListView_DragSortListener_ == null)
				cb_setDragSortListener_Lcom_selvanor_android_dslv_DragSortListView_DragSortListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetDragSortListener_Lcom_selvanor_android_dslv_DragSortListView_DragSortListener_);
			return cb_setDragSortListener_Lcom_selvanor_android_dslv_DragSortListView_DragSortListener_;
		}

		/// <summary>
		/// Wraps the borrowed listener handle; a listener implemented only in Java gets a managed
		/// wrapper when it has no managed peer.
		/// </summary>
		static void n_SetDragSortListener_Lcom_selvanor_android_dslv_DragSortListView_DragSortListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Selvanor.Android.Dslv.DragSortListView.IDragSortListener p0 = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IDragSortListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetDragSortListener (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for setDragSortListener.
		/// </summary>
		static IntPtr id_setDragSortListener_Lcom_selvanor_android_dslv_DragSortListView_DragSortListener_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='setDragSortListener' and count(parameter)=1 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView.DragSortListener']]"
		[global::Android.Runtime.Register ("setDragSortListener", "(Lcom/selvanor/android/dslv/DragSortListView$DragSortListener;)V", "GetSetDragSortListener_Lcom_selvanor_android_dslv_DragSortListView_DragSortListener_Handler")]
		public virtual unsafe void SetDragSortListener (global::Com.Selvanor.Android.Dslv.DragSortListView.IDragSortListener p0)
		{
			// (Lcom/selvanor/android/dslv/DragSortListView$DragSortListener;)V means one
			// DragSortListener and no result.
			if (id_setDragSortListener_Lcom_selvanor_android_dslv_DragSortListView_DragSortListener_ == IntPtr.Zero)
				id_setDragSortListener_Lcom_selvanor_android_dslv_DragSortListView_DragSortListener_ = JNIEnv.GetMethodID (class_ref, "setDragSortListener", "(Lcom/selvanor/android/dslv/DragSortListView$DragSortListener;)V");
			// The listener's handle goes over JNI on either branch, and a null listener becomes
			// Java null.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setDragSortListener_Lcom_selvanor_android_dslv_DragSortListView_DragSortListener_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDragSortListener", "(Lcom/selvanor/android/dslv/DragSortListView$DragSortListener;)V"), new JValue (p0));
		}


		/// <summary>
		/// Delegate for setDropListener.
		/// </summary>
		static Delegate cb_setDropListener_Lcom_selvanor_android_dslv_DragSortListView_DropListener_;
#pragma warning disable 0169
		static Delegate GetSetDropListener_Lcom_selvanor_android_dslv_DragSortListView_DropListener_Handler ()
		{
			if (cb_setDropListener_Lcom_selvanor_android_dslv_DragSortListView_DropListener_ == null)
				cb_setDropListener_Lcom_selvanor_android_dslv_DragSortListView_DropListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetDropListener_Lcom_selvanor_android_dslv_DragSortListView_DropListener_);
			return cb_setDropListener_Lcom_selvanor_android_dslv_DragSortListView_DropListener_;
		}

		/// <summary>
		/// Turns the borrowed listener handle into an IDropListener, an IDropListenerInvoker for a
		/// Java-only listener, before calling the virtual C# setter.
		/// </summary>
		static void n_SetDropListener_Lcom_selvanor_android_dslv_DragSortListView_DropListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListener p0 = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetDropListener (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for setDropListener.
		/// </summary>
		static IntPtr id_setDropListener_Lcom_selvanor_android_dslv_DragSortListView_DropListener_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='setDropListener' and count(parameter)=1 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView.DropListener']]"
		[global::Android.Runtime.Register ("setDropListener", "(Lcom/selvanor/android/dslv/DragSortListView$DropListener;)V", "GetSetDropListener_Lcom_selvanor_android_dslv_DragSortListView_DropListener_Handler")]
		public virtual unsafe void SetDropListener (global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListener p0)
		{
			// One DropListener in and no result; the Drop event's remove accessor calls this with
			// null.
			if (id_setDropListener_Lcom_selvanor_android_dslv_DragSortListView_DropListener_ == IntPtr.Zero)
				id_setDropListener_Lcom_selvanor_android_dslv_DragSortListView_DropListener_ = JNIEnv.GetMethodID (class_ref, "setDropListener", "(Lcom/selvanor/android/dslv/DragSortListView$DropListener;)V");
			// Same dispatch, with JValue carrying the listener handle.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setDropListener_Lcom_selvanor_android_dslv_DragSortListView_DropListener_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDropListener", "(Lcom/selvanor/android/dslv/DragSortListView$DropListener;)V"), new JValue (p0));
		}


		/// <summary>
		/// Delegate for setFloatViewManager.
		/// </summary>
		static Delegate cb_setFloatViewManager_Lcom_selvanor_android_dslv_DragSortListView_FloatViewManager_;
#pragma warning disable 0169
		static Delegate GetSetFloatViewManager_Lcom_selvanor_android_dslv_DragSortListView_FloatViewManager_Handler ()
		{
			if (cb_setFloatViewManager_Lcom_selvanor_android_dslv_DragSortListView_FloatViewManager_ == null)
				cb_setFloatViewManager_Lcom_selvanor_android_dslv_DragSortListView_FloatViewManager_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetFloatViewManager_Lcom_selvanor_android_dslv_DragSortListView_FloatViewManager_);
			return cb_setFloatViewManager_Lcom_selvanor_android_dslv_DragSortListView_FloatViewManager_;
		}

		/// <summary>
		/// The manager handle is borrowed; a Java-only manager is wrapped in an
		/// IFloatViewManagerInvoker, the type named in IFloatViewManager's Register attribute.
		/// </summary>
		static void n_SetFloatViewManager_Lcom_selvanor_android_dslv_DragSortListView_FloatViewManager_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Selvanor.Android.Dslv.DragSortListView.IFloatViewManager p0 = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IFloatViewManager> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetFloatViewManager (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for setFloatViewManager.
		/// </summary>
		static IntPtr id_setFloatViewManager_Lcom_selvanor_android_dslv_DragSortListView_FloatViewManager_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='setFloatViewManager' and count(parameter)=1 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView.FloatViewManager']]"
		[global::Android.Runtime.Register ("setFloatViewManager", "(Lcom/selvanor/android/dslv/DragSortListView$FloatViewManager;)V", "GetSetFloatViewManager_Lcom_selvanor_android_dslv_DragSortListView_FloatViewManager_Handler")]
		public virtual unsafe void SetFloatViewManager (global::Com.Selvanor.Android.Dslv.DragSortListView.IFloatViewManager p0)
		{
			// (Lcom/selvanor/android/dslv/DragSortListView$FloatViewManager;)V means one
			// FloatViewManager and no result.
			if (id_setFloatViewManager_Lcom_selvanor_android_dslv_DragSortListView_FloatViewManager_ == IntPtr.Zero)
				id_setFloatViewManager_Lcom_selvanor_android_dslv_DragSortListView_FloatViewManager_ = JNIEnv.GetMethodID (class_ref, "setFloatViewManager", "(Lcom/selvanor/android/dslv/DragSortListView$FloatViewManager;)V");
			// The exact type calls virtually; a subclass calls the DragSortListView body.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setFloatViewManager_Lcom_selvanor_android_dslv_DragSortListView_FloatViewManager_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setFloatViewManager", "(Lcom/selvanor/android/dslv/DragSortListView$FloatViewManager;)V"), new JValue (p0));
		}


		/// <summary>
		/// Delegate for setMaxScrollSpeed.
		/// </summary>
		static Delegate cb_setMaxScrollSpeed_F;
#pragma warning disable 0169
		static Delegate GetSetMaxScrollSpeed_FHandler ()
		{
			if (cb_setMaxScrollSpeed_F == null)
				cb_setMaxScrollSpeed_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetMaxScrollSpeed_F);
			return cb_setMaxScrollSpeed_F;
		}

		/// <summary>
		/// The float reaches SetMaxScrollSpeed unchanged.
		/// </summary>
		static void n_SetMaxScrollSpeed_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetMaxScrollSpeed (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for setMaxScrollSpeed.
		/// </summary>
		static IntPtr id_setMaxScrollSpeed_F;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='setMaxScrollSpeed' and count(parameter)=1 and parameter[1][@type='float']]"
		[global::Android.Runtime.Register ("setMaxScrollSpeed", "(F)V", "GetSetMaxScrollSpeed_FHandler")]
		public virtual unsafe void SetMaxScrollSpeed (float p0)
		{
			// (F)V means one float and no result.
			if (id_setMaxScrollSpeed_F == IntPtr.Zero)
				id_setMaxScrollSpeed_F = JNIEnv.GetMethodID (class_ref, "setMaxScrollSpeed", "(F)V");
			// A virtual or nonvirtual call, decided by comparing GetType() with ThresholdType.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setMaxScrollSpeed_F, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setMaxScrollSpeed", "(F)V"), new JValue (p0));
		}


		/// <summary>
		/// Delegate for setRemoveListener.
		/// </summary>
		static Delegate cb_setRemoveListener_Lcom_selvanor_android_dslv_DragSortListView_RemoveListener_;
#pragma warning disable 0169
		static Delegate GetSetRemoveListener_Lcom_selvanor_android_dslv_DragSortListView_RemoveListener_Handler ()
		{
			if (cb_setRemoveListener_Lcom_selvanor_android_dslv_DragSortListView_RemoveListener_ == null)
				cb_setRemoveListener_Lcom_selvanor_android_dslv_DragSortListView_RemoveListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetRemoveListener_Lcom_selvanor_android_dslv_DragSortListView_RemoveListener_);
			return cb_setRemoveListener_Lcom_selvanor_android_dslv_DragSortListView_RemoveListener_;
		}

		/// <summary>
		/// Wraps the borrowed listener handle as an IRemoveListener; a Java-only listener becomes
		/// an IRemoveListenerInvoker.
		/// </summary>
		static void n_SetRemoveListener_Lcom_selvanor_android_dslv_DragSortListView_RemoveListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener p0 = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetRemoveListener (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static ID for setRemoveListener.
		/// </summary>
		static IntPtr id_setRemoveListener_Lcom_selvanor_android_dslv_DragSortListView_RemoveListener_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='setRemoveListener' and count(parameter)=1 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView.RemoveListener']]"
		[global::Android.Runtime.Register ("setRemoveListener", "(Lcom/selvanor/android/dslv/DragSortListView$RemoveListener;)V", "GetSetRemoveListener_Lcom_selvanor_android_dslv_DragSortListView_RemoveListener_Handler")]
		public virtual unsafe void SetRemoveListener (global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener p0)
		{
			// One RemoveListener in and no result; the Remove event's remove accessor passes null
			// here.
			if (id_setRemoveListener_Lcom_selvanor_android_dslv_DragSortListView_RemoveListener_ == IntPtr.Zero)
				id_setRemoveListener_Lcom_selvanor_android_dslv_DragSortListView_RemoveListener_ = JNIEnv.GetMethodID (class_ref, "setRemoveListener", "(Lcom/selvanor/android/dslv/DragSortListView$RemoveListener;)V");
			// Same two-branch dispatch.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setRemoveListener_Lcom_selvanor_android_dslv_DragSortListView_RemoveListener_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setRemoveListener", "(Lcom/selvanor/android/dslv/DragSortListView$RemoveListener;)V"), new JValue (p0));
		}


		/// <summary>
		/// Delegate for the five-argument startDrag.
		/// </summary>
		static Delegate cb_startDrag_ILandroid_view_View_III;
#pragma warning disable 0169
		static Delegate GetStartDrag_ILandroid_view_View_IIIHandler ()
		{
			if (cb_startDrag_ILandroid_view_View_III == null)
				cb_startDrag_ILandroid_view_View_III = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr, int, int, int, bool>) n_StartDrag_ILandroid_view_View_III);
			return cb_startDrag_ILandroid_view_View_III;
		}

		/// <summary>
		/// Only the View needs wrapping; the four ints pass straight through, and the C# boolean is
		/// returned to Java.
		/// </summary>
		static bool n_StartDrag_ILandroid_view_View_III (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1, int p2, int p3, int p4)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View p1 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p1, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.StartDrag (p0, p1, p2, p3, p4);
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// ID for startDrag(int, View, int, int, int), separate from the four-int overload.
		/// </summary>
		static IntPtr id_startDrag_ILandroid_view_View_III;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='startDrag' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='android.view.View'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='int']]"
		[global::Android.Runtime.Register ("startDrag", "(ILandroid/view/View;III)Z", "GetStartDrag_ILandroid_view_View_IIIHandler")]
		public virtual unsafe bool StartDrag (int p0, global::Android.Views.View p1, int p2, int p3, int p4)
		{
			// (ILandroid/view/View;III)Z means an int, a View, then three ints, returning a
			// boolean.
			if (id_startDrag_ILandroid_view_View_III == IntPtr.Zero)
				id_startDrag_ILandroid_view_View_III = JNIEnv.GetMethodID (class_ref, "startDrag", "(ILandroid/view/View;III)Z");
			// Five JValues in parameter order; a null View passes Java null.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_startDrag_ILandroid_view_View_III, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3), new JValue (p4));
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "startDrag", "(ILandroid/view/View;III)Z"), new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3), new JValue (p4));
		}


		/// <summary>
		/// Delegate for the four-int startDrag.
		/// </summary>
		static Delegate cb_startDrag_IIII;
#pragma warning disable 0169
		static Delegate GetStartDrag_IIIIHandler ()
		{
			if (cb_startDrag_IIII == null)
				cb_startDrag_IIII = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int, int, int, bool>) n_StartDrag_IIII);
			return cb_startDrag_IIII;
		}

		/// <summary>
		/// Java startDrag(int, int, int, int) reaches this overload, not the one taking a View.
		/// </summary>
		static bool n_StartDrag_IIII (IntPtr jnienv, IntPtr native__this, int p0, int p1, int p2, int p3)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.StartDrag (p0, p1, p2, p3);
		}
#pragma warning restore 0169

		/// <summary>
		/// ID for startDrag with signature (IIII)Z; the JNI signature alone tells it apart from
		/// (ILandroid/view/View;III)Z.
		/// </summary>
		static IntPtr id_startDrag_IIII;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='startDrag' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[global::Android.Runtime.Register ("startDrag", "(IIII)Z", "GetStartDrag_IIIIHandler")]
		public virtual unsafe bool StartDrag (int p0, int p1, int p2, int p3)
		{
			// (IIII)Z means four ints and a boolean result.
			if (id_startDrag_IIII == IntPtr.Zero)
				id_startDrag_IIII = JNIEnv.GetMethodID (class_ref, "startDrag", "(IIII)Z");
			// Returns the Java boolean on either branch.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_startDrag_IIII, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3));
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "startDrag", "(IIII)Z"), new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3));
		}


		/// <summary>
		/// Delegate for the one-argument stopDrag.
		/// </summary>
		static Delegate cb_stopDrag_Z;
#pragma warning disable 0169
		static Delegate GetStopDrag_ZHandler ()
		{
			if (cb_stopDrag_Z == null)
				cb_stopDrag_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, bool>) n_StopDrag_Z);
			return cb_stopDrag_Z;
		}

		/// <summary>
		/// The boolean argument and the boolean result pass unchanged between Java and the C#
		/// StopDrag(bool).
		/// </summary>
		static bool n_StopDrag_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.StopDrag (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// ID for stopDrag with signature (Z)Z; the (ZF)Z overload has its own.
		/// </summary>
		static IntPtr id_stopDrag_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='stopDrag' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[global::Android.Runtime.Register ("stopDrag", "(Z)Z", "GetStopDrag_ZHandler")]
		public virtual unsafe bool StopDrag (bool p0)
		{
			// (Z)Z means a boolean in and a boolean out.
			if (id_stopDrag_Z == IntPtr.Zero)
				id_stopDrag_Z = JNIEnv.GetMethodID (class_ref, "stopDrag", "(Z)Z");
			// Virtual for the exact type, and a nonvirtual base call for a subclass.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_stopDrag_Z, new JValue (p0));
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "stopDrag", "(Z)Z"), new JValue (p0));
		}


		/// <summary>
		/// Delegate for stopDrag(boolean, float).
		/// </summary>
		static Delegate cb_stopDrag_ZF;
#pragma warning disable 0169
		static Delegate GetStopDrag_ZFHandler ()
		{
			if (cb_stopDrag_ZF == null)
				cb_stopDrag_ZF = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, float, bool>) n_StopDrag_ZF);
			return cb_stopDrag_ZF;
		}

		/// <summary>
		/// Reaches the two-argument C# StopDrag, with both values in order.
		/// </summary>
		static bool n_StopDrag_ZF (IntPtr jnienv, IntPtr native__this, bool p0, float p1)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.StopDrag (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// ID for stopDrag with signature (ZF)Z.
		/// </summary>
		static IntPtr id_stopDrag_ZF;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='stopDrag' and count(parameter)=2 and parameter[1][@type='boolean'] and parameter[2][@type='float']]"
		[global::Android.Runtime.Register ("stopDrag", "(ZF)Z", "GetStopDrag_ZFHandler")]
		public virtual unsafe bool StopDrag (bool p0, float p1)
		{
			// (ZF)Z means a boolean and a float in, and a boolean out.
			if (id_stopDrag_ZF == IntPtr.Zero)
				id_stopDrag_ZF = JNIEnv.GetMethodID (class_ref, "stopDrag", "(ZF)Z");
			// Same dispatch as the one-argument overload.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_stopDrag_ZF, new JValue (p0), new JValue (p1));
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "stopDrag", "(ZF)Z"), new JValue (p0), new JValue (p1));
		}


		/// <summary>
		/// Delegate for stopDragWithVelocity.
		/// </summary>
		static Delegate cb_stopDragWithVelocity_ZF;
#pragma warning disable 0169
		static Delegate GetStopDragWithVelocity_ZFHandler ()
		{
			if (cb_stopDragWithVelocity_ZF == null)
				cb_stopDragWithVelocity_ZF = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, float, bool>) n_StopDragWithVelocity_ZF);
			return cb_stopDragWithVelocity_ZF;
		}

		/// <summary>
		/// Passes the boolean and the float to StopDragWithVelocity and returns its result.
		/// </summary>
		static bool n_StopDragWithVelocity_ZF (IntPtr jnienv, IntPtr native__this, bool p0, float p1)
		{
			global::Com.Selvanor.Android.Dslv.DragSortListView __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.StopDragWithVelocity (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// ID for stopDragWithVelocity. It has the same (ZF)Z shape as stopDrag but a different
		/// name, so it has its own slot.
		/// </summary>
		static IntPtr id_stopDragWithVelocity_ZF;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/method[@name='stopDragWithVelocity' and count(parameter)=2 and parameter[1][@type='boolean'] and parameter[2][@type='float']]"
		[global::Android.Runtime.Register ("stopDragWithVelocity", "(ZF)Z", "GetStopDragWithVelocity_ZFHandler")]
		public virtual unsafe bool StopDragWithVelocity (bool p0, float p1)
		{
			// Looked up by name and signature on class_ref.
			if (id_stopDragWithVelocity_ZF == IntPtr.Zero)
				id_stopDragWithVelocity_ZF = JNIEnv.GetMethodID (class_ref, "stopDragWithVelocity", "(ZF)Z");
			// Returns the Java boolean on either branch.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_stopDragWithVelocity_ZF, new JValue (p0), new JValue (p1));
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "stopDragWithVelocity", "(ZF)Z"), new JValue (p0), new JValue (p1));
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/field[@name='DRAG_NEG_X']"
		[global::Android.Runtime.Register ("DRAG_NEG_X")]
		public const int DragNegX = (int) 2;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/field[@name='DRAG_NEG_Y']"
		[global::Android.Runtime.Register ("DRAG_NEG_Y")]
		public const int DragNegY = (int) 8;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/field[@name='DRAG_POS_X']"
		[global::Android.Runtime.Register ("DRAG_POS_X")]
		public const int DragPosX = (int) 1;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView']/field[@name='DRAG_POS_Y']"
		[global::Android.Runtime.Register ("DRAG_POS_Y")]
		public const int DragPosY = (int) 4;

		/// <summary>
		/// Holds the drag implementor through a WeakReference, so this field alone does not keep it
		/// alive; once it has been collected, the next add creates and installs a new one. A direct
		/// SetDragListener call does not update this field.
		/// </summary>
		WeakReference weak_implementor_SetDragListener;
		/// <summary>
		/// Each add reuses the live implementor when there is one, or else creates one with
		/// __CreateIDragListenerImplementor and installs it with SetDragListener. The handler is
		/// then combined into the implementor's Handler, and handlers receive the ints Java passed
		/// to drag as the DragEventArgs P0 and P1.
		/// </summary>
		public event System.EventHandler<DragEventArgs> Drag {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListener, global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListenerImplementor>(
						ref weak_implementor_SetDragListener,
						__CreateIDragListenerImplementor,
						SetDragListener,
						(__h) => __h.Handler += value);
			}
			// Removing takes the handler off Handler. When IDragListenerImplementor.__IsEmpty then
			// finds no handlers left, SetDragListener(null) unsets the listener.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListener, global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListenerImplementor>(
						ref weak_implementor_SetDragListener,
						global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListenerImplementor.__IsEmpty,
						(__v) => SetDragListener (null),
						(__h) => __h.Handler -= value);
			}
		}

		/// <summary>
		/// Passes this as the sender, so handlers receive this DragSortListView.
		/// </summary>
		global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListenerImplementor __CreateIDragListenerImplementor ()
		{
			// A new implementor also creates a new Java peer object, through its own constructor.
			return new global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListenerImplementor (this);
		}

		/// <summary>
		/// Weak holder for the drop implementor, kept by the same rules as the drag one.
		/// </summary>
		WeakReference weak_implementor_SetDropListener;
		/// <summary>
		/// Add and remove mirror the Drag event, using SetDropListener and
		/// IDropListenerImplementor; handlers get DropEventArgs carrying the two ints from drop.
		/// </summary>
		public event System.EventHandler<DropEventArgs> Drop {
			add {
				// Creates and installs an implementor only when none is alive, then adds the
				// handler.
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListener, global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListenerImplementor>(
						ref weak_implementor_SetDropListener,
						__CreateIDropListenerImplementor,
						SetDropListener,
						(__h) => __h.Handler += value);
			}
			// After the last handler is removed, SetDropListener(null) is called.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListener, global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListenerImplementor>(
						ref weak_implementor_SetDropListener,
						global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListenerImplementor.__IsEmpty,
						(__v) => SetDropListener (null),
						(__h) => __h.Handler -= value);
			}
		}

		/// <summary>
		/// The list view becomes the sender of every Drop event.
		/// </summary>
		global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListenerImplementor __CreateIDropListenerImplementor ()
		{
			return new global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListenerImplementor (this);
		}

		/// <summary>
		/// Weak holder for the remove implementor; a direct SetRemoveListener call leaves it
		/// unchanged.
		/// </summary>
		WeakReference weak_implementor_SetRemoveListener;
		/// <summary>
		/// Same pattern for remove: one implementor is installed with SetRemoveListener, and
		/// handlers receive RemoveEventArgs holding the single int.
		/// </summary>
		public event System.EventHandler<RemoveEventArgs> Remove {
			add {
				// The first add, or an add after the implementor was collected, calls
				// SetRemoveListener with a new implementor.
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener, global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListenerImplementor>(
						ref weak_implementor_SetRemoveListener,
						__CreateIRemoveListenerImplementor,
						SetRemoveListener,
						(__h) => __h.Handler += value);
			}
			// When no handler is left, SetRemoveListener(null) unsets the listener.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener, global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListenerImplementor>(
						ref weak_implementor_SetRemoveListener,
						global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListenerImplementor.__IsEmpty,
						(__v) => SetRemoveListener (null),
						(__h) => __h.Handler -= value);
			}
		}

		/// <summary>
		/// this becomes the sender passed to each Remove handler.
		/// </summary>
		global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListenerImplementor __CreateIRemoveListenerImplementor ()
		{
			return new global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListenerImplementor (this);
		}
		// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.DragListener']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$DragListener", "", "Com.Selvanor.Android.Dslv.DragSortListView/IDragListenerInvoker")]
		public partial interface IDragListener : IJavaObject, IDisposable {
			
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.DragListener']/method[@name='drag' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
			[global::Android.Runtime.Register ("drag", "(II)V", "GetDrag_IIHandler:Com.Selvanor.Android.Dslv.DragSortListView/IDragListenerInvoker, com.selvanor.android.dslv")]
			void Drag (int p0, int p1);
		}
		
		// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.DragScrollProfile']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$DragScrollProfile", "", "Com.Selvanor.Android.Dslv.DragSortListView/IDragScrollProfileInvoker")]
		public partial interface IDragScrollProfile : IJavaObject, IDisposable {
			
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.DragScrollProfile']/method[@name='getSpeed' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='long']]"
			[global::Android.Runtime.Register ("getSpeed", "(FJ)F", "GetGetSpeed_FJHandler:Com.Selvanor.Android.Dslv.DragSortListView/IDragScrollProfileInvoker, com.selvanor.android.dslv")]
			float GetSpeed (float p0, long p1);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.AdapterWrapper']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$AdapterWrapper", DoNotGenerateAcw=true)]
		public partial class AdapterWrapper : global::Android.Widget.BaseAdapter {
			/// <summary>
			/// AdapterWrapper's own cache slot for its class handle, hiding the one in BaseAdapter.
			/// </summary>
			internal new static IntPtr java_class_handle;
			/// <summary>
			/// The method and constructor IDs of AdapterWrapper resolve against this class.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$AdapterWrapper", ref java_class_handle);
				}
			}

			/// <summary>
			/// Together with ThresholdType below, picks the virtual or nonvirtual path in each
			/// AdapterWrapper wrapper.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// A C# subclass of AdapterWrapper does not equal this type, so its calls use the
			/// nonvirtual branch.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (AdapterWrapper); }
			}

			/// <summary>
			/// Wraps an existing Java AdapterWrapper; transfer decides ownership of javaReference.
			/// </summary>
			protected AdapterWrapper (IntPtr javaReference, JniHandleOwnership transfer) : 
					base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Constructor ID for (DragSortListView, ListAdapter); the outer list view comes first,
			/// as __self.
			/// </summary>
			static IntPtr id_ctor_Lcom_selvanor_android_dslv_DragSortListView_Landroid_widget_ListAdapter_;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.AdapterWrapper']/constructor[@name='DragSortListView.AdapterWrapper' and count(parameter)=2 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView'] and parameter[2][@type='android.widget.ListAdapter']]"
			[global::Android.Runtime.Register (".ctor", "(Lcom/selvanor/android/dslv/DragSortListView;Landroid/widget/ListAdapter;)V", "")]
			public AdapterWrapper (global::Com.Selvanor.Android.Dslv.DragSortListView __self, global::Android.Widget.IListAdapter p1) : 
					base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A Java peer is already attached, so nothing is created.
				if (Handle != IntPtr.Zero)
					return;

				// For a C# subclass the signature is built at run time: its first parameter is the
				// JNI name of the type that declares GetType(), followed by ListAdapter. The
				// object is bound with SetHandle before the Java constructor runs.
				if (GetType () != typeof (AdapterWrapper)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";Landroid/widget/ListAdapter;)V", new JValue (__self), new JValue (p1)),
							JniHandleOwnership.TransferLocalRef);
					// Uses the same built signature and arguments as the allocation.
					JNIEnv.FinishCreateInstance (Handle, "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";Landroid/widget/ListAdapter;)V", new JValue (__self), new JValue (p1));
					// Stops the base AdapterWrapper constructor from also running below.
					return;
				}

				// Resolved once, with the fixed
				// (Lcom/selvanor/android/dslv/DragSortListView;Landroid/widget/ListAdapter;)V
				// signature.
				if (id_ctor_Lcom_selvanor_android_dslv_DragSortListView_Landroid_widget_ListAdapter_ == IntPtr.Zero)
					id_ctor_Lcom_selvanor_android_dslv_DragSortListView_Landroid_widget_ListAdapter_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/selvanor/android/dslv/DragSortListView;Landroid/widget/ListAdapter;)V");
				// Allocates with the list view and the adapter as arguments; the local reference
				// passes to the wrapper.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_Landroid_widget_ListAdapter_, new JValue (__self), new JValue (p1)),
						JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor on the allocated object.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_Landroid_widget_ListAdapter_, new JValue (__self), new JValue (p1));
			}


			/// <summary>
			/// Delegate for getAdapter, made once.
			/// </summary>
			static Delegate cb_getAdapter;
#pragma warning disable 0169
			static Delegate GetGetAdapterHandler ()
			{
				if (cb_getAdapter == null)
					cb_getAdapter = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAdapter);
				return cb_getAdapter;
			}

			/// <summary>
			/// Returns a new local reference to the managed Adapter, or Java null when it is null.
			/// </summary>
			static IntPtr n_GetAdapter (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.AdapterWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.AdapterWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Adapter);
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for getAdapter; the property has no setter.
			/// </summary>
			static IntPtr id_getAdapter;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.AdapterWrapper']/method[@name='getAdapter' and count(parameter)=0]"
			public virtual unsafe global::Android.Widget.IListAdapter Adapter {
				// ()Landroid/widget/ListAdapter; means no arguments and a ListAdapter result.
				[global::Android.Runtime.Register ("getAdapter", "()Landroid/widget/ListAdapter;", "GetGetAdapterHandler")] get {
					if (id_getAdapter == IntPtr.Zero)
						id_getAdapter = JNIEnv.GetMethodID (class_ref, "getAdapter", "()Landroid/widget/ListAdapter;");
					// The returned local reference is taken over and wrapped as IListAdapter.
					if (GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::Android.Widget.IListAdapter> (JNIEnv.CallObjectMethod  (Handle, id_getAdapter), JniHandleOwnership.TransferLocalRef);
					else
						return global::Java.Lang.Object.GetObject<global::Android.Widget.IListAdapter> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getAdapter", "()Landroid/widget/ListAdapter;")), JniHandleOwnership.TransferLocalRef);
				}
			}


			/// <summary>
			/// Delegate for getCount.
			/// </summary>
			static Delegate cb_getCount;
#pragma warning disable 0169
			static Delegate GetGetCountHandler ()
			{
				if (cb_getCount == null)
					cb_getCount = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetCount);
				return cb_getCount;
			}

			/// <summary>
			/// Java getCount on a C# subclass returns the managed Count.
			/// </summary>
			static int n_GetCount (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.AdapterWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.AdapterWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.Count;
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for getCount.
			/// </summary>
			static IntPtr id_getCount;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.AdapterWrapper']/method[@name='getCount' and count(parameter)=0]"
			public override unsafe int Count {
				// Count overrides BaseAdapter.Count, so managed code reading it on any
				// AdapterWrapper reaches the Java getCount.
				[global::Android.Runtime.Register ("getCount", "()I", "GetGetCountHandler")] get {
					if (id_getCount == IntPtr.Zero)
						id_getCount = JNIEnv.GetMethodID (class_ref, "getCount", "()I");
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod  (Handle, id_getCount);
					else
						return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getCount", "()I"));
				}
			}


			/// <summary>
			/// Delegate for getItem.
			/// </summary>
			static Delegate cb_getItem_I;
#pragma warning disable 0169
			static Delegate GetGetItem_IHandler ()
			{
				if (cb_getItem_I == null)
					cb_getItem_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetItem_I);
				return cb_getItem_I;
			}

			/// <summary>
			/// The managed item is handed back as a new local reference, and null becomes Java
			/// null.
			/// </summary>
			static IntPtr n_GetItem_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.AdapterWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.AdapterWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.GetItem (p0));
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for getItem.
			/// </summary>
			static IntPtr id_getItem_I;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.AdapterWrapper']/method[@name='getItem' and count(parameter)=1 and parameter[1][@type='int']]"
			[global::Android.Runtime.Register ("getItem", "(I)Ljava/lang/Object;", "GetGetItem_IHandler")]
			public override unsafe global::Java.Lang.Object GetItem (int p0)
			{
				// (I)Ljava/lang/Object; means an int in and a Java object out.
				if (id_getItem_I == IntPtr.Zero)
					id_getItem_I = JNIEnv.GetMethodID (class_ref, "getItem", "(I)Ljava/lang/Object;");
				// The local reference of the result is taken over and wrapped as a
				// Java.Lang.Object.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_getItem_I, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getItem", "(I)Ljava/lang/Object;"), new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			}


			/// <summary>
			/// Delegate for getItemId.
			/// </summary>
			static Delegate cb_getItemId_I;
#pragma warning disable 0169
			static Delegate GetGetItemId_IHandler ()
			{
				if (cb_getItemId_I == null)
					cb_getItemId_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, long>) n_GetItemId_I);
				return cb_getItemId_I;
			}

			/// <summary>
			/// The long from the C# GetItemId goes straight back to Java.
			/// </summary>
			static long n_GetItemId_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.AdapterWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.AdapterWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.GetItemId (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for getItemId.
			/// </summary>
			static IntPtr id_getItemId_I;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.AdapterWrapper']/method[@name='getItemId' and count(parameter)=1 and parameter[1][@type='int']]"
			[global::Android.Runtime.Register ("getItemId", "(I)J", "GetGetItemId_IHandler")]
			public override unsafe long GetItemId (int p0)
			{
				// (I)J means an int in and a 64-bit long out.
				if (id_getItemId_I == IntPtr.Zero)
					id_getItemId_I = JNIEnv.GetMethodID (class_ref, "getItemId", "(I)J");
				// CallLongMethod, or its nonvirtual form, returns the long unchanged.
				if (GetType () == ThresholdType)
					return JNIEnv.CallLongMethod  (Handle, id_getItemId_I, new JValue (p0));
				else
					return JNIEnv.CallNonvirtualLongMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getItemId", "(I)J"), new JValue (p0));
			}


			/// <summary>
			/// Delegate for getView.
			/// </summary>
			static Delegate cb_getView_ILandroid_view_View_Landroid_view_ViewGroup_;
#pragma warning disable 0169
			static Delegate GetGetView_ILandroid_view_View_Landroid_view_ViewGroup_Handler ()
			{
				if (cb_getView_ILandroid_view_View_Landroid_view_ViewGroup_ == null)
					cb_getView_ILandroid_view_View_Landroid_view_ViewGroup_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr, IntPtr, IntPtr>) n_GetView_ILandroid_view_View_Landroid_view_ViewGroup_);
				return cb_getView_ILandroid_view_View_Landroid_view_ViewGroup_;
			}

			/// <summary>
			/// The View and ViewGroup arguments are borrowed and wrapped without transfer; a null
			/// View from Java arrives as null.
			/// </summary>
			static IntPtr n_GetView_ILandroid_view_View_Landroid_view_ViewGroup_ (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1, IntPtr native_p2)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.AdapterWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.AdapterWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Android.Views.View p1 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p1, JniHandleOwnership.DoNotTransfer);
				global::Android.Views.ViewGroup p2 = global::Java.Lang.Object.GetObject<global::Android.Views.ViewGroup> (native_p2, JniHandleOwnership.DoNotTransfer);
				// The View that the C# GetView returns is turned into a new local reference for
				// the Java caller.
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetView (p0, p1, p2));
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for getView.
			/// </summary>
			static IntPtr id_getView_ILandroid_view_View_Landroid_view_ViewGroup_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.AdapterWrapper']/method[@name='getView' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='android.view.View'] and parameter[3][@type='android.view.ViewGroup']]"
			[global::Android.Runtime.Register ("getView", "(ILandroid/view/View;Landroid/view/ViewGroup;)Landroid/view/View;", "GetGetView_ILandroid_view_View_Landroid_view_ViewGroup_Handler")]
			public override unsafe global::Android.Views.View GetView (int p0, global::Android.Views.View p1, global::Android.Views.ViewGroup p2)
			{
				// (ILandroid/view/View;Landroid/view/ViewGroup;)Landroid/view/View; means an int,
				// a View and a ViewGroup in, and a View out.
				if (id_getView_ILandroid_view_View_Landroid_view_ViewGroup_ == IntPtr.Zero)
					id_getView_ILandroid_view_View_Landroid_view_ViewGroup_ = JNIEnv.GetMethodID (class_ref, "getView", "(ILandroid/view/View;Landroid/view/ViewGroup;)Landroid/view/View;");
				// Three JValues in order; the returned local reference is taken over and wrapped
				// as a View.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Views.View> (JNIEnv.CallObjectMethod  (Handle, id_getView_ILandroid_view_View_Landroid_view_ViewGroup_, new JValue (p0), new JValue (p1), new JValue (p2)), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Views.View> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getView", "(ILandroid/view/View;Landroid/view/ViewGroup;)Landroid/view/View;"), new JValue (p0), new JValue (p1), new JValue (p2)), JniHandleOwnership.TransferLocalRef);
			}

		}
		public partial class DragEventArgs : global::System.EventArgs
		{

			/// <summary>
			/// Stores the two ints that reached Drag, unchanged: drag(1, 4) from Java gives P0 = 1
			/// and P1 = 4.
			/// </summary>
			public DragEventArgs (int p0, int p1)
			{
				this.p0 = p0;
				this.p1 = p1;
			}

			/// <summary>
			/// Set only in the constructor; P0 exposes it read-only.
			/// </summary>
			int p0;
			public int P0 {
				get { return p0; }
			}

			/// <summary>
			/// The second value, also fixed after construction.
			/// </summary>
			int p1;
			public int P1 {
				get { return p1; }
			}
		}
		
		// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.FloatViewManager']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$FloatViewManager", "", "Com.Selvanor.Android.Dslv.DragSortListView/IFloatViewManagerInvoker")]
		public partial interface IFloatViewManager : IJavaObject, IDisposable {
			
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.FloatViewManager']/method[@name='onCreateFloatView' and count(parameter)=1 and parameter[1][@type='int']]"
			[global::Android.Runtime.Register ("onCreateFloatView", "(I)Landroid/view/View;", "GetOnCreateFloatView_IHandler:Com.Selvanor.Android.Dslv.DragSortListView/IFloatViewManagerInvoker, com.selvanor.android.dslv")]
			global::Android.Views.View OnCreateFloatView (int p0);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.FloatViewManager']/method[@name='onDestroyFloatView' and count(parameter)=1 and parameter[1][@type='android.view.View']]"
			[global::Android.Runtime.Register ("onDestroyFloatView", "(Landroid/view/View;)V", "GetOnDestroyFloatView_Landroid_view_View_Handler:Com.Selvanor.Android.Dslv.DragSortListView/IFloatViewManagerInvoker, com.selvanor.android.dslv")]
			void OnDestroyFloatView (global::Android.Views.View p0);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.FloatViewManager']/method[@name='onDragFloatView' and count(parameter)=3 and parameter[1][@type='android.view.View'] and parameter[2][@type='android.graphics.Point'] and parameter[3][@type='android.graphics.Point']]"
			[global::Android.Runtime.Register ("onDragFloatView", "(Landroid/view/View;Landroid/graphics/Point;Landroid/graphics/Point;)V", "GetOnDragFloatView_Landroid_view_View_Landroid_graphics_Point_Landroid_graphics_Point_Handler:Com.Selvanor.Android.Dslv.DragSortListView/IFloatViewManagerInvoker, com.selvanor.android.dslv")]
			void OnDragFloatView (global::Android.Views.View p0, global::Android.Graphics.Point p1, global::Android.Graphics.Point p2);
		}
		// Metadata.xml XPath class reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.HeightCache']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$HeightCache", DoNotGenerateAcw=true)]
		public partial class HeightCache : global::Java.Lang.Object {
			/// <summary>
			/// HeightCache's own class-handle cache.
			/// </summary>
			internal new static IntPtr java_class_handle;
			/// <summary>
			/// The IDs for add, clear, get and the constructor come from this class.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$HeightCache", ref java_class_handle);
				}
			}

			/// <summary>
			/// Paired with ThresholdType to choose between virtual and nonvirtual calls.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Differs from GetType() for any C# subclass.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (HeightCache); }
			}

			/// <summary>
			/// Wraps a Java HeightCache that already exists.
			/// </summary>
			protected HeightCache (IntPtr javaReference, JniHandleOwnership transfer) : 
					base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Constructor ID for (DragSortListView, int); the outer list view is __self.
			/// </summary>
			static IntPtr id_ctor_Lcom_selvanor_android_dslv_DragSortListView_I;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.HeightCache']/constructor[@name='DragSortListView.HeightCache' and count(parameter)=2 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView'] and parameter[2][@type='int']]"
			[global::Android.Runtime.Register (".ctor", "(Lcom/selvanor/android/dslv/DragSortListView;I)V", "")]
			public HeightCache (global::Com.Selvanor.Android.Dslv.DragSortListView __self, int p1) : 
					base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// An existing Java peer means no new object is made.
				if (Handle != IntPtr.Zero)
					return;

				// A C# subclass builds its signature from the declaring type's JNI name followed
				// by I, and is bound before the Java constructor runs.
				if (GetType () != typeof (HeightCache)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";I)V", new JValue (__self), new JValue (p1)),
							JniHandleOwnership.TransferLocalRef);
					// Same signature and arguments as the allocation.
					JNIEnv.FinishCreateInstance (Handle, "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";I)V", new JValue (__self), new JValue (p1));
					return;
				}

				// Resolved once, with (Lcom/selvanor/android/dslv/DragSortListView;I)V.
				if (id_ctor_Lcom_selvanor_android_dslv_DragSortListView_I == IntPtr.Zero)
					id_ctor_Lcom_selvanor_android_dslv_DragSortListView_I = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/selvanor/android/dslv/DragSortListView;I)V");
				// The local reference from the allocation is handed to the wrapper.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_I, new JValue (__self), new JValue (p1)),
						JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor with the list view and the int.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_I, new JValue (__self), new JValue (p1));
			}


			/// <summary>
			/// Delegate for add.
			/// </summary>
			static Delegate cb_add_II;
#pragma warning disable 0169
			static Delegate GetAdd_IIHandler ()
			{
				if (cb_add_II == null)
					cb_add_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_Add_II);
				return cb_add_II;
			}

			/// <summary>
			/// Both ints from Java reach the C# Add in order.
			/// </summary>
			static void n_Add_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.HeightCache __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.HeightCache> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Add (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for add.
			/// </summary>
			static IntPtr id_add_II;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.HeightCache']/method[@name='add' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
			[global::Android.Runtime.Register ("add", "(II)V", "GetAdd_IIHandler")]
			public virtual unsafe void Add (int p0, int p1)
			{
				// (II)V means two ints and no result.
				if (id_add_II == IntPtr.Zero)
					id_add_II = JNIEnv.GetMethodID (class_ref, "add", "(II)V");
				// Virtual for the exact type, and a nonvirtual base call for a subclass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_add_II, new JValue (p0), new JValue (p1));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "add", "(II)V"), new JValue (p0), new JValue (p1));
			}


			/// <summary>
			/// Delegate for clear.
			/// </summary>
			static Delegate cb_clear;
#pragma warning disable 0169
			static Delegate GetClearHandler ()
			{
				if (cb_clear == null)
					cb_clear = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Clear);
				return cb_clear;
			}

			/// <summary>
			/// A Java clear call on a C# subclass runs the managed Clear.
			/// </summary>
			static void n_Clear (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.HeightCache __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.HeightCache> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Clear ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for clear.
			/// </summary>
			static IntPtr id_clear;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.HeightCache']/method[@name='clear' and count(parameter)=0]"
			[global::Android.Runtime.Register ("clear", "()V", "GetClearHandler")]
			public virtual unsafe void Clear ()
			{
				// ()V means no arguments and no result.
				if (id_clear == IntPtr.Zero)
					id_clear = JNIEnv.GetMethodID (class_ref, "clear", "()V");
				// Same dispatch as add.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_clear);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "clear", "()V"));
			}


			/// <summary>
			/// Delegate for get.
			/// </summary>
			static Delegate cb_get_I;
#pragma warning disable 0169
			static Delegate GetGet_IHandler ()
			{
				if (cb_get_I == null)
					cb_get_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int>) n_Get_I);
				return cb_get_I;
			}

			/// <summary>
			/// The int result of the managed Get goes back to Java.
			/// </summary>
			static int n_Get_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.HeightCache __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.HeightCache> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.Get (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for get.
			/// </summary>
			static IntPtr id_get_I;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.HeightCache']/method[@name='get' and count(parameter)=1 and parameter[1][@type='int']]"
			[global::Android.Runtime.Register ("get", "(I)I", "GetGet_IHandler")]
			public virtual unsafe int Get (int p0)
			{
				if (id_get_I == IntPtr.Zero)
					id_get_I = JNIEnv.GetMethodID (class_ref, "get", "(I)I");
				// Returns the Java int on either branch.
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod  (Handle, id_get_I, new JValue (p0));
				else
					return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "get", "(I)I"), new JValue (p0));
			}

		}
		public partial class DropEventArgs : global::System.EventArgs
		{

			/// <summary>
			/// Keeps both ints from drop in order: drop(0, 3) gives P0 = 0 and P1 = 3.
			/// </summary>
			public DropEventArgs (int p0, int p1)
			{
				this.p0 = p0;
				this.p1 = p1;
			}

			/// <summary>
			/// Assigned only in the constructor.
			/// </summary>
			int p0;
			public int P0 {
				get { return p0; }
			}

			/// <summary>
			/// The second value, fixed after construction.
			/// </summary>
			int p1;
			public int P1 {
				get { return p1; }
			}
		}
		public partial class RemoveEventArgs : global::System.EventArgs
		{

			/// <summary>
			/// Keeps the single int that Java passed to remove: remove(2) gives P0 = 2.
			/// </summary>
			public RemoveEventArgs (int p0)
			{
				this.p0 = p0;
			}

			/// <summary>
			/// Assigned once and read through P0.
			/// </summary>
			int p0;
			public int P0 {
				get { return p0; }
			}
		}
		// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.DropListener']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$DropListener", "", "Com.Selvanor.Android.Dslv.DragSortListView/IDropListenerInvoker")]
		public partial interface IDropListener : IJavaObject, IDisposable {
			
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.DropListener']/method[@name='drop' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
			[global::Android.Runtime.Register ("drop", "(II)V", "GetDrop_IIHandler:Com.Selvanor.Android.Dslv.DragSortListView/IDropListenerInvoker, com.selvanor.android.dslv")]
			void Drop (int p0, int p1);
		}
		

		// Metadata.xml XPath class reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragScroller']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$DragScroller", DoNotGenerateAcw=true)]
		public partial class DragScroller : global::Java.Lang.Object, global::Java.Lang.IRunnable {
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragScroller']/field[@name='DOWN']"
			[global::Android.Runtime.Register ("DOWN")]
			public const int Down = (int) 1;
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragScroller']/field[@name='STOP']"
			[global::Android.Runtime.Register ("STOP")]
			public const int Stop = (int) -1;
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragScroller']/field[@name='UP']"
			[global::Android.Runtime.Register ("UP")]
			public const int Up = (int) 0;
			/// <summary>
			/// DragScroller's own class-handle cache.
			/// </summary>
			internal new static IntPtr java_class_handle;
			/// <summary>
			/// DragScroller's IDs resolve here; the class also implements IRunnable through Run.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$DragScroller", ref java_class_handle);
				}
			}

			/// <summary>
			/// Chooses the call path together with ThresholdType.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// A C# subclass differs from this type, so it takes the nonvirtual branch.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (DragScroller); }
			}

			/// <summary>
			/// Wraps an existing Java DragScroller.
			/// </summary>
			protected DragScroller (IntPtr javaReference, JniHandleOwnership transfer) : 
					base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Constructor ID for (DragSortListView); only the outer list view is passed.
			/// </summary>
			static IntPtr id_ctor_Lcom_selvanor_android_dslv_DragSortListView_;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragScroller']/constructor[@name='DragSortListView.DragScroller' and count(parameter)=1 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView']]"
			[global::Android.Runtime.Register (".ctor", "(Lcom/selvanor/android/dslv/DragSortListView;)V", "")]
			public DragScroller (global::Com.Selvanor.Android.Dslv.DragSortListView __self) : 
					base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Skips creation when a Java peer is already attached.
				if (Handle != IntPtr.Zero)
					return;

				// A subclass's signature is (L plus the declaring type's JNI name, then ;)V, and
				// the object is bound before the Java constructor runs.
				if (GetType () != typeof (DragScroller)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";)V", new JValue (__self)),
							JniHandleOwnership.TransferLocalRef);
					// Same signature and argument as the allocation.
					JNIEnv.FinishCreateInstance (Handle, "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";)V", new JValue (__self));
					return;
				}

				// Resolved once, with (Lcom/selvanor/android/dslv/DragSortListView;)V.
				if (id_ctor_Lcom_selvanor_android_dslv_DragSortListView_ == IntPtr.Zero)
					id_ctor_Lcom_selvanor_android_dslv_DragSortListView_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/selvanor/android/dslv/DragSortListView;)V");
				// The allocation's local reference passes to the wrapper.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_, new JValue (__self)),
						JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor with the list view.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_, new JValue (__self));
			}


			/// <summary>
			/// Delegate for isScrolling.
			/// </summary>
			static Delegate cb_isScrolling;
#pragma warning disable 0169
			static Delegate GetIsScrollingHandler ()
			{
				if (cb_isScrolling == null)
					cb_isScrolling = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsScrolling);
				return cb_isScrolling;
			}

			/// <summary>
			/// Returns the managed IsScrolling value to Java.
			/// </summary>
			static bool n_IsScrolling (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.DragScroller __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.DragScroller> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.IsScrolling;
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for isScrolling.
			/// </summary>
			static IntPtr id_isScrolling;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragScroller']/method[@name='isScrolling' and count(parameter)=0]"
			public virtual unsafe bool IsScrolling {
				// ()Z means a boolean result; the property is read-only.
				[global::Android.Runtime.Register ("isScrolling", "()Z", "GetIsScrollingHandler")] get {
					if (id_isScrolling == IntPtr.Zero)
						id_isScrolling = JNIEnv.GetMethodID (class_ref, "isScrolling", "()Z");
					// Virtual or nonvirtual, depending on the exact type.
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod  (Handle, id_isScrolling);
					else
						return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isScrolling", "()Z"));
				}
			}


			/// <summary>
			/// Delegate for getScrollDir.
			/// </summary>
			static Delegate cb_getScrollDir;
#pragma warning disable 0169
			static Delegate GetGetScrollDirHandler ()
			{
				if (cb_getScrollDir == null)
					cb_getScrollDir = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetScrollDir);
				return cb_getScrollDir;
			}

			/// <summary>
			/// Returns the managed ScrollDir to Java.
			/// </summary>
			static int n_GetScrollDir (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.DragScroller __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.DragScroller> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.ScrollDir;
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for getScrollDir.
			/// </summary>
			static IntPtr id_getScrollDir;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragScroller']/method[@name='getScrollDir' and count(parameter)=0]"
			public virtual unsafe int ScrollDir {
				[global::Android.Runtime.Register ("getScrollDir", "()I", "GetGetScrollDirHandler")] get {
					if (id_getScrollDir == IntPtr.Zero)
						id_getScrollDir = JNIEnv.GetMethodID (class_ref, "getScrollDir", "()I");
					// Same dispatch as IsScrolling.
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod  (Handle, id_getScrollDir);
					else
						return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getScrollDir", "()I"));
				}
			}


			/// <summary>
			/// Delegate for run.
			/// </summary>
			static Delegate cb_run;
#pragma warning disable 0169
			static Delegate GetRunHandler ()
			{
				if (cb_run == null)
					cb_run = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Run);
				return cb_run;
			}

			/// <summary>
			/// A Java run() call on a C# subclass reaches the managed Run.
			/// </summary>
			static void n_Run (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.DragScroller __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.DragScroller> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Run ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for run.
			/// </summary>
			static IntPtr id_run;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragScroller']/method[@name='run' and count(parameter)=0]"
			[global::Android.Runtime.Register ("run", "()V", "GetRunHandler")]
			public virtual unsafe void Run ()
			{
				// ()V; this method implements IRunnable.Run.
				if (id_run == IntPtr.Zero)
					id_run = JNIEnv.GetMethodID (class_ref, "run", "()V");
				// The exact type calls virtually; a subclass runs the DragScroller body on
				// ThresholdClass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_run);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "run", "()V"));
			}


			/// <summary>
			/// Delegate for startScrolling.
			/// </summary>
			static Delegate cb_startScrolling_I;
#pragma warning disable 0169
			static Delegate GetStartScrolling_IHandler ()
			{
				if (cb_startScrolling_I == null)
					cb_startScrolling_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_StartScrolling_I);
				return cb_startScrolling_I;
			}

			/// <summary>
			/// The int reaches StartScrolling unchanged.
			/// </summary>
			static void n_StartScrolling_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.DragScroller __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.DragScroller> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.StartScrolling (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for startScrolling.
			/// </summary>
			static IntPtr id_startScrolling_I;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragScroller']/method[@name='startScrolling' and count(parameter)=1 and parameter[1][@type='int']]"
			[global::Android.Runtime.Register ("startScrolling", "(I)V", "GetStartScrolling_IHandler")]
			public virtual unsafe void StartScrolling (int p0)
			{
				// (I)V means one int and no result.
				if (id_startScrolling_I == IntPtr.Zero)
					id_startScrolling_I = JNIEnv.GetMethodID (class_ref, "startScrolling", "(I)V");
				// Same two-way dispatch.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_startScrolling_I, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "startScrolling", "(I)V"), new JValue (p0));
			}


			/// <summary>
			/// Delegate for stopScrolling.
			/// </summary>
			static Delegate cb_stopScrolling_Z;
#pragma warning disable 0169
			static Delegate GetStopScrolling_ZHandler ()
			{
				if (cb_stopScrolling_Z == null)
					cb_stopScrolling_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_StopScrolling_Z);
				return cb_stopScrolling_Z;
			}

			/// <summary>
			/// The boolean reaches StopScrolling unchanged.
			/// </summary>
			static void n_StopScrolling_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.DragScroller __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.DragScroller> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.StopScrolling (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for stopScrolling.
			/// </summary>
			static IntPtr id_stopScrolling_Z;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragScroller']/method[@name='stopScrolling' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[global::Android.Runtime.Register ("stopScrolling", "(Z)V", "GetStopScrolling_ZHandler")]
			public virtual unsafe void StopScrolling (bool p0)
			{
				// (Z)V means one boolean and no result.
				if (id_stopScrolling_Z == IntPtr.Zero)
					id_stopScrolling_Z = JNIEnv.GetMethodID (class_ref, "stopScrolling", "(Z)V");
				// Same dispatch as StartScrolling.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_stopScrolling_Z, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "stopScrolling", "(Z)V"), new JValue (p0));
			}

		}
		
		// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.RemoveListener']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$RemoveListener", "", "Com.Selvanor.Android.Dslv.DragSortListView/IRemoveListenerInvoker")]
		public partial interface IRemoveListener : IJavaObject, IDisposable {
			
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.RemoveListener']/method[@name='remove' and count(parameter)=1 and parameter[1][@type='int']]"
			[global::Android.Runtime.Register ("remove", "(I)V", "GetRemove_IHandler:Com.Selvanor.Android.Dslv.DragSortListView/IRemoveListenerInvoker, com.selvanor.android.dslv")]
			void Remove (int p0);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragSortTracker']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$DragSortTracker", DoNotGenerateAcw=true)]
		public partial class DragSortTracker : global::Java.Lang.Object {
			/// <summary>
			/// DragSortTracker's own class-handle cache.
			/// </summary>
			internal new static IntPtr java_class_handle;
			/// <summary>
			/// IDs for appendState, flush, startTracking, stopTracking and the constructor resolve
			/// here.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$DragSortTracker", ref java_class_handle);
				}
			}

			/// <summary>
			/// Used for nonvirtual calls when the runtime type is a C# subclass.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Compared with GetType() in each tracker wrapper.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (DragSortTracker); }
			}

			/// <summary>
			/// Wraps an existing Java DragSortTracker.
			/// </summary>
			protected DragSortTracker (IntPtr javaReference, JniHandleOwnership transfer) : 
					base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Constructor ID for (DragSortListView).
			/// </summary>
			static IntPtr id_ctor_Lcom_selvanor_android_dslv_DragSortListView_;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragSortTracker']/constructor[@name='DragSortListView.DragSortTracker' and count(parameter)=1 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView']]"
			[global::Android.Runtime.Register (".ctor", "(Lcom/selvanor/android/dslv/DragSortListView;)V", "")]
			public DragSortTracker (global::Com.Selvanor.Android.Dslv.DragSortListView __self) : 
					base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// An attached Java peer means nothing new is created.
				if (Handle != IntPtr.Zero)
					return;

				// A C# subclass builds (L plus the declaring type's JNI name, then ;)V and is
				// bound before the Java constructor runs.
				if (GetType () != typeof (DragSortTracker)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";)V", new JValue (__self)),
							JniHandleOwnership.TransferLocalRef);
					// Same signature and argument as the allocation.
					JNIEnv.FinishCreateInstance (Handle, "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";)V", new JValue (__self));
					return;
				}

				// Resolved once, with (Lcom/selvanor/android/dslv/DragSortListView;)V.
				if (id_ctor_Lcom_selvanor_android_dslv_DragSortListView_ == IntPtr.Zero)
					id_ctor_Lcom_selvanor_android_dslv_DragSortListView_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/selvanor/android/dslv/DragSortListView;)V");
				// Allocation, with the local reference handed to the wrapper.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_, new JValue (__self)),
						JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor on the allocated object.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_, new JValue (__self));
			}


			/// <summary>
			/// Delegate for appendState.
			/// </summary>
			static Delegate cb_appendState;
#pragma warning disable 0169
			static Delegate GetAppendStateHandler ()
			{
				if (cb_appendState == null)
					cb_appendState = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_AppendState);
				return cb_appendState;
			}

			/// <summary>
			/// A Java appendState call on a C# subclass reaches the managed AppendState.
			/// </summary>
			static void n_AppendState (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.DragSortTracker __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.DragSortTracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.AppendState ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for appendState.
			/// </summary>
			static IntPtr id_appendState;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragSortTracker']/method[@name='appendState' and count(parameter)=0]"
			[global::Android.Runtime.Register ("appendState", "()V", "GetAppendStateHandler")]
			public virtual unsafe void AppendState ()
			{
				// ()V means no arguments and no result.
				if (id_appendState == IntPtr.Zero)
					id_appendState = JNIEnv.GetMethodID (class_ref, "appendState", "()V");
				// Virtual for the exact type, and nonvirtual on ThresholdClass for a subclass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_appendState);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "appendState", "()V"));
			}


			/// <summary>
			/// Delegate for flush.
			/// </summary>
			static Delegate cb_flush;
#pragma warning disable 0169
			static Delegate GetFlushHandler ()
			{
				if (cb_flush == null)
					cb_flush = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Flush);
				return cb_flush;
			}

			/// <summary>
			/// Routes Java flush to the managed Flush.
			/// </summary>
			static void n_Flush (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.DragSortTracker __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.DragSortTracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Flush ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for flush.
			/// </summary>
			static IntPtr id_flush;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragSortTracker']/method[@name='flush' and count(parameter)=0]"
			[global::Android.Runtime.Register ("flush", "()V", "GetFlushHandler")]
			public virtual unsafe void Flush ()
			{
				// ()V, looked up on the first call.
				if (id_flush == IntPtr.Zero)
					id_flush = JNIEnv.GetMethodID (class_ref, "flush", "()V");
				// Same dispatch as AppendState.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_flush);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "flush", "()V"));
			}


			/// <summary>
			/// Delegate for startTracking.
			/// </summary>
			static Delegate cb_startTracking;
#pragma warning disable 0169
			static Delegate GetStartTrackingHandler ()
			{
				if (cb_startTracking == null)
					cb_startTracking = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StartTracking);
				return cb_startTracking;
			}

			/// <summary>
			/// Routes Java startTracking to the managed StartTracking.
			/// </summary>
			static void n_StartTracking (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.DragSortTracker __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.DragSortTracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.StartTracking ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for startTracking.
			/// </summary>
			static IntPtr id_startTracking;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragSortTracker']/method[@name='startTracking' and count(parameter)=0]"
			[global::Android.Runtime.Register ("startTracking", "()V", "GetStartTrackingHandler")]
			public virtual unsafe void StartTracking ()
			{
				// ()V, resolved once.
				if (id_startTracking == IntPtr.Zero)
					id_startTracking = JNIEnv.GetMethodID (class_ref, "startTracking", "()V");
				// Same two-branch dispatch.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_startTracking);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "startTracking", "()V"));
			}


			/// <summary>
			/// Delegate for stopTracking.
			/// </summary>
			static Delegate cb_stopTracking;
#pragma warning disable 0169
			static Delegate GetStopTrackingHandler ()
			{
				if (cb_stopTracking == null)
					cb_stopTracking = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StopTracking);
				return cb_stopTracking;
			}

			/// <summary>
			/// Routes Java stopTracking to the managed StopTracking.
			/// </summary>
			static void n_StopTracking (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.DragSortTracker __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.DragSortTracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.StopTracking ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for stopTracking.
			/// </summary>
			static IntPtr id_stopTracking;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DragSortTracker']/method[@name='stopTracking' and count(parameter)=0]"
			[global::Android.Runtime.Register ("stopTracking", "()V", "GetStopTrackingHandler")]
			public virtual unsafe void StopTracking ()
			{
				// ()V, resolved on first use.
				if (id_stopTracking == IntPtr.Zero)
					id_stopTracking = JNIEnv.GetMethodID (class_ref, "stopTracking", "()V");
				// Same two-branch dispatch.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_stopTracking);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "stopTracking", "()V"));
			}

		}
		// Metadata.xml XPath class reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DropAnimator']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$DropAnimator", DoNotGenerateAcw=true)]
		public partial class DropAnimator : global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator {
			/// <summary>
			/// DropAnimator's class-handle cache, separate from SmoothAnimator's.
			/// </summary>
			internal new static IntPtr java_class_handle;
			/// <summary>
			/// Declared new so that DropAnimator's constructor and overrides resolve their IDs on
			/// DropAnimator rather than on SmoothAnimator.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$DropAnimator", ref java_class_handle);
				}
			}

			/// <summary>
			/// Returns DropAnimator's class, so a C# subclass's nonvirtual calls run DropAnimator's
			/// Java bodies.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Overrides SmoothAnimator's ThresholdType, so for a plain DropAnimator the inherited
			/// wrappers such as Start and Cancel see GetType() equal to it and stay virtual.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (DropAnimator); }
			}

			/// <summary>
			/// Wraps an existing Java DropAnimator through SmoothAnimator's handle constructor.
			/// </summary>
			protected DropAnimator (IntPtr javaReference, JniHandleOwnership transfer) : 
					base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Constructor ID for (DragSortListView, float, int).
			/// </summary>
			static IntPtr id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DropAnimator']/constructor[@name='DragSortListView.DropAnimator' and count(parameter)=3 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView'] and parameter[2][@type='float'] and parameter[3][@type='int']]"
			[global::Android.Runtime.Register (".ctor", "(Lcom/selvanor/android/dslv/DragSortListView;FI)V", "")]
			public DropAnimator (global::Com.Selvanor.Android.Dslv.DragSortListView __self, float p1, int p2) : 
					base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// The chained SmoothAnimator constructor takes IntPtr.Zero and creates no Java
				// object, so creation happens here unless a peer is already attached.
				if (Handle != IntPtr.Zero)
					return;

				// A C# subclass uses the signature (L plus the declaring type's JNI name, then
				// ;FI)V, bound before the Java constructor runs.
				if (GetType () != typeof (DropAnimator)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";FI)V", new JValue (__self), new JValue (p1), new JValue (p2)),
							JniHandleOwnership.TransferLocalRef);
					// Same signature and three arguments as the allocation.
					JNIEnv.FinishCreateInstance (Handle, "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";FI)V", new JValue (__self), new JValue (p1), new JValue (p2));
					return;
				}

				// Resolved once on DropAnimator's class, with
				// (Lcom/selvanor/android/dslv/DragSortListView;FI)V: the list view, a float and an
				// int.
				if (id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI == IntPtr.Zero)
					id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/selvanor/android/dslv/DragSortListView;FI)V");
				// Allocation, with the local reference handed to the wrapper.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI, new JValue (__self), new JValue (p1), new JValue (p2)),
						JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor with the list view, the float and the int.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI, new JValue (__self), new JValue (p1), new JValue (p2));
			}


			/// <summary>
			/// DropAnimator's own delegate for onStart; it hides SmoothAnimator's cb_onStart.
			/// </summary>
			static Delegate cb_onStart;
#pragma warning disable 0169
			static Delegate GetOnStartHandler ()
			{
				if (cb_onStart == null)
					cb_onStart = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnStart);
				return cb_onStart;
			}

			/// <summary>
			/// Gets the managed peer typed as DropAnimator and calls the virtual OnStart.
			/// </summary>
			static void n_OnStart (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.DropAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.DropAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnStart ();
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for onStart looked up on DropAnimator's class, separate from SmoothAnimator's
			/// id_onStart.
			/// </summary>
			static IntPtr id_onStart;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DropAnimator']/method[@name='onStart' and count(parameter)=0]"
			[global::Android.Runtime.Register ("onStart", "()V", "GetOnStartHandler")]
			public override unsafe void OnStart ()
			{
				// Overrides SmoothAnimator.OnStart; ()V.
				if (id_onStart == IntPtr.Zero)
					id_onStart = JNIEnv.GetMethodID (class_ref, "onStart", "()V");
				// A plain DropAnimator calls virtually; a subclass runs DropAnimator's Java
				// onStart nonvirtually.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onStart);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onStart", "()V"));
			}


			/// <summary>
			/// DropAnimator's own delegate for onStop.
			/// </summary>
			static Delegate cb_onStop;
#pragma warning disable 0169
			static Delegate GetOnStopHandler ()
			{
				if (cb_onStop == null)
					cb_onStop = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnStop);
				return cb_onStop;
			}

			/// <summary>
			/// Routes Java onStop to the managed OnStop of the DropAnimator peer.
			/// </summary>
			static void n_OnStop (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.DropAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.DropAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnStop ();
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for onStop on DropAnimator's class.
			/// </summary>
			static IntPtr id_onStop;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DropAnimator']/method[@name='onStop' and count(parameter)=0]"
			[global::Android.Runtime.Register ("onStop", "()V", "GetOnStopHandler")]
			public override unsafe void OnStop ()
			{
				// Overrides SmoothAnimator.OnStop; ()V.
				if (id_onStop == IntPtr.Zero)
					id_onStop = JNIEnv.GetMethodID (class_ref, "onStop", "()V");
				// Same dispatch as OnStart.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onStop);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onStop", "()V"));
			}


			/// <summary>
			/// DropAnimator's own delegate for onUpdate.
			/// </summary>
			static Delegate cb_onUpdate_FF;
#pragma warning disable 0169
			static Delegate GetOnUpdate_FFHandler ()
			{
				if (cb_onUpdate_FF == null)
					cb_onUpdate_FF = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float, float>) n_OnUpdate_FF);
				return cb_onUpdate_FF;
			}

			/// <summary>
			/// Both floats from Java reach OnUpdate in order.
			/// </summary>
			static void n_OnUpdate_FF (IntPtr jnienv, IntPtr native__this, float p0, float p1)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.DropAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.DropAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnUpdate (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for onUpdate on DropAnimator's class.
			/// </summary>
			static IntPtr id_onUpdate_FF;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.DropAnimator']/method[@name='onUpdate' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
			[global::Android.Runtime.Register ("onUpdate", "(FF)V", "GetOnUpdate_FFHandler")]
			public override unsafe void OnUpdate (float p0, float p1)
			{
				// Overrides SmoothAnimator.OnUpdate; (FF)V means two floats and no result.
				if (id_onUpdate_FF == IntPtr.Zero)
					id_onUpdate_FF = JNIEnv.GetMethodID (class_ref, "onUpdate", "(FF)V");
				// Two JValues in order; the branch depends on the exact type.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onUpdate_FF, new JValue (p0), new JValue (p1));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onUpdate", "(FF)V"), new JValue (p0), new JValue (p1));
			}

		}
		// Metadata.xml XPath class reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.LiftAnimator']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$LiftAnimator", DoNotGenerateAcw=true)]
		public partial class LiftAnimator : global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator {
			/// <summary>
			/// LiftAnimator's class-handle cache.
			/// </summary>
			internal new static IntPtr java_class_handle;
			/// <summary>
			/// Hides SmoothAnimator's class_ref. LiftAnimator overrides only OnStart and OnUpdate,
			/// so OnStop on a LiftAnimator uses SmoothAnimator's wrapper and its ID.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$LiftAnimator", ref java_class_handle);
				}
			}

			/// <summary>
			/// LiftAnimator's class for the nonvirtual branch.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// For a plain LiftAnimator this equals GetType(), so inherited SmoothAnimator wrappers
			/// call virtually.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (LiftAnimator); }
			}

			/// <summary>
			/// Wraps an existing Java LiftAnimator.
			/// </summary>
			protected LiftAnimator (IntPtr javaReference, JniHandleOwnership transfer) : 
					base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Constructor ID for (DragSortListView, float, int) on LiftAnimator's class.
			/// </summary>
			static IntPtr id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.LiftAnimator']/constructor[@name='DragSortListView.LiftAnimator' and count(parameter)=3 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView'] and parameter[2][@type='float'] and parameter[3][@type='int']]"
			[global::Android.Runtime.Register (".ctor", "(Lcom/selvanor/android/dslv/DragSortListView;FI)V", "")]
			public LiftAnimator (global::Com.Selvanor.Android.Dslv.DragSortListView __self, float p1, int p2) : 
					base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// The chained handle constructor creates nothing, so creation happens here unless
				// a peer exists.
				if (Handle != IntPtr.Zero)
					return;

				// A subclass builds its (L plus the declaring type's JNI name, then ;FI)V
				// signature and is bound before construction.
				if (GetType () != typeof (LiftAnimator)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";FI)V", new JValue (__self), new JValue (p1), new JValue (p2)),
							JniHandleOwnership.TransferLocalRef);
					// Same signature and arguments as the allocation.
					JNIEnv.FinishCreateInstance (Handle, "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";FI)V", new JValue (__self), new JValue (p1), new JValue (p2));
					return;
				}

				// Resolved once on LiftAnimator's class.
				if (id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI == IntPtr.Zero)
					id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/selvanor/android/dslv/DragSortListView;FI)V");
				// Allocation, with the local reference handed over.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI, new JValue (__self), new JValue (p1), new JValue (p2)),
						JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor on the allocated object.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI, new JValue (__self), new JValue (p1), new JValue (p2));
			}


			/// <summary>
			/// LiftAnimator's own delegate for onStart.
			/// </summary>
			static Delegate cb_onStart;
#pragma warning disable 0169
			static Delegate GetOnStartHandler ()
			{
				if (cb_onStart == null)
					cb_onStart = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnStart);
				return cb_onStart;
			}

			/// <summary>
			/// Routes Java onStart to the LiftAnimator peer's OnStart.
			/// </summary>
			static void n_OnStart (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.LiftAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.LiftAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnStart ();
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for onStart on LiftAnimator's class.
			/// </summary>
			static IntPtr id_onStart;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.LiftAnimator']/method[@name='onStart' and count(parameter)=0]"
			[global::Android.Runtime.Register ("onStart", "()V", "GetOnStartHandler")]
			public override unsafe void OnStart ()
			{
				// Overrides SmoothAnimator.OnStart; ()V.
				if (id_onStart == IntPtr.Zero)
					id_onStart = JNIEnv.GetMethodID (class_ref, "onStart", "()V");
				// Virtual for a plain LiftAnimator, and nonvirtual on LiftAnimator's class for a
				// subclass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onStart);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onStart", "()V"));
			}


			/// <summary>
			/// LiftAnimator's own delegate for onUpdate.
			/// </summary>
			static Delegate cb_onUpdate_FF;
#pragma warning disable 0169
			static Delegate GetOnUpdate_FFHandler ()
			{
				if (cb_onUpdate_FF == null)
					cb_onUpdate_FF = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float, float>) n_OnUpdate_FF);
				return cb_onUpdate_FF;
			}

			/// <summary>
			/// Passes both floats in order to OnUpdate.
			/// </summary>
			static void n_OnUpdate_FF (IntPtr jnienv, IntPtr native__this, float p0, float p1)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.LiftAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.LiftAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnUpdate (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for onUpdate on LiftAnimator's class.
			/// </summary>
			static IntPtr id_onUpdate_FF;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.LiftAnimator']/method[@name='onUpdate' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
			[global::Android.Runtime.Register ("onUpdate", "(FF)V", "GetOnUpdate_FFHandler")]
			public override unsafe void OnUpdate (float p0, float p1)
			{
				// (FF)V means two floats and no result.
				if (id_onUpdate_FF == IntPtr.Zero)
					id_onUpdate_FF = JNIEnv.GetMethodID (class_ref, "onUpdate", "(FF)V");
				// Same dispatch as OnStart.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onUpdate_FF, new JValue (p0), new JValue (p1));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onUpdate", "(FF)V"), new JValue (p0), new JValue (p1));
			}

		}
		// Metadata.xml XPath class reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.RemoveAnimator']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$RemoveAnimator", DoNotGenerateAcw=true)]
		public partial class RemoveAnimator : global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator {
			/// <summary>
			/// RemoveAnimator's class-handle cache.
			/// </summary>
			internal new static IntPtr java_class_handle;
			/// <summary>
			/// Hides SmoothAnimator's class_ref so RemoveAnimator's IDs resolve on its own class.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$RemoveAnimator", ref java_class_handle);
				}
			}

			/// <summary>
			/// RemoveAnimator's class for the nonvirtual branch.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Keeps GetType() equal to ThresholdType for a plain RemoveAnimator, so inherited
			/// wrappers call virtually.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (RemoveAnimator); }
			}

			/// <summary>
			/// Wraps an existing Java RemoveAnimator.
			/// </summary>
			protected RemoveAnimator (IntPtr javaReference, JniHandleOwnership transfer) : 
					base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Constructor ID for (DragSortListView, float, int) on RemoveAnimator's class.
			/// </summary>
			static IntPtr id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.RemoveAnimator']/constructor[@name='DragSortListView.RemoveAnimator' and count(parameter)=3 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView'] and parameter[2][@type='float'] and parameter[3][@type='int']]"
			[global::Android.Runtime.Register (".ctor", "(Lcom/selvanor/android/dslv/DragSortListView;FI)V", "")]
			public RemoveAnimator (global::Com.Selvanor.Android.Dslv.DragSortListView __self, float p1, int p2) : 
					base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// No creation when a peer is attached; the chained constructor never creates one.
				if (Handle != IntPtr.Zero)
					return;

				// A subclass builds its signature from the declaring type's JNI name plus FI and
				// is bound first.
				if (GetType () != typeof (RemoveAnimator)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";FI)V", new JValue (__self), new JValue (p1), new JValue (p2)),
							JniHandleOwnership.TransferLocalRef);
					// Same signature and arguments as the allocation.
					JNIEnv.FinishCreateInstance (Handle, "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";FI)V", new JValue (__self), new JValue (p1), new JValue (p2));
					return;
				}

				// Resolved once on RemoveAnimator's class.
				if (id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI == IntPtr.Zero)
					id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/selvanor/android/dslv/DragSortListView;FI)V");
				// Allocation, with the local reference handed over.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI, new JValue (__self), new JValue (p1), new JValue (p2)),
						JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor with all three arguments.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI, new JValue (__self), new JValue (p1), new JValue (p2));
			}


			/// <summary>
			/// RemoveAnimator's own delegate for onStart.
			/// </summary>
			static Delegate cb_onStart;
#pragma warning disable 0169
			static Delegate GetOnStartHandler ()
			{
				if (cb_onStart == null)
					cb_onStart = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnStart);
				return cb_onStart;
			}

			/// <summary>
			/// Routes Java onStart to the RemoveAnimator peer.
			/// </summary>
			static void n_OnStart (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.RemoveAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.RemoveAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnStart ();
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for onStart on RemoveAnimator's class.
			/// </summary>
			static IntPtr id_onStart;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.RemoveAnimator']/method[@name='onStart' and count(parameter)=0]"
			[global::Android.Runtime.Register ("onStart", "()V", "GetOnStartHandler")]
			public override unsafe void OnStart ()
			{
				// Overrides SmoothAnimator.OnStart; ()V.
				if (id_onStart == IntPtr.Zero)
					id_onStart = JNIEnv.GetMethodID (class_ref, "onStart", "()V");
				// Virtual for a plain RemoveAnimator, and nonvirtual for a subclass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onStart);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onStart", "()V"));
			}


			/// <summary>
			/// RemoveAnimator's own delegate for onStop.
			/// </summary>
			static Delegate cb_onStop;
#pragma warning disable 0169
			static Delegate GetOnStopHandler ()
			{
				if (cb_onStop == null)
					cb_onStop = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnStop);
				return cb_onStop;
			}

			/// <summary>
			/// Routes Java onStop to the managed OnStop.
			/// </summary>
			static void n_OnStop (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.RemoveAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.RemoveAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnStop ();
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for onStop on RemoveAnimator's class.
			/// </summary>
			static IntPtr id_onStop;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.RemoveAnimator']/method[@name='onStop' and count(parameter)=0]"
			[global::Android.Runtime.Register ("onStop", "()V", "GetOnStopHandler")]
			public override unsafe void OnStop ()
			{
				// Overrides SmoothAnimator.OnStop; ()V.
				if (id_onStop == IntPtr.Zero)
					id_onStop = JNIEnv.GetMethodID (class_ref, "onStop", "()V");
				// Same dispatch as OnStart.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onStop);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onStop", "()V"));
			}


			/// <summary>
			/// RemoveAnimator's own delegate for onUpdate.
			/// </summary>
			static Delegate cb_onUpdate_FF;
#pragma warning disable 0169
			static Delegate GetOnUpdate_FFHandler ()
			{
				if (cb_onUpdate_FF == null)
					cb_onUpdate_FF = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float, float>) n_OnUpdate_FF);
				return cb_onUpdate_FF;
			}

			/// <summary>
			/// Both floats reach OnUpdate in order.
			/// </summary>
			static void n_OnUpdate_FF (IntPtr jnienv, IntPtr native__this, float p0, float p1)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.RemoveAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.RemoveAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnUpdate (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for onUpdate on RemoveAnimator's class.
			/// </summary>
			static IntPtr id_onUpdate_FF;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.RemoveAnimator']/method[@name='onUpdate' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
			[global::Android.Runtime.Register ("onUpdate", "(FF)V", "GetOnUpdate_FFHandler")]
			public override unsafe void OnUpdate (float p0, float p1)
			{
				// (FF)V means two floats and no result.
				if (id_onUpdate_FF == IntPtr.Zero)
					id_onUpdate_FF = JNIEnv.GetMethodID (class_ref, "onUpdate", "(FF)V");
				// Two JValues in order, with the usual branch.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onUpdate_FF, new JValue (p0), new JValue (p1));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onUpdate", "(FF)V"), new JValue (p0), new JValue (p1));
			}

		}
		// Metadata.xml XPath class reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.SmoothAnimator']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$SmoothAnimator", DoNotGenerateAcw=true)]
		public partial class SmoothAnimator : global::Java.Lang.Object, global::Java.Lang.IRunnable {
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.SmoothAnimator']/field[@name='mStartTime']"
			[global::Android.Runtime.Register ("mStartTime")]
			protected long MStartTime {
				// Reads the Java long field mStartTime on every access; the C# side caches only
				// the field ID, not the value.
				get {
					// The field ID comes from SmoothAnimator's class and also works on
					// DropAnimator, LiftAnimator and RemoveAnimator instances, since they extend
					// it.
					if (mStartTime_jfieldId == IntPtr.Zero)
						mStartTime_jfieldId = JNIEnv.GetFieldID (class_ref, "mStartTime", "J");
					// GetLongField returns the field's current 64-bit value.
					return JNIEnv.GetLongField (Handle, mStartTime_jfieldId);
				}
				// Writes straight into the Java field, so Java code reads the new value at once.
				set {
					// Same lazy lookup as the getter; whichever runs first fills the shared ID.
					if (mStartTime_jfieldId == IntPtr.Zero)
						mStartTime_jfieldId = JNIEnv.GetFieldID (class_ref, "mStartTime", "J");
					// SetField with a long writes the J field.
					JNIEnv.SetField (Handle, mStartTime_jfieldId, value);
				}
			}
			/// <summary>
			/// Static field ID shared by the getter and the setter.
			/// </summary>
			static IntPtr mStartTime_jfieldId;

			/// <summary>
			/// SmoothAnimator's class-handle cache.
			/// </summary>
			internal new static IntPtr java_class_handle;
			/// <summary>
			/// Not hidden here; the three animator subclasses each hide it with their own
			/// class_ref.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortListView$SmoothAnimator", ref java_class_handle);
				}
			}

			/// <summary>
			/// SmoothAnimator's class, used for the nonvirtual branch when a C# subclass of
			/// SmoothAnimator is the runtime type.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// The three animator subclasses override this, so for their instances GetType() still
			/// matches and the wrappers inherited from here call virtually.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (SmoothAnimator); }
			}

			/// <summary>
			/// The handle constructor that DropAnimator, LiftAnimator and RemoveAnimator chain to;
			/// it creates no Java object.
			/// </summary>
			protected SmoothAnimator (IntPtr javaReference, JniHandleOwnership transfer) : 
					base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Constructor ID for (DragSortListView, float, int), the same shape as in the three
			/// animator subclasses.
			/// </summary>
			static IntPtr id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.SmoothAnimator']/constructor[@name='DragSortListView.SmoothAnimator' and count(parameter)=3 and parameter[1][@type='com.selvanor.android.dslv.DragSortListView'] and parameter[2][@type='float'] and parameter[3][@type='int']]"
			[global::Android.Runtime.Register (".ctor", "(Lcom/selvanor/android/dslv/DragSortListView;FI)V", "")]
			public SmoothAnimator (global::Com.Selvanor.Android.Dslv.DragSortListView __self, float p1, int p2) : 
					base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Skip creation when a Java peer is attached.
				if (Handle != IntPtr.Zero)
					return;

				// Any C# type other than SmoothAnimator itself takes this branch, with a built
				// signature. DropAnimator, LiftAnimator and RemoveAnimator never reach it, because
				// their constructors chain to the protected handle constructor.
				if (GetType () != typeof (SmoothAnimator)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";FI)V", new JValue (__self), new JValue (p1), new JValue (p2)),
							JniHandleOwnership.TransferLocalRef);
					// Same signature and arguments as the allocation.
					JNIEnv.FinishCreateInstance (Handle, "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";FI)V", new JValue (__self), new JValue (p1), new JValue (p2));
					return;
				}

				// Resolved once on SmoothAnimator's class.
				if (id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI == IntPtr.Zero)
					id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/selvanor/android/dslv/DragSortListView;FI)V");
				// Allocation, with the local reference handed to the wrapper.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI, new JValue (__self), new JValue (p1), new JValue (p2)),
						JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor with the list view, the float and the int.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_FI, new JValue (__self), new JValue (p1), new JValue (p2));
			}


			/// <summary>
			/// Delegate for cancel.
			/// </summary>
			static Delegate cb_cancel;
#pragma warning disable 0169
			static Delegate GetCancelHandler ()
			{
				if (cb_cancel == null)
					cb_cancel = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Cancel);
				return cb_cancel;
			}

			/// <summary>
			/// Routes Java cancel to the managed Cancel.
			/// </summary>
			static void n_Cancel (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Cancel ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Static ID for cancel, resolved on SmoothAnimator's class.
			/// </summary>
			static IntPtr id_cancel;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.SmoothAnimator']/method[@name='cancel' and count(parameter)=0]"
			[global::Android.Runtime.Register ("cancel", "()V", "GetCancelHandler")]
			public virtual unsafe void Cancel ()
			{
				// ()V. The three animator subclasses inherit this wrapper unchanged.
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
				// For a DropAnimator instance ThresholdType is DropAnimator, so GetType() matches
				// and the call stays virtual, reaching any Java override.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_cancel);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "cancel", "()V"));
			}


			/// <summary>
			/// SmoothAnimator's delegate for onStart; each animator subclass keeps its own.
			/// </summary>
			static Delegate cb_onStart;
#pragma warning disable 0169
			static Delegate GetOnStartHandler ()
			{
				if (cb_onStart == null)
					cb_onStart = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnStart);
				return cb_onStart;
			}

			/// <summary>
			/// Routes Java onStart to the managed OnStart of a SmoothAnimator peer.
			/// </summary>
			static void n_OnStart (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnStart ();
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for onStart on SmoothAnimator's class.
			/// </summary>
			static IntPtr id_onStart;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.SmoothAnimator']/method[@name='onStart' and count(parameter)=0]"
			[global::Android.Runtime.Register ("onStart", "()V", "GetOnStartHandler")]
			public virtual unsafe void OnStart ()
			{
				// Virtual in C#, and overridden by all three animator subclasses.
				if (id_onStart == IntPtr.Zero)
					id_onStart = JNIEnv.GetMethodID (class_ref, "onStart", "()V");
				// Virtual for the exact type, and nonvirtual on SmoothAnimator's class for a
				// direct C# subclass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onStart);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onStart", "()V"));
			}


			/// <summary>
			/// SmoothAnimator's delegate for onStop.
			/// </summary>
			static Delegate cb_onStop;
#pragma warning disable 0169
			static Delegate GetOnStopHandler ()
			{
				if (cb_onStop == null)
					cb_onStop = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnStop);
				return cb_onStop;
			}

			/// <summary>
			/// Routes Java onStop to the managed OnStop.
			/// </summary>
			static void n_OnStop (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnStop ();
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for onStop on SmoothAnimator's class; LiftAnimator's OnStop uses this one, since
			/// it has no override.
			/// </summary>
			static IntPtr id_onStop;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.SmoothAnimator']/method[@name='onStop' and count(parameter)=0]"
			[global::Android.Runtime.Register ("onStop", "()V", "GetOnStopHandler")]
			public virtual unsafe void OnStop ()
			{
				// ()V, with no arguments and no result.
				if (id_onStop == IntPtr.Zero)
					id_onStop = JNIEnv.GetMethodID (class_ref, "onStop", "()V");
				// For a plain LiftAnimator, GetType() equals the overridden ThresholdType, so this
				// call is virtual.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onStop);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onStop", "()V"));
			}


			/// <summary>
			/// SmoothAnimator's delegate for onUpdate.
			/// </summary>
			static Delegate cb_onUpdate_FF;
#pragma warning disable 0169
			static Delegate GetOnUpdate_FFHandler ()
			{
				if (cb_onUpdate_FF == null)
					cb_onUpdate_FF = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float, float>) n_OnUpdate_FF);
				return cb_onUpdate_FF;
			}

			/// <summary>
			/// Both floats from Java reach OnUpdate in order.
			/// </summary>
			static void n_OnUpdate_FF (IntPtr jnienv, IntPtr native__this, float p0, float p1)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnUpdate (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for onUpdate on SmoothAnimator's class.
			/// </summary>
			static IntPtr id_onUpdate_FF;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.SmoothAnimator']/method[@name='onUpdate' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
			[global::Android.Runtime.Register ("onUpdate", "(FF)V", "GetOnUpdate_FFHandler")]
			public virtual unsafe void OnUpdate (float p0, float p1)
			{
				// (FF)V means two floats and no result.
				if (id_onUpdate_FF == IntPtr.Zero)
					id_onUpdate_FF = JNIEnv.GetMethodID (class_ref, "onUpdate", "(FF)V");
				// Two JValues in order, with the usual branch.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onUpdate_FF, new JValue (p0), new JValue (p1));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onUpdate", "(FF)V"), new JValue (p0), new JValue (p1));
			}


			/// <summary>
			/// Delegate for run.
			/// </summary>
			static Delegate cb_run;
#pragma warning disable 0169
			static Delegate GetRunHandler ()
			{
				if (cb_run == null)
					cb_run = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Run);
				return cb_run;
			}

			/// <summary>
			/// Routes Java run() to the managed Run.
			/// </summary>
			static void n_Run (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Run ();
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for run, resolved on SmoothAnimator's class.
			/// </summary>
			static IntPtr id_run;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.SmoothAnimator']/method[@name='run' and count(parameter)=0]"
			[global::Android.Runtime.Register ("run", "()V", "GetRunHandler")]
			public virtual unsafe void Run ()
			{
				// ()V; implements IRunnable.Run, and none of the three animator subclasses
				// overrides it.
				if (id_run == IntPtr.Zero)
					id_run = JNIEnv.GetMethodID (class_ref, "run", "()V");
				// Virtual or nonvirtual by the usual rule.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_run);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "run", "()V"));
			}


			/// <summary>
			/// Delegate for start.
			/// </summary>
			static Delegate cb_start;
#pragma warning disable 0169
			static Delegate GetStartHandler ()
			{
				if (cb_start == null)
					cb_start = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Start);
				return cb_start;
			}

			/// <summary>
			/// Routes Java start() to the managed Start.
			/// </summary>
			static void n_Start (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Start ();
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for start, on SmoothAnimator's class.
			/// </summary>
			static IntPtr id_start;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.SmoothAnimator']/method[@name='start' and count(parameter)=0]"
			[global::Android.Runtime.Register ("start", "()V", "GetStartHandler")]
			public virtual unsafe void Start ()
			{
				// ()V, resolved once.
				if (id_start == IntPtr.Zero)
					id_start = JNIEnv.GetMethodID (class_ref, "start", "()V");
				// Trace for a RemoveAnimator: GetType() is RemoveAnimator and its ThresholdType
				// override also returns RemoveAnimator, so CallVoidMethod dispatches virtually
				// with the ID from SmoothAnimator's class.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_start);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "start", "()V"));
			}


			/// <summary>
			/// Delegate for transform.
			/// </summary>
			static Delegate cb_transform_F;
#pragma warning disable 0169
			static Delegate GetTransform_FHandler ()
			{
				if (cb_transform_F == null)
					cb_transform_F = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float, float>) n_Transform_F);
				return cb_transform_F;
			}

			/// <summary>
			/// The float result of the managed Transform is returned to Java unchanged.
			/// </summary>
			static float n_Transform_F (IntPtr jnienv, IntPtr native__this, float p0)
			{
				global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator __this = global::Java.Lang.Object.GetObject<global::Com.Selvanor.Android.Dslv.DragSortListView.SmoothAnimator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.Transform (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// ID for transform, on SmoothAnimator's class.
			/// </summary>
			static IntPtr id_transform_F;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortListView.SmoothAnimator']/method[@name='transform' and count(parameter)=1 and parameter[1][@type='float']]"
			[global::Android.Runtime.Register ("transform", "(F)F", "GetTransform_FHandler")]
			public virtual unsafe float Transform (float p0)
			{
				// (F)F means a float in and a float out.
				if (id_transform_F == IntPtr.Zero)
					id_transform_F = JNIEnv.GetMethodID (class_ref, "transform", "(F)F");
				// Returns the Java float on either branch.
				if (GetType () == ThresholdType)
					return JNIEnv.CallFloatMethod  (Handle, id_transform_F, new JValue (p0));
				else
					return JNIEnv.CallNonvirtualFloatMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "transform", "(F)F"), new JValue (p0));
			}

		}
	}
}
