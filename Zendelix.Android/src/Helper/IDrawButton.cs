/*
 * Declares a button that draws itself through an adapter, stroking by default, and exposes its
 * rectangle and a point-containment test.
 */
namespace Zendelix.Helper
{
    public interface IDrawButton
    {
        void Draw(IDrawAdapter adapter, DrawPathMode mode = DrawPathMode.Stroke);
        System.Drawing.RectangleF Positition { get; set; }
        bool Contains(System.Drawing.PointF point);
    }
}
