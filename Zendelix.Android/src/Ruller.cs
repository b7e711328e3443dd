/*
 * Draws a horizontal ruler across a section's bars and turns taps on it into playback positions.
 * ShowSection supplies the track and section. Draw then marks bar starts with numbered full-height
 * lines, beats with half-height ticks, and finer subdivisions when a beat is wide enough. The
 * owning editor container is held weakly and supplies the bar width, the ruler height and the
 * three playing-position markers. While the section has fewer than maxBars bars, a square add
 * button sits at the right end and appends a bar.
 */
using System;
using Zendelix.Controls;
using Zendelix.Engine;
using Zendelix.EngineElements;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Renderers;
using Zendelix.Sequencer;
using Zendelix.UI;
using Zendelix.Views;

namespace Zendelix
{
    internal class Ruller : Element
    {
        /// <summary>
        /// Stroke width for bar and beat lines; gridWidthHalf is used for the baseline and the
        /// subdivision ticks.
        /// </summary>
        private readonly float gridWidth = ScreenHelper.DpToPx(2f);

        private readonly float gridWidthHalf = ScreenHelper.DpToPx(1f);
        private readonly AddBarButton _addBarButton;

        public static EngineColor rRulerColor = new EngineColor(97, 95, 107, 255);
        public static EngineColor rSegmentNumberColor = new EngineColor(0, 0, 0, 255);

        /// <summary>
        /// Bar limit: at or above it the add button is hidden and the preferred width loses its
        /// trailing button slot.
        /// </summary>
        public const int maxBars = 100;

        public float BarWidth
        {
            get
            {
                return EditorContainer.BarWidth;
            }
        }

        public float AddButtonWidth
        {
            get
            {
                return _addBarButton.Size.Width;
            }
        }

        public Track Track
        {
            get;
            set;
        }

        public Section Section
        {
            get;
            set;
        }

        /// <summary>
        /// Weak so the ruler does not keep its container alive; EditorContainer returns null once
        /// the container has been collected or if it was never set.
        /// </summary>
        private WeakReference wEditorContainer;

        public EditorContainerBase EditorContainer
        {
            get
            {
                if (wEditorContainer == null)
                {
                    return null;
                }

                return wEditorContainer.Target as EditorContainerBase;
            }
        }

        public RullerRenderer NativeView { get { return (RullerRenderer)base.NativeView; } }

        /// <summary>
        /// Passes the current frame to the renderer only when a size has already been assigned.
        /// </summary>
        protected override Renderer NewNativeView()
        {
            if (Size != System.Drawing.SizeF.Empty)
            {
                return new RullerRenderer(Context, this, Frame);
            }

            return new RullerRenderer(Context, this);
        }

        /// <summary>
        /// The container must be alive here, since the add button's square side is taken from its
        /// RullerHeight.
        /// </summary>
        public Ruller(EditorContainerBase editorContainer, object context = null)
        {
            Context = context;

            wEditorContainer = new WeakReference(editorContainer);

            BackgroundColor = EngineColors.White;

            TapListener = true;

            UsePartialDrawing = true;

            // The callback only increments Section.Bars, and does nothing before ShowSection has
            // set a section.
            _addBarButton = new AddBarButton(new System.Drawing.RectangleF(0, 0, EditorContainer.RullerHeight, EditorContainer.RullerHeight), () =>
            {
                if (Section != null)
                {
                    Section.Bars++;
                }
            }, Context);

            this.AddSubview(_addBarButton);
        }

        /// <summary>
        /// Draw and GetPreferredSize dereference Section and Track, so both are set before the
        /// redraw.
        /// </summary>
        public void ShowSection(Track track, Section section)
        {
            Track = track;
            Section = section;

            Redraw();
        }

        protected override void OnResized()
        {
            // The base resize handling is skipped during a pinch gesture and while no section is
            // shown.
            if (!EditorContainer.IsPinchMode)
            {
                if (Section == null) return;
                base.OnResized();
            }
        }

        public override void OnTapped(System.Drawing.PointF position, GestureRecognizerState state)
        {
            base.OnTapped(position, state);

            // Snaps the tap to the start of the subsegment under it and converts that to bars.
            // With BarWidth 200 and 4 subsegments, each subsegment is 50 px, so x = 130 gives
            // (int)2.6 = 2 and a position of 2 / 4 = 0.5 bar; x = 330 gives 6 / 4 = 1.5.
            var subsegments = EditorContainer.SubsegmentsInBar();

            var subsegmentWidth = EditorContainer.BarWidth / subsegments;

            var positionInNewLocation = (int)(position.X / subsegmentWidth) / (float)subsegments;

            // All three markers get the same value; the chords marker may be absent, hence the
            // null-conditional call.
            EditorContainer.PlayingPosition.SetPosition(positionInNewLocation);
            EditorContainer.PlayingPositionRuller.SetPosition(positionInNewLocation);
            EditorContainer.PlayingPositionChords?.SetPosition(positionInNewLocation);
        }

        public override System.Drawing.SizeF GetPreferredSize()
        {
            // Width is the grid width plus one RullerHeight-wide slot for the add button while the
            // bar count is under maxBars; height is always RullerHeight.
            return new System.Drawing.SizeF(EditorContainer.GridWidth + (Section.Bars < maxBars ? EditorContainer.RullerHeight : 0), EditorContainer.RullerHeight);
        }

