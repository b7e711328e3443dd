/*
 * Draws one chord event as a pooled view inside a bar: a colored frame, the chord name with its
 * superscript, optionally a related chord below it, a selection arrow, and lyrics in a strip under
 * the event. BarItemView takes instances from a pool and calls Bind with a frame it computed, then
 * UpdateFrame when layout changes. The Frame setter adds BottomRullerOffset to the height, so the
 * view reaches into the ruler strip where lyrics are drawn; DrawableFrame and UpdateFrame subtract
 * that offset again. Selection grows the frame by a 1.5 dp border and moves the shared
 * playing-position indicator to this event.
 */
using System;
using System.Drawing;

using Zendelix.Helpers;
using Zendelix.Enums;
using Zendelix.Engine;
using Zendelix.Graphics;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.EngineElements;
using Zendelix.Extensions;
using Zendelix.UI;

namespace Zendelix.Views
{
    internal class EventItemView : Element
    {
        /// <summary>
        /// Inset on every side between the view bounds and the drawn chord frame, computed once per
        /// instance.
        /// </summary>
        private readonly float innerPadding = ScreenHelper.DpToPx(1);

        public Event Event { get; set; }

        public BarItemView BarView { get; set; }

        public EditorEngine EngineContext { get; set; }

        private bool _isSelected;

        private bool _needsHighlightning;

        private Settings _settings;

        public bool IsSelected {
            get {
                return _isSelected;
            }
            set {
                // Assigning the current value does nothing, so repeated assignments cause no
                // redraw or frame change.
                if (_isSelected != value)
                {
                    _isSelected = value;

                    Redraw();

                    // If we are in multiselect mode, then we just redraw without any events
                    // Because we only change color of
                    if (!EngineContext.TrackView.MultiSelect)
                    {
                        // Only a newly selected event is raised above its siblings and pulls the
                        // playing-position indicator to its start; deselection just lets
                        // UpdateFrame shrink the frame back.
                        if (value)
                        {
                            MoveToFront();
                            BindPlayingPosition();
                        }

                        // With no argument UpdateFrame rebuilds from the current Frame, growing it
                        // by the border when selected and shrinking it when deselected.
                        UpdateFrame();
                    }
                }
            }
        }


        public bool NeedsHighlightning {
            get {
                return _needsHighlightning;
            }
            set {
                if (_needsHighlightning != value)
                {
                    // Highlighting only changes the border colors chosen in Draw, so a redraw is
                    // enough and the frame is left alone.
                    _needsHighlightning = value;

                    Redraw();
                }
            }
        }

        public override RectangleF Frame {
            get {
                return base.Frame;
            }
            set {
                // Callers pass the event rectangle and the view extends below it into the ruler
                // strip. Reading Frame returns the enlarged value, so code that feeds Frame back
                // in must subtract the offset first, as UpdateFrame does.
                base.Frame = new RectangleF(value.X, value.Y, value.Width, value.Height + EditorEngine.BottomRullerOffset);
            }
        }

        private RectangleF DrawableFrame {
            get {
                // Bounds are shrunk by innerPadding on each side, with the bottom ruler strip
                // removed; the chord background, text and arrow stay inside this area.
                return new RectangleF(Bounds.X + innerPadding, Bounds.Y + innerPadding,
                                      Bounds.Width - 2 * innerPadding, Bounds.Height - 2 * innerPadding - EditorEngine.BottomRullerOffset);
            }
        }

        public RectangleF UnselectedDrawableFrame {
            get {
                // The condition reduces to selected and not in multiselect, which is the only
                // state in which UpdateFrame adds the border; in that case the border and ruler
                // strip are removed. Otherwise Frame is returned as it is, ruler strip included.
                if (IsSelected && !(IsSelected && EngineContext.TrackView.MultiSelect))
                {
                    var borderSize = ScreenHelper.DpToPx(1.5f);
                    return new RectangleF(Frame.X + borderSize, Frame.Y + borderSize,
                    Frame.Width - borderSize * 2, Frame.Height - borderSize * 2 - EditorEngine.BottomRullerOffset);
                }
                else
                    return Frame;
            }
        }

        public bool IsRelative 
        {
            get 
            {
                return Event.Chord.Relative != null;        
            }
        }

