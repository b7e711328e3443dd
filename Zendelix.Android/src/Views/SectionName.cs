/*
 * Element that paints a section's label: a filled background, border lines along its top and right
 * edges, and the localized section name centred inside. Section must be set before Draw, since the
 * name key is "section_" followed by its Type.
 */
using System;
using System.Drawing;

using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.UI;
using Zendelix.EngineElements;

namespace Zendelix.Views
{
    class SectionName : Element
    {
        public Zendelix.Sequencer.Section Section { get; set; }

        public SectionName(RectangleF frame, object context = null)
        {
            Context = context;
            InitWithFrame(frame);

            BackgroundColor = EngineColors.White;
        }

        protected EngineColor ipBackgroundColor = new EngineColor(244, 243, 238);
        protected EngineColor ipBorderColor = new EngineColor(222, 221, 217);
        protected EngineColor ipHighlightedBorderColor = new EngineColor(60, 60, 60);

        public override void Draw(RectangleF rect = default(RectangleF))
        {
            adapter.SetFillColor(EditorEngine.NormalColor);

            var name = GetString("section_" + Section.Type);

            // Stroke width 0, so only the fill shows for the background.
            adapter.SetStrokeColor(0, ipBackgroundColor);
            adapter.SetFillColor(ipBackgroundColor);
            adapter.DrawFrame(Bounds);

            adapter.SetStrokeColor(ScreenHelper.DpToPx(1), ipBorderColor);
            // Lines run in local coordinates along the top edge and down the right edge; the left
            // and bottom edges get none.
            adapter.DrawLine(new PointF(0, 0), new PointF(Frame.Width, 0));
            adapter.DrawLine(new PointF(Frame.Width, 0), new PointF(Frame.Width, Frame.Height));

            adapter.SetFillColor(new EngineColor(0, 0, 0));
            // Padding is smaller on phones than on tablets.
            adapter.DrawChord(Bounds, name, HorizontalTextAlignment.Center, VerticalTextAlignment.Center, ScreenHelper.DpArrayToPxArray(PlatformHelper.IsPhone ? new float[] { 10, 12, 10, 12 } : new float[] { 20, 14, 20, 14 }));
        }
    }
}
