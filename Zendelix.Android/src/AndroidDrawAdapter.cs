/*
 * Implements the engine's drawing interface on an Android Canvas, which the owner must assign to
 * Context before any draw call. Three paints keep state between calls: SetStrokeColor and
 * SetFillColor change them, and every later line, frame, path or text uses what was set last.
 * Shapes added with AddRect and AddArc collect in one shared path until DrawPath paints and clears
 * it. The text methods size the fill or chord paint through Measure, so each text call also leaves
 * that paint at its new size.
 */
using System;
using System.Drawing;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.UI;

using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;

namespace Zendelix
{
    /// <summary>
    /// Draws engine elements on the canvas that it is handed: lines and frames with the stroke and
    /// fill colours set last, shapes collected with AddRect and AddArc and painted by DrawPath,
    /// and text fitted and placed in its rectangle.
    /// </summary>
    internal class AndroidDrawAdapter : IDrawAdapter
    {
        /// <summary>
        /// Outline paint for lines, unfilled frames and path strokes; it also gives the end colour
        /// of gradients.
        /// </summary>
        private Paint _paintStroke;
        /// <summary>
        /// Fill paint for solid frames, filled paths, plain text and bitmaps. Every text measure
        /// rewrites its TextSize.
        /// </summary>
        private Paint _paintFill;
        /// <summary>
        /// Paint for chord text. Only this paint is given the condensed typeface here, and
        /// SetFillColor with isChord colours it.
        /// </summary>
        private TextPaint _paintChord;
        /// <summary>
        /// One path shared by AddRect, AddArc and DrawPath. It keeps its shapes across calls until
        /// DrawPath resets it.
        /// </summary>
        private Path _path;

        /// <summary>
        /// Not set in the constructor, so the owner must assign it before drawing.
        /// </summary>
        public Canvas Context { get; set; }

        /// <summary>
        /// Used only to pass its Context to the attributed chord drawing; it may be null.
        /// </summary>
        public Android.Views.View View { get; set; }

        public AndroidDrawAdapter(Android.Views.View view)
        {
            View = view;

            // The stroke paint keeps Android's default width and colour until SetStrokeColor runs.
            _paintStroke = new Paint();
            _paintStroke.SetStyle(Paint.Style.Stroke);
            _paintStroke.AntiAlias = true;

            _paintFill = new Paint();
            _paintFill.SetStyle(Paint.Style.Fill);
            _paintFill.AntiAlias = true;

            _paintChord = new TextPaint();
            _paintChord.SetStyle(Paint.Style.Fill);
            _paintChord.AntiAlias = true;
            _paintChord.SetTypeface(FontProvider.Instance.GetTypeface(TypefaceNames.RobotoCondensed));

            _path = new Path();
        }

        public void SetStrokeColor(float lineWidth, EngineColor color)
        {
            _paintStroke.StrokeWidth = lineWidth;
            _paintStroke.Color = color.ToAndroidColor();
        }

        public void SetFillColor(EngineColor color, bool isChord = false)
        {
            // isChord keeps the chord text colour separate from the fill used by frames and plain
            // text.
            if (isChord)
                _paintChord.Color = color.ToAndroidColor();
            else
                _paintFill.Color = color.ToAndroidColor();
        }

        public void DrawLine(PointF from, PointF to)
        {
            Context.DrawLine(from.X, from.Y, to.X, to.Y, _paintStroke);
        }

        /// <summary>
        /// A line with a lighter edge on one side and, with shadow, a darker one on the other.
        /// </summary>
        public void DrawVertical3DLine(PointF from, float lenght, float width, bool shadow = false)
        {
            // A copy of the stroke paint, so the width and shadow colour do not leak into later
            // strokes.
            using (var paint = new Paint(_paintStroke))
            {
                paint.StrokeWidth = width;
                Context.DrawLine(from.X, from.Y, from.X, from.Y + lenght, paint);
                if (shadow)
                {
                    // The shadow is black at alpha 64 of 255, drawn one width to the right.
                    // Example: from.X 10 and width 2 put the shadow at x 12.
                    paint.Color = Android.Graphics.Color.Argb(64, 0, 0, 0);
                    Context.DrawLine(from.X + width, from.Y, from.X + width, from.Y + lenght, paint);
                }
            }
        }

