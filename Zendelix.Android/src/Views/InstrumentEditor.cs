/*
 * Draws a fretboard grid through the adapter and keeps a set of (string, fret) notes that taps
 * toggle. All geometry comes from the frame: the width splits into Strings+1 columns and the
 * height into FretsToShow+2 rows, with strings on column boundaries 1..Strings and fret lines on
 * row boundaries 1..FretsToShow+1. OnTapped maps a point to the nearest string and the row it
 * falls in, drops conflicting notes by SelectionMode, toggles the note and asks for a redraw.
 */
using System.Collections.Generic;
using System.Drawing;
using Zendelix.EngineElements;
using Zendelix.Enums;
using Zendelix.Renderers;
using Zendelix.UI;

namespace Zendelix.Views
{
    /// <summary>
    /// Fretboard of a string instrument: one vertical line per string, the nut and FretsToShow
    /// frets across them. A tap selects the note of a string at a fret (above the nut: the open
    /// string) or clears it; SelectionMode keeps one note per string or one per fret.
    /// </summary>
    internal class InstrumentEditor : Element
    {
        readonly StringInstrument _instrument;
        readonly bool _rightHanded;
        readonly bool _fullMode;
        /// <summary>
        /// Fret 0 is the open string, drawn in the row above the nut; the set keeps each pair once.
        /// </summary>
        readonly HashSet<(int Str, int Fret)> _selected = new HashSet<(int Str, int Fret)>();

        public InstrumentEditor(StringInstrument instrument, bool rightHanded, object context, bool fullMode)
        {
            _instrument = instrument;
            _rightHanded = rightHanded;
            _fullMode = fullMode;
            Context = context;
            FretsToShow = instrument.Frets;
            TapListener = true;
            BackgroundColor = EngineColor.White;
        }

        public int FretsToShow { get; set; }

        public NoteSelectionMode SelectionMode { get; set; }

        protected override Renderer NewNativeView()
        {
            return new InstrumentEditorRenderer(Context, this, Frame, _fullMode);
        }

        /// <summary>
        /// For example, 6 strings on a 350-wide frame give 50 per column, with strings at X 50 to
        /// 300.
        /// </summary>
        float StringWidth => Frame.Width / (_instrument.Strings + 1);

        float FretHeight => Frame.Height / (FretsToShow + 2);

        /// <summary>
        /// Right handed, the first string is drawn on the right.
        /// </summary>
        float StringX(int str) => StringWidth * ((_rightHanded ? _instrument.Strings - 1 - str : str) + 1);

        public override void Draw(RectangleF rect = default(RectangleF))
        {
            var top = FretHeight;
            var bottom = FretHeight * (FretsToShow + 1);

            adapter.SetStrokeColor(2, GuitarChordFingering.StrokeColor);
            for (var fret = 0; fret <= FretsToShow; fret++)
                adapter.DrawLine(new PointF(StringX(0), FretHeight * (fret + 1)), new PointF(StringX(_instrument.Strings - 1), FretHeight * (fret + 1)));
            for (var str = 0; str < _instrument.Strings; str++)
                adapter.DrawLine(new PointF(StringX(str), top), new PointF(StringX(str), bottom));

            adapter.SetFillColor(GuitarChordFingering.SelectedColor);
            foreach (var note in _selected)
            {
                // Each note is a filled circle of radius StringWidth/3, centred in the middle of
                // its row.
                adapter.AddArc(StringX(note.Str), FretHeight * (note.Fret + 0.5f), StringWidth / 3, 0, (float)System.Math.PI * 2, true);
                adapter.DrawPath(DrawPathMode.FillStroke);
            }
        }

        public override void OnTapped(PointF position, GestureRecognizerState state)
        {
            // Rounds to the nearest string line: X 130 with column width 50 gives round(2.6) - 1 =
            // 2, clamped to 0..Strings-1 and then mirrored when right-handed (6 strings: 3). The
            // row index is clamped to 0..FretsToShow.
            var column = System.Math.Max(0, System.Math.Min(_instrument.Strings - 1, (int)System.Math.Round(position.X / StringWidth) - 1));
            var note = (Str: _rightHanded ? _instrument.Strings - 1 - column : column,
                        Fret: System.Math.Max(0, System.Math.Min(FretsToShow, (int)(position.Y / FretHeight))));

            // Other notes on the same string (String mode) or the same fret (otherwise) are
            // dropped first, then the tapped note toggles, so tapping a selected note clears it.
            _selected.RemoveWhere(n => n != note && (SelectionMode == NoteSelectionMode.String ? n.Str == note.Str : n.Fret == note.Fret));
            if (!_selected.Remove(note))
                _selected.Add(note);

            Redraw();
        }
    }
}
