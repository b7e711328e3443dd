/*
 * A drum-machine pad that sounds a note on the shared Player while it is touched. Touch start
 * sends NoteOn with velocity 100, and touch end or cancel sends NoteOff; both use the pad's Id as
 * the note and the channel picked by the UI mode.
 */
using System;
using System.Drawing;
using Zendelix.EngineElements;
using Zendelix.Enums;
using Zendelix.Services;

namespace Zendelix.Controls
{
	internal class DrumMachineInstrumentPad : DrumMachineInstrumentPadElement
	{
		public int Id { get; set; }

		/// <summary>
		/// Note Index
		/// </summary>
		/// <value>The note index.</value>
		public int NoteIdex {
			// The Id taken modulo 12; for example, Id 38 gives 2.
			get {
				return this.Id % 12;
			}
		}

		public DrumMachineInstrumentPad (int id, string text, RectangleF frame, EditorUIMode uiMode, bool isHighlighted = false) : base(frame)
		{
			this.BackgroundColor = this.ipBackgroundColor;
			Id = id;
			_uiMode = uiMode;
			_text = text;
			_isHighlighted = isHighlighted;
		}

		protected int Channel
		{
			// Solo mode plays on channel 0 and every other mode uses channel 9. The value is read
			// again on each touch, so a NoteOff matches its NoteOn only while the mode stays the
			// same.
			get 
			{
				return _uiMode == EditorUIMode.Solo ? 0 : 9;
			}
		}

		public override void OnTouchesBegan (PointF position)
		{
			Container.Instance.Resolve<Player>().NoteOn (Channel, Id, 100);
		}
		public override void OnTouchesEnded (PointF position)
		{
			Container.Instance.Resolve<Player>().NoteOff (Channel, Id);
		}
		public override void OnTouchesCanceled (PointF position)
		{
			Container.Instance.Resolve<Player>().NoteOff (Channel, Id);
		}

		public override void Draw(RectangleF rect)
		{
			// Only the bottom and right edges are drawn, each 1 dp wide. The bottom edge switches
			// to the highlighted color, while the right edge always uses the normal border color.
			adapter.SetStrokeColor (Helpers.ScreenHelper.DpToPx (1), _isHighlighted ? ipHighlightedBorderColor : ipBorderColor);
			adapter.DrawLine (new PointF (0, Frame.Height), new PointF (Frame.Width, Frame.Height));
			adapter.SetStrokeColor (Helpers.ScreenHelper.DpToPx (1), ipBorderColor);
			adapter.DrawLine (new PointF (Frame.Width, Frame.Height), new PointF (Frame.Width, 0));
		}
	}
}
