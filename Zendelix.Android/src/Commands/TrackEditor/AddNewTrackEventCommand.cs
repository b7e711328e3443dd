/*
 * Adds a note or drum hit in the track editor where the user tapped, or pastes clipboard events
 * there. Execute turns the tap's x position into a start in 128ths, snapped to the editor's
 * current step. If the clipboard holds items for this editor mode, it asks whether to add a new
 * item or paste; otherwise it adds at once. A new event copies velocity, duration and behavior
 * from the last added event and takes its note from the tapped row. It is added only when the
 * overlap check passes. CleanUp releases the delegates and the container after either path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Drawing;
using Zendelix.Controls;
using Zendelix.Enums;
using Zendelix.Extensions;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Views;

namespace Zendelix.Commands.TrackEditor
{
	class AddNewTrackEventCommand : BaseUICommand
	{
        /// <summary>
        /// A true result means the event collides with existing ones, and the new event is then not
        /// added.
        /// </summary>
        public delegate bool OvelapsEventDelegate(Event evt, Section section, int bar, int start, int duration, int? note = null);
        /// <summary>
        /// Returns the grid step in 128ths; it snaps the start and is the default duration of a new
        /// event.
        /// </summary>
        public delegate float GetStepDelegate(int numerator, float[] subsegmentedWidths, float segmentWidth, 
            int denum128th, int tripletDenum = 0);
        /// <summary>
        /// Turns a tapped row into the octave index used with the Styles container's OctavesMap.
        /// </summary>
        public delegate int DetectOctaveDelegate(int row);

        private EditorUIMode _editorType;
        private Track _track;
        private EditorContainerBase _editorContainer;
        private PointF _pos;
        private int _bar;
        private int _row;
        private OvelapsEventDelegate OverlapsDelegate;
        private GetStepDelegate StepDelegate;
        private DetectOctaveDelegate OctaveDelegate;

        /// <summary>
        /// Pad ids in list order, so a row index picks that pad's instrument; the list is rebuilt
        /// on each read.
        /// </summary>
        public List<int> InstrumentsMaps
        {
            get
            {
                return _editorContainer.VerticalList.Children
                    .Where(s => s is DrumMachineInstrumentPad)
                    .Select(s => ((DrumMachineInstrumentPad)s).Id)
                    .ToList();
            }
        }

        /// <summary>
        /// Kept on the container, so it lasts between commands and supplies defaults for the next
        /// event.
        /// </summary>
        public Event LastEvent
        {
            get { return _editorContainer.LastAddedEvent; }
            set { _editorContainer.LastAddedEvent = value; }
        }

        internal AddNewTrackEventCommand(EditorContainerBase editorContainer, Track track, EditorUIMode editorType, 
            PointF pos, int bar, int row, OvelapsEventDelegate overlapsDelegate, 
            GetStepDelegate stepDelegate, DetectOctaveDelegate octaveDelegate)
        {
            _editorContainer = editorContainer;

            _track = track;
            _editorType = editorType;
            _pos = pos;
            _bar = bar;
            _row = row;
            OverlapsDelegate = overlapsDelegate;
            StepDelegate = stepDelegate;
            OctaveDelegate = octaveDelegate;
        }

        public override Task Execute()
        {
            // One segment is one beat: the bar width divided by the time signature's numerator.
            float segmentWidth = _editorContainer.BarWidth / _editorContainer.Track.Numerator;
            float[] sWidths = new float[] { _editorContainer.MinSubsegmentedWidth, _editorContainer.MinSubsegmentedWidth2, _editorContainer.MinSubsegmentedWidth3 };
            int denum128th = (_editorContainer.Track.Denumerator).To128th();
            // Position inside the bar in beats: e.g. a 400-wide bar in 4/4 has 100-wide beats, and
            // x = 650 gives 250 / 100 = 2.5.
            float relX = _pos.X % _editorContainer.BarWidth / segmentWidth;
            // Keeps the triplet grid of the last event: a behavior other than None gives its
            // triplet denominator, otherwise 0.
            int tripletDenum = LastEvent != null && LastEvent.Behavior.HasValue && LastEvent.Behavior.Value != BehaviorType.None ? TripletHelper.GetTripletItem(LastEvent.Behavior.Value).ActualDenumerator : 0;
            float step = StepDelegate(_track.Numerator, sWidths, segmentWidth, denum128th, tripletDenum);

            // Beats to 128ths, then floored to a multiple of step: e.g. 2.5 beats with denum128th
            // 32 gives 80, and a step of 24 gives 3 × 24 = 72.
            int start = (int)(relX * denum128th);
            start = (int)((int)(start / step) * step);

            // The dialog answers later: its callback does the add or paste and the clean-up, while
            // Execute has already returned.
            if (Helpers.ClipboardProvider.Instance.ClipboardHasItems(_editorType))
            {
                Workspace.FormPresenter.ShowSingleChoiceDialog(new string[]
                {
                    Localization.GetString("new_item"), Localization.GetString("from_clipboard")
                }, (s, args) =>
                {
                    switch (args.Index)
                    {
                        case 0: // new item
                            // A new item first empties this mode's clipboard and redraws the menu.
                            Helpers.ClipboardProvider.Instance.ClearClipboard(_editorType);
                            _editorContainer.InvalidateMenu();
                            AddNewItem(segmentWidth, sWidths, denum128th, start, tripletDenum);
                            break;
                        case 1: // from clipboard
                            PasteFromClipboard(start);
                            break;
                    }
                    // Runs for either choice, after the chosen action has used the delegates.
                    CleanUp();
                }, Context);
            }
            else
            {
                AddNewItem(segmentWidth, sWidths, denum128th, start, tripletDenum);
                CleanUp();
            }

            return Task.FromResult(0);
        }

        private void AddNewItem(float segmentWidth, float[] sWidths, int denum128th, int start, int tripletDenum)
        {
            int octave = 0;
            int row = 0;

            if (_editorType == EditorUIMode.Style)
            {
                var container = _editorContainer as StylesContainer;
                octave = OctaveDelegate(_row);

                // A row below the octave's starting row maps back to its note through Positions,
                // whose values are row offsets in the octave; an unmatched offset gives note 0.
                if (_row >= container.OctavesMap[octave].StartingRow + 1)
                {
                    row = container.OctavesMap[octave].Positions.Keys
                        .Where(k => container.OctavesMap[octave].Positions[k] == _row - container.OctavesMap[octave].StartingRow)
                        .FirstOrDefault();
                }
                else
                {
                    // A tap on the starting row adds a note above the octave's notes: 0 when the
                    // octave has no rows, else the highest note there plus one, e.g. 7 gives 8.
                    if (container.OctavesMap[octave].RowsInOctave == 0)
                    {
                        row = 0;
                    }
                    else
                    {
                        row = container.Section.Items.Where(e => e.Octave == octave).Max(ev => ev.Note).Value + 1;
                    }
                }

                // A note of 0 or less is flagged as bass. Velocity, duration and behavior repeat
                // the last event, or default to 100, one step and None.
                LastEvent =
                    new Event
                    {
                        Bar = _bar,
                        Note = row,
                        Bass = row <= 0 ? true : (bool?)null,
                        Octave = octave, 
                        Start = start, 
                        Velocity = LastEvent != null ? LastEvent.Velocity : 100,
                        Duration = LastEvent != null ? LastEvent.Duration : (int)StepDelegate(_track.Numerator, sWidths, segmentWidth, denum128th, tripletDenum),
                        Behavior = LastEvent != null ? LastEvent.Behavior : BehaviorType.None
                    };
            }
            else
            {
                // Drum modes: the row indexes the pad list, so the note is that pad's instrument
                // id.
                LastEvent =
                    new Event
                    {
                        Bar = _bar,
                        Note = InstrumentsMaps[_row],
                        Start = start,
                        Velocity = LastEvent != null ? LastEvent.Velocity : 100,
                        Duration = LastEvent != null ? LastEvent.Duration : (int)StepDelegate(_track.Numerator, sWidths, segmentWidth, denum128th, tripletDenum),
                        Behavior = LastEvent != null ? LastEvent.Behavior : BehaviorType.None
                    };
            }

            // LastEvent is set before this check, so a rejected event still becomes the template
            // for the next tap.
            if (!OverlapsDelegate(LastEvent, _editorContainer.Section, LastEvent.Bar, LastEvent.Start, LastEvent.Duration))
            {
                _editorContainer.Section.AddEvent(LastEvent);
                _editorContainer.MainListBase.CurrEventSelected = LastEvent;
            }
        }

        private void PasteFromClipboard(int start)
        {
            // Style mode pastes into the tapped row's octave and drum modes onto its instrument;
            // the other target stays null.
            int? octave = null;
            int? row = null;

            if (_editorType == EditorUIMode.Style)
            {
                octave = OctaveDelegate(_row);
            }
            else
            {
                row = InstrumentsMaps[_row];
            }

            var clipboardEvents = ClipboardProvider.Instance.GetClipboard(_editorType);
            _editorContainer.Section.CopyEvents(_track, clipboardEvents, _bar, start, octave, row);
            // Pasting leaves no event selected.
            _editorContainer.MainListBase.CurrEventSelected = null;
        }

        /// <summary>
        /// Must run last: LastEvent and InstrumentsMaps both read the container, which is null
        /// after this.
        /// </summary>
        private void CleanUp()
        {
            OverlapsDelegate = null;
            StepDelegate = null;

            _editorContainer = null;
        }
    }

}
