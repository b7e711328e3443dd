/*
 * Moves a playhead marker across the editor container in step with the player and can scroll the
 * container to follow it. Appeared(true) subscribes to the player's Tick, StateChanged and
 * Restarted events and Appeared(false) unsubscribes, so the two calls must be paired. A time in
 * beats times _beatWidth gives the marker's X. _beatWidth starts at 0 and is set by Recalculate or
 * RecalculateWithZoom, so until one of them runs, every position maps to 0. Frame updates that
 * come from the player are posted to the main thread.
 */
using System;
using Zendelix.EngineElements;
using Zendelix.Helpers;
using Zendelix.Services;
using System.Drawing;
using Zendelix.Sequencer;



namespace Zendelix.Views
{
    class PlayingPosition : TracksPlayingPositionElement
    {
        /// <summary>
        /// The container is held weakly, so EditorContainer becomes null once the container is
        /// collected.
        /// </summary>
        WeakReference wEditorContainer;
        float _currTimePos;
        float _beatWidth;
        public bool AutoScroll { get; set; }

        float ScrollWidth => EditorContainer.BarWidth / 2;

        EditorContainerBase EditorContainer => wEditorContainer.Target as EditorContainerBase;

        public PlayingPosition(object context, EditorContainerBase editorContainer, RectangleF frame)
        {
            Context = context;
            InitWithFrame(frame);
            wEditorContainer = new WeakReference(editorContainer);
            AutoScroll = true;
        }

        public void Appeared(bool toggle)
        {
            if (toggle)
            {
                Player.Tick += Player_Tick;
                Player.StateChanged += Player_StateChanged;
                Player.Restarted += Player_Restarted;
            }
            else
            {
                Player.Tick -= Player_Tick;
                Player.StateChanged -= Player_StateChanged;
                Player.Restarted -= Player_Restarted;
            }
        }

        PlayerState _prevState = PlayerState.Stopped;
        public void Player_StateChanged(object sender, EventArgs e)
        {
            switch (Player.State)
            {
                // Playing forces auto-scroll on, locks interaction in PlayPause preview mode, and
                // scrolls back to the start only when playback comes from Stopped.
                case PlayerState.Playing:
                    AutoScroll = true;
                        if (AutoScroll && Settings.TrackPreviewMode == TrackPreviewMode.PlayPause)
                            EditorContainer.UserInteractionEnabled = false;

                    if (_prevState == PlayerState.Stopped)
                        EditorContainer.SetContentOffset(new PointF(0, EditorContainer.ContentOffset.Y), true);
                    break;
                case PlayerState.Paused:
                        if (Settings.TrackPreviewMode == TrackPreviewMode.PlayPause)
                            EditorContainer.UserInteractionEnabled = true;
                    break;
                // Stopped moves the marker to X 0, clears the stored time and scrolls the
                // container back to the start.
                case PlayerState.Stopped:
                        if (Settings.TrackPreviewMode == TrackPreviewMode.PlayPause)
                            EditorContainer.UserInteractionEnabled = true;
                    Update(0, true);
                    _currTimePos = 0;
                    AutoScroll = true;
                    if (AutoScroll)
                        EditorContainer.SetContentOffset(new PointF(0, EditorContainer.ContentOffset.Y), true);
                    break;
            }

            _prevState = Player.State;
        }

        void Player_Restarted(object sender, EventArgs e)
        {
            // Runs on the main thread and rechecks IsDisposed, because the event can arrive after
            // the marker was disposed.
            this.RunOnMainTread(() =>
            {
                if (!IsDisposed)
                {
                    Update(0, true);

                    if (AutoScroll)
                        EditorContainer.SetContentOffset(new PointF(0, EditorContainer.ContentOffset.Y), true);
                }
            });
        }

        void Player_Tick(double time)
        {
            if (!IsDisposed)
            {
                // The time is stored on the calling thread and the frame is moved later on the
                // main thread; for example, 2.5 beats at 40 px per beat gives X 100.
                _currTimePos = (float)time;
                this.RunOnMainTread(() =>
                {
                    if (!IsDisposed)
                    {
                        var x = ((float)(time * _beatWidth));

                        Update(x, true);
                    }
                });
            }
        }
        public void SyncCurrPosition()
        {
            var time = EditorContainer.Track.PlayerSettings.Time;
            Player_Tick(time);
        }

        public void SetPosition(float relatedPos)
        {
            try
            {
                // relatedPos is a fraction of one bar: a 4-beat bar at 0.5 gives time 2. The bar
                // length falls back to 1 beat when there is no container or track, and any
                // exception here is swallowed.
                var barWidth = this.GetBarWidthInTicks();
                _currTimePos = barWidth * relatedPos;
                EditorContainer.Track.PlayerSettings.Time = _currTimePos;
                UpdatePosition();
            }
            catch{ }
        }
        /// <summary>
        /// Moves the marker to the stored time without scrolling.
        /// </summary>
        public void UpdatePosition()
        {
            this.RunOnMainTread(() =>
            {
                var x = _currTimePos * _beatWidth;
                Update(x, false);
            });
        }

        public void Update(float? x = null, bool needsScroll = true)
        {
            // A null x keeps the current X, which allows a scroll check without moving the marker.
            Frame = new RectangleF(x ?? Frame.X, Frame.Y, Frame.Width, Frame.Height);

            if (needsScroll)
            {
                // etalonX is the middle of the visible area to the right of the vertical list, in
                // content coordinates. A marker past it scrolls the view by the overshoot so it
                // stays there; a marker left of the visible area scrolls the view so the marker
                // sits 30 px inside, with the offset clamped at 0. No scrolling happens unless the
                // content is wider than the frame.
                var etalonX = (EditorContainer.ParentScroller.Width - EditorContainer.VerticalListWidth) / 2f + EditorContainer.ContentOffset.X;
                if (AutoScroll)
                {
                    if (EditorContainer.ContentSize.Width > EditorContainer.Frame.Width)
                    {
                        if (Frame.X > etalonX)
                        {
                            EditorContainer.SetContentOffset(new PointF(EditorContainer.ContentOffset.X + (Frame.X - etalonX), EditorContainer.ContentOffset.Y), false);
                        }
                        else if (Frame.X - EditorContainer.VerticalListWidth < EditorContainer.ContentOffset.X)
                        {
                            var left = Frame.X - EditorContainer.VerticalListWidth - 30;
                            if (left < 0)
                                left = 0;
                            EditorContainer.SetContentOffset(new PointF(left, EditorContainer.ContentOffset.Y), false);
                        }
                    }
                }
            }
        }

        float GetBarWidthInTicks()
        {
            return EditorContainer?.Track?.BarLengthInBeats ?? 1;
        }

        public void Recalculate(bool updateFrame = false)
        {
            if (EditorContainer != null && EditorContainer.Track != null)
                _beatWidth = EditorContainer.BarWidth / EditorContainer.Track.BarLengthInBeats;
            if (updateFrame)
                UpdatePosition();
        }

        public void RecalculateWithZoom(float zoom)
        {
            if (EditorContainer != null && EditorContainer.Track != null)
                _beatWidth = EditorContainer.InitialBarWidth * zoom / EditorContainer.Track.BarLengthInBeats;
            UpdatePosition();
        }

        public override void Draw(RectangleF rect)
        { }
    }
}
