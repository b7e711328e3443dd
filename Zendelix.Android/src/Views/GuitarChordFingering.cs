/*
 * Draws a guitar chord diagram and opens the fingering chooser when tapped. The constructor or
 * SetChord stores a chord descriptor whose Notes give a fret per string (-1 muted, 0 open) and
 * whose Fingers label the dots. Draw lays out a grid of tune.Length+2 columns and heightRatio rows
 * inside _drawableFrame, with strings on columns 2 to tune.Length+1 and fret lines on rows 1 to 6.
 * In full mode a rounded frame and the chord title occupy a strip of TitleHeight at the top, and
 * every y coordinate is shifted down by HOffset. Taps are accepted only while the player is not
 * playing.
 */
using Android.Content;
using Android.Views;
using Zendelix.Dialogs;
using Zendelix.EngineElements;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Renderers;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.UI;
using Zendelix.Views;
using System;
using System.Drawing;
using System.Linq;

namespace Zendelix.Views
{
    class GuitarChordFingering : Element
    {
        /// <summary>
        /// Per-string tuning used to name the sounding note under each string; its length sets the
        /// number of string columns.
        /// </summary>
        int[] _tune;
        int[] _notes;
        int[] _fingers;
        bool _isSelected;
        const int widthRatio = 8;
        /// <summary>
        /// The diagram's height is split into this many equal rows.
        /// </summary>
        const int heightRatio = 7;
        int _idx;

        /// <summary>
        /// One -1 per string; a chord whose notes all match this is fully muted and Draw leaves it
        /// blank.
        /// </summary>
        int[] _deadChord;
        bool _fullMode;

        GuitarChordsService.GuitarChordDescriptor _gChordDescr;
        EventChord _chord;

        private RectangleF _drawableFrame;

        static internal EngineColor SelectedColor = new EngineColor( (byte)0, (byte)122, (byte)255, (byte)255, ColorMode.ARGB);
        static internal EngineColor StrokeColor = new EngineColor((byte)0, (byte)0, (byte)0, (byte)255, ColorMode.ARGB);
        static internal EngineColor FingerColor = new EngineColor((byte)255, (byte)255, (byte)255, (byte)255, ColorMode.ARGB);
        static internal EngineColor BarreColor = new EngineColor((byte)200, (byte)200, (byte)200, (byte)255, ColorMode.ARGB);
        static internal EngineColor ColorMarkStroke = new EngineColor((byte)145, (byte)145, (byte)145, (byte)255, ColorMode.ARGB);
        static internal EngineColor ColorMarkFill = new EngineColor((byte)230, (byte)230, (byte)230, (byte)255, ColorMode.ARGB);

        public Action<GuitarChordFingering> FingeringTapped { get; set; }

        /// <summary>
        /// The selection is mirrored onto the native renderer.
        /// </summary>
        public bool IsSelected { get { return _isSelected; }
            set
            {
                _isSelected = value;
                this.NativeView.Selected = value;
            }
        }

        /// <summary>
        /// Extra top offset for all grid drawing: the title strip height in full mode, 0 otherwise.
        /// </summary>
        private float HOffset
        {
            get
            {
                if (!_fullMode)
                    return 0;
                return GuitarChordFingeringRenderer.TitleHeight;
            }
        }

        internal string Title
        {
            get
            {
                // Chord text is split at '|' into title and superscript; each is empty when its
                // part is absent.
                var parts = StringHelper.GetChordFullText(_chord).Split('|');
                if (parts.Length > 0)
                    return parts[0];
                else
                    return "";
            }
        }
        internal string SuperScript
        {
            get
            {
                var parts = StringHelper.GetChordFullText(_chord).Split('|');
                if (parts.Length > 1)
                    return parts[1];
                else
                    return "";
            }
        }

        private float ChordNameFontSize
        {
            get
            {
                return ScreenHelper.SpToPx(18);
            }
        }

        private float StringNoteFontSize
        {
            get
            {
                return ScreenHelper.SpToPx(PlatformHelper.IsPhone ? 8 : 10);
            }
        }

        GuitarChordsService _guitarChordService;
        public GuitarChordsService.GuitarChordDescriptor GChordDescriptor
        {
            get
            {
                return _gChordDescr;
            }
            set
            {
                _gChordDescr = value; 
            }
        }

        public new GuitarChordFingeringRenderer NativeView
        {
            get
            {
                return (GuitarChordFingeringRenderer)base.NativeView;
            }
        }

        /// <summary>
        /// The renderer gets the element's frame only once a size is known.
        /// </summary>
        protected override Renderer NewNativeView()
        {
            if (Size != SizeF.Empty)
                return new GuitarChordFingeringRenderer(this.Context, this, Frame, _fullMode);

            return new GuitarChordFingeringRenderer(this.Context, this, _fullMode);
        }

