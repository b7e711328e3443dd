/*
 * Declares the drawing contract for painting onto an Android Canvas with System.Drawing geometry
 * types. Implementers take stroke and fill colours and draw lines, frames, text, chord labels,
 * icons and tempo marks. The interface pairs AddRect and AddArc with DrawPath, which takes a
 * DrawPathMode.
 */
using System.Drawing;
using Android.Graphics;
using Zendelix.Dto;
using Zendelix.Enums;
using Resources = Android.Content.Res.Resources;
using PointF = System.Drawing.PointF;
using System.Drawing.Drawing2D;
using Zendelix.UI;
using Java.Lang;
using Android.Graphics.Drawables;
using Zendelix.Views;

namespace Zendelix
{
    /// <summary>
    /// Values start at 1, so default(DrawPathMode), which is 0, matches none of the named modes.
    /// </summary>
    public enum DrawPathMode
    {
        FillStroke = 1,
        Stroke = 2,
        Fill = 3,
    }

    public interface IDrawAdapter
    {
        Canvas Context {get; set;}
        Android.Views.View View { get; set; }

        void SetStrokeColor(float lineWidth, EngineColor color);
        void SetFillColor(EngineColor color, bool isChord = false);
        void DrawLine(PointF from, PointF to);
        void DrawVertical3DLine(PointF from, float lenght, float width, bool shadow = false);
        void DrawHorizontal3DLine(PointF from, float lenght, float width, bool shadow = false);
        void DrawLinearGradientFrame(RectangleF rect, PointF from, PointF to, bool shadow = false);
        void DrawFrame(RectangleF rect, bool fill = true);
        void DrawColoredFrame(RectangleF rect, bool withBorder = false, EngineColor leftTopBorder = null, EngineColor rightBottomBorder = null);
        void DrawChordFrame(RectangleF rect, bool withBorder = false, EngineColor leftTopBorder = null, EngineColor rightBottomBorder = null);
        void DrawRoundedFrame(RectangleF rect, float roundRadius, bool fill = true);

        void AddRect(RectangleF rect);
        void DrawPath(DrawPathMode mode);

        void AddArc(float x, float y, float radius, float startAngle, float endAngle, bool clockWise);

        /// <summary>
        /// Returns a SizeF. By default vertical alignment is on, horizontal alignment is off and
        /// forcedFontSize is 0.
        /// </summary>
        SizeF DrawText(RectangleF rect, string text, bool verticalAlign = true, bool horizontalAlign = false, float forcedFontSize = 0);
		/// <summary>
		/// Every parameter after text is optional, so callers name only the ones they change, such
		/// as isChord: true. Both margins and superScriptedTail default to null.
		/// </summary>
		SizeF DrawChord(RectangleF rect, string text, 
		                HorizontalTextAlignment horizontalAlignment = HorizontalTextAlignment.Left,
		                VerticalTextAlignment verticalAlignment = VerticalTextAlignment.Bottom,
		                float[] margins = null,
		                float forcedFontSize = 0,
		                float kerning = 0,
		                string superScriptedTail = null,
		                bool isChord = false,
		                bool forceNoSpan = false,
		                bool isVertical = false,
		                bool useBoldTypeface = false);
        void DrawIcon(RectangleF rect, BitmapDrawable image);
        /// <summary>
        /// tempo is nullable, so a signature can be passed without any tempo value.
        /// </summary>
        void DrawTempoAndSignature(RectangleF frame, int? tempo, int numerator, int denumerator);
        /// <summary>
        /// fontSize defaults to 10 when no size is given.
        /// </summary>
        SizeF MeasureText(string text, float fontSize = 10);
        void ClipWithRect(RectangleF rect);
    }
}
