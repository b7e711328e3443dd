/*
 * Lays out style-pattern events on a grid where an event's row comes from its octave and a note
 * index into the current user chord. The row is the octave's StartingRow in OctavesMap plus that
 * octave's Positions entry for the note. Selecting an event plays the chord-formula pitch for its
 * note, shifted by its octave. Adding or removing events refreshes the left panel and the
 * container layout around the item changes. DetectOctave maps a row back to an octave key.
 */
using System.Drawing;
using Zendelix.EngineElements;
using Zendelix.Dialogs;
using Zendelix.Sequencer;
using Zendelix.Controls;
using Zendelix.Helpers;
using System;
using Android.Media;
using Zendelix.Enums;
using Zendelix.Fragments;

namespace Zendelix.Views
{
	class StylesGrid : ContainerGridBase
	{
		#region Properties

		StylesContainer EditorContainer => base.EditorContainer as StylesContainer;

		public override Event CurrEventSelected
		{
			get { return base.CurrEventSelected; }
			set
			{
				var lastEvent = _currEventSelected;
				base.CurrEventSelected = value;
				if (lastEvent != value && _currEventSelected != null)
				{
					PlayStyleNote();
				}

			}
		}


		#endregion

		#region Events

		protected override void CurrEventChanged(object sender, EventArgs e)
		{
			PlayStyleNote();
		}

		void PlayStyleNote()
		{
			// The note is an index into the chord formula, and the pitch played is formula[note] +
			// Octave * 12; for example, formula {0, 4, 7}, note 1 and octave 5 give 64. Nothing
			// plays when the note is missing, negative or outside the formula.
			var formula = StylesEditorFragment.UserEventChord.Formula;
			if (_currEventSelected.Note.HasValue && _currEventSelected.Note.Value > -1 && formula.Length > _currEventSelected.Note.Value)
			{
				var noteOffset = _currEventSelected.Octave * 12;
				var styleNote = formula[_currEventSelected.Note.Value] + noteOffset;
				PlayerHepler.PlayNote(styleNote);
			}
		}
		#endregion

		#region Constructor

		public StylesGrid(StylesContainer editorContainer, object context = null) : base(editorContainer, context)
		{
			PlayerHepler = new Helpers.PlayerHelper(Enums.EditorUIMode.Solo);
		}
        #endregion


        #region Methods
        #region Event Helpers

        public override void SectionItemsAdded(object sender, EventsEventArgs e)
		{
			// The left panel is refreshed before items are added and the layout after them;
			// removal runs the same pair after the items are gone.
			EditorContainer.RefreshLeftPanel();

			foreach (var evt in e.Events)
				AddGridItem(evt);

			EditorContainer.RefreshContainerLayout(false);
		}

		public override void SectionItemsRemoved(object sender, EventsEventArgs e)
		{
			if (_copyState == EventCopyState.Selected)
				RemoveSelectedGridItems();
			else
				RemoveCurrGridItem();

			EditorContainer.RefreshLeftPanel();
			EditorContainer.RefreshContainerLayout(false);
		}

		protected override GridItemBase AddGridItem(Event e)
		{
			// Multiplying by the reciprocal gives the same pixels per tick as dividing by
			// To128th().
			var baseTrackWidth = EditorContainer.BarWidth / EditorContainer.Track.Numerator * (1f / (EditorContainer.Track.Denumerator.To128th()));

			// Needs both Octave and Note to have values, with the octave present in OctavesMap;
			// the row is StartingRow plus that octave's position for the note.
			var lineOffset = EditorContainer.OctavesMap[e.Octave.Value].StartingRow
				+ EditorContainer.OctavesMap[e.Octave.Value].Positions[e.Note.Value];

			var eventWidth = baseTrackWidth * e.Duration;
			var left = (e.Bar * EditorContainer.BarWidth) + (e.Start * baseTrackWidth);

			var item = new StylesGridItem(this, e, new RectangleF(left, lineOffset * EditorContainer.LineHeight, eventWidth, EditorContainer.LineHeight));
			AddSubview(item);
			return item;
		}


		protected override void RefreshGridItem(GridItemBase item)
		{
			var e = item.Event;

			var baseTrackWidth = EditorContainer.BarWidth / EditorContainer.Track.Numerator * (1f / (EditorContainer.Track.Denumerator.To128th()));

			var lineOffset = EditorContainer.OctavesMap[e.Octave.Value].StartingRow
				+ EditorContainer.OctavesMap[e.Octave.Value].Positions[e.Note.Value];

			var eventWidth = baseTrackWidth * e.Duration;
			var left = (e.Bar * EditorContainer.BarWidth) + (e.Start * baseTrackWidth);

			item.Frame = new RectangleF(left, lineOffset * EditorContainer.LineHeight, eventWidth, EditorContainer.LineHeight);
		}


		public override void EditItem(GridItemBase item)
		{
			var d = new StyleItemEditorDialog(this)
			{
				Notes = StylesEditorFragment.UserEventChordNotes,
				Event = item.Event
			};
			d.Show(EditorContainer.ParentActivity.SupportFragmentManager, "styleItem");
		}
		#endregion
		#endregion

		void OnBassChanged(bool val)
		{
		}

		protected override int DetectOctave(int row)
		{
			// Both range ends are inclusive, so a row equal to StartingRow + RowsInOctave also
			// matches this octave. The first match in enumeration order wins, and a row that
			// matches no octave gives 0.
			foreach (var o in EditorContainer.OctavesMap)
			{
				if (o.Value.StartingRow <= row && o.Value.StartingRow + o.Value.RowsInOctave >= row)
					return o.Key;
			}
			return 0;
		}
	}
}