        /// <summary>
        /// Without a tuning a fixed six-entry default is used; without a descriptor _notes and
        /// _fingers stay null and Draw returns early.
        /// </summary>
        public GuitarChordFingering(RectangleF frame, GuitarChordsService.GuitarChordDescriptor gChordDescr = null,
            EventChord chord = null, bool isSelected = false, bool fullMode = false, int[] tune = null, object context = null,
            int idx = -1)
        {
            this.InitWithFrame(frame);

            this.Context = context;
            _guitarChordService = Container.Instance.Resolve<GuitarChordsService>();

            _fullMode = fullMode;

            _gChordDescr = gChordDescr;
            _notes = _gChordDescr?.Notes;
            _fingers = _gChordDescr?.Fingers;
            _chord = chord;
            _isSelected = isSelected;
            _tune = tune ?? new int[] { 4, 9, 14, 19, 23, 28 };
            _idx = idx;
            // Built to the tuning's length so SequenceEqual in Draw compares string for string.
            this._deadChord = new int[_tune.Length];
            for (int j = 0; j < _tune.Length; j++)
                _deadChord[j] = -1;

            this.TapListener = true;
            this.BackgroundColor = EngineColor.White;
        }

        /// <summary>
        /// Key joins the chord text and the fingers separated by '-'.
        /// </summary>
        public string GetChordKey()
        {
            return $"{StringHelper.GetChordFullText(_chord)}_{ string.Join("-", _fingers)}";
        }

        /// <summary>
        /// Taps are ignored while the player is playing.
        /// </summary>
        public override bool TapShouldBegin()
        {
            var player = Container.Instance.Resolve<Player>();
            return (player.State != PlayerState.Playing);
        }

        /// <summary>
        /// Only swaps the chord data; this method does not redraw.
        /// </summary>
        public void SetChord(GuitarChordsService.GuitarChordDescriptor gChordDescr, EventChord chord)
        {
            _gChordDescr = gChordDescr;
            _chord = chord;
            _notes = _gChordDescr?.Notes;
            _fingers = _gChordDescr?.Fingers;
        }

        /// <summary>
        /// Looks the fingering up again by the chord's formula and redraws; _chord must be set and
        /// the service must return a descriptor.
        /// </summary>
        public void UpdateChord()
        {
            var fChord = _guitarChordService.GetChordFingering(_chord.Formula);
            this._gChordDescr = fChord;
            this._notes = this._gChordDescr.Notes;
            this._fingers = this._gChordDescr.Fingers;

            this.Redraw(true);
        }

        public void UpdateLayout()
        {
            this.NativeView.UpdateLayout();
        }

        /// <summary>
        /// In full mode the drawable area starts below the title strip; otherwise it is the whole
        /// frame, of which Draw uses only width and height.
        /// </summary>
        protected override void OnResized()
        {
            if (_fullMode)
                _drawableFrame = new RectangleF(0, GuitarChordFingeringRenderer.TitleHeight, Frame.Width,
                    Frame.Height - GuitarChordFingeringRenderer.TitleHeight);
            else
                _drawableFrame = Frame;
        }

        /// <summary>
        /// The chord is stored in NavigationRepository under a fresh GUID, and only that key and
        /// this diagram's index go into the intent; the result returns to the hosting activity with
        /// request code 19, so Context must be an Activity.
        /// </summary>
        public override void OnTapped(PointF position, GestureRecognizerState state)
        {
            var key = Guid.NewGuid().ToString();
            NavigationRepository.SetOrReplaceObject("event_chord", _chord, key, true);
            var intent = new Android.Content.Intent((Android.Content.Context)Context, typeof (GuitarFingeringsActivity));
            intent.PutExtra("activityGuid", key);
            intent.PutExtra("curr_chord_fingering_idx", _idx);

            var activity = (Android.App.Activity)Context;
            activity.StartActivityForResult(intent, 19);
        }