        public void DrawHorizontal3DLine(PointF from, float lenght, float width, bool shadow = false)
        {
            using (var paint = new Paint(_paintStroke))
            {
                paint.StrokeWidth = width;
                Context.DrawLine(from.X, from.Y, from.X + lenght, from.Y, paint);
                if (shadow)
                {
                    // The same shadow, moved down by the width instead of right.
                    paint.Color = Android.Graphics.Color.Argb(64, 0, 0, 0);
                    Context.DrawLine(from.X, from.Y + width, from.X + lenght, from.Y + width, paint);
                }
            }
        }

        /// <summary>
        /// Fills the frame with a gradient from the fill colour to the stroke colour along the
        /// line between the two points.
        /// </summary>
        public void DrawLinearGradientFrame(RectangleF rect, PointF from, PointF to, bool shadow = false)
        {
            // The gradient goes from the fill colour at from to the stroke colour at to, and Clamp
            // holds the end colours past those points. The shader sits on a copy, so _paintFill
            // stays plain.
            using (var paint = new Paint(_paintFill))
            using (var shader = new LinearGradient(from.X, from.Y, to.X, to.Y, _paintFill.Color, _paintStroke.Color, Shader.TileMode.Clamp))
            using (var androidRect = rect.ToAndroidRectF())
            {
                paint.SetShader(shader);
                Context.DrawRect(androidRect, paint);
            }
        }

        public void DrawFrame(RectangleF rect, bool fill = true)
        {
            using (var androidRect = rect.ToAndroidRectF())
                Context.DrawRect(androidRect, fill ? _paintFill : _paintStroke);
        }

        /// <summary>
        /// The filled frame, then with a border: one stroke round it, or a raised edge whose
        /// top-left and bottom-right sides take their own colours (black when not given).
        /// </summary>
        public void DrawColoredFrame(RectangleF rect, bool withBorder = false, EngineColor leftTopBorder = null, EngineColor rightBottomBorder = null)
        {
            // The RectF is disposed when this block ends; the bevel below needs only the
            // RectangleF coordinates.
            using (var androidRect = rect.ToAndroidRectF())
            {
                Context.DrawRect(androidRect, _paintFill);
                if (!withBorder)
                    return;
                // With no border colours, one outline is drawn in the current stroke colour and
                // width.
                if (leftTopBorder == null && rightBottomBorder == null)
                {
                    Context.DrawRect(androidRect, _paintStroke);
                    return;
                }
            }

            // The bevel overwrites the stroke paint, leaving it at width 1 and the bottom-right
            // colour for later strokes. Example: leftTop null and rightBottom red give black
            // top-left sides and red bottom-right sides.
            SetStrokeColor(1, leftTopBorder ?? new EngineColor(0, 0, 0, 255));
            using (var path = new Path())
            {
                // The left side is drawn from the bottom up, then the top edge from left to right,
                // as one open path.
                path.MoveTo(rect.Left, rect.Bottom);
                path.LineTo(rect.Left, rect.Top);
                path.LineTo(rect.Right, rect.Top);
                Context.DrawPath(path, _paintStroke);
            }

            SetStrokeColor(1, rightBottomBorder ?? new EngineColor(0, 0, 0, 255));
            using (var path = new Path())
            {
                // The right side runs down, then the bottom edge back left, meeting the first path
                // at both corners.
                path.MoveTo(rect.Right, rect.Top);
                path.LineTo(rect.Right, rect.Bottom);
                path.LineTo(rect.Left, rect.Bottom);
                Context.DrawPath(path, _paintStroke);
            }
        }

        public void DrawChordFrame(RectangleF rect, bool withBorder = false, EngineColor leftTopBorder = null, EngineColor rightBottomBorder = null)
        {
            // Chord frames use the fill paint like other frames, not the chord paint.
            DrawColoredFrame(rect, withBorder, leftTopBorder, rightBottomBorder);
        }

        public void DrawRoundedFrame(RectangleF rect, float roundRadius, bool fill = true)
        {
            using (var path = new Path())
            using (var androidRect = rect.ToAndroidRectF())
            {
                // Equal x and y radii give circular corners.
                path.AddRoundRect(androidRect, roundRadius, roundRadius, Path.Direction.Ccw);
                Context.DrawPath(path, fill ? _paintFill : _paintStroke);
            }
        }

        public void AddRect(RectangleF rect)
        {
            // Adds a closed rectangle to the shared path; nothing is painted until DrawPath.
            using (var androidRect = rect.ToAndroidRectF())
                _path.AddRect(androidRect, Path.Direction.Cw);
        }

