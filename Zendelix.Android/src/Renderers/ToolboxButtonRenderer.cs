/*
 * Renders a toolbox button as a background drawable with a centered title label and, when the
 * element has an icon, a centered image at half the frame height. Setting Text formats the title,
 * as plain text for accidental buttons and as a two-part chord string otherwise, and then fits the
 * font to the frame. Update switches the background drawable and the title color between the
 * disabled, selected and default states, in that priority. Subclasses can change the font fitting
 * through FontSizeDecrease and can extend Update.
 */
using System;
using System.Drawing;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

using Zendelix.EngineElements;
using Zendelix.Enums;
using Zendelix.Graphics;
using Zendelix.Helpers;

using Color = Android.Graphics.Color;

namespace Zendelix.Renderers
{
    internal class ToolboxButtonRenderer : Renderer
    {
        /// <summary>
        /// Passed to the font fitting in the Text setter. This class passes 0, and a subclass can
        /// override the value.
        /// </summary>
        public virtual float FontSizeDecrease { get { return 0; } }

        #region child views

        /// <summary>
        /// Protected so that subclasses can add their own views to the container and restyle the
        /// title.
        /// </summary>
        protected RelativeLayout container;
        protected TextView _titleLabel;

        #endregion

        /// <summary>
        /// The property is write-only, so the title can be set but not read back through it.
        /// </summary>
        public string Text
        {
            set
            {
                if (value != null)
                {
                    // Accidental buttons show the string as given, without chord formatting.
                    if (this.Element is Zendelix.Views.EditorToolbox.AccidentalButton)
                    {
                        this._titleLabel.Text = value;
                    }
                    else
                    {
                        // title will be single for simple buttons if no chord part
                        var cq = value.Split('|');
                        using (
                            var attrTitle = Helpers.TextHelper.GetAttributedChordString(
                                cq[0], cq.Length > 1 ? cq[1] : "", AndroidEditorEngine.sfKerning))
                        {
                            this._titleLabel.SetText(attrTitle, TextView.BufferType.Spannable);
                        }
                    }

                    // Runs after every non-null text change, so each new title is fitted to the
                    // frame again.
                    TextHelper.AdjustAutoFontSize(this._titleLabel, this._frame,
                                                  FontProvider.Instance.GetTypeface(TypefaceNames.RobotoCondensed),
                                                  this.Element.TitleFontSize, this.FontSizeDecrease);
                }
                else
                {
                    // A null value clears the label and skips font fitting, so the last fitted
                    // size stays in place.
                    this._titleLabel.Text = null;
                }
            }
        }

        public new ToolboxButtonElement Element
        {
            get { return (ToolboxButtonElement)this._element; }
            set
            {
                base.Element = value;
            }
        }

        public ToolboxButtonRenderer(object context, Element element)
            : this(context, element, RectangleF.Empty)
        { }
        public ToolboxButtonRenderer(object context, Element element, RectangleF frame)
            : base(context, element, frame)
        {
            // The button starts in the default state. Update replaces this drawable when the
            // element becomes disabled or selected.
            this.SetBackgroundResource(Resource.Drawable.common_button_bg);

            this.container = new RelativeLayout(this.Context);
            using (var containerLayoutParams = new RelativeLayout.LayoutParams((int)this._frame.Width, (int)this._frame.Height))
            {
                this.container.LayoutParameters = containerLayoutParams;
            }
            this.container.SetBackgroundColor(Color.Transparent);

            this._titleLabel = new TextView(this.Context);
            this._titleLabel.Typeface = FontProvider.Instance.GetTypeface(TypefaceNames.RobotoCondensed);
            this._titleLabel.SetBackgroundColor(Color.Transparent);
            this._titleLabel.SetTextColor(Element.DefaultTextColor.ToAndroidColor());
            // The element's TitleFontSize is taken as a size in pixels.
            this._titleLabel.SetTextSize(ComplexUnitType.Px, Element.TitleFontSize);
            this._titleLabel.SetSingleLine();

            using (var titleLayoutParams = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent))
            {
                // Centered within the container, which is sized to the frame, so the title stays
                // centered on the button.
                titleLayoutParams.AddRule(LayoutRules.CenterInParent);
                this._titleLabel.LayoutParameters = titleLayoutParams;

                this.container.AddView(this._titleLabel);
            }
            this.AddView(container);

            // use image othewise
            if (this.Element.Icon != null)
            {
                // The image is added after the label, so it draws over the label when both are
                // present.
                using (var image = new ImageView(this.Context))
                {
                	// The icon is square at half the frame height, so a frame 60 units high gives
                	// a 30 by 30 icon.
                	var iconSize = this.Frame.Size.Height/2f;
                	using (var iconLayoutParams = new RelativeLayout.LayoutParams((int)iconSize, (int)iconSize))
                	{
	                    iconLayoutParams.AddRule(LayoutRules.CenterInParent);
	                    image.LayoutParameters = iconLayoutParams;
	
	                    image.SetImageDrawable(this.Element.Icon);
	                    this.container.AddView(image);
	                }
                }
            }
        }

        public ToolboxButtonRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            this.container.Layout(0, 0, (int)this._frame.Width, (int)this._frame.Height);
        }

        /// <summary>
        /// Disabled takes priority over selected, so a disabled element keeps the disabled look
        /// even when Selected is true. The label is checked because Dispose sets it to null.
        /// </summary>
        public virtual void Update()
        {
            if (this.Element.IsDisabled)
            {
                this.SetBackgroundResource(Resource.Drawable.common_button_bg_disabled);
                if (this._titleLabel != null)
                {
                    this._titleLabel.SetTextColor(this.Element.DisabledTextColor.ToAndroidColor());
                }
            }
            else if (this.Element.Selected)
            {
                this.SetBackgroundResource(Resource.Drawable.common_button_bg_selected);
                if (this._titleLabel != null)
                {
                    this._titleLabel.SetTextColor(this.Element.SelectedColor.ToAndroidColor());
                }
            }
            else
            {
                this.SetBackgroundResource(Resource.Drawable.common_button_bg);
                if (this._titleLabel != null)
                {
                    this._titleLabel.SetTextColor(this.Element.DefaultTextColor.ToAndroidColor());
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the label's reference to the shared typeface is dropped before the label is
                // disposed.
                if (this._titleLabel != null)
                {
                    this._titleLabel.Typeface = null;
                    this._titleLabel.Dispose();
                    this._titleLabel = null;
                }

                if (this.container != null)
                {
                    this.container.Dispose();
                    this.container = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
