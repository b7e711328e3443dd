/*
 * Prepares a Picture-based drawing cache for the instrument editor element. The frame constructor
 * creates a cache canvas, paint and picture, and points the shared adapter at the cache canvas so
 * the element's drawing goes there. Dispose releases these three cache objects.
 */
using System;
using System.Drawing;

using Android.Content;
using Android.Graphics;
using Android.Runtime;

using Zendelix.Enums;
using Zendelix.EngineElements;
using Zendelix.Graphics;
using Zendelix.Services;

namespace Zendelix.Renderers
{
    internal class InstrumentEditorRenderer : Renderer
    {
        private Canvas _cacheCanvas;
        private Paint _cachePaint;
        private Picture _cachePicture;
        new public Views.InstrumentEditor Element
        {
            // Reads through base.Element and casts, so an element of any other type makes this
            // getter throw InvalidCastException.
            get { return (Views.InstrumentEditor)base.Element; }
            set { base.Element = value; }
        }

        public InstrumentEditorRenderer(object context, Element element, bool fullMode)
            : this(context, element, RectangleF.Empty, fullMode)
        { }
        public InstrumentEditorRenderer(object context, Element element, RectangleF frame, bool fullMode)
            : base(context, element, frame)
        {
            this._cachePaint = new Paint();
            this._cacheCanvas = new Canvas();
            this._adapter.Context = this._cacheCanvas;

            this._cachePicture = new Picture();
        }

        public InstrumentEditorRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        private void SetCanvasVerticalOffet(float dy)
        {
            // Translate adds up on the canvas, so repeated calls combine their offsets until the
            // canvas state is restored.
            this._cacheCanvas.Translate(0.0f, dy);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each field is checked because an instance made through the Java reference
                // constructor never creates them, and a second Dispose finds them already null.
                if (this._cacheCanvas != null)
                {
                    this._cacheCanvas.Dispose();
                    this._cacheCanvas = null;
                }

                if (this._cachePaint != null)
                {
                    this._cachePaint.Dispose();
                    this._cachePaint = null;
                }

                if (this._cachePicture != null)
                {
                    this._cachePicture.Dispose();
                    this._cachePicture = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
