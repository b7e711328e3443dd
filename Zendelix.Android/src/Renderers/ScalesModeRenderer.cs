/*
 * Shows an on/off switch with a label to its left, both vertically centered in a transparent
 * RelativeLayout sized to the frame. The label text is the element's Text, formatted as a chord
 * string. Each change of the switch raises SelectionChanged with the new checked state, and
 * GetIsSelected reads the same state on demand. Dispose unhooks the switch handler, releases the
 * child views and clears the SelectionChanged subscribers.
 */
using System;
using System.Drawing;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using Zendelix.Controls;
using Zendelix.EngineElements;
using Zendelix.Enums;
using Zendelix.Helpers;

using Color = Android.Graphics.Color;

namespace Zendelix.Renderers
{
    internal class ScalesModeRenderer : Renderer
    {
        public new ScalesModeSwitch Element
        {
            get { return (ScalesModeSwitch)this._element; }
            set { base.Element = value; }
        }

        #region child views

        private RelativeLayout container;
        private TextView _text;
        /// <summary>
        /// Raised with the switch's checked state after every change. Dispose clears the
        /// subscribers.
        /// </summary>
        public event ScalesModeSwitch.SelectedChangedHandler SelectionChanged;
        private SwitchCompat _switch;

        #endregion

        public ScalesModeRenderer(object context, Element element)
            : this(context, element, RectangleF.Empty)
        { }
        public ScalesModeRenderer(object context, Element element, RectangleF frame)
            : base(context, element, frame)
        {
            this.container = new RelativeLayout(this.Context);
            using (
                RelativeLayout.LayoutParams containerLayoutParams = new RelativeLayout.LayoutParams((int)this._frame.Width,
                                                                                                    (int)this._frame.Height))
            {
                this.container.LayoutParameters = containerLayoutParams;
            }
            this.container.SetBackgroundColor(Color.Transparent);
                
            // The id gives the label a view to position against with the LeftOf rule, so it only
            // has to be unique within the container.
            this._switch = new SwitchCompat(this.Context) {Id = 1};
            this._switch.ShowText = false;
            // A right padding of 5 dp keeps the switch off the container's right edge.
            this._switch.SetPadding(0, 0, (int) ScreenHelper.DpToPx(5f), 0);
            this._switch.CheckedChange += this.SwitchCheckedChange;
            using (var switchLayoutParams = new RelativeLayout.LayoutParams(LayoutParams.WrapContent,
                                                                            LayoutParams.WrapContent))
            {
                switchLayoutParams.AddRule(LayoutRules.CenterVertical);
                // The switch is pinned to the right edge, and the label sits to its left, so the
                // label's position moves with the switch's width.
                switchLayoutParams.AddRule(LayoutRules.AlignParentRight);
                this._switch.LayoutParameters = switchLayoutParams;
                this.container.AddView(this._switch);
            }

            this._text = new TextView(this.Context);
            this._text.Typeface = FontProvider.Instance.GetTypeface(TypefaceNames.RobotoCondensed);
            this._text.SetBackgroundColor(Color.Transparent);
            this._text.SetTextColor(Color.Black);
            this._text.SetTextSize(ComplexUnitType.Sp, 14);
            this._text.SetSingleLine();
            // The element's text fills the first part of the chord string, the second part is
            // empty, and the engine's kerning value is applied. The Spannable buffer keeps the
            // styled spans.
            using (var first = TextHelper.GetAttributedChordString(this.Element.Text, "", AndroidEditorEngine.sfKerning))
            {
                this._text.SetText(first, TextView.BufferType.Spannable);
            }

            using (var textLayoutParams = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent))
            {
                textLayoutParams.AddRule(LayoutRules.CenterVertical);
                textLayoutParams.AddRule(LayoutRules.LeftOf, this._switch.Id);
                this._text.LayoutParameters = textLayoutParams;

                this.container.AddView(this._text);
            }

            this.AddView(container);
        }

        public ScalesModeRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // Uses the frame's Width and Height, like the other renderers, since the container is
            // laid out in the renderer's own coordinates.
            this.container.Layout(0, 0, (int) this._frame.Width, (int) this._frame.Height);
        }

        private void SwitchCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Reads Checked from the switch, which already holds the new state when this event
            // fires.
            if (SelectionChanged != null)
            {
                SelectionChanged(this._switch.Checked);
            }
        }

        public bool GetIsSelected()
        {
            return this._switch.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.container.RemoveAllViews();
                if (this._switch != null)
                {
                    // The handler is removed before the switch is disposed, so the switch no
                    // longer calls into this renderer.
                    this._switch.CheckedChange -= this.SwitchCheckedChange;
                    this._switch.Dispose();
                    this._switch = null;
                }


                if (this._text != null)
                {
                    // The typeface comes from the shared FontProvider, so only the label's
                    // reference to it is dropped; the typeface itself is not disposed.
                    this._text.Typeface = null;
                    this._text.Dispose();
                    this._text = null;
                }

                this.RemoveAllViews();

                this.container.Dispose();
                this.container = null;

                // Drops every subscriber so that none stays reachable through this renderer.
                this.SelectionChanged = null;

            }

            base.Dispose(disposing);
        }
    }
}
