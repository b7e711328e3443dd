/*
 * Shows a grid of PianoView chord displays, one column of three on phones and two by two
 * otherwise, under a one-dp black top line. SetChords takes sequencer events, and when the first
 * event differs from the stored first one, RefreshChords posts a pass to the UI thread that shows
 * each event's chord in the view at the same index and hides the rest. The context must be an
 * Activity because of those posts. OnLayout places each view in its grid cell.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.UI;
using Zendelix.Views.PianoRoll;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Zendelix.Views
{
    public class PianoChords : RelativeLayout
    {
        public static int PianoCountX
        {
            get {
                if (PlatformHelper.IsPhone)
                {
                    return 1;
                }
                else {
                    return 2;
                }
            }
        }
        public static int PianoCountY
        {
            get {
                if (PlatformHelper.IsPhone)
                {
                    return 3;
                }
                else
                {
                    return 2;
                }
            }
        }

        EngineColor fBackgroundColor = new EngineColor(0xf4, 0xf3, 0xee, 0xff);
        List<PianoView> _currChords = new List<PianoView> { };
        List<Event> _currEvents;

        /// <summary>
        /// These margins are raw pixels, not converted from dp as the separator height is.
        /// </summary>
        const float hMargin = 5f;
        const float vMargin = 5f;

        public PianoChords(Context context) : base(context)
        {
            SetBackgroundColor(fBackgroundColor.ToAndroidColor());


            View topSeparator = new View(Context);
            topSeparator.SetBackgroundColor(Android.Graphics.Color.Black);
            AddView(topSeparator,new RelativeLayout.LayoutParams(LayoutParams.MatchParent,(int)ScreenHelper.DpToPx(1)));


            for (int i = 0; i < PianoCountX * PianoCountY; i++)
            {
                _currChords.Add(new PianoView(Context));
                AddView(_currChords[i]);
            }




        }

        public PianoChords(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            LayoutChords();
        }

        void LayoutChords()
        {
            int vCount = PianoCountY;
            int hCount = PianoCountX;

            // Cells are equal in size with a margin around each one. On a phone with Width 300 and
            // Height 330, the width is 300 - 10 = 290 and the height is floor((330 - 20) / 3) =
            // 103, so the third view gets top 2 × 108 + 5 = 221.
            float chordWidth = (float)Math.Floor((Width - (hCount + 1) * hMargin) / hCount);
            float chordHeight = (float)Math.Floor((Height - (vCount+1) * vMargin) / vCount);

            int i = 0;
            for (var vIdx = 0; vIdx < vCount; vIdx++)
            {
                for (var hIdx = 0; hIdx < hCount; hIdx++)
                {
                    // i is the running cell index; the row and column are recomputed from it in
                    // row-major order, and cells past the number of views are skipped.
                    if (i < _currChords.Count)
                    {
                        float topOffset = (i / PianoCountX) * (chordHeight + vMargin) + vMargin;
                        float leftOffset = (i % PianoCountX) * (chordWidth + hMargin) + hMargin;
                        RectangleF frame = new RectangleF(leftOffset, topOffset, chordWidth, chordHeight);

                        _currChords[i].Layout((int)frame.MinX(), (int)frame.MinY(), (int)frame.MaxX(), (int)frame.MaxY());
                    }
                    i++;
                }
            }
        }

        public void SetChords(List<Event> events) {

            if (events.Count == 0)
            {
                // Cleared at once on the calling thread while the hiding is posted to the UI
                // thread, so the next non-empty list always triggers a refresh.
                _currEvents = null;
                (Context as Activity).RunOnUiThread(() =>
                {
                    _currChords.ForEach(t => t.Hidden = true);
                });

                return;
            }

            // Only the first events are compared, so a new list starting with the same event
            // leaves the displays as they are.
            if (_currEvents == null || _currEvents[0] != events[0])
            {
                _currEvents = events;
                RefreshChords();
            }

        }
        void RefreshChords()
        {

            // Captured so the posted action uses this list even if _currEvents changes before it
            // runs; events beyond the number of views are not shown.
            var events = _currEvents;
            (Context as Activity).RunOnUiThread(() => {
                _currChords.ForEach(t =>
                {
                    if (_currChords.IndexOf(t) < events.Count)
                    {
                        t.ShowChord(events[_currChords.IndexOf(t)].Chord);
                        t.Hidden = false;
                    }
                    else {
                        t.Hidden = true;
                    }
                });
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_currChords != null)
                {
                    foreach (var chord in _currChords) {
                        chord.Dispose();
                    }
                    _currChords.Clear();
                }
            }
            base.Dispose(disposing);
        }

    }
}
