/*
 * Moves a 2 dp wide playhead marker across the editor's bar grid while the song plays. Once
 * Appeared(true) subscribes it to player events, PlayerTick splits the player time into a bar
 * number and an offset within the bar. The CurrBarNumber setter then advances the section and bar
 * indices, and SwitchBar moves ParentFrame onto the new bar's frame. The marker's X is
 * ParentFrame.X plus the offset times _beatWidth, and frame changes are posted to the main thread.
 * In full screen with chords mode on, each time update also steps through fixed segments of the
 * bar that drive ApplyTabsChanged on the editor.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Zendelix.EngineElements;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.UI;
using Zendelix.Views;
using System;
using System.Drawing;
using System.Linq;

namespace Zendelix.Views
{
    class CEditorPlayingPosition : ChordsPlayingPositionElement
    {
        /// <summary>
        /// Held weakly so the marker does not keep the editor alive; ParentEditor yields null when
        /// it was never set or its target has been collected.
        /// </summary>
        WeakReference wParentEditor;

        /// <summary>
        /// Last segment reported to ApplyTabsChanged; -1 means none yet, so the next segment 0
        /// counts as a change and is reported.
        /// </summary>
        private int _currSegmentInBar = -1;

        public RectangleF ParentFrame { get; set; }

        public bool AutoScroll { get; set; }

        public CEditorContainer ParentEditor
        {
            get
            {
                if ((object)wParentEditor == null)
                    return null;
                return wParentEditor.Target as CEditorContainer;
            }
        }

        /// <summary>
        /// Pixels per beat, set by Recalculate as ParentFrame.Width divided by the bar length in
        /// beats; it stays 0 until Recalculate runs with a song.
        /// </summary>
        private float _beatWidth;

        private float _currTimeInBar;
        private int _currSection;
        private int _currBar;
        private int _currBarNumber;
        public int CurrSection { get { return _currSection; } }
        public int CurrBar { get { return _currBar; } }
        public int CurrBarTotal { get { return _currBarNumber; } }

        int CurrBarNumber
        {
            get
            {
                return _currBarNumber;
            }
            // An increase advances _currBar by exactly one and lets SwitchBar wrap into the next
            // section; a return to 0 rewinds to the first bar of the first section. Equal values
            // and decreases to a nonzero value are ignored.
            set
            {
                if (value > _currBarNumber && value != 0)
                {
                    _currBarNumber = value;
                    _currBar++;
                    SwitchBar();
                }
                else if (value == 0 && value < _currBarNumber)
                {
                    _currBarNumber = value;
                    _currSection = 0;
                    _currBar = 0;
                    SwitchBar();
                }
            }

        }
        public float CurrTimeInBar { get { return _currTimeInBar; }
            // With the tabs hidden the segment is cleared, so the first segment is reported again
            // once they are shown; ParentEditor must be non-null here.
            set
            {
                _currTimeInBar = value;
                if(ParentEditor.FullScreenEnabled && Settings.ChordsMode != ChordsMode.Off)
                    this.RefreshFingeringTabs();
                else
                    this._currSegmentInBar = -1;
            }
        }

        public CEditorPlayingPosition(CEditorContainer parent)
        {
            this.Context = parent.Context;
            this.wParentEditor = new WeakReference(parent);
            this.BackgroundColor = new EngineColor(0, 0, 0, 0, ColorMode.ARGB);
            this.AutoScroll = true;
        }

        /// <summary>
        /// Subscribes or unsubscribes the Tick, StateChanged and Restarted handlers; calls must be
        /// paired, because two true calls subscribe twice and each handler then runs twice per
        /// event.
        /// </summary>
        public void Appeared(bool toggle)
        {
            if (toggle)
            {
                Player.Tick += PlayerTick;
                Player.StateChanged += PlayerStateChanged;
                Player.Restarted += PlayerRestarted;
            }
            else
            {
                Player.Tick -= PlayerTick;
                Player.StateChanged -= PlayerStateChanged;
                Player.Restarted -= PlayerRestarted;
            }
        }

        /// <summary>
        /// Stopped rewinds to the first bar at time 0 and forces a scroll to it; Playing scrolls
        /// the editor to the marker's row; Paused leaves the position as it is.
        /// </summary>
        public void PlayerStateChanged(object sender, EventArgs e)
        {
            AutoScroll = true;
            switch (Player.State)
            {
                case PlayerState.Stopped:
                    _currSection = 0;
                    _currBar = 0;
                    CurrTimeInBar = 0;
                    // Arguments are setFrame, updateOnResume so the marker moves at once, and
                    // forceAutoscroll.
                    this.SwitchBar(true, true, true);
                    break;

                case PlayerState.Paused:
                    break;

                case PlayerState.Playing:
                    AutoScroll = true;

                    if (AutoScroll)
                        this.RunOnMainTread(() =>
                        {
                            ParentEditor.ApplyAutoScrollIfNeeded(Frame.Y, AutoScroll, false);
                        });
                    break;
            }
        }

        /// <summary>
        /// On restart, puts the marker at the left edge of its current ParentFrame and, with
        /// auto-scroll on, scrolls the editor back to the top.
        /// </summary>
        private void PlayerRestarted(object sender, EventArgs e)
        {
            this.RunOnMainTread(() =>
            {
                if (!IsDisposed)
                {
                    this.Update(0);
                    if (AutoScroll)
                        ParentEditor.ScrollToVerticalPosition(0);
                }
            });
        }

        /// <summary>
        /// Example: with 4 beats per bar and time 9.5, barNumber is 2 and the offset 1.5; with
        /// ParentFrame.Width 400 the beat width is 100 and the marker sits 150 px right of the
        /// bar's left edge.
        /// </summary>
        public void PlayerTick(double time)
        {
            if (!IsDisposed)
            {
                var ticksInBar = GetBarWidthInTicks();
                float currTimeInBar = (float)(time % ticksInBar);
                int barNumber = (int)(time / ticksInBar);
                // Set before CurrTimeInBar so any tabs refresh is reported against the already
                // switched section and bar.
                CurrBarNumber = barNumber;
                CurrTimeInBar = currTimeInBar;

                this.RunOnMainTread(() =>
                {
                    if (!IsDisposed)
                    {
                        var pos = currTimeInBar * _beatWidth;
                        this.Update(pos);
                    }
                });
            }
        }

        /// <summary>
        /// Recomputes section, bar and offset directly from the song's stored player time instead
        /// of stepping bar by bar, then moves ParentFrame and the marker and scrolls to it.
        /// </summary>
        public void SyncCurrSectionBar()
        {
            var time = ParentEditor.Song.PlayerSettings.Time;

            var tSections = ParentEditor.PlatformEditorEngine.TrackView.TrackSections;

            var ticksInBar = GetBarWidthInTicks();
            float currTimeInBar = (float)(time % ticksInBar);
            int barNumber = (int)(time / ticksInBar);

            int cur = 0;
            // Example: sections with 3 and 4 bars and barNumber 5: cur reaches 3, then 7 > 5,
            // giving section 1, bar 2. A barNumber past the last bar matches no section and keeps
            // the previous indices.
            for (int i = 0; i < tSections.Count; i++)
            {
                int prev = cur;
                cur += tSections[i].SectionBars.Count;

                if (cur > barNumber)
                {
                    this._currSection = i;
                    this._currBar = barNumber - prev;
                    this._currBarNumber = barNumber;
                    break;
                }
            }
            this.CurrTimeInBar = currTimeInBar;

            var frame = tSections[this._currSection].SectionBars[this._currBar].Frame;

            SetParentSize(frame);
            Recalculate();
            this.RunOnMainTread(() =>
            {
                if (!IsDisposed)
                {
                    var x = currTimeInBar * _beatWidth;
                    Update(x);
                    ParentEditor.ApplyAutoScrollIfNeeded(Frame.Y, AutoScroll, false);
                }
            });
        }

        /// <summary>
        /// Places the marker on the given section and bar at offset 0, lays out the native view
        /// with the inset height and sets _beatWidth.
        /// </summary>
        public void Initialize(RectangleF parentFrame, int section, int bar)
        {
            _currSection = section;
            _currBar = bar;
            CurrTimeInBar = 0;
            float frameHeight = SetParentSize(parentFrame);
            NativeView.LayoutContents(frameHeight);
            Recalculate();
        }

        /// <summary>
        /// Insets the bar frame by the top and bottom ruler offsets T and B: Y 100 and height 300
        /// become Y 100+T and height 300-T-B. With setFrame the marker takes that position and
        /// height at 2 dp width; the inset height is returned.
        /// </summary>
        public float SetParentSize(RectangleF parentFrame, bool setFrame = true)
        {
            var resultFrame = new RectangleF(parentFrame.X, parentFrame.Y + EditorEngine.TopRullerOffset, 
                parentFrame.Width, 
                parentFrame.Height - (EditorEngine.TopRullerOffset + EditorEngine.BottomRullerOffset));
            if (setFrame)
                PassFrame(new RectangleF(resultFrame.X, resultFrame.Y, ScreenHelper.DpToPx(2), resultFrame.Height));
            ParentFrame = resultFrame;
            return resultFrame.Height;
        }

        public void RefreshFingeringTabs()
        {

            if (ParentEditor.Song == null)
                return;
            // Segment length is bar length / Numerator / 2: with 4 beats and numerator 4 it is
            // 0.5, so an offset of 1.2 falls in segment 2.
            var newSegment = (int)(_currTimeInBar / (GetBarWidthInTicks() / ((BaseTrack)ParentEditor.Song.Main).Numerator / 2f));

            // Only a forward move or a wrap back to 0 is reported, so repeated ticks inside one
            // segment call ApplyTabsChanged once.
            if(newSegment > this._currSegmentInBar || (newSegment == 0 && newSegment < this._currSegmentInBar))
            {
                this._currSegmentInBar = newSegment;
                this.ParentEditor.ApplyTabsChanged(_currSection, _currBar, this._currSegmentInBar);
            }
        }

        public void ResetSegmentInBar()
        {
            this._currSegmentInBar = -1;
        }

        public float GetBarWidthInTicks()
        {
            // Falls back to 1 without a song, so the division and modulo in the callers stay
            // defined.
            return (this.ParentEditor.Song == null)? 1 : ((BaseTrack)ParentEditor.Song.Main).BarLengthInBeats;
        }

        public void Recalculate()
        {
            if(ParentEditor.Song != null)
                _beatWidth = ParentFrame.Width / ((BaseTrack)ParentEditor.Song.Main).BarLengthInBeats;
        }

        /// <summary>
        /// start is a fraction of a bar: with 4 beats, barTotalIdx 3 and start 0.5, the player time
        /// becomes 14 and the offset 2. Clearing the segment makes the tabs at the new position be
        /// reported.
        /// </summary>
        public void SetPosition(RectangleF frame, int sectionIdx, int barIdx, int barTotalIdx, float start = 0)
        {
            try
            {
                float barWidthInTicks = GetBarWidthInTicks();

                ParentEditor.Song.PlayerSettings.Time = barWidthInTicks * (barTotalIdx + start);
                SetParentSize(frame);
                Recalculate();
                _currSection = sectionIdx;
                _currBar = barIdx;
                _currBarNumber = barTotalIdx;
                _currSegmentInBar = -1;
                CurrTimeInBar = barWidthInTicks * start;
                UpdatePosition();
            }
            catch { }
        }

        /// <summary>
        /// Moves ParentFrame to the current bar's frame, wrapping to bar 0 of the next section when
        /// the bar index has run past its section. Past the last section the frame is left as is,
        /// yet auto-scroll is still requested. The marker moves at once only when setFrame is false
        /// or updateOnResume is true.
        /// </summary>
        public void SwitchBar(bool setFrame = true, bool updateOnResume = false, bool forceAutoscroll = false)
        {
            if (this.ParentEditor.PlatformEditorEngine.TrackView != null)
            {
                var tSections = this.ParentEditor.PlatformEditorEngine.TrackView.TrackSections;
                if (_currSection >= tSections.Count || _currBar >= tSections[_currSection].SectionBars.Count)
                {
                    _currSection++;
                    _currBar = 0;
                }

                if (_currSection < tSections.Count)
                {

                    var frame = tSections[_currSection].SectionBars[_currBar].Frame;
                    SetParentSize(frame, setFrame);
                    Recalculate();

                    if (!setFrame || updateOnResume)
                        UpdatePosition();
                }
                this.RunOnMainTread(() =>
                {
                    if (!IsDisposed)
                        ParentEditor.ApplyAutoScrollIfNeeded(Frame.Y, AutoScroll, forceAutoscroll);
                });
            }
        }

        void UpdatePosition()
        {
            this.RunOnMainTread(() =>
            {
                var x = _currTimeInBar * _beatWidth;
                Update(x);
            });
        }

        /// <summary>
        /// With no x the marker goes to the bar's left edge; width and height are kept from the
        /// current frame.
        /// </summary>
        public void Update(float? x = null)
        {
            Frame = new RectangleF(x.HasValue ? ParentFrame.X + x.Value : ParentFrame.X, 
                ParentFrame.Y, Frame.Width,
                Frame.Height);
        }

        public override void Draw(RectangleF rect = default(RectangleF))
        {
        }

        
        /// <summary>
        /// Detaches the player handlers so the disposed marker gets no further ticks or state
        /// changes.
        /// </summary>
        public override void Dispose()
        {
            Player.Tick -= PlayerTick;
            Player.StateChanged -= PlayerStateChanged;
            Player.Restarted -= PlayerRestarted;

            base.Dispose();
        }
    }
}
