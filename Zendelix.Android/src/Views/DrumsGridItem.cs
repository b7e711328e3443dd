/*
 * Handles dragging a drum event on the grid. A pan that begins in the right 30% of the item
 * resizes it; a pan that begins anywhere else moves it. A move snaps the start to the step from
 * ContainerGridBase.GetStep and can switch the event to another instrument row. A resize rounds
 * the length to the nearest step. Any result that runs past the section end or overlaps another
 * event is dropped by restoring the event's previous values, and the frame is adjusted only when
 * the event actually changed.
 */
using System.Drawing;
using Zendelix.Helpers;
using Zendelix.Enums;
using Zendelix.Services;
using System;
using Zendelix.Sequencer;
using Zendelix.UI;

namespace Zendelix.Views
{
	class DrumsGridItem : GridItemBase
	{

		#region Constructor

		public DrumsGridItem(ContainerGridBase grid, Event evt, RectangleF r) : base(grid, evt, r, EditorUIMode.Drumset)
		{
			// A zero-width frame is widened to 5 dp so the item stays visible and can be grabbed.
			if (Frame.Width == 0)
				AdjustFrame(null, null, ScreenHelper.DpToPx(5f));
		}

		#endregion

		#region Methods

        public override void OnTouchesBegan(PointF pos)
        { }

		public override void OnPaned(PointF position, GestureRecognizerState recognizerState)
		{

			base.OnPaned(position, recognizerState);
			var section = ParentGrid.EditorContainer;
			if (recognizerState == GestureRecognizerState.Began)
			{
				// On Began the event is selected and the mode is chosen; _innerOffset records
				// where the item was grabbed so that later moves keep that point under the finger.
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

            var trackSegments = new[] { section.MinSubsegmentedWidth, section.MinSubsegmentedWidth2, section.MinSubsegmentedWidth3 };

			var p = PointToView(position, ParentGrid);
			var subsegementedSectionWidth = section.BarWidth / section.Track.Numerator;
			var subsegementationDenumerator = section.Track.Denumerator.To128th();
			var itemBehavior = Event.Behavior;
			// Events with a non-normal behavior pass their triplet ActualDenumerator to GetStep;
			// events with no behavior or a normal one pass 0.
			var divider =
				itemBehavior.HasValue && itemBehavior != BehaviorType.normal
					? TripletHelper.GetTripletItem(itemBehavior.Value).ActualDenumerator : 0;
			var step = ContainerGridBase.GetStep(section.Track.Numerator, trackSegments, subsegementedSectionWidth, subsegementationDenumerator, divider);

			switch (_editMode)
			{
				// if it's a positioning
				case ItemEditMode.Position:
					// Subtracting the grab offset turns the touch X into the item's new left edge.
					p.X = p.X - _innerOffset;
					int bar = (int)(p.X / section.BarWidth);
					var ds = (p.X % section.BarWidth) / subsegementedSectionWidth;
					int line = (int)((p.Y / section.LineHeight));

					int start = (int)(ds * subsegementationDenumerator);
					// Snaps down to a whole step; for example, start 13 with step 4 becomes 12.
					start = (int)((int)(start / step) * step);
					int poss = (section.Track.Numerator * (section.Track.Denumerator.To128th()));
					// poss is the number of ticks in one bar, and sectionTicks is that count times
					// the section's bar count.
					int sectionTicks = poss * section.Section.Bars;
					int itemTicks = poss * bar + start;
					var grid = ParentGrid as DrumsGrid;
					int? lineValue;
					// A touch above or below the pad rows keeps the event's current note.
					if (line >= 0 && line < grid.InstrumentsMaps.Count)
					{
						lineValue = grid.InstrumentsMaps[line];
					}
					else
					{
						lineValue = Event.Note;
					}


					// A negative bar or start clamps the position to 0 but keeps the new row; an
					// event that would end past the section keeps its old position; an overlap
					// restores both the position and the note.
					if (bar < 0 || start < 0)
					{
						bar = 0;
						start = 0;
					}
					else if (itemTicks + Event.Duration > sectionTicks)
					{
						bar = Event.Bar;
						start = Event.Start;
					}
					else if (ParentGrid.OverlapsEvent(Event, section.Section, bar, start, Event.Duration, lineValue))
					{
						bar = Event.Bar;
						start = Event.Start;
						lineValue = Event.Note;
					}
                    bool hasChanges = false;
					if (Event.Bar != bar || Event.Start != start)
					{
						Event.Bar = bar;
						Event.Start = start;
						hasChanges = true;
					}
					if (Event.Note != lineValue)
					{
						Event.Note = lineValue;
						hasChanges = true;
					}
					#region update item frame
					// The frame is rebuilt from the stored event rather than from the touch, so
					// the item lands on the snapped grid position and row.
					if (hasChanges)
					{
						var w = section.BarWidth / section.Track.Numerator / (section.Track.Denumerator.To128th());
						var xpos = (Event.Bar * section.BarWidth) + (Event.Start * w);
						var ypos = grid.InstrumentsMaps.IndexOf(Event.Note.Value) * section.LineHeight;
						AdjustFrame(xpos, ypos);
					}
					#endregion
					break;
				// if it's resizing
				case ItemEditMode.Duration:
				default:
					#region set new item duration
					{
                        // Rounds to the nearest step: with step 4, a raw length of 14 gives 12
                        // (remainder 2 is not above 2), and a raw length of 15 gives 16.
                        var w = section.BarWidth / section.Track.Numerator / (section.Track.Denumerator.To128th());
                        var xpos = (Event.Bar * section.BarWidth) + (Event.Start * w);

                        int rawLength = (int)((p.X - xpos) / w);
                        int length = (int)((int)(rawLength / step) * step);
                        if ((rawLength % step) > (step/2f))
                            length += (int)step;
					poss = (section.Track.Numerator * (section.Track.Denumerator.To128th()));
					int totalBarLength = poss * section.Section.Bars;

					// A length that runs past the section end, is zero or less, or overlaps
					// another event falls back to the current duration, so nothing changes.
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
					if (Event.Duration != length)
						{
							Event.Duration = length;
							// The width is redrawn only when the duration actually changed.
							var nw = (length!= 0 ? w * Event.Duration : 5f);
							AdjustFrame(null, null, nw);
							Redraw(true, false);
						}
					}
					#endregion

					break;
			}
		}
		#endregion
	}
}
