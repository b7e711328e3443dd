/*
 * Hosts the chord editor on Android: an AndroidEditorEngine does the layout, drawing and touch
 * editing, and a CEditorPlayingPosition subview marks the current bar. ShowSong builds a fresh
 * TrackItemView for the song and subscribes to the song's StateChanged, so every state change
 * leads to Refresh, which runs ShowSong again on the same song and redraws. UpdateLayout lays out
 * the track, sizes this view and the scroll content to the engine's render height, then places or
 * moves the playing position. Gesture callbacks go to the engine; taps and double taps act only
 * outside edit mode, and a pinch scales the view live and applies the zoom when the gesture ends.
 * Dispose releases the engine and the position view, clears every external callback and
 * unsubscribes from the song.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Zendelix.Enums;
using Zendelix.EngineElements;
using Zendelix.Services;
using Zendelix.Services.Scales;
using Android.Content;
using Zendelix.Helpers;
using Zendelix.UI;
using Zendelix.Controls;
using System.Linq;
using Android.Views;
using Zendelix.Sequencer;
using Zendelix.Engine;

namespace Zendelix.Views
{
    class CEditorContainer : ChordsEditorElement, IBindablePlayer, IZoomable
    {
        /// <summary>
        /// Raw moves closer than this distance to the touch-down point are not passed to the
        /// engine, so small jitter during a tap does not count as a drag.
        /// </summary>
        private const float moveDelta = 15f;
        public AndroidEditorEngine PlatformEditorEngine { get; set; }

        private CEditorPlayingPosition playingPosition;
        public Song Song { get; set; }

        public event TabsChangedEventHandler TabsChanged;
        public event EventHandler<EditorTappedEventArgs> FullscreenToggled;

        public bool IsEditMode { get; set; }

        public EditorToolbox Toolbox
        {
            get
            {
                return PlatformEditorEngine.Toolbox;
            }
            set
            {
                PlatformEditorEngine.Toolbox = value;
            }
        }

        private bool _fullScreenEnabled;

        /// <summary>
        /// Turning fullscreen on refreshes the fingering tabs, and turning it off resets the
        /// segment within the bar. playingPosition is null after Dispose, so the setter must not be
        /// used then.
        /// </summary>
        public bool FullScreenEnabled
        {
            get
            {
                return _fullScreenEnabled;
            }
            set
            {
                _fullScreenEnabled = value;
                if (value)
                {
                    playingPosition.RefreshFingeringTabs();
                }
                else
                {
                    playingPosition.ResetSegmentInBar();
                }
            }
        }

        public CEditorPlayingPosition PlayingPosition
        {
            get
            {
                return playingPosition;
            }
        }

        /// <summary>
        /// Zoom of the last committed layout. While a pinch is in progress the view is only scaled
        /// by current zoom / _initialZoom, for example 1.5 / 1.0 gives a scale of 1.5. After the
        /// pinch commits 1.5, a later pinch to 1.8 scales by 1.2.
        /// </summary>
        private float _initialZoom = 1f;

        public Action<PointF> ShowCopyDelete;
        public Action<PointF> ShowPaste;
        public Action<bool> CopyCancelled;

        public Action ToolboxSettingsTouched;

        public CEditorContainer(ScrollViewEx parent, Context context)
        {
            Context = context;

            TapListener = true;
            DoubleTapListener = true;
            PinchListener = true;
            LongPressListener = true;
            PinchListenerDelegate = true;

            BackgroundColor = new Zendelix.UI.EngineColor(0,0,0,0,0);
            
            UseDrawingCache = true;
            UsePartialDrawing = true;

            NativeView.ParentScrollView = parent;
            // The engine asks for redraws through this callback and does not draw on its own.
            PlatformEditorEngine = new AndroidEditorEngine(() => Redraw(false, false), context);
            PlatformEditorEngine.EnableParentInteraction = () => ToggleParentScroll(true);
            PlatformEditorEngine.DisableParentInteraction = () => ToggleParentScroll(false);
            // These lambdas read the public Action fields when they are called, so handlers can be
            // assigned after construction or cleared in Dispose without rewiring the engine.
            PlatformEditorEngine.ShowCopyDeleteContextMenu = (point) => { if (ShowCopyDelete != null) { ShowCopyDelete(point); } };
            PlatformEditorEngine.ShowPasteContextMenu = (point) => { if (ShowPaste != null) { ShowPaste(point); } };
            PlatformEditorEngine.CopyWasReset = (externalCall) => { if (CopyCancelled != null) { CopyCancelled(externalCall); } };
            PlatformEditorEngine.View = this;

            playingPosition = new CEditorPlayingPosition(this);
            AddSubview(playingPosition);
        }

        public void CleanContainer()
        {
            NativeView.DestroyCustomDrawingCache();
        }

        /// <summary>
        /// Rebuilds the whole track view from Song through ShowSong and then forces a full redraw.
        /// It runs on every song StateChanged and after chords are generated or parsed.
        /// </summary>
        public void Refresh()
        {
            this.ShowSong(Song);
            this.Redraw(true, false);
        }

        public void GenerateRandomRelatives()
        {
            this.Resolve<SongService>().GenerateSongChords(Song, false);
            // Set before Refresh so that the track rebuilt by Refresh selects its first event.
            PlatformEditorEngine.SelectFirstEvent = true;
            this.Refresh();
        }

        public void ParseRelatives(string text, EventItemView currEvent)
        {
            // The scale defaults to Major. It is replaced by the song's key type only when
            // KeyTypeId is set and the service finds that scale, and it is then transposed to
            // Song.KeyTone before the text is parsed.
            var ss = this.Resolve<ScaleService>();
            var scale = ss.Major;
            if (Song.KeyTypeId != null)
            {
                var desiredScale = ss.FindById(Song.KeyTypeId.Value);
                if (desiredScale != null) scale = desiredScale;
            }
            scale = ss.FormatScale(scale, Song.KeyTone);
            var parsedChords = ss.ParseChords(text, scale);
            
            if (parsedChords != null && parsedChords.Count > 0)
            {
                var currBar = currEvent.BarView;
                // The old bar count is the index of the first bar to append. The count grows by
                // one bar per parsed chord before any events are added.
                var newBarIdx = currBar.SectionItem.Section.Bars;
                currBar.SectionItem.Section.Bars += parsedChords.Count;
                // The bar length in 128ths is the denominator's length times the numerator. If the
                // denominator converts to 32 and the numerator is 4, each event fills 128, the
                // whole new bar.
                var tren128 = Song.Main.Denumerator.To128th() * Song.Main.Numerator;
                foreach (var chord in parsedChords)
                {
                    var ec = chord.ToEventChord(chord.Root);
                    ec.Relative = new Services.RelativeChordDescriptor { Name = chord.RelativeName, Position = chord.RelativePosition };

                    var evt = new Zendelix.Sequencer.Event
                    {
                        Bar = newBarIdx,
                        Chord = ec,
                        Start = 0,
                        Velocity = 100,
                        Duration = tren128
                    };
                    currBar.SectionItem.Section.AddEvent(evt);
                    newBarIdx++;
                }
                this.Refresh();

            }
            else
            {
                // A null or empty parse result changes nothing in the song and only shows the
                // "no_chords_found" toast.
                this.Workspace.FormPresenter.ShowToast("no_chords_found", 1500, (Android.Content.Context)Context);
            }
        }

        /// <summary>
        /// Removes from screen and disposes only the children whose Tag is -10.
        /// </summary>
        public void CleanButtons()
        {
            foreach (var subView in Children)
            {
                if ((int) subView.Tag == -10)
                {
                    subView.RemoveFromScreen();
                    subView.Dispose();
                }
            }
        }

        /// <summary>
        /// Leaving edit mode hides the toolbox. SelectFirstEvent follows IsEditMode, and the layout
        /// is refreshed without recalculation, which resets the selection and tries to select the
        /// first event. In view mode the playing position then jumps to the first bar of the first
        /// section, so the track needs at least one section with one bar.
        /// </summary>
        public void SwitchEditMode(bool selectFirstEvent = false)
        {
            
            if (!IsEditMode)
            {
                ((View)Toolbox.NativeView).Visibility = ViewStates.Gone;
            }
            PlatformEditorEngine.SelectFirstEvent = IsEditMode;
            UpdateLayout(true, true, false);
            if (!IsEditMode)
            {
                var firstBar = PlatformEditorEngine.TrackView.TrackSections[0].SectionBars[0];
                playingPosition.SetPosition(firstBar.Frame, firstBar.SectionItem.Index, firstBar.Index, firstBar.TotalIndex, 0f);
            }
        }

        public void ShowSong(Song song)
        {
            // Detaching from the previous song first keeps exactly one subscription. This holds
            // even when Refresh passes in the same song again.
            if (Song != null)
                Song.StateChanged -= Song_StateChanged;
            Song = song;
            Song.StateChanged += Song_StateChanged;
            Container.Instance.Resolve<SongService>().PrecalculateRelativeNames(song);
            PlatformEditorEngine.Song = Song;

            // The old track view's handlers and chords are released before it is replaced, so no
            // two track views stay wired to the engine.
            if (PlatformEditorEngine.TrackView != null)
            {
                PlatformEditorEngine.TrackView.DisposeHandlers();
                PlatformEditorEngine.TrackView.RemoveChords();
            }

            PlatformEditorEngine.TrackView = new TrackItemView(Song, PlatformEditorEngine, this, "TestHeader", "TestSubHeader");
            // Toolbox reads the engine's toolbox, and ?. skips the rebuild when none is set.
            Toolbox?.RecreateModeButtons();
            UpdateLayout(true, true, true);
        }

        public void UpdateLayout(bool updatePos = true, bool refreshEvents = true, bool recalcLayout = true)
        {

            // refreshEvents hides the toolbox. recalcLayout chooses between a full relayout at the
            // current zoom and a lighter pass that only resets the selection, rebuilds the add
            // buttons and reselects the first event.
            if (refreshEvents)
                PlatformEditorEngine.HideToolbox();

            if (recalcLayout)
            {
                PlatformEditorEngine.TrackView.UpdateLayout(PlatformEditorEngine.Zoom, refreshEvents);
            }
            else
            {
                PlatformEditorEngine.ResetSelection(true);
                PlatformEditorEngine.TrackView.RefreshAddButtons();
                PlatformEditorEngine.TrackView.TrySelectFirstEvent();
            }
            // The content height is the engine's render position plus one bar height. The same
            // height sets both this view's frame and the scroll content size, so scrolling reaches
            // the last bar.
            var bottom = PlatformEditorEngine.RenderPosY + EditorEngine.BarHeight;
            PassFrame(new RectangleF(0f, 0f, NativeView.GetScrollSize().Width, bottom));
            ((View)NativeView).RequestLayout();
            NativeView.SetScrollContentSize(new SizeF(Frame.Width, bottom));

            // The playing position is placed at the first bar only on the first layout, while its
            // frame is still empty and updatePos is true. In every other case SwitchBar moves it
            // within the new layout.
            if (updatePos && playingPosition.Frame == RectangleF.Empty)
            {
                var firstBar = PlatformEditorEngine.TrackView.TrackSections[0].SectionBars[0];
                playingPosition.Initialize(firstBar.Frame, 0, 0);
            }
            else
            {
                playingPosition.SwitchBar(false, false, false);
            }

        }

        public void Appeared(bool toggle)
        {
            playingPosition.Appeared(toggle);
        }

        void Song_StateChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        public void ToggleParentScroll(bool toggle)
        {
            NativeView.ToggleScroll(toggle);
        }

        public void ScrollToVerticalPosition(float y)
        {
            NativeView.SetScrollOffset(null, y);
        }

        

        /// <summary>
        /// Scrolling happens only while the player is playing, or when forced, and only if enabled
        /// and the content is taller than the viewport.
        /// </summary>
        public void ApplyAutoScrollIfNeeded(float y, bool enabled, bool forceScroll = false)
        {
            if (forceScroll || this.Resolve<Player>().State == PlayerState.Playing)
            {
                if (enabled)
                {
                    if (NativeView.GetScrollSize().Height < NativeView.GetScrollContentSize().Height)
                    {
                        // With a viewport of 900, offset 0 and content 3000: y = 700 passes the
                        // two-thirds line at 600, so the target is 700 - 300 = 400. For y = 2900
                        // the target 2600 is clamped to the maximum offset of 2100.
                        if (y > NativeView.GetScrollSize().Height / 3f * 2f + NativeView.GetScrollOffset().Y)
                        {
                            float posToSet = y - NativeView.GetScrollSize().Height / 3f;
                            float maxYposToScrollTo = NativeView.GetScrollContentSize().Height - NativeView.GetScrollSize().Height;
                            if (posToSet >= maxYposToScrollTo)
                                posToSet = maxYposToScrollTo;

                            NativeView.SetScrollOffset(null, posToSet);
                        }
                        else if (y < NativeView.GetScrollOffset().Y)
                        {
                            float posToSet = y - EditorEngine.RenderStartY - EditorEngine.TopRullerOffset;
                            if (posToSet < 0)
                            {
                                posToSet = 0;
                            }
                            NativeView.SetScrollOffset(null, posToSet);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the events from the given section, bar and segment onward and passes them to
        /// TabsChanged subscribers.
        /// </summary>
        public void ApplyTabsChanged(int sectionIdx, int barIdx, int segmentIdx)
        {
            var events = GetNextEvents(sectionIdx, barIdx, segmentIdx);
            if (TabsChanged != null)
                TabsChanged(events);
        }

        /// <summary>
        /// Walks the track from the given section and bar and gathers up to Fingering.TabsCount
        /// events. It returns early once the list is full, or with fewer events at the end of the
        /// track.
        /// </summary>
        List<Event> GetNextEvents(int sIdx, int bIdx, int segmentIdx)
        {
            var events = new List<Event>();
            int counter = 0;
            // A segment is half of the denominator's length in 128ths. If that length is 32,
            // segment 3 starts at 48.
            float posInBar = segmentIdx * Song.Main.Denumerator.To128th() / 2f; 
            for (var sectionIdx = sIdx; sectionIdx < PlatformEditorEngine.TrackView.TrackSections.Count; sectionIdx++)
            {
                var section = PlatformEditorEngine.TrackView.TrackSections[sectionIdx];
                for (var barIdx = bIdx; barIdx < section.SectionBars.Count; barIdx++)
                {
                    // In the first bar this keeps events starting at or after posInBar, and events
                    // still sounding there: start 32 with duration 64 is kept at 48. Take caps the
                    // count at the number of slots left.
                    var eventsInBar = section.SectionBars[barIdx].BarEvents.Where(be => be.Event.Start >= posInBar || (be.Event.Start < posInBar && be.Event.Start + be.Event.Duration > posInBar)).OrderBy(be => be.Event.Start).Take(Zendelix.Views.Fingering.TabsCount - counter).ToList();
                    counter += eventsInBar.Count;
                    eventsInBar.ForEach(be => events.Add(be.Event));
                    if (counter >= Fingering.TabsCount) return events;
                    // Every bar after the first is read from its start, and bIdx is reset to 0 for
                    // each later section.
                    posInBar = 0;
                }
                bIdx = 0;
            }
            return events;
        }

        /// <summary>
        /// Carries the fullscreen state being requested. OnDoubleTapped passes the negation of
        /// FullScreenEnabled and does not change the property itself.
        /// </summary>
        public class EditorTappedEventArgs : EventArgs
        {
            public bool IsFullScreen { get; set; }

            public EditorTappedEventArgs(bool isFullScreen)
            {
                this.IsFullScreen = isFullScreen;
            }
        }

        public delegate void TabsChangedEventHandler(List<Event> events);

        #region IZoomable interface

        /// <summary>
        /// On Began the recognizer is seeded with the current zoom, so its scale is an absolute
        /// zoom. Changed only scales the view by the ratio to _initialZoom, without a relayout.
        /// Ended or Cancelled commits the zoom through SetEditorZoom.
        /// </summary>
        public override void OnPinched(GestureRecognizerState recognizerState, float recognizerScale, float spanX, float spanY)
        {
            if (recognizerState == GestureRecognizerState.Began)
            {
                NativeView.ChangeAnchorPointToZero();
                NativeView.SetPinchRecognizerScale(PlatformEditorEngine.Zoom);
            }
            if (recognizerState == GestureRecognizerState.Changed)
            {
                PlatformEditorEngine.Zoom = recognizerScale;
                Scale(PlatformEditorEngine.Zoom / _initialZoom, PlatformEditorEngine.Zoom / _initialZoom);
            }
            if (recognizerState == GestureRecognizerState.Ended || recognizerState == GestureRecognizerState.Cancelled)
            {
                SetEditorZoom(PlatformEditorEngine.Zoom);
            }
        }

        public float GetEditorZoom(bool primary = true)
        {
            return PlatformEditorEngine.Zoom;
        }

        /// <summary>
        /// Removes the temporary pinch scale, records zoom as the new baseline and relays out with
        /// updatePos false, so SwitchBar keeps the playing position. Then it redraws fully.
        /// </summary>
        public void SetEditorZoom(float zoom, bool primary = true)
        {
            Scale(1f, 1f);
            _initialZoom = PlatformEditorEngine.Zoom = zoom;
            UpdateLayout(false, false, true);
            Redraw(true, false);
        }

        public float EditorZoom
        {
            get
            {
                return PlatformEditorEngine.Zoom;
            }
            // Same as SetEditorZoom except that it does not reset the view scale to 1.
            set
            {
                _initialZoom = PlatformEditorEngine.Zoom = value;
                UpdateLayout(false, false, true);
                Redraw(true, false);
            }
        }

        /// <summary>
        /// Acts only when the engine has not registered a move or multi-select is active. On Began
        /// the same point also goes to TouchMoved, and the toolbox's CEditorEvent is cleared. The
        /// flags are passed as (true, false), the reverse of the raw-touch callbacks.
        /// </summary>
        public override void OnLongPressed(PointF position, GestureRecognizerState recognizerState)
        {
            if (!PlatformEditorEngine.IsMoved || PlatformEditorEngine.TrackView.MultiSelect)
            {
                if (recognizerState == GestureRecognizerState.Began)
                {
                    PlatformEditorEngine.TouchBegan(position, true, false);
                    if (Toolbox != null)
                    {
                        Toolbox.CEditorEvent = null;
                    }
                }

                if (recognizerState == GestureRecognizerState.Began || recognizerState == GestureRecognizerState.Changed)
                {
                    PlatformEditorEngine.TouchMoved(position, true, false);
                }
                if (recognizerState == GestureRecognizerState.Ended || recognizerState == GestureRecognizerState.Cancelled)
                {
                    PlatformEditorEngine.TouchEnded(position, true, false);
                }
            }
        }

        /// <summary>
        /// Outside edit mode, a tap on a bar moves the playing position to the start of that bar.
        /// Taps on empty space do nothing.
        /// </summary>
        public override void OnTapped(PointF position, GestureRecognizerState state)
        {
            if (!IsEditMode)
            {
                BarItemView row = PlatformEditorEngine.FindBarByPoint(position);
                if (row != null)
                {
                    playingPosition.SetPosition(row.Frame, row.SectionItem.Index, row.Index, row.TotalIndex, 0f);
                }
            }

        }

        public override void OnDoubleTapped(PointF position, GestureRecognizerState state)
        {
            if (!IsEditMode && FullscreenToggled != null)
            {
                FullscreenToggled(null, new EditorTappedEventArgs(!FullScreenEnabled));
            }
        }

        private PointF _touchBeginLocation;

        public override void OnTouchesBegan(PointF position)
        {
            _touchBeginLocation = position;
            PlatformEditorEngine.TouchBegan(position, false, true);
        }

        /// <summary>
        /// Starting from (0,0), a move to (10,10) is about 14.1 away and is dropped, while (12,10)
        /// is about 15.6 away and is forwarded. Began and Ended are always forwarded.
        /// </summary>
        public override void OnTouchesMoved(PointF position)
        {
            if (MathHelper.DistanceBetweenPoints(_touchBeginLocation, position) > moveDelta)
                PlatformEditorEngine.TouchMoved(position, false, true);
        }

        public override void OnTouchesEnded(PointF position)
        {
            _touchBeginLocation = PointF.Empty;
            PlatformEditorEngine.TouchEnded(position, false, true);
        }

        public override void OnTouchesCanceled(PointF position)
        {
            PlatformEditorEngine.TouchCanceled(position);
        }

        /// <summary>
        /// Only a manual scroll turns off auto-scroll on the playing position. Scrolls caused by
        /// auto-scroll leave it on.
        /// </summary>
        public override void OnParentScrolled(bool isAutoScroll)
        {
            if (!isAutoScroll)
            {
                playingPosition.AutoScroll = false;
            }
        }

        /// <summary>
        /// In edit mode the tap and double-tap recognizers are suppressed, and editing relies on
        /// the raw touch callbacks.
        /// </summary>
        public override bool TapShouldBegin()
        {
            return !IsEditMode;
        }

        public override bool DoubleTapShouldBegin()
        {
            return !IsEditMode;
        }

        #endregion

        /// <summary>
        /// The engine gets the adapter's drawing context only for the duration of Draw, so it holds
        /// no context between frames.
        /// </summary>
        public override void Draw(RectangleF rect = new RectangleF())
        {
            PlatformEditorEngine.Context = this.adapter.Context;
            PlatformEditorEngine.Draw();
            PlatformEditorEngine.Context = null;
        }

        /// <summary>
        /// The engine and the position view are disposed and nulled, and every external handler is
        /// cleared so subscribers are not kept alive. The song subscription is removed before the
        /// base dispose runs.
        /// </summary>
        public override void Dispose()
        {
            if (PlatformEditorEngine != null)
            {
                PlatformEditorEngine.Dispose();
                PlatformEditorEngine = null;
            }

            if (playingPosition != null)
            {
                playingPosition.Dispose();
                playingPosition = null;
            }
            ShowCopyDelete = null;
            ShowPaste = null;
            TabsChanged = null;
            FullscreenToggled = null;
            CopyCancelled = null;
            ToolboxSettingsTouched = null;
            if (Song != null)
                Song.StateChanged -= Song_StateChanged;

            base.Dispose();
        }
    }
}
