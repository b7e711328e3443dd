/*
 * Draws a guitar chord diagram: string and fret lines, circles or an X per string, finger numbers,
 * an optional barre, row markers and a note name under each string. SetChord stores the fingering
 * descriptor with its notes and fingers; OnDraw looks up a recorded Picture in a memory cache
 * keyed by chord text, fingers and view size, and records a new one through PerformDrawing on a
 * miss. The AndroidDrawAdapter targets the recording canvas only while PerformDrawing runs. With
 * hardware acceleration the picture is replayed into a reused bitmap; otherwise it is drawn
 * directly.
 */
using System;
using System.Drawing;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Zendelix.Enums;
using Zendelix.Sequencer;
using Zendelix.Helpers;
using Zendelix.UI;
using Zendelix.Services;

namespace Zendelix.Views
{
    public class GuitarFingeringView : RelativeLayout
    {


        AndroidDrawAdapter _adapter;
        Android.Graphics.Bitmap _cachedBitmap;
        Canvas _cacheCanvas;
        Paint _cachePaint;

        //colors
        internal static EngineColor SelectedColor = new EngineColor(0, 122, 255);
        internal static EngineColor StrokeColor = new EngineColor(0, 0, 0, 255);
        internal static EngineColor FingerColor = new EngineColor(255, 255, 255, 255);
        internal static EngineColor BarreColor = new EngineColor(200, 200, 200, 255);
        internal static EngineColor ColorMarkStroke = new EngineColor(145, 145, 145, 255);
        internal static EngineColor ColorMarkFill = new EngineColor(230, 230, 230, 255);

        /// <summary>
        /// Six entries of -1; a chord whose notes equal this array is not drawn at all.
        /// </summary>
        int[] _deadChord;
        /// <summary>
        /// One entry per string; its length sets the column count used by the layout in
        /// PerformDrawing, and it is passed to NoteHelper.NoteByApp to name the note shown under
        /// each string.
        /// </summary>
        int[] _tune;

        /// <summary>
        /// Divisors for the diagram cells: w / 8 sizes circles and text boxes, and h / 7 is the
        /// height of one fret row.
        /// </summary>
        const int widthRatio = 8;
        const int heightRatio = 7;

        int[] _notes;
        int[] _fingers;

        /// <summary>
        /// When true, strings are drawn in reverse order and the barre ends are mirrored with 5 -
        /// index.
        /// </summary>
        public bool RightHanded { get; set; }

        GuitarChordsService.GuitarChordDescriptor _gChordDescr;
        EventChord _chord;

        float HOffset
        {
            get { return 0; }
        }

        /// <summary>
        /// Text size for the note names under the strings: 8 sp on phones and 10 sp otherwise; it
        /// also offsets their box vertically.
        /// </summary>
        float StringNoteFontSize
        {
            get
            {
                if (PlatformHelper.IsPhone)
                {
                    return ScreenHelper.SpToPx(8);
                }
                else
                {
                    return ScreenHelper.SpToPx(10);
                }
            }
        }

        public GuitarFingeringView(Context context) : base(context)
        {
            Init();
        }
        public GuitarFingeringView(Context context, IAttributeSet atr) : base(context, atr)
        {
            Init(atr);
        }
        public GuitarFingeringView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();

        }
        public GuitarFingeringView(Context context, IAttributeSet atr, int defStyle) : base(context, atr, defStyle)
        {
            Init(atr);

        }

        void Init(IAttributeSet atr = null)
        {
            _adapter = new AndroidDrawAdapter(this);
            _cachePaint = new Paint();
            _cacheCanvas = new Canvas();


            _tune = new int[] { 4, 9, 14, 19, 23, 28 };
            _deadChord = new int[_tune.Length];
            for (int i = 0; i < _tune.Length; i++)
            {
                _deadChord[i] = -1;
            }

            SetBackgroundColor(Android.Graphics.Color.Red);
        }

        public void SetChord(GuitarChordsService.GuitarChordDescriptor gChordDescr, EventChord chord)
        {
            _gChordDescr = gChordDescr;
            _chord = chord;



            _notes = _gChordDescr?.Notes;
            _fingers = _gChordDescr?.Fingers;
        }

