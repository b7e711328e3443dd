using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Zendelix.Sequencer;
using Zendelix.Graphics;
using Zendelix.Services;
using Zendelix.Helpers;
using Zendelix.Extensions;
using Zendelix.UI;

namespace Zendelix.Views
{
    /// <summary>
    /// One bar of a section: lays itself out in rows, creates pooled chord views for its events and
    /// draws its rulers and beat ticks.
    /// </summary>
    internal class BarItemView : BaseItemView
    {
        private Track _track;

        public List<EventItemView> BarEvents { get; set; }

        public List<Event> Events { get; set; }

        public SectionItemView SectionItem { get; set; }

        /// <summary>
        /// Current bar local index in section
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Current bar global index 
        /// (from the first bar in first section to the last bar in last section)
        /// </summary>
        public int TotalIndex { get; set; }

        /// <summary>
        /// Identifies whether bar is currently placed in row or not
        /// Used for rescaling
        /// </summary>
        private int Row { get; set; }

        /// <summary>
        /// num is the bar's local index in the section and totalNum its global index across all
        /// sections.
        /// </summary>
        public BarItemView(List<Event> events, SectionItemView sectionItem, int num, int totalNum, Track track)
        {
            _track = track;

            SectionItem = sectionItem;

            Index = num;
            TotalIndex = totalNum;

            Events = events;
            BarEvents = new List<EventItemView>();

            // Initalizing row as -1, since bar is not computed yet
            Row = -1;
        }

        /// <summary>
        /// Set our bar rectangle frame
        /// </summary>
        /// <param name="context">EditorEngine context.</param>
        /// <param name="zoom">Zoom.</param>
        /// <param name="isFirstBar">Whether the bar is drawn after the signature.</param>
        public void CalculateBarRendering(EditorEngine context, float zoom, bool isFirstBar)
        {
            // The shortest event with a non-zero duration sets the scale so it gets at least
            // MinChordWidth * zoom; with no such events the whole bar is used instead, giving
            // exactly MinChordWidth * zoom.
            Event minDurationEvent = Events.Where(evt => evt.Duration > 0).OrderBy(evt => evt.Duration).FirstOrDefault();
            // Bar length in 128th notes, e.g. 4/4 gives 32 * 4 = 128.
            int widthIn128th = _track.Denumerator.To128th() * _track.Numerator;

            // For example, with MinChordWidth 40, zoom 1 and a shortest event of 32 in a 128 bar,
            // the bar is 40 / 32 * 128 = 160 wide.
            float barWidth = EditorEngine.MinChordWidth * zoom / (minDurationEvent?.Duration ?? widthIn128th) * widthIn128th;

            float widthLeft = context.EditorWidth - EditorEngine.HorizontalPadding - (context.RenderPosX + (isFirstBar ? EditorEngine.SignatureWidth : 0));

            if (barWidth > widthLeft)
            {
                // A bar wider than a whole empty row is clamped to the row width instead of
                // wrapping.
                if (context.RenderPosX == EditorEngine.RenderStartX)
                {
                    // In this case we dont want to go next row, cause it will be empty
                    barWidth = context.EditorWidth - EditorEngine.HorizontalPadding - EditorEngine.RenderStartX - (isFirstBar ? EditorEngine.SignatureWidth : 0);
                }
                else
                {
                    // Wrapping resets X and moves Y down one bar height plus bottom padding.
                    context.RenderPosX = EditorEngine.RenderStartX;
                    context.RenderPosY += EditorEngine.BarHeight + EditorEngine.BottomPadding;

                    // On goind new row and increasing CurrRow we have to 
                    // resize all bars to fit the row, to prevent unwanted white
                    // gap at the end 
                    ResizeRowToFitWidth(context.CurrRow, widthLeft);

                    // Increase currRow only after going to new row
                    context.CurrRow++;

                    // After the wrap the bar may still be wider than a full row, so it is clamped
                    // again; the signature offset is not subtracted here.
                    if (context.RenderPosX + barWidth > context.EditorWidth - EditorEngine.HorizontalPadding)
                    {
                        barWidth = context.EditorWidth - EditorEngine.HorizontalPadding - EditorEngine.RenderStartX;
                    }
                }
            }

            // Row is recorded so a later wrap can find every bar on this row.
            Row = context.CurrRow;
            Frame = new RectangleF(context.RenderPosX + (isFirstBar ? EditorEngine.SignatureWidth : 0), context.RenderPosY, barWidth, EditorEngine.BarHeight);
            context.RenderPosX += barWidth + (isFirstBar ? EditorEngine.SignatureWidth : 0);
        }

        /// <summary>
        /// Resizes bars to fit the specified width
        /// </summary>
        /// <param name="row">Row.</param>
        /// <param name="widthLeft">Width left.</param>
        private void ResizeRowToFitWidth(int row, float widthLeft)
        {
            // Picks bars already placed on the given row with a lower global index, i.e. the bars
            // before this one on that row.
            List<BarItemView> rowBars = SectionItem.TrackView.TrackSections.SelectMany(ts => ts.SectionBars, (ts, sb) => new { sb })
                                                                            .Where(a => a.sb.Row == row && a.sb.TotalIndex < TotalIndex && a.sb != this)
                                                                            .Select(a => a.sb).ToList();

            // If no earlier bar is on the row, Count is 0 and float division gives infinity or
            // NaN.
            float widthToAdd = widthLeft / rowBars.Count;

            // Bar i moves right by i shares and grows by one share, so the bars stay touching;
            // e.g. 30 left over 3 bars adds 10 to each width and shifts them by 0, 10 and 20.
            for (int i = 0; i < rowBars.Count; i++)
            {
                BarItemView currBar = rowBars[i];
                currBar.Frame = new RectangleF(currBar.Frame.X + (widthToAdd * i), currBar.Frame.Y, currBar.Frame.Width + widthToAdd, currBar.Frame.Height);
            }
        }

