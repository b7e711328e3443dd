/*
 * Draws the song editor onto an Android Canvas for the shared EditorEngine, turning its frame,
 * line, text, icon, tempo and time-signature calls into Canvas operations. Three long-lived paints
 * carry state between calls. SetFillColor and SetStrokeColor change them, and the drawing methods
 * use whatever was set last, so a color must be set before the shape or text that needs it.
 * Context must hold a Canvas before any method that draws on it is called. Dispose releases the
 * canvas, track view and paints before the base class.
 */
using System;
using System.Drawing;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.UI;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.Views;
using Android.Content;
using Android.OS;

using PointF = System.Drawing.PointF;

namespace Zendelix
{
	internal class AndroidEditorEngine : EditorEngine
	{
		/// <summary>
		/// Outline paint shared by DrawFrame borders and DrawLine; its width and color come only
		/// from SetStrokeColor.
		/// </summary>
		private Paint _paintStroke;
		/// <summary>
		/// Fill paint for rectangles, rounded rects and non-chord text; the text methods also
		/// change its text size.
		/// </summary>
		private Paint _paintFill;
		/// <summary>
		/// Chord text gets its own paint, so its color and size stay apart from ordinary text.
		/// </summary>
		private TextPaint _paintChord;
		private Context _viewContext;

		/// <summary>
		/// Canvas for the current draw pass. Every drawing method writes to it, and Dispose
		/// disposes it.
		/// </summary>
		public Android.Graphics.Canvas Context { get; set; }

		public override bool IsEditMode
		{
			get { return View.IsEditMode; }
		}

		/// <summary>
		/// Static, so all instances share one value; the constructor copies SharpFlatKerning into
		/// it, and chord drawing passes it on.
		/// </summary>
		public static float sfKerning;

		public static float SharpFlatKerning 
		{
			get 
			{ 
				return 1f;
			}
		}

		/// <summary>
		/// The redraw callback goes to the base class. The chord paint takes its typeface from
		/// FontProvider, while the fill paint uses the system serif face.
		/// </summary>
		public AndroidEditorEngine (Action redraw, Android.Content.Context context)
			: base (redraw)
		{
			sfKerning = SharpFlatKerning;
			_viewContext = context;

			_paintStroke = new Paint (); 
			_paintStroke.SetStyle (Paint.Style.Stroke);
			_paintStroke.AntiAlias = true;

			_paintFill = new Paint ();
			_paintFill.SetStyle (Paint.Style.Fill);
			_paintFill.AntiAlias = true;
			_paintFill.SetTypeface (Typeface.Serif);

			_paintChord = new TextPaint ();
			_paintChord.SetStyle (Paint.Style.Fill);
			_paintChord.AntiAlias = true;
			_paintChord.SetTypeface (FontProvider.Instance.GetTypeface (TypefaceNames.RobotoCondensed));
		}

		#region implemented abstract members of EditorEngine

		/// <summary>
		/// Chord and non-chord fills use different paints, so setting a chord color leaves
		/// rectangles and other text unchanged.
		/// </summary>
		public override void SetFillColor (EngineColor color, bool isChord = false)
		{
			if (isChord)
			{
				_paintChord.Color = color.ToAndroidColor ();
			}
			else
			{
				_paintFill.Color = color.ToAndroidColor ();
			}
		}

		/// <summary>
		/// Changes the single stroke paint, so this width and color apply to every later stroke
		/// until the next call.
		/// </summary>
		public override void SetStrokeColor (float lineWidth, EngineColor color)
		{
			_paintStroke.StrokeWidth = lineWidth;
			_paintStroke.Color = color.ToAndroidColor ();
		}

