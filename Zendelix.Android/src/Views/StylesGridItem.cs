/*
 * Handles dragging a style event on the grid. A pan that begins in the right 30% of the item
 * resizes it; a pan that begins anywhere else moves it. A move changes only bar and start, because
 * the row, and so the note and octave, stay fixed. Only Changed pan states are processed after
 * Began; every other state does nothing beyond the base handler. Snapping, rounding and rejection
 * of out-of-section or overlapping results work step by step as in the drum item.
 */
using System.Drawing;
using Zendelix.Helpers;
using Zendelix.Enums;
using Zendelix.Services;
using Zendelix.Sequencer;
using Zendelix.UI;

namespace Zendelix.Views
{
	class StylesGridItem : GridItemBase
	{
        /// <summary>
        /// Both sizes are converted from sp or dp to pixels and are larger on devices that are not
        /// phones.
        /// </summary>
        public float NoteFontSize => ScreenHelper.SpToPx(PlatformHelper.IsPhone ? 17 : 26);

        public float ZeroEventWidth => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 5 : 7.5f);

        #region Constructor

        public StylesGridItem(ContainerGridBase grid, Event evt, RectangleF r) : base(grid, evt, r, EditorUIMode.Style)
		{
		}

		#endregion

		#region Methods

		public override void OnPaned(PointF position, GestureRecognizerState recognizerState)
		{
			base.OnPaned(position, recognizerState);
			var section = ParentGrid.EditorContainer;
			if (recognizerState == GestureRecognizerState.Began)
			{
				// On Began the event is selected, the mode is chosen by grab position, and the
				// grab offset is recorded for moves.
				ParentGrid.CurrEventSelected = Event;
				if (position.X > Frame.Width * 0.7f)
				{
					_editMode = ItemEditMode.Duration;
				}
				else
				{
					_editMode = ItemEditMode.Position;
					_innerOffset = position.X;

				}
				return;
			}

			if (recognizerState == GestureRecognizerState.Changed)
			{
                var trackSegments = new[] { section.MinSubsegmentedWidth, section.MinSubsegmentedWidth2, section.MinSubsegmentedWidth3 };


				var p = PointToView(position, ParentGrid);
				var subsegementedSectionWidth = section.BarWidth / section.Track.Numerator;
				var subsegementationDenumerator = section.Track.Denumerator.To128th();
				var itemBehavior = Event.Behavior;
				var divider =
					itemBehavior.HasValue && itemBehavior != BehaviorType.normal
						? TripletHelper.GetTripletItem(itemBehavior.Value).ActualDenumerator : 0;
				var step = ContainerGridBase.GetStep(section.Track.Numerator, trackSegments, subsegementedSectionWidth, subsegementationDenumerator, divider);

				switch (_editMode)
				{
					// if it's a positioning
					case ItemEditMode.Position:
						p.X = p.X - _innerOffset;
						int bar = (int)(p.X / section.BarWidth);
						// The start in ticks is the fraction of a beat times the ticks per beat.
						// For example, with a 256 px bar, 4 beats, 64 px per beat and To128th() of
						// 32, an X of 300 gives bar 1 and a remainder of 44 px, so 44 / 64 * 32 =
						// 22 ticks, which snaps to 16 with step 8.
						int start = (int)(((p.X % section.BarWidth) / subsegementedSectionWidth) * subsegementationDenumerator);
						start = (int)((int)(start / step) * step);
						int poss = (section.Track.Numerator * (section.Track.Denumerator.To128th()));
						int sectionTicks = poss * section.Section.Bars;
						int itemTicks = poss * bar + start;

						// A negative bar or start clamps to 0, while a position that ends past the
						// section or overlaps another event restores the old bar and start.
						if (bar < 0 || start < 0)
						{
							bar = 0;
							start = 0;
						}
						else 
						if (itemTicks + Event.Duration > sectionTicks)
						{
							bar = Event.Bar;
							start = Event.Start;
						}
						else if (ParentGrid.OverlapsEvent(Event, section.Section, bar, start, Event.Duration))
							{
								bar = Event.Bar;
								start = Event.Start;
							}
						if (Event.Bar != bar || Event.Start != start)
						{
							Event.Bar = bar;
							Event.Start = start;
							#region update item frame
							var w = section.BarWidth / section.Track.Numerator / (section.Track.Denumerator.To128th());
							var xpos = (Event.Bar * section.BarWidth) + (Event.Start * w);
							// Only X is adjusted, because a move never changes the row.
							AdjustFrame(xpos, null);
							#endregion
						}
						break;
					// if it's resizing
					case ItemEditMode.Duration:
					default:

						{
                            var w = section.BarWidth / section.Track.Numerator / (section.Track.Denumerator.To128th());
                            var xpos = (Event.Bar * section.BarWidth) + (Event.Start * w);

                            // Rounds the dragged length to the nearest step; with step 4, a raw
                            // length of 15 becomes 16 and a raw length of 14 becomes 12.
                            int rawLength = (int)((p.X - xpos) / w);
                            int length = (int)((int)(rawLength / step) * step);
                            if ((rawLength % step) > (step / 2f))
                                length += (int)step;
						poss = (section.Track.Numerator * (section.Track.Denumerator.To128th()));
						int totalBarLength = poss * section.Section.Bars;

							// A length that runs past the section end, is zero or less, or
							// overlaps another event keeps the current duration.
							if (poss * Event.Bar + Event.Start + length > totalBarLength)
							{
								length = Event.Duration;
							}
							else if (length <= 0)
							{
								length = Event.Duration;
							}
							else
							{
							if (ParentGrid.OverlapsEvent(Event, section.Section, Event.Bar, Event.Start, length))
								{
									length = Event.Duration;
								}
							}
						// The frame is resized and redrawn only when the duration actually
						// changed.
						if (Event.Duration != length)
							{
								Event.Duration = length;
								var nw = (length != 0 ? w * Event.Duration : ZeroEventWidth);
								AdjustFrame(null, null, nw);
								Redraw(true, false);
							}
						}

						break;
				}



			}
		}
		#endregion
	}
}