        /// <summary>
        /// Angles are in radians, as the engine gives them; the arc runs clockwise or back.
        /// </summary>
        public void AddArc(float x, float y, float radius, float startAngle, float endAngle, bool clockWise)
        {
            // Radians become degrees for ArcTo, where a positive sweep turns clockwise on screen.
            // If the sign disagrees with the direction asked for, a full turn is added or taken
            // away. Example: 0 to -π/2 clockwise gives a sweep of -90, which becomes 270.
            var start = (float)(startAngle * 180 / Math.PI);
            var sweep = (float)((endAngle - startAngle) * 180 / Math.PI);
            if (clockWise && sweep < 0)
                sweep += 360;
            else if (!clockWise && sweep > 0)
                sweep -= 360;
            // forceMoveTo is true only on an empty path, so the first arc starts a new contour.
            // Later arcs join the current contour with a line from its last point.
            using (var oval = new RectF(x - radius, y - radius, x + radius, y + radius))
                _path.ArcTo(oval, start, sweep, _path.IsEmpty);
        }

        /// <summary>
        /// Paints the collected shapes and starts a new path.
        /// </summary>
        public void DrawPath(DrawPathMode mode)
        {
            // With FillStroke the fill is painted first, so the outline lies on top.
            if (mode == DrawPathMode.Fill || mode == DrawPathMode.FillStroke)
                Context.DrawPath(_path, _paintFill);
            if (mode == DrawPathMode.Stroke || mode == DrawPathMode.FillStroke)
                Context.DrawPath(_path, _paintStroke);
            // Resetting means each DrawPath paints only the shapes added since the previous one.
            _path.Reset();
        }

        /// <summary>
        /// Draws the text at the largest size that fits the rectangle (or at the forced size),
        /// centred vertically and, when asked, horizontally; returns the text's size.
        /// </summary>
        public SizeF DrawText(RectangleF rect, string text, bool verticalAlign = true, bool horizontalAlign = false, float forcedFontSize = 0)
        {
            if (string.IsNullOrEmpty(text))
                return SizeF.Empty;

            // Measure also sets _paintFill's size, which the draw call below relies on.
            var bounds = Measure(_paintFill, text, rect, forcedFontSize);
            var x = horizontalAlign ? rect.X + (rect.Width - bounds.Width) / 2 : rect.X;
            // DrawText takes the baseline, so the text height is added back. Example: rect Y 0,
            // height 40 and text height 10 give y = 15 + 10 = 25.
            var y = verticalAlign ? rect.Y + (rect.Height - bounds.Height) / 2 + bounds.Height : rect.Y + bounds.Height;
            Context.DrawText(text, x, y, _paintFill);
            return bounds;
        }

        SizeF Measure(Paint paint, string text, RectangleF rect, float forcedFontSize)
        {
            // A forced size skips fitting: the bounds at that size are returned, whether or not
            // they fit the rectangle.
            if (forcedFontSize > 0)
            {
                paint.TextSize = forcedFontSize;
                using (var measureRect = new Android.Graphics.Rect())
                {
                    paint.GetTextBounds(text, 0, text.Length, measureRect);
                    return new SizeF(measureRect.Width(), measureRect.Height());
                }
            }

            // Otherwise the size comes from the rectangle truncated to whole pixels, and the paint
            // stays at that size.
            var measured = TextHelper.MeasureText(paint, text, (int)rect.Width, (int)rect.Height);
            paint.TextSize = measured.FontSize;
            return measured.Bounds;
        }