		/// <summary>
		/// Fills rect with the current fill paint, then optionally adds a border. With neither side
		/// color given, the border is one rectangle in the current stroke paint. With either color
		/// given, it is a bevel: a left-and-top polyline in leftTopBorder and a right-and-bottom
		/// polyline in rightBottomBorder, each one pixel wide.
		/// </summary>
		public override void DrawFrame (RectangleF rect, bool withBorder = false, EngineColor leftTopBorder = null, EngineColor rightBottomBorder = null)
		{
			using (var androidRect = rect.ToAndroidRectF ()) 
			{
				Context.DrawRect (androidRect, _paintFill);
			}

			if (withBorder)
			{
				//простая рамка
				if (leftTopBorder == null && rightBottomBorder == null)
				{
					using (var androidRect = rect.ToAndroidRectF ()) 
					{
						Context.DrawRect (androidRect, _paintStroke);
					}
				}
				//выпуклая рамка
				else
				{
					// Sets the stroke width to 1. After a bevel, the stroke paint keeps width 1
					// and the right-bottom color, and later DrawLine calls inherit both. A missing
					// side color falls back to a fixed color.
					SetStrokeColor (1, leftTopBorder ?? new EngineColor((byte)0, (byte)0, (byte)0, (byte)255));
					using (var path = new Path())
					{
						// Starts at the bottom-left corner, goes up to top-left and then across to
						// top-right.
						path.MoveTo(rect.MinX(), rect.MaxY());
						path.LineTo(rect.MinX(), rect.MinY());
						path.LineTo(rect.MaxX(), rect.MinY());

						Context.DrawPath(path, _paintStroke);
					}

					SetStrokeColor (1, rightBottomBorder ?? new EngineColor((byte)0, (byte)0, (byte)0, (byte)255));
					using (var path = new Path())
					{
						// Starts at top-right, goes down to bottom-right and then across to
						// bottom-left, meeting the first polyline at both ends.
						path.MoveTo(rect.MaxX(), rect.MinY());
						path.LineTo(rect.MaxX(), rect.MaxY());
						path.LineTo(rect.MinX(), rect.MaxY());

						Context.DrawPath(path, _paintStroke);
					}
				}
			}
		}

		public override void DrawRoundedRect (RectangleF rect, float roundRadius)
		{
			using (var path = new Path ())
				using (var androidRect = rect.ToAndroidRectF ()) 
				{
					path.AddRoundRect (androidRect, roundRadius, roundRadius, Path.Direction.Ccw);
					Context.DrawPath (path, _paintFill);
				}
		}

		public override void DrawLine (PointF from, PointF to)
		{
			Context.DrawLine (from.X, from.Y, to.X, to.Y, _paintStroke);
		}

