/*
 * Shows up to MaxInRow instrument icons in a horizontal row. At construction it reads the row
 * margin, icon size and per-row limit from styled attributes, or falls back to fixed defaults, and
 * inflates one icon view per Instruments value except NOINSTR, adding each as a child.
 * InitInstruments then hides every icon and shows only those for the flags passed in, so icons are
 * reused rather than rebuilt on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Zendelix.Dto;
using Zendelix.Extensions;
using Zendelix.Graphics;

namespace Zendelix.Views {
    public class InstrumentsView : LinearLayout {
        public float RowsMargin { get; set; }
        public float IconSize { get; set; }
        public int MaxInRow { get; set; }



        /// <summary>
        /// One pre-built icon view per instrument; InitInstruments only toggles their visibility.
        /// </summary>
        Dictionary<Instruments, View> _instrumentIcons = new Dictionary<Instruments, View>();



        public InstrumentsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Init(context, attrs);
        }

        public InstrumentsView(Context context, IAttributeSet attrs) : base(context, attrs) {
            Init(context, attrs);
        }

        public InstrumentsView(Context context) : base(context) {
            Init(context);
        }

        /// <summary>
        /// The attribute defaults are 1, 14 and 2; without an attribute set the values are 1, 8 and
        /// 2. Icons are created here with the IconSize in effect at that moment, so setting
        /// IconSize later does not resize them.
        /// </summary>
        void Init(Context context, IAttributeSet attrs = null) {
            if (attrs != null) {
                using (TypedArray a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.ItemMetaLinearLayout, 0, 0)) {
                    RowsMargin = a.GetDimension(Resource.Styleable.ItemMetaLinearLayout_instrRowsMargin, 1);
                    IconSize = a.GetDimension(Resource.Styleable.ItemMetaLinearLayout_instrIconSize, 14);
                    MaxInRow = a.GetInteger(Resource.Styleable.ItemMetaLinearLayout_instrMaxInRow, 2);
                }
            } else {
                RowsMargin = 1;
                IconSize = 8;
                MaxInRow = 2;
            }

            foreach (Instruments instr in Enum.GetValues(typeof(Instruments))) {
                if (instr != Instruments.NOINSTR) {
                    _instrumentIcons[instr] = InflateInstrument(instr, IconSize, this);
                }
            }
        }






        public void InitInstruments(Instruments instrFlags) {
            ClearInstruments();

            // Each set flag becomes an entry, with NOINSTR excluded; for example, with MaxInRow 2
            // and three flags set, only the first two returned by GetFlags are shown and the third
            // stays Gone.
            var instrs = instrFlags.GetFlags().Where(f => (Instruments)f != Instruments.NOINSTR).ToList();


            Orientation = Android.Widget.Orientation.Horizontal;

            for (int i = 0; i < MaxInRow && i < instrs.Count; i++) {
                var instrView = _instrumentIcons[(Instruments)instrs[i]];
                instrView.Visibility = ViewStates.Visible;
                instrView.BringToFront();
            }
        }



        /// <summary>
        /// Inflates the compact icon layout without a parent, adds it to the given parent and gives
        /// its ImageView the instrument's drawable.
        /// </summary>
        public View InflateInstrument(Instruments instr, float iconSize, ViewGroup parent) {

            var instrView = View.Inflate(Context, Resource.Layout.InstruentIconCompactLayout, null);
            parent.AddView(instrView);
            instrView.Visibility = ViewStates.Visible;
            instrView.BringToFront();
            instrView.FindViewById<ImageView>(Resource.Id.ImageView).SetImageDrawable(
                GetInstrumentIcon(instr, iconSize));

            return instrView;
        }
        /// <summary>
        /// Every icon is tinted with the editor_songtile_instr color. An instrument without a case
        /// here, such as NOINSTR, ends in an ArgumentException, which is why Init skips NOINSTR.
        /// </summary>
        Drawable GetInstrumentIcon(Instruments instr, float iconSize) {
            var resulColor = Resources.GetColor(Resource.Color.editor_songtile_instr);

            switch (instr) {
                case Instruments.AGUITAR:
                    return Elements.AGuitar(iconSize, resulColor);
                case Instruments.BASS:
                    return Elements.Bass(iconSize, resulColor);
                case Instruments.DRUMSET:
                    return Elements.Drumset(iconSize, resulColor);
                case Instruments.EGUITAR:
                    return Elements.EGuitar(iconSize, resulColor);
                case Instruments.FLUTE:
                    return Elements.Flute(iconSize, resulColor);
                case Instruments.PIANO:
                    return Elements.Piano(iconSize, resulColor);
                case Instruments.SAX:
                    return Elements.Sax(iconSize, resulColor);
                case Instruments.SOLO:
                    return Elements.Solo(iconSize, resulColor);
                case Instruments.VIOLIN:
                    return Elements.Violin(iconSize, resulColor);
            }
            throw new ArgumentException("Invalid instrument type provided: {0}", instr.ToString());
        }

        void ClearInstruments() {
            foreach (var inst in _instrumentIcons.Values) {
                // Gone rather than Invisible, so hidden icons take no space in the row.
                inst.Visibility = ViewStates.Gone;
            }
        }


        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);

        }
    }
}