        public override void Draw(RectangleF rect = default(RectangleF))
        {
            // Stroke width for strings and fret lines; the nut line is drawn 2 wider.
            float StrokeWidth = 2;

            if (_gChordDescr == null)
                return;

            // minNote decides which fret the first row shows; actualMinNote is matched against
            // each string to find barred strings.
            int[] minMaxNotes = NoteHelper.GetMinMaxNotes(this._notes);
            int minNote = minMaxNotes[0];
            int maxNote = minMaxNotes[1];
            int actualMinNote = NoteHelper.GetActualMinNote(this._notes);

            float width = _drawableFrame.Width;
            float height = _drawableFrame.Height; 

            if (_notes != null && _deadChord.SequenceEqual(_notes))
                return;

            // Example: width 320 with six strings gives widthPart 40, so strings sit at x = 80 to
            // 280; height 280 gives heightPart 40 and fret lines at y = 40 to 240 plus HOffset.
            var widthPart = width / (_tune.Length + 2);
            var heightPart = height / heightRatio;

            if (_fullMode)
            {
                adapter.SetStrokeColor(ScreenHelper.DpToPx(1), ColorMarkFill);
                adapter.SetFillColor(FingerColor, false);
                adapter.DrawRoundedFrame(new RectangleF(PointF.Empty, Frame.Size), ScreenHelper.DpToPx(3), true);

                adapter.SetFillColor(StrokeColor, false);
                adapter.DrawChord(new RectangleF(0, 0, width, HOffset), Title,
                    HorizontalTextAlignment.Center, VerticalTextAlignment.Center, null,
                    ChordNameFontSize, 0, SuperScript, true, false);
            }

            // Beyond the first fret, the starting fret number is written left of the grid beside
            // the first fret row.
            if (minNote > 1)
            {
                adapter.DrawText(new RectangleF(widthPart * 0.8f, heightPart * 1.2f + HOffset, widthPart * 3 / 2, widthPart * 3 / 2), minNote.ToString(), true, false, 0);
            }

            for (int i = 0; i < 6; i++)
            {
                adapter.SetStrokeColor(StrokeWidth, StrokeColor);
                // The top line is thickened as the nut only when the diagram starts at the first
                // fret.
                if (i == 0 && minNote <= 1)
                {
                    adapter.SetStrokeColor(StrokeWidth + 2, StrokeColor);
                }

                adapter.DrawLine(new PointF(widthPart * 2, heightPart * (i + 1) + HOffset), new PointF(widthPart * (_tune.Length + 1), heightPart * (i + 1) + HOffset));
            }

            adapter.SetStrokeColor(1, ColorMarkStroke);
            adapter.SetFillColor(ColorMarkFill, false);
            {
                bool[] semitonesMapper =
                    {
              false,
              false,
              true,
              false,
              true,
              false,
              true,
              false,
              true,
              false,
              false,
              true,
            };

                int k = minNote;
                while (k < minNote + 5)
                {
                    // Walks up to five frets from minNote and draws an inlay dot on marked frets;
                    // semitonesMapper is indexed by fret - 1, repeating every octave.
                    for (int j = minNote; k < minNote + 5; j++, k++)
                    {
                        if (semitonesMapper[(j - 1) % semitonesMapper.Length])
                        {
                            // Dots are centred between the middle strings at x = widthPart * (1.5
                            // + tune.Length / 2), which is 4.5 widthPart for six strings, and
                            // halfway down fret row k - minNote + 1.
                            adapter.AddArc(widthPart * 1.5f + widthPart * _tune.Length / 2f,
                                heightPart + heightPart * (k + 1 - minNote) - heightPart / 2 + HOffset, widthPart * 0.2f, 0, (float)Math.PI * 2, true);
                            adapter.DrawPath(DrawPathMode.FillStroke);
                        }
                    }
                }
            }

            bool hasBarre = false;

            float barreHeight = 0;

            int j2;
            // j2 is the string index drawn in column j: left-handed walks strings from 0 upward,
            // right-handed from the last string down, mirroring the diagram.
            if (!RightHanded)
                j2 = 0;
            else
                j2 = _tune.Length - 1;

            for (int j = 0; j < _tune.Length; j++)
            {
                adapter.SetStrokeColor(StrokeWidth, StrokeColor);
                adapter.SetFillColor(StrokeColor, false);
                adapter.DrawLine(new PointF(widthPart * (j + 2), heightPart + HOffset), new PointF(widthPart * (j + 2), heightPart * 6 + HOffset));
                // Row for the dot is fret - minNote + 1, with open and muted strings on row 0
                // above the top line; y is the row's middle. Example: minNote 3 and fret 5 give
                // row 3 and y = 3.5 * heightPart.
                int cfret_num = _notes[j2] - minNote + 1;
                if (_notes[j2] <= 0)
                    cfret_num = 0;
                float y = heightPart * cfret_num;
                y += heightPart / 2;

                {
                    // Strings on the barre fret get no dot of their own; the first such string
                    // records the barre's y, and the bar itself is drawn after the loop.
                    if (!_gChordDescr.HasBarre || _notes[j2] != actualMinNote)
                    {
                        // Muted strings show X above the nut, open strings a hollow circle,
                        // fretted strings a filled dot carrying the finger label when one exists.
                        if (_notes[j2] == -1)
                            adapter.DrawText(new RectangleF(widthPart * (j + 1) + widthPart * 0.7f, y - widthPart * 0.5f + HOffset, widthPart, widthPart), "X", true, false, 0);
                        else
                        {
                            adapter.AddArc(widthPart * (j + 2), y + HOffset, widthPart / 3, 0, (float)Math.PI * 2, true);
                            if (_notes[j2] > 0)
                            {
                                adapter.DrawPath(DrawPathMode.FillStroke);
                                string finger = NoteHelper.GetFingerForString(_fingers, j2);
                                if (finger != null)
                                {
                                    adapter.SetFillColor(FingerColor, false);
                                    adapter.DrawText(new RectangleF((float)(widthPart * (j + 2) - widthPart / 3), (float)(y - widthPart / 3) + HOffset, (float)(widthPart / 3 * 2), (float)(widthPart / 3 * 2)), finger, true, true, 0);
                                }
                            }
                            else
                                adapter.DrawPath(DrawPathMode.Stroke);
                        }
                    }
                    else if (_gChordDescr.HasBarre && !hasBarre)
                    {
                        barreHeight = y;
                        hasBarre = true;
                    }

                    // Each sounding string gets its note name, spelled with flats, in a cell at
                    // the bottom of the grid under its column.
                    if (_notes[j2] >= 0)
                    {
                        adapter.SetFillColor(StrokeColor, false);

                        var semitone = Semitone.ParseNote(NoteHelper.NoteByApp(_tune, _notes[j2], j2), AccidentalType.Flat);

                        if (semitone != null)
                            adapter.DrawChord(new RectangleF(widthPart * (j + 1.5f),
                                heightPart * 6 + HOffset - (heightPart - StringNoteFontSize) / 2,
                                widthPart, heightPart), semitone.NameShort, HorizontalTextAlignment.Center, 
                                VerticalTextAlignment.Bottom, null, StringNoteFontSize, 0, null, true, true);
                    }
                }

                if (!RightHanded)
                    j2++;
                else
                    j2--;
            }

            {
                int barreStart, barreEnd;
                // The right-handed layout mirrors the barre's string indices as 5 - index,
                // matching the reversed column order for six strings.
                if (RightHanded)
                {
                    barreStart = 5 - _gChordDescr.BarreStart;
                    barreEnd = 5 - _gChordDescr.BarreEnd;
                }
                else
                {
                    barreStart = _gChordDescr.BarreStart;
                    barreEnd = _gChordDescr.BarreEnd;
                }

                if (_gChordDescr.HasBarre)
                {
                    adapter.SetFillColor(BarreColor, false);
                    // The barre is a bar 2/3 widthPart tall spanning from the lower to the higher
                    // column and centred on barreHeight, which holds no HOffset yet. A dot
                    // labelled "1" is drawn at each end.
                    adapter.AddRect(new RectangleF(widthPart * (Math.Min(barreStart, barreEnd) + 2), barreHeight + 
                        HOffset - widthPart / 3, widthPart * Math.Abs(barreEnd - barreStart), widthPart / 3 * 2));
                    adapter.DrawPath(DrawPathMode.FillStroke);

                    adapter.SetFillColor(StrokeColor, false);
                    adapter.AddArc(widthPart * (barreStart + 2), barreHeight + HOffset, widthPart / 3, 0, (float)Math.PI * 2, true);
                    adapter.DrawPath(DrawPathMode.FillStroke);

                    adapter.AddArc(widthPart * (barreEnd + 2), barreHeight + HOffset, widthPart / 3, 0, (float)Math.PI * 2, true);
                    adapter.DrawPath(DrawPathMode.FillStroke);

                    adapter.SetFillColor(FingerColor, false);
                    adapter.DrawText(new RectangleF((float)(widthPart * (barreStart + 2) - widthPart / 3), (float)(barreHeight - widthPart / 3 + HOffset), (float)(widthPart / 3 * 2), (float)(widthPart / 3 * 2)), "1", true, true);
                    adapter.DrawText(new RectangleF((float)(widthPart * (barreEnd + 2) - widthPart / 3), (float)(barreHeight - widthPart / 3 + HOffset), (float)(widthPart / 3 * 2), (float)(widthPart / 3 * 2)), "1", true, true);
                }
            }
        }

        public bool RightHanded { get; set; }

        /// <summary>
        /// Clears the tap callback so the element no longer holds a reference to its handler.
        /// </summary>
        public override void Dispose()
        {
            FingeringTapped = null;

            base.Dispose();
        }
    }
}