		/// <summary>
		/// Measures one line of text inside rect, draws it and returns the measured size; margins
		/// are indexed left, top, right, bottom. When forcedFontSize is above zero, the chosen
		/// paint is set to that size and measured directly. Otherwise TextHelper.MeasureText gets
		/// the inner box. The measured string is text plus superScriptedTail, and string
		/// concatenation turns a null tail into nothing.
		/// </summary>
		public override SizeF DrawText (RectangleF rect, string text, HorizontalTextAlignment horizontalAlignment = HorizontalTextAlignment.Left, 
			VerticalTextAlignment verticalAlignment = VerticalTextAlignment.Top, float[] margins = null, float forcedFontSize = 0, float kerning = 0f, string superScriptedTail = null, bool isChord = false)
		{
			// Only an exactly empty string returns early with a zero size, leaving the canvas
			// untouched.
			if (string.Empty == text)
				return new SizeF (0, 0);

			if (margins == null) 
			{
				margins = new float[]{ 0, 0, 0, 0 };
			}

			// Paired with Restore at the end, so the canvas state is the same after the call as
			// before it.
			Context.Save ();

			var _rectWidth = rect.Width;
			var _rectHeight = rect.Height;

			// Inner box left after the margins. For example, width 100 with left margin 4 and
			// right margin 6 gives 90, which is truncated to int for TextHelper.MeasureText.
			_rectWidth -= margins [0] + margins [2];
			_rectHeight -= margins [1] + margins [3];

			MeasureResult measureResult;

			if (forcedFontSize > 0) 
			{
				if (isChord)
				{
					_paintChord.TextSize = forcedFontSize;
				}
				else
				{
					_paintFill.TextSize = forcedFontSize;
				}

				measureResult = new MeasureResult () { FontSize = forcedFontSize };

				using (var measureAndroidRect = new Android.Graphics.Rect ()) 
				{
					if (isChord)
					{
						_paintChord.GetTextBounds (text + superScriptedTail, 0,(text + superScriptedTail).Length, measureAndroidRect);
					}
					else
					{
						_paintFill.GetTextBounds (text + superScriptedTail, 0,(text + superScriptedTail).Length, measureAndroidRect);
					}

					measureResult.Bounds = new SizeF (measureAndroidRect.Width (), measureAndroidRect.Height ());
				}
			} 
			else 
			{
				measureResult = TextHelper.MeasureText (isChord ? _paintChord : _paintFill, text + superScriptedTail, (int)_rectWidth, (int)_rectHeight);
			}

			var textWidth = measureResult.Bounds.Width;
			var textHeight = measureResult.Bounds.Height;

			float xFor, yFor;

			xFor = 0;
			yFor = 0;

			// xFor is the offset of the text's left edge inside rect. Left uses the left margin.
			// Center splits the full rect width, so margins play no part. Right ends the text at
			// the right margin: width 100, text 30 and right margin 5 give 65. Any other value
			// leaves 0.
			switch (horizontalAlignment) {
				case HorizontalTextAlignment.Left:
					{
						xFor = margins [0];
						break;
					}
				case HorizontalTextAlignment.Center:
					{
						xFor = (rect.Width - textWidth) / 2;
						break;
					}
				case HorizontalTextAlignment.Right:
					{
						xFor = rect.Width - textWidth - margins [2];
						break;
					}
			}

			// yFor is a baseline offset, since Canvas draws text from its baseline. Top puts the
			// baseline one text height below the top margin. Center centres the text in the full
			// height: height 40 and text 10 give 15 + 10 = 25. Bottom puts the baseline on the
			// bottom margin.
			switch (verticalAlignment) {
				case VerticalTextAlignment.Top:
					{
						yFor = textHeight + margins [1];
						break;
					}
				case VerticalTextAlignment.Center:
					{
						yFor = (rect.Height - textHeight) / 2 + textHeight;
						break;
					}
				case VerticalTextAlignment.Bottom:
					{
						yFor = rect.Height - margins [3];
						break;
					}
			}

			// Chord text is styled with the tail as a superscript and drawn by TextHelper with the
			// chord paint. Other text draws only text with the fill paint, so the tail counts
			// toward the measured size but is not drawn.
			if (isChord)
			{
				using (var styledText = TextHelper.GetAttributedChordString (text, superScriptedTail, sfKerning))
				{
					TextHelper.DrawAttributedChordString (styledText, Context, _paintChord, 
						new PointF (rect.X + xFor, rect.Y + yFor), measureResult.Bounds, _viewContext); 
				}
			}
			else
			{
				Context.DrawText (text, rect.X + xFor, rect.Y + yFor, _paintFill);
			}

			Context.Restore ();

			return new SizeF (textWidth, textHeight);
		}

		/// <summary>
		/// Stretches the whole bitmap into rect, using a new default paint on every call.
		/// </summary>
		public override void DrawIcon (RectangleF rect, BitmapDrawable image)
		{
			Context.DrawBitmap (image.Bitmap, null, rect.ToAndroidRectF (), new Paint ());
		}

		/// <summary>
		/// Measures with the fill paint only, against the box left after the margins. Width is
		/// clamped at zero when the margins exceed it; height is passed on as computed, even if
		/// negative. Only the bounds and font size are copied into the result.
		/// </summary>
		public override MeasureResult MeasureTextByFrame (RectangleF rect, string text, HorizontalTextAlignment horizontalAlignment = HorizontalTextAlignment.Left, 
			VerticalTextAlignment verticalAlignment = VerticalTextAlignment.Top, float[] margins = null)
		{
			if (margins == null) 
			{
				margins = new float[]{ 0, 0, 0, 0 };
			}

			var measured = TextHelper.MeasureText (_paintFill, text,
				(int)(rect.Width - margins [0] - margins [2]) >= 0 ? (int)(rect.Width - margins [0] - margins [2]) : 0, 
				(int)(rect.Height - margins [1] - margins [3]));

			return new MeasureResult()
				{
					Bounds = measured.Bounds,
					FontSize = measured.FontSize
				};
		}

		/// <summary>
		/// Leaves the shared fill paint's text size at fontSize afterwards. GetTextBounds gives the
		/// smallest rectangle around the glyphs, not the advance width.
		/// </summary>
		public override SizeF MeasureText (string text, float fontSize = 10f)
		{
			using (var measureAndroidRect = new Android.Graphics.Rect ()) 
			{
				_paintFill.TextSize = fontSize;
				_paintFill.GetTextBounds (text, 0, text.Length, measureAndroidRect);

				return new SizeF (measureAndroidRect.Width (), measureAndroidRect.Height ());
			}
		}

