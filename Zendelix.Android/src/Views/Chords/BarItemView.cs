/*
 * Represents one bar of a section's chord strip: it holds the bar's sequencer events and turns
 * each into an EventItemView whose frame is scaled from the bar frame and the track's meter.
 * CalculateBarRendering must set Frame before PopulateBarWithEvents or UpdateBarEventsFrames run,
 * since both derive event frames from it.
 */
#region Using Directives

using System.Collections.Generic;
using System.Drawing;

using Zendelix.Sequencer;

#endregion

namespace Zendelix.Views.Chords
{
    using Enums;
    using Helpers;

    class BarItemView : BaseItemView
    {
        private Track _track;

        public List<EventItemView> BarEvents { get; set; }

        public List<Event> Events { get; set; }

        public SectionItemView SectionItem { get; set; }

        public int Index { get; set; }

        public BarItemView(List<Event> events, SectionItemView sectionItem, int num, Track track)
        {
            _track = track;
            SectionItem = sectionItem;
            Index = num;
            Events = events;

            BarEvents = new List<EventItemView>();
        }

        public void CalculateBarRendering(EditorContainerBase context)
        {
            // Bars sit side by side, so bar 3 with BarWidth 120 spans X 360 to 480, and event
            // frames built from it are in strip coordinates, not bar-local ones.
            Frame = new RectangleF(Index * context.BarWidth, 0, context.BarWidth, EditorEngine.EventHeight);
        }

        public void PopulateBarWithEvents()
        {
            // Clearing first rebuilds every view, so flags such as IsSelected on the old views are
            // lost.
            BarEvents.Clear();

            foreach (var e in Events)
            {
                AddBarEvent(e);
            }
        }

        public void UpdateBarEventsFrames()
        {
            foreach (var e in BarEvents)
            {
                e.Frame = GetEventFrame(e.Event, Frame, _track);
            }
        }

        public EventItemView AddBarEvent(Event e)
        {
            var frame = GetEventFrame(e, Frame, _track);

            var eventItem = new EventItemView(e, this, frame);
            BarEvents.Add(eventItem);

            return eventItem;
        }

        public static RectangleF GetEventFrame(Event e, RectangleF containerFrame, Track track)
        { 
            // One unit of Start or Duration is the bar width over Numerator over To128th(): with
            // width 400, Numerator 4 and To128th() of 32 a unit is 3.125 px, so Start 64 puts X at
            // bar X + 200.
            var eventWidth = (containerFrame.Width / track.Numerator) * (1f / track.Denumerator.To128th());

            var startPos = containerFrame.X + e.Start * eventWidth;

            var actualWidth = e.Duration * eventWidth;

            // A zero or negative duration gets ZeroEventWidth so the frame never collapses.
            return new RectangleF(startPos, 0, actualWidth > 0 ? actualWidth : EditorEngine.ZeroEventWidth, EditorEngine.EventHeight);
        }

        public void AdjustEventStart(EventItemView e)
        {
            // Uses the same unit as GetEventFrame, so the two must change together; only X is
            // recomputed.
            var eventWidth = (Frame.Width / _track.Numerator) * (1f / _track.Denumerator.To128th());

            var startPos = Frame.X + e.Event.Start * eventWidth;

            e.Frame = new RectangleF(startPos, e.Frame.Y, e.Frame.Width, e.Frame.Height);
        }

        public void AdjustEventDuration(EventItemView e)
        {
            var eventWidth = (Frame.Width / _track.Numerator) * (1f / _track.Denumerator.To128th());

            var width = e.Event.Duration * eventWidth;

            e.Frame = new RectangleF(e.Frame.X, e.Frame.Y, width > 0 ? width : EditorEngine.ZeroEventWidth, e.Frame.Height);
        }

        public override void Draw(IDrawAdapter context)
        {
            foreach (var item in BarEvents)
            {
                item.Draw(context);
            }
        }
	}
}
