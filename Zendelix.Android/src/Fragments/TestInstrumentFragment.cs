/*
 * Test screen that shows one InstrumentEditor inside a scroll view. The editor is built for a
 * six-string StringInstrument created from the literal name, count and string values given here,
 * shows 6 frets, selects notes by string and has a 300 by 700 dp frame.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Zendelix.EngineElements;
using Zendelix.Helpers;
using Zendelix.Views;
using System;
using System.Drawing;

namespace Zendelix.Fragments
{
    public class TestInstrumentFragment : BaseFragment
    {

        #region Constructor

        public TestInstrumentFragment()
        {
            RetainInstance = true;
            HasOptionsMenu = true;
        }

        public TestInstrumentFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        { }

        #endregion

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScrollView scrollView = new ScrollView(container.Context);
            scrollView.Layout(0, 0, -1, -1);

            var instrument = new StringInstrument("6-string guitar: standard tuning", 12, new int[] { 4, 9, 14, 19, 23, 28 });

            var instrumentView = new InstrumentEditor(instrument,false,Activity,false);
            instrumentView.FretsToShow = 6;
            instrumentView.SelectionMode = NoteSelectionMode.String;
            instrumentView.Frame = new RectangleF(0, 0, ScreenHelper.DpToPx(300), ScreenHelper.DpToPx(700));
            scrollView.AddElement(instrumentView);

            return scrollView;
        }
    }
}
