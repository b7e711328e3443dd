/*
 * Shows a row of guitar chord fingering panels, three on phones and four otherwise, under a one-dp
 * black top line. SetChords takes a list of sequencer events, and when its first event differs
 * from the stored first one, RefreshTabs looks up a fingering for each event's chord formula and
 * passes it to the panel at the same index. Panel layout, redraw and visibility changes are posted
 * to the UI thread, so the view must be created with an Activity context. OnLayout spreads the
 * panels evenly with five-dp margins, and Dispose disposes every panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.UI;

namespace Zendelix.Views
{
    public class Fingering : RelativeLayout
    {

        public static EngineColor fBackgroundColor = new EngineColor (0xf4, 0xf3, 0xee, 0xff);
        List<Zendelix.Sequencer.Event> _currEvents;

        List<GuitarChordFingering> _currTabs = new List<GuitarChordFingering> {
        };

        float HMargin
        {
            get
            {
                return ScreenHelper.DpToPx(5);
            }
        }

        float VMargin
        {
            get
            {
                return ScreenHelper.DpToPx(5);
            }
        }

        public static int TabsCount
        {
            get
            {
                if (PlatformHelper.IsPhone)
                {
                    return 3;
                }
                else
                {
                    return 4;
                }
            }
        }


        public Fingering(Context context) : base(context)
        {
            SetBackgroundColor(fBackgroundColor.ToAndroidColor());


            View topSeparator = new View(Context);
            topSeparator.SetBackgroundColor(Android.Graphics.Color.Black);
            AddView(topSeparator, new RelativeLayout.LayoutParams(LayoutParams.MatchParent,(int)ScreenHelper.DpToPx(1)));

            for (int i = 0; i < TabsCount; i++) {
                _currTabs.Add(new GuitarChordFingering(System.Drawing.RectangleF.Empty,null,null,
                    false,true,null,Context,i));

                AddView(_currTabs[i].NativeView);
            }
        }

        public Fingering(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            LayoutTabs(l,t,r,b);
        }

        public void UpdateTab(int idx)
        {
            _currTabs[idx].UpdateChord();
        }

        void LayoutTabs(int l, int t, int r, int b)
        {
            // Splits the width into equal panels with a margin before, between and after them;
            // with Width 400, HMargin 10 and four tabs, (400 - 50) / 4 = 87.5 floors to 87, so tab
            // 2 starts at 2 × 97 + 10 = 204.
            float tabWidth = (float)Math.Floor((Width - (TabsCount + 1) * HMargin) / TabsCount);
            float tabHeight = (float)((Height - VMargin*2));

            _currTabs.ForEach(tab =>
            {
                tab.Frame = new RectangleF(
                _currTabs.IndexOf(tab) * (tabWidth + HMargin) + HMargin,
                VMargin, tabWidth, (float)tabHeight);


                tab.Redraw(true,false);
            });
        }


        public void SetChords(List<Zendelix.Sequencer.Event> events)
        {
            // An empty list hides every panel and forgets the stored events, so the next non-empty
            // list always triggers a refresh.
            if (events.Count == 0)
            {
                (Context as Activity).RunOnUiThread(() =>
                {
                    _currTabs.ForEach(t => t.Hidden = true);
                    _currEvents = null;
                });

                return;
            }

            // Only the first events are compared, so a new list whose first event matches the
            // stored one leaves the panels unchanged.
            if (_currEvents == null || _currEvents[0] != events[0])
            {
                _currEvents = events;
                RefreshTabs();
            }
        }

        void RefreshTabs()
        {
            _currEvents.ForEach(e =>
            {
                // The fingering is looked up here on the calling thread; a chord for which the
                // service returns null leaves its panel holding whatever it had before.
                var descr = Container.Instance.Resolve<GuitarChordsService>().GetChordFingering(e.Chord.Formula);

                if (descr != null)
                {
                    _currTabs[_currEvents.IndexOf(e)].SetChord(descr, e.Chord);
                }

            });



            // Captured so the posted action uses this list even if _currEvents is replaced before
            // it runs; panels at or past its count are hidden.
            var shownEvents = _currEvents;
            (Context as Activity).RunOnUiThread(() => {
                _currTabs.ForEach(t =>
                {
                    t.UpdateLayout();
                    t.Redraw(true, false);
                    t.Hidden = _currTabs.IndexOf(t) >= shownEvents.Count;
                });
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_currTabs != null)
                {   
                    foreach (var tab in _currTabs) {
                        tab.Dispose();
                    }
                    _currTabs.Clear();
                }
            }
            base.Dispose(disposing);
        }

    }
}