        public string Title {
            get {
                // GetText yields the root name, an optional slash bass and the chord's user name.
                // The part before the first '|' is the title and the part after it is the
                // superscript: "A|B" gives Title "A" and SuperScript "B", while text with no '|'
                // becomes the whole Title with an empty SuperScript.
                var parts = GetText().Split('|');

                return parts.Length > 0 ? parts[0] : "";
            }
        }

        public string SuperScript {
            get {
                var parts = GetText().Split('|');
                return parts.Length > 1 ? parts[1] : "";
            }
        }

        /// <summary>
        /// Related chord title
        /// </summary>
        /// <value>The title.</value>
        public string RelativeTitle
        {
            get
            {
                // Uses the same '|' split as Title, applied to the related chord's name; with no
                // related chord the result is an empty string.
                string s = GetRelative();
                if (s != null)
                {
                    var parts = s.Split('|');
                    return parts.Length > 0 ? parts[0] : "";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Related chord superscript.
        /// </summary>
        /// <value>The super script.</value>
        public string RelativeSuper
        {
            get
            {
                string s = GetRelative();
                if (s != null)
                {
                    var parts = s.Split('|');
                    return parts.Length > 1 ? parts[1] : "";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Related chords mode from nsettings.
        /// </summary>
        /// <value>The relative mode.</value>
        public RelatedChordsMode RelativeMode
        {
            get
            {
                // Read from the shared Settings on every access, so a changed mode shows on the
                // next draw.
                return _settings.RelatedChordsMode;
            }
        }

        private float SuperScriptHeight {
            get {
                // Converted from dp to pixels on each read, with smaller values on phones.
                return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 12 : 15);
            }
        }

        private float SuperScriptOffset {
            get {
                return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 3 : 5);
            }
        }

        private float ArrowHeight {
            get {
                return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 10 : 15);
            }
        }

        private float ArrowOffset {
            get {
                return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 1 : 2);
            }
        }


        private float[] RootPaddings {
            get { 
                // When a related chord is drawn beneath, the root line gets 0 instead of 5 dp for
                // the second and fourth padding values, so it fits in the shorter top band.
                return ScreenHelper.DpArrayToPxArray((IsRelative && RelativeMode!=RelatedChordsMode.Off) ? new float[] { 2, 0, 2, 0 } : new float[] { 2, 5, 2, 5 });
            }
        }


        private float[] RelativePaddings
        {
            get
            {
                return ScreenHelper.DpArrayToPxArray(new float[] { 2, 2, 2, 5 });
            }
        }

        /// <summary>
        /// Pool constructor: no event or bar is known yet, and Bind supplies them before the view
        /// is shown.
        /// </summary>
        public EventItemView(RectangleF rect, EditorEngine engine, object context = null) : this(null, null, rect, engine, context)
        {
        }

        public EventItemView(Event barEvent, BarItemView barView, RectangleF rect, EditorEngine engine, object context = null)
        {
            Context = context;

            EngineContext = engine;

            // Settings are resolved once; RelativeMode reads through this instance later.
            _settings = Container.Instance.Resolve<Settings>();

            Event = barEvent;
            BarView = barView;

            InitWithFrame(rect);

            // This hack is allowing of deadpooling event item views.
            // Otherwise onTapped() of a TapGestureRecognizer was not being called,
            // which resulted in flickering of the displayed chord.
            UserInteractionEnabled = false; // HACK HACK HACK!!!
            CustomTouchInterception = false; // HACK HACK HACK!!!
        }

        public void Bind(Event barEvent, BarItemView barView, RectangleF rect)
        {
            // Binding makes the view visible again, since a pooled instance is reused for a new
            // event.
            Hidden = false;

            Event = barEvent;
            BarView = barView;

            // The rectangle excludes the ruler strip; the Frame setter adds it.
            Frame = rect;
        }

        public void UpdateFrame(RectangleF rect = default(RectangleF))
        {
            // The flag is true when a non-empty rectangle was passed, because the default argument
            // equals RectangleF.Empty.
            bool isRectEmpty = rect != RectangleF.Empty;

            if (rect == RectangleF.Empty)
            {
                // Rebuilds the event rectangle from the current frame, taking off the ruler strip
                // that the Frame setter will add back.
                rect = new RectangleF(Frame.X, Frame.Y, Frame.Width, Frame.Height - EditorEngine.BottomRullerOffset);
            }

            var borderSize = ScreenHelper.DpToPx(1.5f);

            if (IsSelected)
            {
                // A selected frame grows by 1.5 dp on every side, for example 100 × 40 becomes 103
                // × 43 at one pixel per dp, before the ruler offset is added.
                Frame = new RectangleF(rect.X - borderSize, rect.Y - borderSize,
                                       rect.Width + borderSize * 2, rect.Height + borderSize * 2);
                BindPlayingPosition();
            }
            else
            {
                // A supplied rectangle is used unchanged. Without one, a frame whose height minus
                // the ruler strip exceeds EventHeight is treated as carrying the border and
                // shrinks by 1.5 dp per side; otherwise it stays as it is.
                Frame = isRectEmpty ? rect :
                          Frame.Height - EditorEngine.BottomRullerOffset > EditorEngine.EventHeight ?
                          new RectangleF(rect.X + borderSize, rect.Y + borderSize,
                                            rect.Width - borderSize * 2, rect.Height - borderSize * 2)
                          : rect;
            }
        }

        private void BindPlayingPosition()
        {
            // The indicator is shared by the whole editor and is brought to the front so event
            // views do not cover it.
            var playingPosition = BarView.SectionItem.TrackView.EditorContainer.PlayingPosition;

            playingPosition.MoveToFront();

            var song = BarView.SectionItem.TrackView.Song;
            var main = song.Main;

            // Gives the fraction of the bar at which the event starts; both values are cast so the
            // division keeps the fraction. For example, Start 64 with BarWidthIn128th 128 gives
            // 0.5.
            var offset = (((float)Event.Start) / (float)main.BarWidthIn128th);

            playingPosition.SetPosition(BarView.Frame, BarView.SectionItem.Index, BarView.Index, BarView.TotalIndex, offset);
        }

        private string GetText()
        {
            var result = Event.Chord.Root.NameShort;
            var chord = Event.Chord;

            if (chord.SplitBass != null)
            {
                result += "/" + chord.SplitBass.NameShort;
            }

            // The chord type name is looked up by id in ChordService each time the text is built,
            // so each Title or SuperScript read does one lookup.
            result += Container.Instance.Resolve<ChordService>().FindById(Event.Chord.Id).UserName;

            return result;
        }

        private string GetRelative()
        {
            var chord = Event.Chord;

            // Returns null when there is no related chord, which RelativeTitle and RelativeSuper
            // turn into empty strings.
            return chord.Relative == null ? null : chord.Relative.Name;
        }

        public override void Draw(RectangleF rect)
        {
            // The background follows the root chord in Off mode and the related chord in every
            // other mode; a selected event passes that color through WithCoef with 0.7.
            var color = RelativeMode == RelatedChordsMode.Off ? 
                        (IsSelected) ? EngineColors.WithCoef(EditorEngine.GetChordBackgroundColor(Event.Chord.Root), coef: EngineContext.TrackView.MultiSelect ? 0.7f : 0.7f) :
                        EditorEngine.GetChordBackgroundColor(Event.Chord.Root) :
                        (IsSelected) ? EngineColors.WithCoef(EditorEngine.GetRelativeChordBackgroundColor(Event.Chord.Relative), coef: EngineContext.TrackView.MultiSelect ? 0.7f : 0.7f) :
                        EditorEngine.GetRelativeChordBackgroundColor(Event.Chord.Relative) ;
                
            adapter.SetFillColor(color);
            adapter.SetStrokeColor(ScreenHelper.DpToPx(1), EditorEngine.NormalColor);

            // For border colors, highlighting takes precedence over selection, which takes
            // precedence over the colors derived from the background.
            adapter.DrawColoredFrame(DrawableFrame, true,
                                     NeedsHighlightning ? EditorEngine.ChordLeftTopHighlightColor :
                                     IsSelected ? EditorEngine.GetSelectedChordLeftTopBorderColor() :
                                     EditorEngine.GetChordLeftTopBorderColor(color),
                                     NeedsHighlightning ? EditorEngine.ChordRightBottomHighlightColor :
                                     IsSelected ? EditorEngine.GetSelectedChordRightBottomBorderColor() :
                                     EditorEngine.GetChordRightBottomBorderColor(color));

            // The chord name color is dimmed only for an event that is selected in multiselect
            // mode.
            adapter.SetFillColor(IsSelected && EngineContext.TrackView.MultiSelect ? EngineColors.WithCoef(EditorEngine.ChordNameColor, coef: 0.7f) : EditorEngine.ChordNameColor, true);

            // Zero-duration events, which BarItemView lays out with a fixed small width, get only
            // the colored frame, with no text or arrow.
            if (Event.Duration > 0)
            {
                RectangleF drawableRect = DrawableFrame;

                // related chords
                if (RelativeMode != RelatedChordsMode.Off && (Event.Chord.Relative!=null))
                {
                    bool isSuperScript = true;
                    float coef = 0.3f; // relative title height

                    // In PrimaryChordType mode the event's own chord goes in the top band and the
                    // related chord below it; in the other non-Off modes the two swap places.
                    var rootTitle = RelativeMode == RelatedChordsMode.PrimaryChordType ? Title : RelativeTitle;
                    var rootSuper = RelativeMode == RelatedChordsMode.PrimaryChordType ? SuperScript : RelativeSuper;
                    var relativeTitle = RelativeMode == RelatedChordsMode.PrimaryChordType ? RelativeTitle : Title;
                    var relativeSuper = RelativeMode == RelatedChordsMode.PrimaryChordType ? RelativeSuper : SuperScript;

                    // draw root
                    RectangleF rootRect = new RectangleF(drawableRect.X, drawableRect.Y, drawableRect.Width, drawableRect.Height * coef);

                    // The top 30% of the drawable area holds the upper chord, left-aligned, and
                    // the remaining 70% below holds the other chord, centered.
                    adapter.DrawChord(rootRect, rootTitle, HorizontalTextAlignment.Left, VerticalTextAlignment.Bottom,
                                     RootPaddings, 0, -1,
                                     rootSuper, isSuperScript);

                    // draw relative chord centered below
                    RectangleF relativeRect = new RectangleF(drawableRect.X, drawableRect.Y + drawableRect.Height*coef, drawableRect.Width, drawableRect.Height*0.7f);

                    adapter.DrawChord(relativeRect, relativeTitle, HorizontalTextAlignment.Center, VerticalTextAlignment.Bottom,
                                     RelativePaddings, 0, -1,
                                     relativeSuper, isSuperScript);
                }
                else
                {
                    // 'Off' mode
                    adapter.DrawChord(drawableRect, Title, HorizontalTextAlignment.Left, VerticalTextAlignment.Bottom,
                                     RootPaddings, 0, -1,
                                     SuperScript, true);
                }


                if (IsSelected)
                {
                    // The arrow is a square of ArrowHeight in the top-right corner of the drawable
                    // area, inset by ArrowOffset from the right edge.
                    adapter.DrawIcon(new RectangleF(DrawableFrame.MaxX() - ArrowHeight - ArrowOffset, DrawableFrame.MinY(), ArrowHeight, ArrowHeight),
                                     Elements.Resize(ArrowHeight));
                }
            }

            // Cur solution of drawing lyrics directly below chords
            // Draw lyrics only in zoom > 0.9f (we don't have enough space below chords if we are near last zoom)
            // and when we actualy have some lyrics
            if (!string.IsNullOrWhiteSpace(Event.Text) && EngineContext.Zoom >= 0.9f && EngineContext.Song.HasLyrics)
            {
                // Lyrics are centered in the BottomRullerOffset strip under the event, using the
                // engine's lyrics font size.
                adapter.SetFillColor(EditorEngine.NormalColor);

                adapter.DrawChord(new RectangleF(Bounds.MinX(), Bounds.MaxY() - EditorEngine.BottomRullerOffset,
                                                       Bounds.Width, EditorEngine.BottomRullerOffset),
                             Event.Text, HorizontalTextAlignment.Center, VerticalTextAlignment.Center,
                             ScreenHelper.DpArrayToPxArray(new float[] { 1, 0, 1, 0 }), EngineContext.LyricsFontSize, 0);
            }
        }
    }
}
