/*
 * Builds the drum and solo version of the editor container. In Solo mode it adds a chord strip, a
 * section label and a chord playing marker, and in every mode it adds a DrumsGrid as the main
 * grid. LoadLeftPanel fills the vertical list with one pad per row and sets Rows, which the base
 * class uses for the grid height. Reload updates the chord strip and then hands over to the base
 * reload sequence.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Android.Content;
using Zendelix.Activities;
using Zendelix.Controls;
using Zendelix.EngineElements;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Sequencer;
using Zendelix.UI;
using Zendelix.Enums;
using Zendelix.Views.Chords;

namespace Zendelix.Views
{
	internal class DrumsContainer : EditorContainerBase
	{
		/// <summary>
		/// Each run of LoadLeftPanel passes the current value to the new add pad, so this must be
		/// assigned before the left panel is loaded.
		/// </summary>
		public Action AddInstrumentTapped;

		private DrumsGrid MainList
		{
			// Gives null when mainListBase holds anything other than a DrumsGrid.
			get => mainListBase as DrumsGrid;
			set => mainListBase = value;
		}

		public DrumsContainer(HVScrollContainer parentScroll, EditorUIMode uiMode, Context context) :
			base(parentScroll, uiMode, context)
		{
			if (uiMode == EditorUIMode.Solo)
			{
				#region SoloChords

				soloChords = new SoloChords(this, this.Context);

				songSectionName = new SectionName(new RectangleF(0, 0, VerticalListWidth, EditorEngine.EventHeight), this.Context);

				playingPositionChords = new PlayingPosition(Context, this,
					new RectangleF(0, 0, ScreenHelper.DpToPx(2), EditorEngine.EventHeight))
				{ Hidden = true };

				soloChords.AddSubview(playingPositionChords);

				#endregion
			}

			#region Main List

			MainList = new DrumsGrid(this, context);
			// Inserted at subview index 0, ahead of the playing position that the base constructor
			// already added.
			this.AddSubview(MainList, 0);

			#endregion
		}
		public override void Reload()
		{
			if (_uiMode == EditorUIMode.Solo)
			{
				// The chord strip is updated before base.Reload, because base.Reload ends in
				// Redraw and Draw reads soloChords.SectionItem in Solo mode.
				var correspondingSongSection = GetCorrespondingSongSection();

				soloChords.ShowSection(ParentActivity.ParentSong.Main, correspondingSongSection,Section);

				songSectionName.Section = correspondingSongSection;
			}

			base.Reload();
		}

		protected override void DoPositioning()
		{
			base.DoPositioning();

			if (_uiMode == EditorUIMode.Solo)
			{
				soloChords.Frame = new RectangleF(new PointF(0, 0), soloChords.GetPreferredSize());
				soloChords.NativeView.RequestLayout();
			}
		}

		public override void LoadLeftPanel()
		{
			// Old pads are removed and disposed so rows are not stacked twice; row positions start
			// again at index 0.
			foreach (var el in verticalList.Children)
			{
				el.RemoveFromScreen();
				el.Dispose();
			}

			var index = 0;

			if (_uiMode == EditorUIMode.Drumset)
			{
				var formattedDrumset = Container.Instance.Resolve<InstrumentsService>().FormatDrumset(Section);

				foreach (var key in formattedDrumset.Keys)
				{
					// Outside edit mode, only drums that the section actually uses get a row.
					if (!ParentActivity.EditMode && !Section.Items.Exists(it => it.Note == key))
					{
						continue;
					}

					var pad = new DrumMachineInstrumentPad(key, formattedDrumset[key],
						new RectangleF(0, index * LineHeight, VerticalListWidth, LineHeight), _uiMode, false);

					verticalList.AddSubview(pad);

					index++;
				}

				// The add pad sits one row below the last drum but is not counted in Rows; in
				// Drumset mode DoPositioning adds one LineHeight to the list height to make room
				// for it.
				var addInstrumentPad = new AddDrumMachineInstrumentPad(Container.Instance.Resolve<ILocalization>().GetString("add") + "...",
					AddInstrumentTapped,
					new RectangleF(0, index * LineHeight, VerticalListWidth, LineHeight));

				verticalList.AddSubview(addInstrumentPad);
			}
			else
			{
				// Rows go from octave 7 down to 3, and within each octave from semitone 11 down to
				// 0, so higher notes sit on top. The note number is 12 * octave + semitone, e.g.
				// octave 4 and semitone 0 give 48.
				for (var currOctave = 7; currOctave >= 3; currOctave--)
				{
					// 100 is above any semitone, so the first included note always replaces it;
					// because semitones descend, the last pad added in an octave becomes the main
					// one.
					var mainInstrumentIndex = 100;
					var mainInstrumentBarIndex = -1;

					Semitone mainInstrumentSemitone = null;

					for (var i = 11; i >= 0; i--)
					{
						var semitone = Semitone.ParseNote(i);

						var instrumentNote = 12 * currOctave + i;

						var octaveIncluded = ParentActivity.ParentSong.SoloPreset != null
							? ParentActivity.ParentSong.SoloPreset.Octaves[currOctave]
							: true;
						var noteIncluded = ParentActivity.ParentSong.SoloPreset != null
							? ParentActivity.ParentSong.SoloPreset.Notes[i]
							: true;

						var enabled = false;

						// A note gets a row when edit mode is on and the solo preset, if there is
						// one, includes both its octave and its semitone, or in any mode when the
						// section already holds an item with that note.
						if ((ParentActivity.EditMode & octaveIncluded & noteIncluded) ||
							Section.Items.Exists(it => it.Note == instrumentNote))
						{
							if (i < mainInstrumentIndex)
							{
								mainInstrumentIndex = i;
								mainInstrumentBarIndex = index;
								mainInstrumentSemitone = semitone;
							}

							var pad = new DrumMachineInstrumentPad(instrumentNote,
								$"{semitone.NameShort}{(enabled || !ParentActivity.EditMode ? (currOctave - 1).ToString() : "")}",
								new RectangleF(0, index * LineHeight, VerticalListWidth, LineHeight),  _uiMode,
								!ParentActivity.EditMode ? false : enabled);

							verticalList.AddSubview(pad);

							index++;
						}
					}

					// In edit mode the octave's lowest pad is looked up in verticalList.Children
					// by its row index, highlighted, and given the octave number minus one as a
					// suffix, e.g. 4 for octave 5.
					if (mainInstrumentBarIndex >= 0 && ParentActivity.EditMode)
					{
						var mainPad = verticalList.Children[mainInstrumentBarIndex] as DrumMachineInstrumentPad;
						mainPad.IsHighlighted = true;

						if (mainInstrumentSemitone != null)
						{
							mainPad.Text = $"{mainInstrumentSemitone.NameShort}{(currOctave - 1)}";
						}
					}
				}
			}

			// Rows sets GridHeight, which sizes the grid, the vertical list and the playing
			// position.
			Rows = index;
		}
	}
}
