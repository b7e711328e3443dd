using System;
using Android.Runtime;

namespace Com.Selvanor.Android.Dslv {

	public partial class DragSortListView {

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvanor.android.dslv']/interface[@name='DragSortListView.DragSortListener']"
		[global::Android.Runtime.Register ("com/selvanor/android/dslv/DragSortListView$DragSortListener", "", "Com.Selvanor.Android.Dslv.DragSortListView/IDragSortListenerInvoker")]
		public partial interface IDragSortListener : global::Com.Selvanor.Android.Dslv.DragSortListView.IDragListener, global::Com.Selvanor.Android.Dslv.DragSortListView.IDropListener, global::Com.Selvanor.Android.Dslv.DragSortListView.IRemoveListener {
		}
	}
}