        /// <summary>
        /// Draws a chord name with its superscripted tail, aligned in the rectangle less its
        /// margins (left, top, right, bottom). Vertical places the tail under the name.
        /// </summary>
        public SizeF DrawChord(RectangleF rect, string text,
                               HorizontalTextAlignment horizontalAlignment = HorizontalTextAlignment.Left,
                               VerticalTextAlignment verticalAlignment = VerticalTextAlignment.Bottom,
                               float[] margins = null,
                               float forcedFontSize = 0,
                               float kerning = 0,
                               string superScriptedTail = null,
                               bool isChord = false,
                               bool forceNoSpan = false,
                               bool isVertical = false,
                               bool useBoldTypeface = false)
        {
            if (string.IsNullOrEmpty(text))
                return SizeF.Empty;

            // Margins are read as left, top, right and bottom, so a given array needs four values;
            // the inner size never drops below zero. Example: 100×40 with margins 5, 2, 5, 2 gives
            // 90×36.
            margins = margins ?? new float[] { 0, 0, 0, 0 };
            var inner = new RectangleF(rect.X + margins[0], rect.Y + margins[1],
                                       Math.Max(0, rect.Width - margins[0] - margins[2]), Math.Max(0, rect.Height - margins[1] - margins[3]));
            // The chosen paint's size, and with bold its typeface, change here; only the typeface
            // is put back at the end.
            var paint = isChord ? _paintChord : (Paint)_paintFill;
            var typeface = paint.Typeface;
            if (useBoldTypeface)
                paint.SetTypeface(Typeface.Create(typeface, TypefaceStyle.Bold));
            // The tail is measured only when it shares a line with the name; a null tail adds
            // nothing.
            var full = isVertical || forceNoSpan ? text : text + superScriptedTail;
            var bounds = Measure(paint, full, inner, forcedFontSize);

            float x;
            switch (horizontalAlignment)
            {
                // Centring uses the full rectangle, while right and left alignment use the inner
                // one, so margins move only those two.
                case HorizontalTextAlignment.Center:
                    x = rect.X + (rect.Width - bounds.Width) / 2;
                    break;
                case HorizontalTextAlignment.Right:
                    x = inner.Right - bounds.Width;
                    break;
                default:
                    x = inner.X;
                    break;
            }

            // Top puts the baseline one text height below the inner top; bottom puts it on the
            // inner bottom.
            float y;
            switch (verticalAlignment)
            {
                case VerticalTextAlignment.Top:
                    y = inner.Y + bounds.Height;
                    break;
                case VerticalTextAlignment.Center:
                    y = rect.Y + (rect.Height - bounds.Height) / 2 + bounds.Height;
                    break;
                default:
                    y = inner.Bottom;
                    break;
            }

            // forceNoSpan draws the name alone without its tail; with no tail, the name is drawn
            // in one run.
            if (forceNoSpan || string.IsNullOrEmpty(superScriptedTail))
            {
                Context.DrawText(full, x, y, paint);
            }
            else if (isVertical)
            {
                // The name is raised by half its height, and the tail sits on the baseline at 60%
                // size. Example: size 20 gives a tail of 12.
                Context.DrawText(text, x, y - bounds.Height / 2, paint);
                using (var tailPaint = new Paint(paint))
                {
                    tailPaint.TextSize = paint.TextSize * 0.6f;
                    Context.DrawText(superScriptedTail, x, y, tailPaint);
                }
            }
            else
            {
                // A non-chord paint is copied into a new TextPaint with its flags, size and colour
                // for the styled string.
                using (var styledText = TextHelper.GetAttributedChordString(text, superScriptedTail, kerning))
                {
                    TextHelper.DrawAttributedChordString(styledText, Context, isChord ? _paintChord : new TextPaint(paint.Flags) { TextSize = paint.TextSize, Color = paint.Color },
                        new PointF(x, y), bounds, View?.Context);
                }
            }

            // Only the typeface is restored; the text size stays as measured.
            paint.SetTypeface(typeface);
            return bounds;
        }

        public void DrawIcon(RectangleF rect, BitmapDrawable image)
        {
            if (image?.Bitmap == null)
                return;
            // A null source rectangle scales the whole bitmap into the rectangle.
            using (var androidRect = rect.ToAndroidRectF())
                Context.DrawBitmap(image.Bitmap, null, androidRect, _paintFill);
        }

        /// <summary>
        /// The tempo (a quarter-note sign and the number) above the time signature, both centred in
        /// the frame; no tempo shows the signature alone.
        /// </summary>
        public void DrawTempoAndSignature(RectangleF frame, int? tempo, int numerator, int denumerator)
        {
            // With a tempo, the frame splits into equal halves, tempo above the signature.
            // Example: a height of 60 gives 30 each.
            var half = frame.Height / 2;
            if (tempo.HasValue)
                DrawText(new RectangleF(frame.X, frame.Y, frame.Width, half), string.Format("♩= {0}", tempo.Value), true, true);
            var signatureRect = tempo.HasValue ? new RectangleF(frame.X, frame.Y + half, frame.Width, half) : frame;
            DrawText(signatureRect, numerator + "/" + denumerator, true, true);
        }

        public SizeF MeasureText(string text, float fontSize = 10)
        {
            using (var measureRect = new Android.Graphics.Rect())
            {
                // This leaves _paintFill at the given size. GetTextBounds gives the tight
                // whole-pixel box around the glyphs.
                _paintFill.TextSize = fontSize;
                _paintFill.GetTextBounds(text, 0, text.Length, measureRect);
                return new SizeF(measureRect.Width(), measureRect.Height());
            }
        }

        public void ClipWithRect(RectangleF rect)
        {
            // This narrows the clip for all later drawing; nothing here saves or restores it.
            using (var androidRect = rect.ToAndroidRectF())
                Context.ClipRect(androidRect);
        }
    }
}
