/*
 * Geometry helpers: degrees to radians (180 gives π) and Euclidean distance, where (0,0) to (3,4)
 * gives 5.
 */
using System;
using System.Drawing;

namespace Zendelix.Helpers
{
    public static class MathHelper
    {
        public static float DegreesToRadians(double angle)
        {
            return (float)(Math.PI * angle / 180.0);
        }

        public static float DistanceBetweenPoints(PointF p1, PointF p2)
        {
            var distance = (float) Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2));
            return distance;
        }
    }
}
