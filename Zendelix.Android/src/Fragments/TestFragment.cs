/*
 * Test screen that lays out guitar chord fingerings for a C major chord in two side-by-side
 * columns inside a scroll view. Each fingering is drawn twice at 400 dp square. The maleContainer
 * column gets the default drawing and the femaleContainer column gets the RightHanded variant. At
 * most the first ten fingerings are used.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;

using Zendelix;
using Zendelix.EngineElements;
using Zendelix.Graphics;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Sequencer;
using Zendelix.Views;

using System.Drawing;
using Zendelix.Enums;

namespace Zendelix.Fragments
{
    public class TestFragment : BaseFragment
    {
        #region Constuctor

        public TestFragment()
        {
            // RetainInstance keeps this fragment instance across configuration changes such as
            // rotation.
            RetainInstance = true;
            HasOptionsMenu = true;
        }

        public TestFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        { }

        #endregion

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The ScrollView wraps a horizontal LinearLayout that holds the two vertical columns.
            ScrollView scrollView = new ScrollView(container.Context);
            scrollView.Layout(0, 0, -1, -1);
            LinearLayout scrollContainer = new LinearLayout(container.Context);
            scrollContainer.Orientation = Orientation.Horizontal;
            scrollContainer.Layout(0, 0, -1, -1);
            scrollView.AddView(scrollContainer);

            LinearLayout maleContainer = new LinearLayout(scrollContainer.Context);
            maleContainer.Orientation = Orientation.Vertical;
            maleContainer.Layout(0, 0, -1, -1);
            scrollContainer.AddView(maleContainer);

            LinearLayout femaleContainer = new LinearLayout(scrollContainer.Context);
            femaleContainer.Orientation = Orientation.Vertical;
            femaleContainer.Layout(0, 0, -1, -1);
            scrollContainer.AddView(femaleContainer);

            var chordServices = Resolve<GuitarChordsService>();
            // Fingerings come from the C major formula produced by the chord service.
            var chordFigerings = chordServices.GetAllChordFingerings(
                Resolve<ChordService>().Major.ToFormula(Semitone.C));

            // Stops at ten fingerings, or sooner if fewer are returned. An empty list leaves both
            // columns empty.
            for (int i = 0; i < Math.Min(10, chordFigerings.Count); i ++)
            {
                var left = new GuitarChordFingering(RectangleF.Empty, chordFigerings[i], null, false, false, null, Activity);
                left.Frame = new RectangleF(0, 0, ScreenHelper.DpToPx(400), ScreenHelper.DpToPx(400));
                maleContainer.AddElement(left);
                var right = new GuitarChordFingering(RectangleF.Empty, chordFigerings[i], null, false, false, null, Activity);
                // Same fingering as on the left, differing only in RightHanded being set.
                right.RightHanded = true;
                right.Frame = new RectangleF(0, 0, ScreenHelper.DpToPx(400), ScreenHelper.DpToPx(400));
                femaleContainer.AddElement(right);
            }

            return scrollView;
        }
    }
}
