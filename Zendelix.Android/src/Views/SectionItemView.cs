/*
 * Represents one song section as a list of bar views and keeps them in step with the section's
 * event list. The constructor creates one BarItemView per bar, handing each the events whose Bar
 * equals its local index and a global index offset by startIdx. It then subscribes to the
 * section's ItemsAdded and ItemsRemoved events, and UnbindSections removes those handlers.
 * CalculateSectionRendering takes its position from the first bar, so it must run after the bars'
 * frames are computed. Draw paints a section title badge, then every bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using Java.Lang;
using Java.IO;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Graphics;
using Zendelix.UI;

namespace Zendelix.Views
{
    internal class SectionItemView : BaseItemView
    {
        /// <summary>
        /// Ordered by local bar index; BarItemView also scans these lists across all sections when
        /// stretching a finished row.
        /// </summary>
        public List<BarItemView> SectionBars = new List<BarItemView>();

        public Section Section { get; set; }

        public TrackItemView TrackView { get; set; }

        public int Index { get; set; }

        private float SectionHeightAdd
        {
            get { return ScreenHelper.DpToPx(4); }
        }

        private EditorEngine _engine;

        private Track _track;

        public SectionItemView(Section section, EditorEngine engine, Track track, TrackItemView trackView, int startIdx, int idx)
        {
            TrackView = trackView;

            Section = section;
            _engine = engine;
            _track = track;
            Index = idx;

            for (int i = 0; i < Section.Bars; i++)
            {
                // ToList runs the filter at once, so each bar keeps the events of bar i even
                // though the lambda captures the loop variable. For example, startIdx 8 with three
                // bars gives total indices 8, 9 and 10.
                SectionBars.Add(new BarItemView(Section.Items.Where(e => e.Bar == i).ToList(), this, i, startIdx + i, _track));
            }

            BindSections();
        }

        private void BindSections()
        {
            Section.ItemsAdded += SectionItemsAdded;
            Section.ItemsRemoved += SectionItemsRemoved;
        }

        /// <summary>
        /// The handlers reference this view, so without this call the section keeps calling into it
        /// after it is discarded.
        /// </summary>
        public void UnbindSections()
        {
            Section.ItemsAdded -= SectionItemsAdded;
            Section.ItemsRemoved -= SectionItemsRemoved;
        }

        private void SectionItemsAdded(object sender, EventsEventArgs e)
        {
            foreach (Event evt in e.Events)
            {
                // Bars are matched by local index, and an event whose Bar has no bar view is
                // skipped.
                BarItemView barView = SectionBars.Where(b => b.Index == evt.Bar).FirstOrDefault();

                if (barView != null)
                {
                    // The event goes into the bar's model list and also gets a pooled view laid
                    // out at once through AddBarEvent.
                    barView.Events.Add(evt);
                    barView.AddBarEvent(evt);
                }
            }
        }

        private void SectionItemsRemoved(object sender, EventsEventArgs e)
        {
            foreach (Event evt in e.Events)
            {
                BarItemView barView = SectionBars.Where(b => b.Index == evt.Bar).FirstOrDefault();

                if (barView != null)
                {
                    // The view is matched by reference to the event; then both lists drop their
                    // entries and the view returns to the pool for reuse.
                    EventItemView barEventView = barView.BarEvents.Where(be => be.Event == evt).FirstOrDefault();

                    barView.BarEvents.Remove(barEventView);
                    barView.Events.Remove(evt);

                    TrackView.Deadpool.ReleaseObject(barEventView);
                }
            }
        }

        public void CalculateSectionRendering()
        {
            // A section with no bars keeps its previous Frame.
            if (SectionBars.Count > 0)
            {
                BarItemView sectionFirstBar = SectionBars[0];
                // We calculate section rendering only relative to itself (x, y)
                // Because we have to add not only section bars measures but also
                // other element width (e.g *sectionname*)
                Frame = new RectangleF(sectionFirstBar.Frame.X, sectionFirstBar.Frame.Y, width: 0, height: 0);
            }
        }

        public override void Draw(EditorEngine context)
        {
            context.SetFillColor(EditorEngine.NormalColor);

            // Draw section type only if it isn't an empty one
            // and if we have more than 1 section since it's safe
            // to assume, that the first one is empty
            if (TrackView.TrackSections.Count > 1)
            {
                string sectionTitle;
                string sectionSample;

                // An empty section type draws an empty title but measures a one-letter sample, so
                // the badge still has a size.
                if (Section.Type != SectionType.Empty)
                {
                    sectionTitle = sectionSample = GetString(key: $"section_{Section.Type.ToString()}");
                }
                else {
                    sectionTitle = "";
                    sectionSample = "a";
                }

                SizeF sectionsize = context.MeasureText(sectionSample, fontSize: EditorEngine.SectionFontSize);

                // The badge is 4 px wider than the measured text and sits at the section's
                // top-left corner, which is the first bar's position.
                var sectionRect = new RectangleF(Frame.X, Frame.Y, sectionsize.Width + 4, sectionsize.Height);

                context.SetStrokeColor(0, new EngineColor(0, 0, 0, 255));
                context.SetFillColor(new EngineColor(0, 0, 0, 255));
                context.DrawRoundedRect(sectionRect, ScreenHelper.DpToPx(2));

                context.SetFillColor(new EngineColor(255, 255, 255, 255));
                context.DrawText(sectionRect, sectionTitle, HorizontalTextAlignment.Center, VerticalTextAlignment.Center, 
                                 ScreenHelper.DpArrayToPxArray(new float[] { 2, 0, 2, 0 }));
            }

            // Bars are drawn after the badge and each bar draws its own rulers and number.
            foreach (BarItemView sectionBar in SectionBars)
            {
                sectionBar.Draw(context);
            }
        }
    }
}
