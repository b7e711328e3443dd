/*
 * Provides the base editor grid: it keeps a weak link to its editor container and turns touch
 * gestures into zoom, selection and event creation. A pinch picks one axis when it starts,
 * previews the scale on the grid and its companion views while it changes, and commits the clamped
 * zoom through SetEditorZoom when it ends. A long press draws a rectangle, marks the intersecting
 * grid items and offers the copy/delete menu, and a tap adds an event through a command that calls
 * back into OverlapsEvent, GetStep and DetectOctave. The selection list, copy state and moved flag
 * are shared by the touch and removal handlers. ShowSection must run before section add/remove
 * notifications reach the subclass hooks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Android.Content;
using Android.Views;

using Zendelix.Commands.TrackEditor;
using Zendelix.Enums;
using Zendelix.EngineElements;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Views;

namespace Zendelix
{
    class ContainerGridBase : Element, IZoomable
    {
        #region fields

        /// <summary>
        /// Held weakly so the grid does not keep its container alive; once collected,
        /// EditorContainer returns null and every member that dereferences it throws
        /// NullReferenceException.
        /// </summary>
        protected WeakReference wEditorContainer;

        protected Event _currEventSelected;
        protected GridItemBase _currGridItemSelected;
        protected SelectionRectangleElement _selectionRect;
        protected PointF _selectionStartPos;
        /// <summary>
        /// Items marked by the last long-press selection, or null when nothing is selected; only
        /// SelectItems and ClearSelection replace it.
        /// </summary>
        protected List<GridItemBase> _selectedItems;
        /// <summary>
        /// Set once a touch drifts more than _moveDelta from where it began; a moved touch adds no
        /// event and does not cancel an active copy selection.
        /// </summary>
        protected bool _isMoved;
        /// <summary>
        /// Selected after a long press hits items, Removed after RemoveSelectedGridItems disposes
        /// them, and None after ClearSelection.
        /// </summary>
        protected EventCopyState _copyState;

        #endregion //fields.

        #region properties

        public PlayerHelper PlayerHepler { get; set; }
        public EditorContainerBase EditorContainer
        {
            get { return wEditorContainer == null ? null : wEditorContainer.Target as EditorContainerBase; }
        }
        internal Section Section { get { return EditorContainer.Section; } }
        public EditorUIMode UIMode { get { return EditorContainer.UIMode; } }

        /// <summary>
        /// The setter moves the Changed subscription from the old event to the new one, so only the
        /// current event reaches CurrEventChanged; assigning the same instance again does nothing.
        /// </summary>
        public virtual Event CurrEventSelected
        {
            get { return _currEventSelected; }
            set
            {
                if (_currEventSelected != value)
                {
                    if (_currEventSelected != null)
                        _currEventSelected.Changed -= CurrEventChanged;
                    _currEventSelected = value;
                    if (_currEventSelected != null)
                        _currEventSelected.Changed += CurrEventChanged;
                }
            }
        }
        public GridItemBase CurrGridItemSelected 
        {
            get { return _currGridItemSelected; }
            set
            {
                _currGridItemSelected = value;
            }
        }
        /// <summary>
        /// Requires an active selection: when _selectedItems is null, Select throws
        /// ArgumentNullException.
        /// </summary>
        public List<Event> SelectedEvents
        {
            get { return _selectedItems.Select(i => i.Event).ToList(); }
        }
        #endregion //properties.

        #region constructor

        /// <summary>
        /// The tap-versus-move threshold is 7 on JellyBeanMr1 and later and 30 before it; the
        /// selection rectangle starts hidden and stays a child for the grid's whole life.
        /// </summary>
        public ContainerGridBase(EditorContainerBase editorContainer, object context)
        {
            Context = context;
            this.wEditorContainer = new WeakReference(editorContainer);
            this.BackgroundColor = EngineColors.Clear;
            if (Android.OS.Build.VERSION.SdkInt.CompareTo(Android.OS.BuildVersionCodes.JellyBeanMr1) >= 0)
                _moveDelta = 7.0f;
            else
                _moveDelta = 30.0f;
            this.LongPressListener = true;
            this._selectionRect = new SelectionRectangleElement(Context);
            _selectionRect.Hidden = true;
            this.AddSubview(_selectionRect);
            ((View)NativeView).Id = 111;
        }

        #endregion //constructor.

        #region methods

        /// <summary>
        /// Writes the backing fields directly, so unlike the CurrEventSelected setter it neither
        /// attaches nor detaches a Changed handler.
        /// </summary>
        public void SetSelectedGridItem(GridItemBase item)
        {
            this._currEventSelected = item.Event;
            this._currGridItemSelected = item;
        }

        #region ZoomManipulation

        /// <summary>
        /// On Started, the recognizer is seeded with the current zoom of the chosen axis, so
        /// recognizerScale is an absolute zoom rather than a delta. Views are anchored at their
        /// left or top edge and scrolling is disabled. On Started and Changed, only the view
        /// transform changes. On Ended, the zoom is committed.
        /// </summary>
        public override void OnPinched(GestureRecognizerState recognizerState, float recognizerScale, float spanX, float spanY)
        {
            if (recognizerState == GestureRecognizerState.Started)
            {
                this.EditorContainer.PinchAxisMode = GestureHelper.GetPinchAxis(spanX, spanY);
                switch (EditorContainer.PinchAxisMode)
                {
                    case PinchAxis.Horizontal:
                        this.EditorContainer.ParentScroller.SetPinchRecognizerScale(this.EditorContainer.HorizontalZoom);
                        break;
                    case PinchAxis.Vertical:
                        this.EditorContainer.ParentScroller.SetPinchRecognizerScale(this.EditorContainer.VerticalZoom);
                        break;
                    default:
                        break;
                }
                this.AdjustAnchorPointForGestureRecognizer();
                this.EditorContainer.IsPinchMode = true;
                this.EditorContainer.ParentScroller.CanScroll = false;
            }

            // Started also falls through here, so the first pinch frame is applied right away.
            if (recognizerState == GestureRecognizerState.Started ||
                recognizerState == GestureRecognizerState.Changed)
            {
                switch (EditorContainer.PinchAxisMode)
                {
                    case PinchAxis.Horizontal:
                        // A scale is accepted only while the resulting bar width stays within
                        // Min/MaxBarWidth; out-of-range frames are ignored and the last accepted
                        // zoom remains. Example: with InitialBarWidth 40 and MaxBarWidth 80, a
                        // scale of 2.5 gives 100 and is skipped.
                        if ((this.EditorContainer.InitialBarWidth * recognizerScale >= this.EditorContainer.MinBarWidth) &&
                            (this.EditorContainer.InitialBarWidth * recognizerScale <= this.EditorContainer.MaxBarWidth))
                        {
                            this.EditorContainer.HorizontalZoom = recognizerScale;
                            // The visual scale is relative to the zoom at the last commit.
                            // Example: with initialHorizontalZoom 1.0 and recognizerScale 1.5, the
                            // grid, ruler and solo chords stretch 1.5 times horizontally.
                            this.Scale(this.EditorContainer.HorizontalZoom / this.EditorContainer.initialHorizontalZoom, 1.0f);
                            this.EditorContainer.Ruller.Scale(this.EditorContainer.HorizontalZoom / this.EditorContainer.initialHorizontalZoom, 1.0f);
                            if (this.EditorContainer.UIMode == EditorUIMode.Solo)
                                this.EditorContainer.SoloChords.Scale(this.EditorContainer.HorizontalZoom / this.EditorContainer.initialHorizontalZoom, 1.0f);
                            this.EditorContainer.PlayingPosition.RecalculateWithZoom(this.EditorContainer.HorizontalZoom);
                        }
                        break;
                    case PinchAxis.Vertical:
                        if ((this.EditorContainer.InitialLineHeight * recognizerScale >= this.EditorContainer.MinLineHeight) &&
                            (this.EditorContainer.InitialLineHeight * recognizerScale <= this.EditorContainer.MaxLineHeight))
                        {
                            this.EditorContainer.VerticalZoom = recognizerScale;
                            this.Scale(1.0f, this.EditorContainer.VerticalZoom / this.EditorContainer.initialVerticalZoom);
                            this.EditorContainer.VerticalList.Scale(1.0f, this.EditorContainer.VerticalZoom / this.EditorContainer.initialVerticalZoom);
                        }
                        break;
                    default:
                        break;
                }

                this.EditorContainer.Redraw();
            }
            else if (recognizerState == GestureRecognizerState.Ended)
            {
                // Commits only the axis chosen when the pinch started.
                bool isPrimary = EditorContainer.PinchAxisMode == PinchAxis.Horizontal;
                this.SetEditorZoom(isPrimary ? this.EditorContainer.HorizontalZoom : this.EditorContainer.VerticalZoom, isPrimary);
            }
        }
        public float GetEditorZoom(bool primary = true)
        {
            return primary ? EditorContainer.HorizontalZoom : EditorContainer.VerticalZoom;
        }
        /// <summary>
        /// Ends pinch mode, restores scrolling and resets the temporary view scale to 1, because
        /// the layout is rebuilt at the new zoom. The zoom is then clamped so the bar width or line
        /// height stays in range. Example: InitialBarWidth 40, MaxBarWidth 80 and zoom 2.5 give
        /// 100, so the zoom becomes 80 / 40 = 2.0.
        /// </summary>
        public void SetEditorZoom(float zoom, bool primary = true)
        {
            this.EditorContainer.IsPinchMode = false;
            this.EditorContainer.ParentScroller.CanScroll = true;
            this.Scale(1.0f, 1.0f);
            if (primary)
            {
                if (this.EditorContainer.InitialBarWidth * zoom < this.EditorContainer.MinBarWidth)
                    zoom = this.EditorContainer.MinBarWidth / this.EditorContainer.InitialBarWidth;
                else if (this.EditorContainer.InitialBarWidth * zoom > this.EditorContainer.MaxBarWidth)
                    zoom = this.EditorContainer.MaxBarWidth / this.EditorContainer.InitialBarWidth;
                this.EditorContainer.Ruller.Scale(1.0f, 1.0f);
                if (this.EditorContainer.UIMode == EditorUIMode.Solo)
                    this.EditorContainer.SoloChords.Scale(1.0f, 1.0f);
                // Setting the initial zoom equal to the committed one makes the next pinch's
                // preview ratios start at 1.
                this.EditorContainer.initialHorizontalZoom = this.EditorContainer.HorizontalZoom = zoom;
                this.EditorContainer.ReloadContainerLayout(true);
            }
            else
            {
                if (this.EditorContainer.InitialLineHeight * zoom < this.EditorContainer.MinLineHeight)
                    zoom = this.EditorContainer.MinLineHeight / this.EditorContainer.InitialLineHeight;
                else if (this.EditorContainer.InitialLineHeight * zoom > this.EditorContainer.MaxLineHeight)
                    zoom = this.EditorContainer.MaxLineHeight / this.EditorContainer.InitialLineHeight;
                this.EditorContainer.VerticalList.Scale(1.0f, 1.0f);
                // The vertical axis rebuilds through SwitchEditMode rather than
                // ReloadContainerLayout.
                this.EditorContainer.initialVerticalZoom = this.EditorContainer.VerticalZoom = zoom;
                this.EditorContainer.SwitchEditMode();
            }
            this.EditorContainer.Redraw();
        }
        /// <summary>
        /// Anchoring at zero makes scaling grow away from the left or top edge, so the ruler, solo
        /// chords and vertical list stay aligned with the grid during the preview.
        /// </summary>
        protected void AdjustAnchorPointForGestureRecognizer()
        {
            switch (EditorContainer.PinchAxisMode)
            {
                case PinchAxis.Horizontal:
                    this.ChangeAnchorPoint(anchorX: 0.0f);
                    this.EditorContainer.Ruller.ChangeAnchorPoint(anchorX: 0.0f);
                    if (this.EditorContainer.UIMode == EditorUIMode.Solo)
                        this.EditorContainer.SoloChords.ChangeAnchorPoint(anchorX: 0.0f);
                    break;
                case PinchAxis.Vertical:
                    this.ChangeAnchorPoint(anchorY: 0.0f);
                    this.EditorContainer.VerticalList.ChangeAnchorPoint(anchorY: 0.0f);
                    break;
                default:
                    break;
            }
        }

        #endregion //ZoomManipulation.

        #region bindEvents

        /// <summary>
        /// Hook run whenever the currently selected event raises Changed; empty here.
        /// </summary>
        protected virtual void CurrEventChanged(object sender, EventArgs e)
        {

        }

        #endregion //bindEvents.

        #region gridItemsManipulation

        /// <summary>
        /// Removes and disposes every GridItemBase child; other children, such as the selection
        /// rectangle, stay.
        /// </summary>
        protected virtual void ClearSection()
        {
            foreach (Element element in this.Children)
            {
                if (element is GridItemBase)
                {
                    element.RemoveFromScreen();
                    element.Dispose();
                }
            }
        }
        /// <summary>
        /// Subclasses create and attach the item for an event and return it; the base creates
        /// nothing and returns null.
        /// </summary>
        protected virtual GridItemBase AddGridItem(Event e)
        {
            return null;
        }
        protected virtual void RefreshGridItem(GridItemBase item)
        {

        }
        public virtual void EditItem(GridItemBase item)
        {

        }
        /// <summary>
        /// Rebuilds the grid with one item per event of the container's section, after disposing
        /// the old ones.
        /// </summary>
        public virtual void Reload()
        {
            this.ClearSection();
            foreach (var evt in this.EditorContainer.Section.Items)
                this.AddGridItem(evt);
        }
        public virtual void RefreshItems()
        {
            foreach (Element element in this.Children)
                if (element is GridItemBase)
                    this.RefreshGridItem(element as GridItemBase);
        }
        /// <summary>
        /// Replaces the selected item with a new one built from CurrEventSelected; the reference
        /// becomes whatever AddGridItem returns, which is null in the base.
        /// </summary>
        public virtual void ReloadCurrGridItem()
        {
            if (this.CurrGridItemSelected == null)
                return;
            this.CurrGridItemSelected.RemoveFromScreen();
            this.CurrGridItemSelected.Dispose();
            this.CurrGridItemSelected = this.AddGridItem(this.CurrEventSelected);
        }
        public virtual void RemoveCurrGridItem()
        {
            if (CurrGridItemSelected != null)
            {
                // Dropping the item from the selection first keeps later batch operations on
                // _selectedItems from touching a disposed item.
                if (_selectedItems != null)
                    _selectedItems.Remove(CurrGridItemSelected);
                this.CurrGridItemSelected.RemoveFromScreen();
                this.CurrGridItemSelected.Dispose();
                this.CurrGridItemSelected = null;
                this.CurrEventSelected = null;
            }
        }
        /// <summary>
        /// Disposes every selected item but leaves the list populated; the Removed state tells
        /// ClearSelection not to reset IsSelected on these disposed items.
        /// </summary>
        public virtual void RemoveSelectedGridItems()
        {
            if (_selectedItems != null)
            {
                CurrGridItemSelected = null;
                foreach (var item in _selectedItems)
                {
                    item.RemoveFromScreen();
                    item.Dispose();
                }
                _copyState = EventCopyState.Removed;
            }
        }
        public virtual void SectionItemsAdded(object sender, EventsEventArgs e)
        {
        }
        public virtual void SectionItemsRemoved(object sender, EventsEventArgs e)
        {
        }
        /// <summary>
        /// Removing a delegate that is not subscribed does nothing, so this can run before any
        /// binding and at dispose time.
        /// </summary>
        public void UnbindSectionItemChanged()
        {
               EditorContainer.Section.ItemsAdded -= SectionItemsAdded;
               EditorContainer.Section.ItemsRemoved -= SectionItemsRemoved;
        }

        public virtual void DismissPopover()
        {
        }

        /// <summary>
        /// Unbinding before binding keeps repeated calls to a single subscription per handler.
        /// </summary>
        public virtual void ShowSection()
        {
            this.Reload();
            this.UnbindSectionItemChanged();
            EditorContainer.Section.ItemsAdded += SectionItemsAdded;
            EditorContainer.Section.ItemsRemoved += SectionItemsRemoved;

        }

        /// <summary>
        /// Returns the snapping step in 128th-note units. For triplets the step is denum128th ×
        /// numerator / tripletDenum; for example, 32, 1 and 3 give about 10.67. Otherwise
        /// subsegmentedWidths must hold at least three ascending thresholds (128th, 64th, 32nd),
        /// and a wider segment gives a finer step. Example: denum128th 32 with widths {10, 20, 40}
        /// and segmentWidth 25 falls in [20, 40), so 32 / 4 = 8. The divisions are integer, so odd
        /// values truncate.
        /// </summary>
        public static float GetStep(int numerator, float[] subsegmentedWidths, float segmentWidth, int denum128th, int tripletDenum = 0)
        {
            if (tripletDenum > 0)
            {
                float step = 1.0f / ((float)tripletDenum / (float)numerator);
                return denum128th * step;
            }
            float width128th = subsegmentedWidths[0];
            float width64th = subsegmentedWidths[1];
            float width32th = subsegmentedWidths[2];
            if (segmentWidth < width128th)
                return denum128th;
            else if ((segmentWidth >= width128th) && (segmentWidth < width64th))
                return denum128th / 2;
            else if ((segmentWidth >= width64th) && (segmentWidth < width32th))
                return denum128th / 4;
            else if (segmentWidth >= width32th)
                return denum128th / 8;
            // Reached only when a comparison involves NaN, since the four ranges above cover every
            // other value.
            return denum128th;
        }
        /// <summary>
        /// Checks whether the span [start, start + duration) in absolute 128th time collides with
        /// another event in the same row. In Style mode a row means the same octave and note
        /// values; otherwise it means the same Note as the note argument, falling back to evt's
        /// note. evt itself is skipped. A collision is a start inside another event, an end inside
        /// it (only for positive duration), or a span that covers it. Example: against an event at
        /// 100 with duration 20, a start of 110 overlaps, 120 does not, and 90 with duration 10
        /// ends at 100 and does not.
        /// </summary>
        public bool OverlapsEvent(Event evt, Section section, int bar, int start, int duration, int? note = null)
        {
            float absStart = GetAbsStart(bar, start);
            IEnumerable<Event> eventsInRow = UIMode == EditorUIMode.Style ?
                                             section.Items.Where(e => e.Octave.Value == evt.Octave.Value && e.Note.Value == evt.Note.Value) :
                                             section.Items.Where(e => e.Note == (note ?? evt.Note));
            foreach (var evt_ in eventsInRow)
            {
                if (evt_ != evt &&
                   (((absStart >= GetAbsStart(evt_.Bar, evt_.Start)) && (absStart < GetAbsStart(evt_.Bar, evt_.Start) + evt_.Duration)) ||
                    ((absStart + duration > GetAbsStart(evt_.Bar, evt_.Start)) && (absStart + duration <= GetAbsStart(evt_.Bar, evt_.Start) + evt_.Duration) && duration > 0) ||
                    ((absStart < GetAbsStart(evt_.Bar, evt_.Start)) && (absStart + duration > GetAbsStart(evt_.Bar, evt_.Start) + evt_.Duration))))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a row to an octave for the add command; the base returns -1 and subclasses override
        /// it.
        /// </summary>
        protected virtual int DetectOctave(int row)
        {
            return -1;
        }

        /// <summary>
        /// Converts a bar and an offset into one timeline: bar × (Numerator × To128th(Denumerator))
        /// + start. The container's Track must be a BaseTrack, or the cast throws
        /// InvalidCastException.
        /// </summary>
        protected float GetAbsStart(int bar, int start)
        {
            var track = (BaseTrack)EditorContainer.Track;
            return track.Numerator * NumberExtensions.To128th(track.Denumerator) * bar + start;
        }

        #endregion //gridItemsManipulation.

        #region System

        /// <summary>
        /// Works only in edit mode. Started cancels any pending copy and anchors a 1×1 rectangle at
        /// the touch. While the press moves, the rectangle spans from the anchor to the finger in
        /// either direction, clipped to the grid. On Ended or Cancelled, it selects what it touches
        /// and shows the copy/delete menu at its center if anything was hit.
        /// </summary>
        public override void OnLongPressed(PointF position, GestureRecognizerState recognizerState)
        {
            if (this.EditorContainer.ParentActivity.EditMode)
            {
                if (recognizerState == GestureRecognizerState.Started)
                {
                    this.EditorContainer.CancelEventsCopy();
                    _selectionStartPos = position;
                    _selectionRect.Hidden = false;
                    _selectionRect.Frame = new RectangleF(position, new SizeF(1.0f, 1.0f));
                    this._selectionRect.MoveToFront();
                }
                if (recognizerState == GestureRecognizerState.Started || 
                    recognizerState == GestureRecognizerState.Changed)
                {
                    float x, y;
                    float width, height;
                    // Example: an anchor of (100, 50) and a finger at (40, 80) give x 40, width
                    // 60, y 50, height 30. With Frame.Width 300, an anchor at x 250 and a finger
                    // at 400, the width is clipped to 50.
                    if (position.X >= _selectionStartPos.X)
                    {
                        x = _selectionStartPos.X;
                        width = Math.Min(Frame.Width - x, position.X - x);
                    }
                    else
                    {
                        x = Math.Max(0.0f, position.X);
                        width = _selectionStartPos.X - x;
                    }
                    if (position.Y >= _selectionStartPos.Y)
                    {
                        y = _selectionStartPos.Y;
                        height = Math.Min(Frame.Height - y, position.Y - y);
                    }
                    else
                    {
                        y = Math.Max(0.0f, position.Y);
                        height = _selectionStartPos.Y - y;
                    }

                    _selectionRect.Frame = new RectangleF(x,
                                                           y,
                                                           width,
                                                           height);
                }
                else if (recognizerState == GestureRecognizerState.Ended || recognizerState == GestureRecognizerState.Cancelled)
                {
                    _selectionRect.Hidden = true;
                    if (this.SelectItems(_selectionRect.Frame))
                    {
                        this._copyState = EventCopyState.Selected;
                        EditorContainer.ShowCopyDeleteMenu(new PointF(_selectionRect.Frame.MidX(), _selectionRect.Frame.MidY()));
                    }
                    // Resetting the frame keeps the next press from starting from an old
                    // rectangle.
                    _selectionRect.Frame = RectangleF.Empty;
                }
            }
        }
        /// <summary>
        /// Marks every GridItemBase child whose frame intersects rect and makes that list the new
        /// selection; items from an earlier selection keep their IsSelected flag. With no hits, the
        /// selection becomes null and the method returns false.
        /// </summary>
        private bool SelectItems(RectangleF rect)
        {
            var selectedItems = this.Children.Where(c => (c is GridItemBase) && rect.IntersectsWith(c.Frame)).Select(c => c as GridItemBase).ToList();
            if (selectedItems.Count > 0)
            {
                foreach (var item in selectedItems)
                {
                    item.IsSelected = true;
                }
                this._selectedItems = selectedItems;
                return true;
            }
            this._selectedItems = null;
            return false;
        }
        public void ClearSelection()
        {
            // Removed items are already disposed, so their highlight is left alone.
            if (_selectedItems != null && _copyState != EventCopyState.Removed)
            {
                foreach (var item in _selectedItems)
                    item.IsSelected = false;
            }
            _selectedItems = null;
            _copyState = EventCopyState.None;
        }
        private PointF _touchBeginLocation = PointF.Empty;
        private readonly float _moveDelta;
        public override void OnTouchesBegan(PointF position)
        {
            _touchBeginLocation = position;
            _isMoved = false;
        }
        /// <summary>
        /// Once the threshold is exceeded, the touch stays moved until it ends or is cancelled.
        /// </summary>
        public override void OnTouchesMoved(PointF position)
        {
            if (MathHelper.DistanceBetweenPoints(_touchBeginLocation, position) > _moveDelta)
                _isMoved = true;
        }
        /// <summary>
        /// While a copy selection is active, a tap cancels the copy and a drag leaves it. Otherwise
        /// a tap maps to a bar and row by dividing by BarWidth and LineHeight; for example, with
        /// BarWidth 120 and LineHeight 30, (250, 95) gives bar 2 and row 3. An event is added only
        /// in edit mode and for a bar inside the section. The command receives this grid's overlap,
        /// step and octave rules as delegates.
        /// </summary>
        public override void OnTouchesEnded(PointF position)
        {
            _touchBeginLocation = PointF.Empty;
            if (_copyState == EventCopyState.Selected)
            {
                if (!_isMoved)
                    EditorContainer.CancelEventsCopy();
            }
            else
            {
                int bar = (int)(position.X / this.EditorContainer.BarWidth);
                int row = (int)(position.Y / this.EditorContainer.LineHeight);
                if ((!this._isMoved) && (this.EditorContainer.ParentActivity.EditMode) && (bar < EditorContainer.Section.Bars))
                {
                    Workspace.RunCommand(new AddNewTrackEventCommand(
                                    EditorContainer,
                                    EditorContainer.Track,
                                    EditorContainer.UIMode,
                                    position,
                                    bar,
                                    row,
                                    this.OverlapsEvent,
                                    GetStep,
                                    this.DetectOctave), (Context)this.EditorContainer.Context, true);
                }
            }
            // Reset after every touch so the next touch starts as a tap.
            _isMoved = false;
        }
        public override void OnTouchesCanceled(PointF position)
        {
            _isMoved = false;
        }
        /// <summary>
        /// The grid paints nothing itself; its items and the selection rectangle draw themselves.
        /// </summary>
        public override void Draw(RectangleF rect = default(RectangleF))
        {
        }
        /// <summary>
        /// Clearing CurrEventSelected through its setter also detaches the Changed handler from the
        /// last selected event.
        /// </summary>
        public override void Dispose()
        {
            UnbindSectionItemChanged();
            CurrGridItemSelected = null;
            CurrEventSelected = null;
            base.Dispose();
        }

        #endregion //System.

        #endregion //methods.
    }
}
