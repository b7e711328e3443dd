using System;
using System.Drawing;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Widget;

using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;

namespace Zendelix.Helpers
{
    /// <summary>
    /// Text fitting and chord names: the root with its accidental, and a smaller raised tail.
    /// </summary>
    public static class TextHelper
    {
        /// <summary>
        /// Share of the main size that the raised tail of a chord name takes.
        /// </summary>
        const float TailScale = 0.6f;

        const float MinFontSize = 4;

        /// <summary>
        /// The chord name as styled text: the root as it is and the tail raised and smaller. The
        /// kerning, when not zero, spaces the accidentals of the root apart by that share.
        /// </summary>
        public static SpannableString GetAttributedChordString(string chord, string tail, float kerning)
        {
            chord = chord ?? string.Empty;
            tail = tail ?? string.Empty;
            var result = new SpannableString(chord + tail);
            if (kerning != 0)
            {
                for (var i = 0; i < chord.Length; i++)
                {
                    if (chord[i] == '♯' || chord[i] == '♭' || chord[i] == '#' || chord[i] == 'b' && i > 0)
                        result.SetSpan(new ScaleXSpan(kerning), i, i + 1, SpanTypes.ExclusiveExclusive);
                }
            }
            if (tail.Length > 0)
            {
                result.SetSpan(new RelativeSizeSpan(TailScale), chord.Length, chord.Length + tail.Length, SpanTypes.ExclusiveExclusive);
                result.SetSpan(new SuperscriptSpan(), chord.Length, chord.Length + tail.Length, SpanTypes.ExclusiveExclusive);
            }
            return result;
        }

        /// <summary>
        /// Draws the styled chord name with its baseline at the point: the root at the paint's
        /// size, the tail smaller and raised by half the text's height.
        /// </summary>
        public static void DrawAttributedChordString(SpannableString text, Canvas canvas, TextPaint paint, PointF point, SizeF bounds, Context context)
        {
            var whole = text.ToString();
            var tailStart = whole.Length;
            foreach (var span in text.AllSpans)
            {
                if (span.what is SuperscriptSpan)
                    tailStart = Math.Min(tailStart, span.start);
            }

            var root = whole.Substring(0, tailStart);
            canvas.DrawText(root, point.X, point.Y, paint);
            if (tailStart >= whole.Length)
                return;

            using (var tailPaint = new TextPaint(paint.Flags))
            {
                tailPaint.Color = paint.Color;
                tailPaint.SetTypeface(paint.Typeface);
                tailPaint.TextSize = paint.TextSize * TailScale;
                canvas.DrawText(whole.Substring(tailStart), point.X + paint.MeasureText(root), point.Y - bounds.Height / 2, tailPaint);
            }
        }

        /// <summary>
        /// The largest font size at which the text fits the width and height, and the text's
        /// bounds at that size; the paint is left at that size.
        /// </summary>
        public static MeasureResult MeasureText(Paint paint, string text, int width, int height)
        {
            text = text ?? string.Empty;
            float low = MinFontSize, high = Math.Max(MinFontSize, height * 2f);
            var bounds = new Android.Graphics.Rect();
            for (var i = 0; i < 24 && high - low > 0.5f; i++)
            {
                var mid = (low + high) / 2;
                paint.TextSize = mid;
                paint.GetTextBounds(text, 0, text.Length, bounds);
                if (bounds.Width() <= width && bounds.Height() <= height)
                    low = mid;
                else
                    high = mid;
            }

            paint.TextSize = low;
            paint.GetTextBounds(text, 0, text.Length, bounds);
            return new MeasureResult { FontSize = low, Bounds = new SizeF(bounds.Width(), bounds.Height()) };
        }

        /// <summary>
        /// Sets the label's typeface and the size, up to the given one less the decrease, at which
        /// its text fits the frame.
        /// </summary>
        public static void AdjustAutoFontSize(TextView label, RectangleF frame, Typeface typeface, float fontSize, float fontSizeDecrease)
        {
            label.Typeface = typeface;
            using (var paint = new Paint(label.Paint))
            {
                paint.SetTypeface(typeface);
                var fitted = MeasureText(paint, label.Text, (int)frame.Width, (int)frame.Height).FontSize;
                label.SetTextSize(ComplexUnitType.Px, Math.Min(fitted, fontSize - fontSizeDecrease));
            }
        }

        /// <summary>
        /// The text read as HTML, for labels that show formatted user text.
        /// </summary>
        public static ISpanned GetSpannedHtmlString(string html)
        {
            return Html.FromHtml(html ?? string.Empty, FromHtmlOptions.ModeLegacy);
        }
    }
}