        /// <summary>
        /// Returns the old event views to the pool before rebuilding, so views are not leaked or
        /// shown twice.
        /// </summary>
        public void PopulateBarWithEvents()
        {
            BarEvents.ForEach(b => SectionItem.TrackView.Deadpool.ReleaseObject(b));
            BarEvents.Clear();

            foreach (Event e in Events)
            {
                AddBarEvent(e);
            }
        }

        /// <summary>
        /// Call after the bar Frame changes, since event frames are derived from it.
        /// </summary>
        public void UpdateBarEventsFrames()
        {
            foreach (EventItemView evtView in BarEvents)
            {
                evtView.UpdateFrame(GetEventFrame(evtView.Event));
            }
        }

        public EventItemView AddBarEvent(Event e)
        {
            var rect = GetEventFrame(e);

            // Pooled views may already be attached; only new ones are added to the container, at
            // index 0 so they sit behind other subviews.
            EventItemView view = SectionItem.TrackView.Deadpool.GetObject();

            // For some reason event item view deadpooling messed up playing position indicator,
            // moving it behind deadpooled event items, which resulted in it being not displayed where needed. 
            // Following simple code fixes the bug.
            view.Bind(e, this, rect);
            if (view.ParentView == null)
            {
                SectionItem.TrackView.EditorContainer.AddSubview(view, 0);
                // The playing position is brought back to the front each time a view is inserted
                // so it stays above the chords.
                SectionItem.TrackView.EditorContainer.PlayingPosition.MoveToFront();
            }

            BarEvents.Add(view);

            return view;
        }

        private RectangleF GetEventFrame(Event e)
        {
            // Width of one 128th note; e.g. a 160 wide 4/4 bar gives 160 / 4 / 32 = 1.25 per
            // 128th.
            float oneMeasurePartValue = Frame.Width / _track.Numerator * (1f / _track.Denumerator.To128th());
            float width = oneMeasurePartValue * e.Duration;

            // Zero duration events needs zero width, so they are always displayed as square
            // We can't achieve it with multiplying on 0 because its values will be messed up
            return new RectangleF(Frame.X + (e.Start * oneMeasurePartValue), Frame.MaxY() - EditorEngine.BottomRullerOffset - EditorEngine.EventHeight, width > 0 ? width : EditorEngine.ZeroEventWidth, EditorEngine.EventHeight);
        }

        public void UpdateEventFrame(EventItemView e)
        {
            e.UpdateFrame(GetEventFrame(e.Event));
        }

        public override void Draw(EditorEngine context)
        {
            // Width of one beat, used to step the beat ticks.
            float oneNumeratorValue = Frame.Width / _track.Numerator;

            context.SetStrokeColor(ScreenHelper.DpToPx(1), EditorEngine.RullerColor);

            // Draw left bar ruler
            context.DrawLine(new PointF(Frame.X, Frame.Y + EditorEngine.TopRullerOffset), new PointF(Frame.X, Frame.MaxY() - EditorEngine.BottomRullerOffset));
            // Draw bottom bar ruler
            context.DrawLine(new PointF(Frame.X, Frame.MaxY() - EditorEngine.BottomRullerOffset), new PointF(Frame.MaxX(), Frame.MaxY() - EditorEngine.BottomRullerOffset));

            // Draw upper number of bars
            context.SetFillColor(EditorEngine.NormalColor);
            // The number shown comes from context.BarNumber, not from this bar's index, so the
            // caller must set it before each Draw.
            context.DrawText(new RectangleF(Frame.X + ScreenHelper.DpToPx(2), Frame.Y + EditorEngine.TopRullerOffset,
                                            EditorEngine.BarNumberSize.Width, EditorEngine.BarNumberSize.Height),
                             context.BarNumber.ToString(), forcedFontSize: ScreenHelper.SpToPx(12));

            float tick = Frame.X;

            context.SetStrokeColor(ScreenHelper.DpToPx(1), EditorEngine.RullerColor);

            // The last tick, at the bar's right edge, is always drawn; inner beat ticks appear
            // only at SegmentedZoom or above.
            for (int i = 0; i < _track.Numerator; i++)
            {
                tick += oneNumeratorValue;

                // Draw bars segmentation
                if (context.Zoom >= context.SegmentedZoom || i == _track.Numerator - 1)
                {
                    // Beat ticks reach two thirds of the height between the top and bottom rulers.
                    context.DrawLine(new PointF(tick, Frame.MaxY() - EditorEngine.BottomRullerOffset), new PointF(tick,
                                      Frame.MaxY() - EditorEngine.BottomRullerOffset - (Frame.Height - (EditorEngine.TopRullerOffset + EditorEngine.BottomRullerOffset)) * 2f / 3f));
                }
                // Draw extra bars segmentation (half-beat ticks)
                if (context.Zoom >= context.ExtraSegmentedZoom)
                {
                    // Half-beat ticks sit half a beat behind each beat line and reach half the
                    // ruler height.
                    context.DrawLine(new PointF(tick - oneNumeratorValue / 2f, Frame.MaxY() - EditorEngine.BottomRullerOffset),
                                     new PointF(tick - oneNumeratorValue / 2f, Frame.MaxY() - EditorEngine.BottomRullerOffset -
                                                (Frame.Height - (EditorEngine.TopRullerOffset + EditorEngine.BottomRullerOffset)) * 2f / 4));
                }
            }
        }
    }
}
