/*
 * Exposes the Java DragSortController of the drag-sort list library to C# through JNI. Each setter
 * and method sends its argument to the Java method of the same name and signature, on the handle
 * the constructor creates or wraps. When the runtime type is a C# subclass, calls go non-virtually
 * to this class's Java method, so the Java implementation of this class runs instead of the
 * subclass's override.
 */
using System;
using Android.Runtime;

namespace Com.Selvanor.Android.Dslv {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.selvanor.android.dslv']/class[@name='DragSortController']"
	[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortController", DoNotGenerateAcw=true)]
	public class DragSortController : global::Com.Selvanor.Android.Dslv.SimpleFloatViewManager, global::Android.Views.View.IOnTouchListener {

		/// <summary>
		/// These codes mirror Java constants with the registered names. The first three and the
		/// last two are separate sets, each numbered from 0, so OnDown and ClickRemove are both 0.
		/// </summary>
		[Register ("ON_DOWN")]
		public const int OnDown = 0;
		[Register ("ON_DRAG")]
		public const int OnDrag = 1;
		[Register ("ON_LONG_PRESS")]
		public const int OnLongPress = 2;
		[Register ("CLICK_REMOVE")]
		public const int ClickRemove = 0;
		[Register ("FLING_REMOVE")]
		public const int FlingRemove = 1;

		/// <summary>
		/// This is the cached JNI class reference. FindClass fills it on first use and returns the
		/// cached value after that.
		/// </summary>
		internal new static IntPtr java_class_handle;
		internal new static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/selvanor/android/dslv/DragSortController", ref java_class_handle);
			}
		}

		/// <summary>
		/// Used by CallVoid and OnTouch: the call is virtual when the runtime type equals
		/// ThresholdType, and non-virtual on ThresholdClass otherwise.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (DragSortController); }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer tells whether this wrapper takes over the JNI
		/// reference.
		/// </summary>
		protected DragSortController (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Lcom_selvanor_android_dslv_DragSortListView_;
		[Register (".ctor", "(Lcom/selvanor/android/dslv/DragSortListView;)V", "")]
		public DragSortController (global::Com.Selvanor.Android.Dslv.DragSortListView p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means this object is already bound to a Java instance, so no
			// second one is created.
			if (Handle != IntPtr.Zero)
				return;

			// A C# subclass gets a Java instance of its own registered type, taken from GetType(),
			// rather than one of this class.
			if (GetType () != typeof (DragSortController)) {
				SetHandle (JNIEnv.StartCreateInstance (GetType (), "(Lcom/selvanor/android/dslv/DragSortListView;)V", new JValue (p0)), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lcom/selvanor/android/dslv/DragSortListView;)V", new JValue (p0));
				return;
			}

			// The constructor's method ID is looked up once and kept in the static field for later
			// instances.
			if (id_ctor_Lcom_selvanor_android_dslv_DragSortListView_ == IntPtr.Zero)
				id_ctor_Lcom_selvanor_android_dslv_DragSortListView_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/selvanor/android/dslv/DragSortListView;)V");
			// StartCreateInstance allocates the Java object and hands its local reference to
			// SetHandle. FinishCreateInstance then runs the Java constructor with the list view.
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_selvanor_android_dslv_DragSortListView_, new JValue (p0));
		}

		/// <summary>
		/// Shared path of the setters. The method ID is looked up by name and signature on each
		/// call and is not cached.
		/// </summary>
		void CallVoid (string name, string signature, params JValue[] args)
		{
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, JNIEnv.GetMethodID (class_ref, name, signature), args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, name, signature), args);
		}

		/// <summary>
		/// Write-only: no getter is bound, so the mode cannot be read back from C#.
		/// </summary>
		public virtual int DragInitMode {
			[Register ("setDragInitMode", "(I)V", "GetSetDragInitMode_IHandler")] set { CallVoid ("setDragInitMode", "(I)V", new JValue (value)); }
		}

		public virtual bool RemoveEnabled {
			[Register ("setRemoveEnabled", "(Z)V", "GetSetRemoveEnabled_ZHandler")] set { CallVoid ("setRemoveEnabled", "(Z)V", new JValue (value)); }
		}

		public virtual int RemoveMode {
			[Register ("setRemoveMode", "(I)V", "GetSetRemoveMode_IHandler")] set { CallVoid ("setRemoveMode", "(I)V", new JValue (value)); }
		}

		public virtual bool SortEnabled {
			[Register ("setSortEnabled", "(Z)V", "GetSetSortEnabled_ZHandler")] set { CallVoid ("setSortEnabled", "(Z)V", new JValue (value)); }
		}

		[Register ("setDragHandleId", "(I)V", "GetSetDragHandleId_IHandler")]
		public virtual void SetDragHandleId (int p0)
		{
			CallVoid ("setDragHandleId", "(I)V", new JValue (p0));
		}

		[Register ("onTouch", "(Landroid/view/View;Landroid/view/MotionEvent;)Z", "GetOnTouch_Landroid_view_View_Landroid_view_MotionEvent_Handler")]
		public virtual bool OnTouch (global::Android.Views.View p0, global::Android.Views.MotionEvent p1)
		{
			// Uses the same dispatch rule as CallVoid, but returns the Java boolean that tells
			// Android whether the touch was consumed.
			const string signature = "(Landroid/view/View;Landroid/view/MotionEvent;)Z";
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod (Handle, JNIEnv.GetMethodID (class_ref, "onTouch", signature), new JValue (p0), new JValue (p1));
			return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onTouch", signature), new JValue (p0), new JValue (p1));
		}
	}
}
