/*
 * Draws one chord event as a bordered box with its chord name. The name text is built from the
 * chord's root, optional split bass and the user name from ChordService, then split at '|' into
 * title and superscript; the related chord's name is split the same way. The RelatedChordsMode
 * setting chooses the background colour, whether the box shows one name or two stacked ones, and
 * which of them goes on top.
 */
#region Using Directives

using System.Drawing;

using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using Zendelix.Sequencer;
using Zendelix.Helpers;
using Zendelix.UI;
using Zendelix.Services;

#endregion

namespace Zendelix.Views.Chords
{
    using Enums;
    using EngineElements;

    class EventItemView : BaseItemView
	{
        private Settings _settings;

        public Event Event { get; set; }

        public BarItemView BarView { get; set; }

        public bool NeedsHighlightning { get; set; }

        /// <summary>
        /// Applied on every side, so DrawableFrame is 2 dp narrower and 2 dp shorter than Frame.
        /// </summary>
        private readonly float innerPadding = ScreenHelper.DpToPx(1);

        private RectangleF DrawableFrame
        {
            get { return new RectangleF(Frame.X + innerPadding, Frame.Y + innerPadding, Frame.Width - 2 * innerPadding, Frame.Height - 2 * innerPadding); }
        }

        public bool IsRelative { get => Event.Chord.Relative != null; }

        public string Title
        {
            get
            {
                // Text before the first '|' is the title and text after it the superscript; later
                // parts are dropped, so a text of "Cm|7" gives Title "Cm" and SuperScript "7".
                string[] titleParts = GetText().Split('|', System.StringSplitOptions.None);
                if (titleParts.Length >= 1) return titleParts[0];
                return "";
            }
        }

        public string SuperScript
        {
            get
            {
                string[] titleParts = GetText().Split('|', System.StringSplitOptions.None);
                if (titleParts.Length >= 2) return titleParts[1];
                return "";
            }
        }

        public string RelativeTitle
        {
            get
            {
                // Null when the chord has no related chord, which gives an empty title and
                // superscript.
                var relative = GetRelative();
                if (relative != null)
                {
                    string[] titleParts = relative.Split('|', System.StringSplitOptions.None);
                    if (titleParts.Length >= 1) return titleParts[0];
                    return "";
                }
                return "";
            }
        }

        public string RelativeSuper
        {
            get
            {
                var relative = GetRelative();
                if (relative != null)
                {
                    string[] titleParts = relative.Split('|', System.StringSplitOptions.None);
                    if (titleParts.Length >= 2) return titleParts[1];
                    return "";
                }
                return "";
            }
        }

        public RelatedChordsMode RelativeMode => _settings.RelatedChordsMode;

