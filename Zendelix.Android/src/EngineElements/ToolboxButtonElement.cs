/*
 * Abstract base for toolbox buttons that holds text, icon, kerning and colour settings. It pushes
 * text, disabled and selected changes to a ToolboxButtonRenderer. Selection works like a radio
 * group: selecting a button clears each sibling ShadowButton in the same parent whose Tag is
 * equal, unless that Tag is negative. Font sizes depend on whether the device is a phone.
 */
using System;
using Zendelix.UI;
using Zendelix.Renderers;
using Zendelix.Helpers;
using Android.Graphics.Drawables;
using Renderer = Zendelix.Renderers.Renderer;
using static Zendelix.Views.EditorToolbox;
using Drawing = System.Drawing;

namespace Zendelix.EngineElements
{
    abstract class ToolboxButtonElement : Element
    {
        private bool _isDisabled = false;
        private string _text;
        protected bool _selected;

        public float TitleKerning { get; set; }
        public float SuperScriptKerning { get; set; }

        public EngineColor DefaultBackgroundColor { get; set; }
        public EngineColor DefaultTextColor { get; set; }
        public EngineColor DisabledBackgroundColor { get; set; }
        public EngineColor SelectedColor { get; set; }
        public EngineColor SelectedBackgroundColor { get; set; }
        public EngineColor DisabledTextColor { get; set; }

        public bool ToggleMode { get; set; }

        public Drawable Icon { get; set; }

        public new ToolboxButtonRenderer NativeView
        {
            get
            {
                return (ToolboxButtonRenderer)base.NativeView;
            }
        }

        protected override Renderer NewNativeView()
        {
            if (Size != Drawing.SizeF.Empty)
                return new ToolboxButtonRenderer(Context, this, Frame);

            return new ToolboxButtonRenderer(Context, this);
        }

        public virtual string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                // Pushed every time, without a change check.
                NativeView.Text = _text;
            }
        }

        public bool IsDisabled
        {
            get
            {
                return _isDisabled;
            }
            set
            {
                // Only a real change refreshes the renderer.
                if (_isDisabled != value)
                {
                    _isDisabled = value;
                    NativeView.Update();
                }
            }
        }

        public virtual bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                if (_selected != value)
                {
                    _selected = value;

                    // find other buttons with the same (non default) id to toggle
                    if (value && (int)Tag > -1)
                    {
                        foreach (var elem in ParentView.Children)
                        {
                            if (elem is ShadowButton && elem.Tag.Equals(Tag) && elem != (Element)this)
                            {
                                ShadowButton but = (ShadowButton)elem;
                                // Deselecting goes through the sibling's own setter with value
                                // false, so the group search does not run again.
                                if (but.Selected)
                                    but.Selected = false;
                            }
                        }
                    }

                    NativeView.Update();
                }
            }
        }

        public float TitleFontSize
        {
            get
            {
                // 17 sp on phones and 26 sp otherwise, converted to pixels.
                return ScreenHelper.SpToPx(PlatformHelper.IsPhone ? 17f : 26f);
            }
        }

        public float SuperScriptFontSize
        {
            get
            {
                // 8 sp on phones or 10 sp otherwise, in pixels, for the superscript.
                return ScreenHelper.SpToPx(PlatformHelper.IsPhone ? 8f : 10f);
            }
        }

    }
}
