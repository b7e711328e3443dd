/*
 * Declares a ruler service with a static helper that takes a track, a section and a zoom
 * defaulting to 1 and returns a float width.
 */
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Zendelix.Sequencer;
using Zendelix.Services;

namespace Zendelix
{
    public class RullerService
    {
        public RullerService()
        {
        }

        public static float SegmentWidth(Track track, Section segment, float zoom = 1)
        {
            return 0;
        }
    }
}
