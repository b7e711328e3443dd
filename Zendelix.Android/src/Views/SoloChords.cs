/*
 * Element showing one track section as a strip of chord bars. ShowSection stores the track and
 * sections, builds a SectionItemView that reads them back through this object, lays it out and
 * redraws; Draw lays the section out again before painting the bars and a top border.
 */
using System;

using Android.Graphics;

using Zendelix.EngineElements;
using Zendelix.Renderers;
using Zendelix.Views.Chords;
using Zendelix.Sequencer;
using Zendelix.UI;
using Zendelix.Helpers;
using Zendelix.Enums;
using Zendelix.Services;

namespace Zendelix.Views
{
    class SoloChords : Element
    {
        public static EngineColor ipBorderColor = new EngineColor(222, 221, 217);
        public Zendelix.Views.Chords.SectionItemView SectionItem { get; set; }
        public Track Track { get; set; }
        public Section Section { get; set; }
        public Section TrackSection { get; set; }

        private WeakReference wParentEditor;
        /// <summary>
        /// Held weakly, so this is null once the editor object has been collected.
        /// </summary>
        public EditorContainerBase ParentEditor => wParentEditor?.Target as EditorContainerBase;

        public new RullerRenderer NativeView => (RullerRenderer)base.NativeView;

        protected override Renderer NewNativeView()
        {
            // A known size selects the renderer constructor that takes the frame.
            if (Size != System.Drawing.SizeF.Empty)
            {
                return new RullerRenderer(Context, this, Frame);
            }
            return new RullerRenderer(Context, this);
        }

        public SoloChords(EditorContainerBase container, object context = null)
        {
            Context = context;
            wParentEditor = new WeakReference(container);
            BackgroundColor = EngineColors.White;
            UsePartialDrawing = true;
        }

        public void ShowSection(Track track, Section section, Section trackSection)
        {
            Track = track;
            Section = section;
            TrackSection = trackSection;
            SectionItem = new Zendelix.Views.Chords.SectionItemView(this);
            SectionItem.UpdateLayout(true);
            Redraw(true, false);
        }

        public override System.Drawing.SizeF GetPreferredSize()
        {
            // Sections under 100 bars add RullerHeight to the width: GridWidth 800 and
            // RullerHeight 30 give 830.
            return new System.Drawing.SizeF(ParentEditor.GridWidth + (Section.Bars < 100 ? ParentEditor.RullerHeight : 0), EditorEngine.EventHeight);
        }

        public override void Draw(System.Drawing.RectangleF rect = default(System.Drawing.RectangleF))
        {
            // Laying out with refresh rebuilds every event view on each draw, so state kept on an
            // EventItemView does not outlast a redraw.
            SectionItem.UpdateLayout(true);
            SectionItem.Draw(adapter);

            adapter.SetStrokeColor(ScreenHelper.DpToPx(1), ipBorderColor);
            // The border stops short by the same RullerHeight that GetPreferredSize adds.
            adapter.DrawLine(System.Drawing.PointF.Empty, new System.Drawing.PointF(Frame.Width - (Section.Bars < 100 ? ParentEditor.RullerHeight : 0), 0));
        }
    }
}
