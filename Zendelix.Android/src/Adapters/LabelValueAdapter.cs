/*
 * Shows an array of label/value string pairs in a RecyclerView using a single row layout. Every
 * holder created is recorded in HolderList so Dispose can release each holder and its two
 * TextViews along with the item and holder references. Assigning Items replaces the array and
 * refreshes the whole list.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Zendelix.Helpers;

namespace Zendelix.Adapters {
	public class LabelValueItem {
		public string Label { get; set; }
		public string Value { get; set; }
		public LabelValueItem(string label, string value) {
			Label = label;
			Value = value;
		}
	}
	
	public class LabelValueAdapter : RecyclerView.Adapter  {
		protected Zendelix.Helpers.HiddenReference<LabelValueItem[]> _itemsList = new Helpers.HiddenReference<LabelValueItem[]>();
		protected Zendelix.Helpers.HiddenReference<List<RecyclerView.ViewHolder>> _holderList = new Helpers.HiddenReference<List<RecyclerView.ViewHolder>>();
		protected List<RecyclerView.ViewHolder> HolderList { get { return _holderList.Value; } }

		public LabelValueItem[] Items
		{
			get { return _itemsList.Value; }
			// The setter refreshes; changing array elements in place needs a separate notify.
			set {
				_itemsList.Value = value;
				NotifyDataSetChanged ();
			}
		}

		public LabelValueAdapter(LabelValueItem[] wrapperList) : base() {
			_itemsList.Value = wrapperList;
			_holderList.Value = new List<RecyclerView.ViewHolder>();
		}

		public override int ItemCount
		{
			// Requires the item array to be non-null.
			get { return _itemsList.Value.Length; }
		}

		/// <summary>
		/// The cast holds because OnCreateViewHolder creates only LabelValueViewHolder instances.
		/// </summary>
		public override void OnBindViewHolder (RecyclerView.ViewHolder labelValueViewHolder, int i) {
			var item = Items [i];
			(labelValueViewHolder as LabelValueViewHolder).LabelTextView.Text = item.Label;
			(labelValueViewHolder as LabelValueViewHolder).ValueTextView.Text = item.Value;
		}

		/// <summary>
		/// The view type argument is ignored; every row uses the same layout.
		/// </summary>
		public override RecyclerView.ViewHolder OnCreateViewHolder (ViewGroup viewGroup, int i) {
			var holder = new LabelValueViewHolder (LayoutInflater.From (viewGroup.Context).Inflate (Resource.Layout.LayoutContract_TableRow_LabelValue, viewGroup, false));
			HolderList.Add (holder);
			return holder;
		}

		/// <summary>
		/// Afterwards both references are null, so ItemCount and Items can no longer be used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				foreach (var holder in HolderList) {
					holder.Dispose ();
				}
				HolderList.Clear ();
				_holderList.Dispose ();
				_holderList = null;
				_itemsList.Dispose ();
				_itemsList = null;
			}

			base.Dispose(disposing);
		}

		public class LabelValueViewHolder : RecyclerView.ViewHolder {

			public TextView LabelTextView { get; private set; }
			public TextView ValueTextView { get; private set; }

			public LabelValueViewHolder(View v) : base(v) {
				LabelTextView = v.FindViewById<TextView>(Resource.Id.layoutctractlabelvalue_label);
				ValueTextView = v.FindViewById<TextView>(Resource.Id.layoutctractlabelvalue_value);
			}

			/// <summary>
			/// The null checks let this run more than once without failing.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (disposing) {
					if (LabelTextView != null) {
						LabelTextView.Dispose ();
						LabelTextView = null;
					}
					if (ValueTextView != null) {
						ValueTextView.Dispose ();
						ValueTextView = null;
					}
				}

				base.Dispose(disposing);
			}
		}
	}

}