        private float SuperScriptHeight { get => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 12 : 15); }
        private float SuperScriptOffset { get => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 3 : 5); }
        private float ArrowHeight { get => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 10 : 15); }
        private float ArrowOffset { get => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? -2.5f : -3.5f); }
        /// <summary>
        /// When a related chord is shown, the second and fourth padding entries drop from 5 dp to 0
        /// because the text sits in a shorter band.
        /// </summary>
        private float[] RootPaddings { get => ScreenHelper.DpArrayToPxArray(IsRelative && !(RelativeMode == RelatedChordsMode.Off) ? new float[] { 2, 0, 2, 0 } : new float[] { 2, 5, 2, 5 }); }
        private float[] RelativePaddings { get => ScreenHelper.DpArrayToPxArray(new float[] { 2, 2, 2, 5 }); }

		#region Constructors

        public EventItemView(Event barEvent, BarItemView barView, RectangleF rect)
		{
            // Settings is resolved once here; RelativeMode reads from that instance on every
            // access.
            _settings = Container.Instance.Resolve<Settings>();

            Event = barEvent;
            BarView = barView;

            Frame = rect;
		}

        #endregion

        private string GetText()
        {
            var chord = Event.Chord;

            string title = chord.Root.NameShort;

            if (chord.SplitBass != null)
            {
                // A split bass follows a slash, so root C with bass G gives "C/G" before the user
                // name is appended.
                title += "/" + chord.SplitBass.NameShort;
            }

            title += Container.Instance.Resolve<ChordService>().FindById(chord.Id).UserName;

            return title;
        }

        private string GetRelative()
        {
            var chord = Event.Chord;

            if (chord.Relative == null)
            {
                return null;
            }

            return chord.Relative.Name;
        }

        public override void Draw(IDrawAdapter context)
        {
            EngineColor backgroundColor;
            // Any mode other than Off colours by the related chord, even for an event without one;
            // only Off colours by the root.
            if (!(RelativeMode == RelatedChordsMode.Off))
            {
                backgroundColor = EditorEngine.GetRelativeChordBackgroundColor(Event.Chord.Relative);
            }
            else
            {
                backgroundColor = EditorEngine.GetChordBackgroundColor(Event.Chord.Root);
            }

            context.SetFillColor(backgroundColor);
            context.SetStrokeColor(ScreenHelper.DpToPx(1), EditorEngine.NormalColor);
            // Border colours follow a fixed precedence: highlight first, then selection, then a
            // shade derived from the background colour.
            context.DrawChordFrame(DrawableFrame, true, NeedsHighlightning ? EditorEngine.ChordLeftTopHighlightColor : IsSelected ? EditorEngine.GetSelectedChordLeftTopBorderColor() : EditorEngine.GetChordLeftTopBorderColor(backgroundColor), NeedsHighlightning ? EditorEngine.ChordRightBottomHighlightColor : IsSelected ? EditorEngine.GetSelectedChordRightBottomBorderColor() : EditorEngine.GetChordRightBottomBorderColor(backgroundColor));

            context.SetFillColor(EditorEngine.ChordNameColor);

            // Events of zero duration get a box but no text.
            if (Event.Duration > 0)
            {
                DrawChordText(context);
            }
        }

        private void DrawChordText(IDrawAdapter context)
        {
            var textFrame = DrawableFrame;

            if (IsRelative && !(RelativeMode == RelatedChordsMode.Off))
            {
                var isScaled = true;
                // The upper band takes 30% of the height: with a 60 px text frame the top rect is
                // 18 px tall and the lower one starts 18 px down and is 42 px tall.
                var rootHeight = 0.3f;

                // PrimaryChordType puts the event's own chord on top and the related chord below;
                // any other mode reaching here swaps them.
                var rootTitle = RelativeMode == RelatedChordsMode.PrimaryChordType ? Title : RelativeTitle;
                var rootSuper = RelativeMode == RelatedChordsMode.PrimaryChordType ? SuperScript : RelativeSuper;
                var chordTitle = RelativeMode == RelatedChordsMode.PrimaryChordType ? RelativeTitle : Title;
                var chordSuper = RelativeMode == RelatedChordsMode.PrimaryChordType ? RelativeSuper : SuperScript;

                var rootRect = new RectangleF(textFrame.X, textFrame.Y, textFrame.Width, textFrame.Height * rootHeight);
                context.DrawChord(rootRect, rootTitle, HorizontalTextAlignment.Left, VerticalTextAlignment.Bottom, RootPaddings, 0, -1, rootSuper, isScaled, isVertical: false);

                var subRect = new RectangleF(textFrame.X, textFrame.Y + textFrame.Height * rootHeight, textFrame.Width, textFrame.Height * (1 - rootHeight));
                context.DrawChord(subRect, chordTitle, HorizontalTextAlignment.Center, VerticalTextAlignment.Bottom, RelativePaddings, 0, -1, chordSuper, isScaled, isVertical: false);
                return;
            }

            // Without a related chord, or with the mode Off, a single title fills the whole inner
            // frame.
            context.DrawChord(textFrame, Title, HorizontalTextAlignment.Left, VerticalTextAlignment.Bottom, RootPaddings, 0, -1, SuperScript, true, false);
        }
    }
}