        public string GetChordKey()
        {
            // Identifies the drawn content; for example, the chord text followed by fingers 0, 3
            // and 2 gives "<chord text>_0-3-2". OnDraw appends the width and height to this to
            // make the cache key.
            return string.Format("{0}_{1}", StringHelper.GetChordFullText(_chord), string.Join("-", _fingers));
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            // Nothing is drawn until the view has a positive size, which also keeps a zero size
            // out of the bitmap created below.
            if (Width <= 0 || Height <= 0)
            {
                return;
            }

            LruPicture pic = null;




            // The key includes the size, so a resized view records a new picture instead of
            // reusing one drawn at other dimensions.
            var picKey = string.Format("{0}_{1}_{2}", GetChordKey(), Width.ToString(), Height.ToString());
            
            pic = CacheFactory.GetItemFromMemCache<LruPicture>(picKey);
            if (pic == null) {

                // Only necessary when using HW Rendering
                // When using SW rendering, just let it leak on recycle 
                if (IsHardwareAccelerated && _cachedBitmap != null) 
                { 
                    ImageHelper.DestroyBitmap(ref _cachedBitmap); 
                }


                // Create the picture
                pic = new LruPicture(new Picture());
                
                // Recording on canvas
                using (Canvas c = pic.Picture.BeginRecording(this.Width, this.Height)) {
                    // PerformDrawing issues all its drawing through the adapter, so the adapter's
                    // Context is set to the recording canvas around the call, and EndRecording
                    // follows only after it is reset.
                    _adapter.Context = c;
                    PerformDrawing(canvas);
                    _adapter.Context = null;
                    pic.Picture.EndRecording();
                }

                // The picture is stored before it is shown, so a later draw of the same chord at
                // the same size reuses it without recording again.
                CacheFactory.AddItemToMemoryCache(picKey, pic, false);
            } 
       
            
            // If we are using hardware rendering, we need to "copy" our 
            // picture in a bitmap (initialized once). The process is quite CPU intensive...
            if (this.IsHardwareAccelerated)
            {
                // The bitmap is created at the current size and reused while its size matches
                // the view.
                if (this._cachedBitmap == null || this._cachedBitmap.Width != this.Width || this._cachedBitmap.Height != this.Height)
                {
                    if (this._cachedBitmap != null)
                    {
                        ImageHelper.DestroyBitmap(ref this._cachedBitmap);
                    }
                    this._cachedBitmap = ImageHelper.CreateBitmap(this.Width, this.Height, base.Context, null);
                    this._cacheCanvas.SetBitmap(this._cachedBitmap);
                }
                // Do not forget to save and restore
                this._cacheCanvas.Save();
                // Filling with white first clears the previous frame from the reused bitmap before
                // the picture is replayed onto it.
                this._cacheCanvas.DrawColor(Android.Graphics.Color.White);
                pic.Picture.Draw(this._cacheCanvas);
                
                    canvas.DrawBitmap(this._cachedBitmap, 0, 0, this._cachePaint);
                this._cacheCanvas.Restore();
            } else {
                // For SW rendering, just draw our picture
                canvas.DrawPicture(pic.Picture);
                }
            }
            
