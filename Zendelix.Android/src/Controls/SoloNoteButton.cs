/*
 * A note button built on ShadowButton. It carries a note number, uses its own colours when
 * selected, and after each completed tap raises Triggered with the selection state and the note.
 * Popover keys are turned off and popover selections are ignored.
 */
using Zendelix.Enums;
using Zendelix.Renderers;
using Renderer = Zendelix.Renderers.Renderer;
using Zendelix.UI;
using static Zendelix.Views.EditorToolbox;
using Drawing = System.Drawing;

namespace Zendelix.Controls
{
    class SoloNoteButton : ShadowButton
    {
        public delegate void TriggeredEventHandler(bool state, int note);
        public event TriggeredEventHandler Triggered;

        int _note;

        public int Note
        {
            get
            {
                return _note;
            }
            set
            {
                _note = value;
            }
        }

        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                // Writes the field instead of base.Selected, so whatever the base setter does is
                // skipped. The renderer refreshes on every assignment, even when the value is
                // unchanged.
                _selected = value;
                NativeView.Update();
            }
        }

        public new SoloNoteButtonRenderer NativeView
        {
            get
            {
                return (SoloNoteButtonRenderer)base.NativeView;
            }
        }

        protected override Renderers.Renderer NewNativeView()
        {
            if (Size != Drawing.SizeF.Empty)
                return new SoloNoteButtonRenderer(Context, this, Frame);

            return new SoloNoteButtonRenderer(Context, this);
        }

        EngineColor snbBackgroundColor = new EngineColor(92, 194, 118, 255);

        public SoloNoteButton(Drawing.RectangleF frame, string noteText, int note, object context = null) : base (frame, noteText, 15, null, null, context)
        {
            _note = note;
            TitleKerning = -1f;
            SuperScriptKerning = -0.4f;
            HasKeyPopup = false;

            SelectedBackgroundColor = snbBackgroundColor;
            DefaultBackgroundColor = EngineColors.White;
            DefaultTextColor = EngineColors.Black;

            SelectedColor = EngineColors.White;
        }

        internal override void OnTouchedUpInside()
        {
            // Base handling runs first, so Triggered reports Selected as the base left it.
            base.OnTouchedUpInside();

            Triggered?.Invoke(Selected, _note);
        }

        public override void UpdateState()
        {
            base.UpdateState();
        }

        /// <summary>
        /// Empty override: with HasKeyPopup off, a popover selection has no effect here.
        /// </summary>
        public override void PopoverViewDidSelectItemAtIndex(PopoverKeys popoverView, int index)
        {
        }

        public override void Dispose()
        {
            // Handlers are dropped before the base tears down the renderer, so this button keeps
            // no subscriber alive.
            Triggered = null;
            base.Dispose();
        }
    }
}
