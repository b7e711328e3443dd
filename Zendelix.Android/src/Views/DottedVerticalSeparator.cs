/*
 * Draws a vertical dotted line at the view's left edge: one-dp square dots with one-dp gaps, in
 * the editor_songtile_instr color read once at construction.
 */
using System.Drawing;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Zendelix.Helpers;
using Zendelix.UI;

namespace Zendelix.Views {
    public class DottedVerticalSeparator : View {

        Android.Graphics.Color _color;
        public DottedVerticalSeparator(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Init();
        }

        public DottedVerticalSeparator(Context context, IAttributeSet attrs) : base(context, attrs) {
            Init();
        }

        public DottedVerticalSeparator(Context context) : base(context) {
            Init();
        }
        void Init() {
            _color = Resources.GetColor(Resource.Color.editor_songtile_instr);
        }

        protected override void OnDraw(Canvas canvas) {

            var thrLineHeight = ScreenHelper.DpToPx(1);

            using (var p = new Paint()) {
                p.SetStyle(Paint.Style.Fill);
                p.Color = _color;

                // Steps by two dot heights so each dot is followed by an equal gap; with DpToPx(1)
                // = 2 and Height = 9 the dots start at y = 0, 4 and 8, and the last one is clipped
                // at the bottom.
                for (float i = 0; i < this.Height; i += thrLineHeight * 2) {
                    canvas.DrawRect(new RectangleF(0, i, thrLineHeight, thrLineHeight).ToAndroidRectF(), p);
                }
            }
        }
    }
}
