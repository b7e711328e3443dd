/*
 * Builds the styles editor: a styles grid as the main view, and a left panel with one row band per
 * octave. LoadLeftPanel rebuilds the octave items from the section's items and records each one in
 * OctavesMap. RefreshLeftPanel then recomputes the same layout and updates those items in place.
 * Both methods share the running Rows counter, so octaves stack from the top in the order of
 * OctavesHelper.Octaves.
 */
using System;
using Android.Content;
using System.Collections.Generic;
using Zendelix.Controls;
using Zendelix.Helpers;
using Zendelix.EngineElements;
using Zendelix.Services;
using System.Linq;
using Zendelix.Fragments;
using System.Drawing;
using Zendelix.Enums;

namespace Zendelix.Views
{
    internal class StylesContainer : EditorContainerBase
    {
        /// <summary>
        /// Keyed by octave key. It is filled only by LoadLeftPanel and read by RefreshLeftPanel.
        /// </summary>
        public Dictionary<int, OctaveItem> OctavesMap = new Dictionary<int, OctaveItem>();

        public StylesContainer(HVScrollContainer parentScroll, EditorUIMode uiMode, Context context) : base(parentScroll, uiMode, context)
        {
            // The grid goes in at subview index 0, and MainList reads it back from mainListBase.
            MainList = new StylesGrid(this, context);
            this.AddSubview(MainList, 0);
        }

        StylesGrid MainList
        {
            get => mainListBase as StylesGrid;
            set => mainListBase = value;
        }

        /// <summary>
        /// Clears grid and reloads it
        /// </summary>
        public void ReloadStylesGrid()
        {
            // Clear and fill Grid
            MainList.Reload();
        }

        #region Left panel

        public override void LoadLeftPanel()
        {
            // At first, clearing up memory
            foreach (Element child in
                verticalList.Children)
            {
                // Old octave items are detached and disposed before OctavesMap is cleared and
                // rebuilt.
                child.RemoveFromScreen();
                child.Dispose();
            }
            OctavesMap.Clear();
            // Loading octaves
            Rows = 0;
            foreach (var pair in OctavesHelper.Octaves)
            {
                // Outside edit mode, octaves with no section items are skipped and take no rows.
                // Edit mode shows every octave.
                if (!ParentActivity.EditMode && !Section.Items.Exists(it => it.Octave == pair.Key))
                    continue;
                var events = Section.Items.
                    Where(e => e.Octave == pair.Key).GroupBy(e => e.Note).OrderBy(k => k.Key).ToList();
                // Notes are grouped and sorted ascending, so minIndex is the octave's lowest note,
                // or 0 when it has none.
                var minIndex = events.Count > 0 ? events[0].Key.Value : 0;
                var positions = new Dictionary<int, int>();
                foreach (var sequencerEvents in events)
                {
                    // Rows are counted down from the top. With notes 2, 5 and 7 outside edit mode,
                    // positions are 2→2, 5→1 and 7→0. In edit mode they become 3, 2 and 1.
                    positions.Add(sequencerEvents.Key.Value, events.Count - events.IndexOf(sequencerEvents) + (ParentActivity.EditMode ? 0 : -1));
                }
                if (ParentActivity.EditMode)
                {
                    // Edit mode adds an empty row at position 0, keyed one above the highest note
                    // (key 0 if the octave is empty).
                    positions.Add(events.Count > 0 ? events.Last().Key.Value + 1 : 0, 0);
                }
                var octave = new OctaveItem(new RectangleF
                {
                    Width = VerticalListWidth,
                    X = 0,
                    Y = Rows * LineHeight,
                    Height = LineHeight * (events.Count + (ParentActivity.EditMode ? 1 : 0))
                }, LineHeight, pair.Key, pair.Value, events.Count, Rows, minIndex, positions);
                OctavesMap.Add(pair.Key, octave);
                verticalList.AddSubview(octave, -1);
                // Advances the shared row count so the next octave starts directly below this one.
                Rows += events.Count + (ParentActivity.EditMode ? 1 : 0);
            }
        }

        public override void RefreshLeftPanel()
        {
            Rows = 0;
            foreach (var pair in OctavesHelper.Octaves)
            {
                if (!ParentActivity.EditMode && !Section.Items.Exists(it => it.Octave == pair.Key))
                    continue;
                var events = Section.Items.
                    Where(e => e.Octave == pair.Key).GroupBy(e => e.Note).OrderBy(k => k.Key).ToList();
                var minIndex = events.Count > 0 ? events[0].Key.Value : 0;
                var positions = new Dictionary<int, int>();
                foreach (var sequencerEvents in events)
                {
                    positions.Add(sequencerEvents.Key.Value, events.Count - events.IndexOf(sequencerEvents) + (ParentActivity.EditMode ? 0 : -1));
                }
                if (ParentActivity.EditMode)
                {
                    positions.Add(events.Count > 0 ? events.Last().Key.Value + 1 : 0, 0);
                }
                // This needs LoadLeftPanel to have already made an item for every octave visited
                // here.
                var octave = OctavesMap[pair.Key];
                var element = ChordService.FindById(StylesEditorFragment.UserEventChord.Id);
                // Every octave gets the same note labels, taken from the chord currently chosen in
                // the styles editor.
                octave.Notes = ChordService.ToNotesString(element, StylesEditorFragment.UserEventChord.Root, StylesEditorFragment.UserEventChord.SplitBass, null).Split(',');
                octave.Frame = new RectangleF
                {
                    Width = VerticalListWidth,
                    X = 0,
                    Y = Rows * LineHeight,
                    Height = LineHeight * (events.Count + (ParentActivity.EditMode ? 1 : 0))
                };
                octave.LineHeight = LineHeight;
                octave.RowsInOctave = events.Count;
                octave.StartingRow = Rows;
                octave.MinIndex = minIndex;
                octave.Positions = positions;
                Rows += events.Count + (ParentActivity.EditMode ? 1 : 0);
            }
        }

        #endregion

        public override void Dispose()
        {
            if (OctavesMap != null)
            {
                OctavesMap.Clear();
                // Setting the map to null makes a second Dispose skip this block.
                OctavesMap = null;
            }
            base.Dispose();
        }
    }
}
