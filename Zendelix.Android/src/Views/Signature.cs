/*
 * Shows a tappable header cell with the tempo and time signature. SetParameters stores the values,
 * with a null tempo replaced by 120, and redraws. Draw strokes the bottom and right borders and
 * passes the text to the adapter. Any touch start invokes the callback given to the constructor,
 * and Dispose drops that callback.
 */
using System;
using System.Drawing;
using EngineColor = Zendelix.UI.EngineColor;

using BaseElement = Zendelix.EngineElements.Element;
using Element = Zendelix.EngineElements.Element;
using Zendelix.Services;
using Zendelix.Helpers;
using Zendelix.Sequencer;

namespace Zendelix.Views
{
	class Signature : Element
	{
		EventHandler _tapped;
		const float gridWidthHalf = 1.0f;

		int? _tempo;
		int _numerator;
		int _denumerator;
		public EngineColor sBorderColor = new EngineColor(97, 95, 107);

		public Signature(object context, RectangleF frame, EventHandler tapped)
		{
			Context = context;
			InitWithFrame(frame);
			_tapped = tapped;
			BackgroundColor = EngineColors.White;
		}

		public void SetParameters(int? tempo, int numerator, int denumerator)
		{
			// After this call _tempo is never null; before the first call, Draw receives a null
			// tempo and a zero numerator and denominator.
			_tempo = tempo ?? 120;
			_numerator = numerator;
			_denumerator = denumerator;
			Redraw();
		}

		public override void OnTouchesBegan(PointF position)
		{
			_tapped?.Invoke(this, EventArgs.Empty);
		}

        public override void Draw(RectangleF rect)
		{
			adapter.SetStrokeColor(gridWidthHalf,sBorderColor);

			adapter.DrawLine(new PointF(0, Frame.Height), new PointF(Frame.Width, Frame.Height));
			adapter.DrawLine(new PointF(Frame.Width, Frame.Height), new PointF(Frame.Width, 0));
			adapter.DrawTempoAndSignature(Frame, _tempo, _numerator, _denumerator);
		}

		public override void Dispose()
		{
			_tapped = null;
			base.Dispose();
		}
	}
}
