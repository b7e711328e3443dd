/*
 * Shows the playing position as a background drawable resource, which the frame constructor
 * applies once through SetBackgroundSafe; the class sets nothing else.
 */
using System;
using System.Drawing;

using Android.Content;
using Android.Runtime;

using Zendelix.EngineElements;

namespace Zendelix.Renderers
{
    internal class ChordsPlayingPositionRenderer : Renderer
    {
        public ChordsPlayingPositionRenderer(object context, Element element)
            : this(context, element, RectangleF.Empty)
        { }
        public ChordsPlayingPositionRenderer(object context, Element element, RectangleF frame)
            : base(context, element, frame)
        {
            this.SetBackgroundSafe(Resource.Drawable.chords_playing_position);
        }

        public ChordsPlayingPositionRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        public void LayoutContents(float height)
        { }
    }
}