        /// <summary>
        /// Lays the diagram out on a grid of eight columns and seven rows. With six strings and w =
        /// 160, h = 140, columns and rows are 20 px each; fret lines run at y = 20 to 120 and
        /// string lines at x = 40 to 140. A note of -1 draws an X, 0 an outlined circle above the
        /// first line, and a higher value a filled circle in row note - minNote + 1.
        /// </summary>
        void PerformDrawing(Canvas canvas) {
            float strokeWidth = 1;

            strokeWidth = 2;

            if (_gChordDescr == null)
            {
                return;
            }

            var minMaxNotes = NoteHelper.GetMinMaxNotes(_notes);

            var minNote = minMaxNotes[0];

            var actMinNote = NoteHelper.GetActualMinNote(_notes);



            int w = Width;
            int h = Height;
            
            // When the notes equal the six -1 entries, nothing is drawn, not even the grid.
            if (_deadChord.SequenceEqual(_notes)) {
                return;
            }

            int stringMarkWidth = w / (_tune.Length + 2);
            int fretMarkHeight = h / heightRatio;


            // When minNote is above 1 it is written beside the first row; otherwise the loop below
            // draws the top line at width 4 instead of 2.
            if (minNote > 1)
            {
                _adapter.DrawText(new RectangleF(stringMarkWidth * 0.8f, fretMarkHeight * 1.2f + HOffset, stringMarkWidth * 3 / 2, stringMarkWidth * 3 / 2), minNote.ToString(), true, false, 0);
            }


            for (int i = 0; i < 6; i++)
            {
                _adapter.SetStrokeColor(strokeWidth, StrokeColor);
                if (i == 0 && minNote <= 1)
                {
                    _adapter.SetStrokeColor(strokeWidth + 2, StrokeColor);
                }
                _adapter.DrawLine(new System.Drawing.PointF(stringMarkWidth * 2, fretMarkHeight * (i + 1) + HOffset),
                new System.Drawing.PointF(stringMarkWidth * (_tune.Length + 1), fretMarkHeight * (i + 1) + HOffset));
            }


            _adapter.SetStrokeColor(1, ColorMarkStroke);
            _adapter.SetFillColor(ColorMarkFill);


            bool[] marksArr = new bool[] { false, false, true, false, true, false, true, false, true, false, false, true };



            // Row markers: for up to five rows from minNote, a small circle is centred between the
            // strings wherever marksArr holds true. With minNote = 1, entries 0 to 4 are checked
            // and entries 2 and 4 are true, so circles appear in the third and fifth rows, at y =
            // 70 and 110 when rows are 20 px.
            for (int i = minNote; i < minNote + 5 && i < marksArr.Length;)
            {
                for (int j = minNote; j < marksArr.Length && i < minNote + 5; j++, i++)
                {
                    if (marksArr[j - 1])
                    {
                        _adapter.AddArc(stringMarkWidth * 1.5f + stringMarkWidth * _tune.Length / 2f, fretMarkHeight + fretMarkHeight * (i + 1 - minNote) - fretMarkHeight / 2f + HOffset, w / widthRatio * 0.2f, 0, (float)(Math.PI * 2), true);
                        _adapter.DrawPath(DrawPathMode.FillStroke);

                    }
                }

            }



            bool flagBarre = false;
            float barreOffset = 0f;

            int k;
            // k is the string index shown in drawing column i; it runs from 0 to 5 normally and
            // from 5 down to 0 when RightHanded, which mirrors the diagram.
            if (!RightHanded) { k = 0; } else { k = _tune.Length - 1; }
            for (int i = 0; i < _tune.Length; i++)
            {
                _adapter.SetStrokeColor(strokeWidth, StrokeColor);
                    _adapter.SetFillColor(StrokeColor);

                _adapter.DrawLine(new System.Drawing.PointF(stringMarkWidth * (i + 2), fretMarkHeight + HOffset),
                new System.Drawing.PointF(stringMarkWidth * (i + 2), fretMarkHeight * 6 + HOffset));


                // Open and muted strings get row 0, above the first line. With minNote = 1 and h =
                // 140, a note of 3 gives marginY = 60 + 10 = 70, midway between the third and
                // fourth lines.
                var marker = _notes[k] - minNote + 1;

                if (_notes[k] <= 0) { marker = 0; }

                var marginY = h / heightRatio * marker;
                    marginY += h / heightRatio / 2;

                // On a barre chord, strings at the chord's actual minimum note are not drawn one
                // by one; the first such string only records the row where the bar is drawn after
                // the loop.
                if (!_gChordDescr.HasBarre || _notes[k] != actMinNote)
                {

                    if (_notes[k] == -1)
                    {
                        _adapter.DrawText(new RectangleF(
                            stringMarkWidth * (i + 1f) + w / widthRatio * 0.7f,
                        (float)marginY - w / widthRatio * 0.5f + HOffset,
                        w / widthRatio, w / widthRatio), "X", true, false, 0);
                    }
                    else
                    {
                        _adapter.AddArc(stringMarkWidth * (i + 2), marginY + HOffset, w / widthRatio / 3, 0, (float)(Math.PI * 2), true);

                        if (_notes[k] > 0)
                        {
                            _adapter.DrawPath(DrawPathMode.FillStroke);

                            // The finger label is drawn in FingerColor over the filled circle; a
                            // null result leaves the circle without a label.
                            var finger = NoteHelper.GetFingerForString(_fingers, k);
                            if (finger != null)
                            {
                                _adapter.SetFillColor(FingerColor);
                                _adapter.DrawText(new RectangleF(
                                    stringMarkWidth * (i + 2f) - w / widthRatio / 3,
                                (float)marginY - w / widthRatio / 3 + HOffset,
                                w / widthRatio / 3 * 2, w / widthRatio / 3 * 2), finger, true, true, 0);
                            }

                        }
                        else
                        {
                            _adapter.DrawPath(DrawPathMode.Stroke);
                        }
                    }
                }
                else if (_gChordDescr.HasBarre && !flagBarre)
                {
                    barreOffset = marginY;
                    flagBarre = true;
                }


                // Muted strings get no note name; the others show the short name of their note,
                // bottom-aligned under the last fret line.
                if (_notes[k] >= 0)
                {
                    _adapter.SetFillColor(StrokeColor);

                    var semitone = Semitone.ParseNote(NoteHelper.NoteByApp(_tune, _notes[k], k));
                    if (semitone != null)
                    {
                        _adapter.DrawChord(
                            new RectangleF(stringMarkWidth * (i + 1.5f), fretMarkHeight * 6f + HOffset - (h / heightRatio - StringNoteFontSize) / 2, stringMarkWidth, h / heightRatio),
                            semitone.NameShort,
                            Zendelix.Enums.HorizontalTextAlignment.Center,
                             Zendelix.Enums.VerticalTextAlignment.Bottom,
                             null, StringNoteFontSize, useBoldTypeface: true
                            );
                    }
                }

                if (!RightHanded)
                { k++; }
                else { k--; }
            }



            int startBarre;
            int endBarre;

            // Barre ends come from the descriptor as string indices; when RightHanded they are
            // mirrored with 5 - index to match the reversed columns, 5 being the last index of the
            // six-entry _tune.
            if (RightHanded)
            {
                startBarre = 5-_gChordDescr.BarreStart;
                endBarre = 5-_gChordDescr.BarreEnd;
            } else {
                startBarre = _gChordDescr.BarreStart;
                endBarre = _gChordDescr.BarreEnd;

            }


            if (_gChordDescr.HasBarre)
            {
                _adapter.SetFillColor(BarreColor);
                // The bar spans from the leftmost to the rightmost barre column at the recorded
                // row and is two circle radii high; for example, ends at columns 0 and 5 with w =
                // 160 give x = 40, width 100 and height 12.
                _adapter.AddRect(new System.Drawing.RectangleF(stringMarkWidth * (Math.Min(startBarre, endBarre) + 2), barreOffset + HOffset - w / widthRatio / 3,
                    stringMarkWidth * Math.Abs(endBarre - (startBarre)), (int)(w / widthRatio / 3 * 2)));
                _adapter.DrawPath(DrawPathMode.FillStroke);

                _adapter.SetFillColor(StrokeColor);
                _adapter.AddArc(stringMarkWidth * (startBarre + 2), barreOffset + HOffset, w / widthRatio / 3, 0, (float)(Math.PI * 2), true);
                _adapter.DrawPath(DrawPathMode.FillStroke);
                _adapter.AddArc(stringMarkWidth * (endBarre + 2), barreOffset + HOffset, w / widthRatio / 3, 0, (float)(Math.PI * 2), true);
                _adapter.DrawPath(DrawPathMode.FillStroke);

                _adapter.SetFillColor(FingerColor);
                _adapter.DrawText(new RectangleF(
                            stringMarkWidth * (startBarre + 2f) - w / widthRatio / 3,
                        barreOffset - w / widthRatio / 3 + HOffset, w / widthRatio / 3 * 2, w / widthRatio / 3 * 2), "1", true, true, 0);
                _adapter.DrawText(new RectangleF(
                            stringMarkWidth * (endBarre + 2f) - w / widthRatio / 3,
                        barreOffset - w / widthRatio / 3 + HOffset, w / widthRatio / 3 * 2, w / widthRatio / 3 * 2), "1", true, true, 0);
            }
        }
    }
}
