/*
 * Draws one octave's column of a grid as a bordered cell. Its right half holds one row per key in
 * Positions, each labelled with a 1-based index and, when the current chord has a note at that
 * index, the note name. The constructor takes the chord from StylesEditorFragment.UserEventChord
 * through the container-resolved ChordService, so that chord must be set before an item is built.
 * Draw stacks the rows from the bottom up, in the order the keys enumerate.
 */
using System;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.UI;
using Renderer = Zendelix.Renderers.Renderer;
using Drawing = System.Drawing;
using System.Collections.Generic;
using System.Linq;
using Zendelix.Fragments;
using Zendelix.Services;

namespace Zendelix.Controls
{
    class OctaveItem : EngineElements.OctaveItemElement
    {

        public int RowsInOctave { get; set; }
        public int StartingRow { get; set; }
        public int MinIndex { get; set; }
        public Dictionary<int, int> Positions { get; set; }

        public string[] Notes { get; set; }

        public int ActualRows
        {
            get
            {
                return Positions.Count;
            }
        }

        public int[] Indices
        {
            get
            {
                return Positions.Keys.ToArray<int>();
            }
             
        }
        public OctaveItem(Drawing.RectangleF frame, float lineHeight, int octave, string text, int rowCount, int row, int minIdx, Dictionary<int, int> pos) : base (frame)
        {
            BackgroundColor = oiBackgroundColor;

            _text = text;
            _lineHeight = lineHeight;
            RowsInOctave = rowCount;
            StartingRow = row;
            MinIndex = minIdx;
            Positions = pos;

            var chord = ChordService.FindById(StylesEditorFragment.UserEventChord.Id);

            // ToNotesString yields a comma-separated list, and splitting it gives one entry per
            // chord note; the entries are trimmed later in GetText.
            Notes = ChordService.ToNotesString(chord, StylesEditorFragment.UserEventChord.Root, StylesEditorFragment.UserEventChord.SplitBass).Split(new char[]{ ','});
        }

        public override void Draw(Drawing.RectangleF rect)
        {
            adapter.SetStrokeColor(ScreenHelper.DpToPx(1f), oiBorderColor);
            adapter.DrawLine(new Drawing.PointF(0, Frame.Height), new Drawing.PointF(Frame.Width, Frame.Height));
            adapter.DrawLine(new Drawing.PointF(Frame.Width, Frame.Height), new Drawing.PointF(Frame.Width, 0));
            adapter.DrawLine(new Drawing.PointF(Frame.Width / 2, 0), new Drawing.PointF(Frame.Width / 2, Frame.Height));

            // text
            adapter.SetFillColor(oiTextColor, false);

            // Row i sits at y = lineHeight * (ActualRows - i - 1). With 3 rows of 20 px, the first
            // key is drawn at y 40 and the last at y 0.
            for (var i = 0; i < ActualRows; i++)
            {
                adapter.DrawChord(new Drawing.RectangleF(Frame.Width / 2 , (_lineHeight) * (ActualRows - i - 1), Frame.Width / 2, _lineHeight), GetText(Indices[i]), HorizontalTextAlignment.Center, VerticalTextAlignment.Center, null, TitleFontSize, 0f, null, true, true);

                if (i > 0)
                {
                    
                    // Separators go only between rows, at y = lineHeight * i, so none is drawn on
                    // the top edge.
                    adapter.DrawLine(new Drawing.PointF(Frame.Width / 2, _lineHeight * i), new Drawing.PointF(Frame.Width, _lineHeight * i));
                }
            }
        }

        public string GetText(int note)
        {
            // Indices beyond the chord's notes get just the number. With Notes {"C","E","G"}, note
            // 1 gives "2⇢E" and note 5 gives "6".
            if (note >= Notes.Length)
                return (note + 1).ToString();

            return $"{note + 1}{char.ToString('⇢')}{Notes[note].Trim()}";
        }
    }


}