		/// <summary>
		/// Both toolbox calls do nothing while no toolbox is attached.
		/// </summary>
		public override void ShowToolbox (EventItemView elm)
		{			
			if (Toolbox != null)
			{
				Toolbox.Show(true, elm);
			}
		}

		public override void HideToolbox ()
		{            
			if (Toolbox != null)
			{
				Toolbox.Show(false);
			}
		}

		public override bool IsEditorShown ()
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// Draws "♩- " plus the tempo with a temporary serif paint sized 12 sp on phones and 18 sp
		/// otherwise. x is 3 dp left of RenderStartX + SignatureWidth. The baseline is 7 dp plus
		/// the text height down, so the top of the text lands near 7 dp.
		/// </summary>
		public override void DrawTempo (int tempo)
		{
			using (var paintText = new Android.Graphics.Paint())
			{
				var tempoText = string.Format("♩- {0}", tempo);
				paintText.SetTypeface(Typeface.Serif);
				paintText.TextSize = ScreenHelper.SpToPx(PlatformHelper.IsPhone ? 12 : 18);

				using (var measureAndroidRectTempo = new Android.Graphics.Rect())
				{
					paintText.GetTextBounds(tempoText, 0, tempoText.Length, measureAndroidRectTempo);

					Context.DrawText(tempoText, EditorEngine.RenderStartX + EditorEngine.SignatureWidth - ScreenHelper.DpToPx(3), 
						ScreenHelper.DpToPx(7) + measureAndroidRectTempo.Height(), paintText);
				}
			}
		}

		/// <summary>
		/// RhythmChars maps the numerator and denominator to single glyphs of the rhythm font,
		/// which are drawn as a two-character string at RenderStartX. The baseline is RenderStartY
		/// + BarHeight - BottomRullerOffset, raised by half the gap between EventHeight and the
		/// glyph height. For example, EventHeight 40 and glyph height 30 raise it by 5.
		/// </summary>
		public override void DrawSignature (int numerator, int denumerator)
		{
			using (var paintText = new Android.Graphics.Paint ()) 
			{
				paintText.SetTypeface (FontProvider.Instance.GetTypeface (TypefaceNames.RhythmsDownstem));
				paintText.TextSize = ScreenHelper.SpToPx (PlatformHelper.IsPhone ? 30 : 45);

				var num = RhythmChars.GetNumeratorChar (numerator);
				var denum = RhythmChars.GetDenumeratorChar (denumerator);

				var sigText = char.ToString ((char)num) + char.ToString ((char)denum);

				using (var measureAndroidRectSig = new Android.Graphics.Rect ()) 
				{
					paintText.GetTextBounds (sigText, 0, sigText.Length, measureAndroidRectSig);

					Context.DrawText (sigText, EditorEngine.RenderStartX, 
						EditorEngine.RenderStartY + EditorEngine.BarHeight - EditorEngine.BottomRullerOffset - Math.Abs (EditorEngine.EventHeight - measureAndroidRectSig.Height ()) / 2, paintText);
				}
			}
		}

		#endregion

		#region implemented properties of EditorEngine

		/// <summary>
		/// Reads straight through to Toolbox, so a toolbox must be attached.
		/// </summary>
		public override EventChord CurrentToolboxChord
		{
			get { return Toolbox.SelectedEventChord; }
		}

		/// <summary>
		/// Drops the toolbox reference, then disposes the canvas, track view and three paints,
		/// nulling each one so a second call skips it. The base class is disposed last.
		/// </summary>
		public override void Dispose ()
		{
			Toolbox = null;

			if (Context != null)
			{
				Context.Dispose ();
				Context = null;
			}

			if (TrackView != null)
			{
				TrackView.Dispose ();
				TrackView = null;
			}

			if (_paintStroke != null)
			{
				_paintStroke.Dispose ();
				_paintStroke = null;
			}

			if (_paintFill != null)
			{
				_paintFill.Dispose ();
				_paintFill = null;
			}

			if (_paintChord != null)
			{
				_paintChord.Dispose ();
				_paintChord = null;
			}

			_viewContext = null;

			base.Dispose();
		}

		#endregion
	}
}