        public override void LayoutChildren()
        {
            base.LayoutChildren();

            if (Section != null && Section.Bars < maxBars)
            {
                // Puts the square button into that trailing slot at the right edge.
                _addBarButton.Location = new System.Drawing.PointF(GetPreferredSize().Width - EditorContainer.RullerHeight, 0);
                _addBarButton.Hidden = false;
            }
            else
            {
                _addBarButton.Hidden = true;
            }
        }

        public override void Draw(System.Drawing.RectangleF rect = default(System.Drawing.RectangleF))
        {
            // Bottom baseline, 1 dp wide, which stops short of the add button while the button is
            // shown.
            adapter.SetStrokeColor(gridWidthHalf, rRulerColor);

            var height = Size.Height;

            adapter.DrawLine(new System.Drawing.PointF(0, height),
                             new System.Drawing.PointF(Size.Width - (Section.Bars < maxBars ? _addBarButton.Size.Width : 0), height));

            // Width of one beat: the bar width divided by Track.Numerator, e.g. 200 / 4 = 50 px.
            // currentSegment advances by it, so each bar ends where the next bar's line is drawn.
            var barWidth = BarWidth / Track.Numerator;

            var fntSize = Size.Height / 2f;

            var currentSegment = 0f;

            for (var i = 0; i < Section.Bars; i++)
            {
                adapter.SetFillColor(rSegmentNumberColor, false);

                // Bar number in a square half the ruler height on each side, 3 px right of the bar
                // line, at the top.
                adapter.DrawText(new System.Drawing.RectangleF(currentSegment + 3, height - Size.Height, fntSize, fntSize),
                                 (i + 1).ToString(), true, false, 0f);

                adapter.SetStrokeColor(gridWidth, rRulerColor);
                // Full-height 2 dp line at each bar start.
                adapter.DrawLine(new System.Drawing.PointF(currentSegment, height),
                                 new System.Drawing.PointF(currentSegment, height - Size.Height));

                for (var z = 0; z < Track.Numerator; z++)
                {
                    adapter.SetStrokeColor(gridWidth, rRulerColor);
                    // Half-height tick at each beat; the first beat's tick falls on the bar line.
                    adapter.DrawLine(new System.Drawing.PointF(currentSegment, height),
                                     new System.Drawing.PointF(currentSegment, height - Size.Height / 2f));

                    // Finer ticks appear only when a beat is wide enough. Above
                    // MinSubsegmentedWidth a half-beat tick is drawn at a quarter of the height;
                    // above MinSubsegmentedWidth2, quarter-beat ticks; above
                    // MinSubsegmentedWidth3, eighth-beat ticks. Quarter- and eighth-beat ticks are
                    // a sixth of the height.
                    if (barWidth > EditorContainer.MinSubsegmentedWidth)
                    {
                        adapter.SetStrokeColor(gridWidthHalf, rRulerColor);
                        adapter.DrawLine(new System.Drawing.PointF(currentSegment + barWidth / 2f, height),
                                         new System.Drawing.PointF(currentSegment + barWidth / 2f, height - Size.Height / 4f));
                    }

                    if (barWidth > EditorContainer.MinSubsegmentedWidth2)
                    {
                        adapter.SetStrokeColor(gridWidthHalf, rRulerColor);

                        adapter.DrawLine(new System.Drawing.PointF(currentSegment + barWidth / 4f, height),
                                         new System.Drawing.PointF(currentSegment + barWidth / 4f, height - Size.Height / 6f));

                        adapter.DrawLine(new System.Drawing.PointF(currentSegment + barWidth * 3f / 4f, height),
                                         new System.Drawing.PointF(currentSegment + barWidth * 3f / 4f, height - Size.Height / 6f));
                    }

                    if (barWidth > EditorContainer.MinSubsegmentedWidth3)
                    {
                        adapter.SetStrokeColor(gridWidthHalf, rRulerColor);

                        adapter.DrawLine(new System.Drawing.PointF(currentSegment + barWidth / 8f, height),
                                         new System.Drawing.PointF(currentSegment + barWidth / 8f, height - Size.Height / 6f));

                        adapter.DrawLine(new System.Drawing.PointF(currentSegment + barWidth * 3f / 8f, height),
                                         new System.Drawing.PointF(currentSegment + barWidth * 3f / 8f, height - Size.Height / 6f));

                        adapter.DrawLine(new System.Drawing.PointF(currentSegment + barWidth * 5f / 8f, height),
                             new System.Drawing.PointF(currentSegment + barWidth * 5f / 8f, height - Size.Height / 6f));

                        adapter.DrawLine(new System.Drawing.PointF(currentSegment + barWidth * 7f / 8f, height),
                                         new System.Drawing.PointF(currentSegment + barWidth * 7f / 8f, height - Size.Height / 6f));
                    }

                    currentSegment += barWidth;
                }
            }

            // Closing line after the last bar, at Bars × Numerator × beat width, i.e. Bars ×
            // BarWidth; with zero bars it lands at x = 0.
            adapter.SetStrokeColor(gridWidth, rRulerColor);
            adapter.DrawLine(new System.Drawing.PointF(currentSegment, height),
                             new System.Drawing.PointF(currentSegment, height - Size.Height));
        }
    }
}
