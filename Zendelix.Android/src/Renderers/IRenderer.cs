/*
 * Declares what a renderer provides for an Element: its children and parent, drawing switches and
 * alpha, anchor, scale and frame changes, redrawing, animation blocks, point conversion between
 * elements, hit testing and removal from the screen.
 */
using System.Drawing;

using Zendelix.EngineElements;

namespace Zendelix.Renderers
{
    internal interface IRenderer
    {
        Element Element { get; set; }

        object ViewTag { get; set; }

        Element[] Children { get; }
        Element ParentView { get; }

        bool UseDrawingCache { get; set; }
        bool UsePartialDrawing { get; set; }
        bool UseTrueColors { get; set; }
        float AlphaChannel { get; set; }

        /// <summary>
        /// Both animation settings are write-only, so callers can set them through this interface
        /// but cannot read them back.
        /// </summary>
        bool BeginAnimationFromCurrentState { set; }
        double AnimationDuration { set; }

        void ChangeAnchorPointToZero();
        void ChangeAnchorPoint(float? anchorX = null, float? anchorY = null, float? centerX = null, float? centerY = null);
        void Scale(float xs, float ys);

        void SetPinchRecognizerScale(float scale);

        void Redraw(bool secondPass = true, bool doubleCacheRebuild = false);
        void SetShadow();
        void SetEffects();

        void StartAnimations(string anim);
        void EndAnimations();

        void PassFrame(RectangleF frame);

        PointF PointFromView(PointF point, Element fromElem);
        PointF PointToView(PointF point, Element toElem);

        bool IsPointInside(PointF point);

        void RemoveFromScreen();
    }
}
