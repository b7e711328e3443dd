/*
 * Lays out drum events on a grid where each row belongs to one instrument pad in the container's
 * vertical list, and plays the selected event's note. Adding events creates DrumsGridItem views
 * whose frames come from bar, start and duration in ticks. RefreshGridItem recomputes the same
 * frame for an item that already exists. Removal drops either every selected item or only the
 * current one, depending on the copy state. Editing opens a dialog through the container's parent
 * activity.
 */
using System.Drawing;
using Zendelix.Sequencer;
using Zendelix.Dialogs;
using Zendelix.Enums;
using Zendelix.Controls;
using System.Linq;
using System;
using System.Collections.Generic;
using Zendelix.Helpers;
using Android.Content.Res;


namespace Zendelix.Views
{
	class DrumsGrid : ContainerGridBase
	{
		#region Properties

		DrumsContainer EditorContainer => base.EditorContainer as DrumsContainer;

		/// <summary>
		/// Pad Ids in the order the pads appear in the vertical list, rebuilt on every read; the
		/// index of an event's note in this list is its row.
		/// </summary>
		public List<int> InstrumentsMaps
		{
            get => EditorContainer.VerticalList.Children.Where(t => t is DrumMachineInstrumentPad).Select(s => (s as DrumMachineInstrumentPad).Id).ToList();
		}

		public override Event CurrEventSelected
		{
			get { return _currEventSelected; }
			set
			{
				// The previous event is captured before the base setter runs, so the note plays
				// only when the selection really changes to a non-null event.
				var e = _currEventSelected;
				base.CurrEventSelected = value;
				if (e != value && _currEventSelected != null)
				{
					PlayerHepler.PlayNote(_currEventSelected.Note);
				}

			}
		}

		#endregion

		#region Events

		protected override void CurrEventChanged(object sender, EventArgs e)
		{
			PlayerHepler.PlayNote(_currEventSelected.Note);
		}

		#endregion

		#region Constructor

		public DrumsGrid(DrumsContainer editorContainer, object context = null) : base(editorContainer, context)
		{
			PlayerHepler = new Helpers.PlayerHelper(UIMode);
		}

		#endregion

		#region Methods

		#region Event Helpers

		public override void SectionItemsAdded(object sender, EventsEventArgs e)
		{
			foreach (var evt in e.Events)
				AddGridItem(evt);
		}

		public override void SectionItemsRemoved(object sender, EventsEventArgs e)
		{
			// In Selected copy state every selected item is removed; otherwise only the current
			// item is removed, whatever the event list holds.
			if (_copyState == EventCopyState.Selected)
				RemoveSelectedGridItems();
			else
				RemoveCurrGridItem();
		}

		protected override GridItemBase AddGridItem(Sequencer.Event e)
		{
			// Pixels per tick: bar width divided by the numerator and by To128th() of the
			// denominator; for example, a 512 px bar with numerator 4 and To128th() of 32 gives 4
			// px per tick.
			var baseTrackWidth = EditorContainer.BarWidth / EditorContainer.Track.Numerator / (EditorContainer.Track.Denumerator.To128th());
			// Note.Value requires the event to have a note; a note that is no pad's Id gives
			// IndexOf -1, which places the item one row above row 0.
			var lineOffset = InstrumentsMaps.IndexOf(e.Note.Value);

			var eventWidth = baseTrackWidth * e.Duration;
			// With 4 px per tick, bar 1, start 8 and duration 16 give left 512 + 32 = 544 and
			// width 64.
			var left = (e.Bar * EditorContainer.BarWidth) + (e.Start * baseTrackWidth);

			var item = new DrumsGridItem(this, e, new RectangleF(left, lineOffset * EditorContainer.LineHeight, eventWidth, EditorContainer.LineHeight));
			AddSubview(item);
			return item;
		}

		protected override void RefreshGridItem(GridItemBase item)
		{
			var e = item.Event;

			var baseTrackWidth = EditorContainer.BarWidth / EditorContainer.Track.Numerator / (EditorContainer.Track.Denumerator.To128th());
			var lineOffset = InstrumentsMaps.IndexOf(e.Note.Value);

			var eventWidth = baseTrackWidth * e.Duration;
			var left = (e.Bar * EditorContainer.BarWidth) + (e.Start * baseTrackWidth);

			item.Frame = new RectangleF(left, lineOffset * EditorContainer.LineHeight, eventWidth, EditorContainer.LineHeight);
		}


		public override void EditItem(GridItemBase item)
		{
			var d = new DrumItemEditorDialog(this)
			{
				Event = item.Event
			};
			d.Show(EditorContainer.ParentActivity.SupportFragmentManager, "drumItem");
		}

		#endregion

		#endregion
	}
}
