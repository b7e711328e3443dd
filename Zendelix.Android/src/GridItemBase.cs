/*
 * Draws one sequencer event as a bevelled rectangle inside a parent grid and handles its gestures.
 * Fill and border colors depend on selection first and on the event's Bass flag second. A tap
 * selects the item and, in edit mode, opens it for editing; a double tap in edit mode marks it,
 * and the event is removed from the section only when the interaction ends. The parent grid is
 * held weakly, and ParentGrid supplies the track, section and edit mode that drawing and gestures
 * need.
 */
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.UI;

using System;
using System.Drawing;

namespace Zendelix
{
  internal class GridItemBase : Zendelix.EngineElements.Element
  {
    /// <summary>
    /// Inset applied on every side of the drawn rectangle, converted from 1 dp to pixels.
    /// </summary>
    protected readonly float innerPadding = ScreenHelper.DpToPx(1f);

    /// <summary>
    /// gi colors are for ordinary events, bgi for events whose Bass is true, and si for a selected
    /// item; each set has a fill, a lighter left/top edge and a darker right/bottom edge.
    /// </summary>
    public readonly EngineColor giBackgroundColor = new EngineColor(92, 194, 118, 255, ColorMode.ARGB);
    public readonly EngineColor giLTBorderColor = new EngineColor(114, 221, 141, 255, ColorMode.ARGB);
    public readonly EngineColor giRBBorderColor = new EngineColor(56, 142, 79, 255, ColorMode.ARGB);

    public readonly EngineColor siBackgroundColor = new EngineColor(210, 88, 67, 255, ColorMode.ARGB);
    public readonly EngineColor siLTBorderColor = new EngineColor(242, 92, 66, 255, ColorMode.ARGB);
    public readonly EngineColor siRBBorderColor = new EngineColor(181, 71, 52, 255, ColorMode.ARGB);

    public readonly EngineColor bgiBackgroundColor = new EngineColor(91, 192, 222, 255, ColorMode.ARGB);
    public readonly EngineColor bgiLTBorderColor = new EngineColor(116, 217, 247, 255, ColorMode.ARGB);
    public readonly EngineColor bgiRBBorderColor = new EngineColor(51, 152, 182, 255, ColorMode.ARGB);

    public EngineColor giTextColor = new EngineColor(255, 255, 255, 255, ColorMode.ARGB);
    /// <summary>
    /// Weak reference, so an item does not keep its grid alive; ParentGrid returns null when it is
    /// unset or collected.
    /// </summary>
    private WeakReference wGrid;

    protected ContainerGridBase ParentGrid
    {
      get
      {
        if (wGrid == null)
        {
          return null;
        }

        return wGrid.Target as ContainerGridBase;
      }
    }

    public Event Event
    {
      get;

      set;
    }

    public EditorUIMode UIMode
    {
      get;

      set;
    }

    protected ItemEditMode _editMode;
    protected float _innerOffset;
    protected bool _isSelected;
    protected bool _shouldRemove;

    /// <summary>
    /// Setting selection redraws right away so the color change shows.
    /// </summary>
    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        _isSelected = value;
        Redraw();
      }
    }

    public GridItemBase(ContainerGridBase grid, Event evt, RectangleF rect, EditorUIMode uiMode) : base()
    {
      this.Context = grid.Context;
      this.InitWithFrame(rect);

      wGrid = new WeakReference(grid);
      UIMode = uiMode;
      Event = evt;
      BackgroundColor = EngineColors.Clear;

      // Gesture listeners are enabled only if the activity is in edit mode when the item is
      // created.
      if (ParentGrid.EditorContainer.ParentActivity.EditMode)
      {
        TapListener = true;
        PanListener = true;
        DoubleTapListener = true;
      }
    }

    public override void Draw(RectangleF rect = new RectangleF())
    {
      var drawableRect = GetDrawableRect(this.Bounds);
      // Selection wins over Bass, and a null Bass counts as false.
      adapter.SetStrokeColor(1, _isSelected == false ? (Event.Bass == null || Event.Bass == false? giBackgroundColor : bgiBackgroundColor) : siBackgroundColor);
      adapter.SetFillColor(_isSelected == false ? (Event.Bass == null || Event.Bass == false ? giBackgroundColor : bgiBackgroundColor) : siBackgroundColor);

      adapter.DrawFrame(drawableRect);

      // Left and top edges use the lighter color and right and bottom the darker one, which gives
      // a raised look.
      adapter.SetStrokeColor(1, _isSelected == false ? (Event.Bass == null || Event.Bass == false ? giLTBorderColor : bgiLTBorderColor) : siLTBorderColor);
      adapter.DrawLine(new PointF(drawableRect.MinX(), drawableRect.MaxY()), new PointF(drawableRect.MinX(), drawableRect.MinY()));
      adapter.DrawLine(new PointF(drawableRect.MinX(), drawableRect.MinY()), new PointF(drawableRect.MaxX(), drawableRect.MinY()));
      adapter.SetStrokeColor(1, _isSelected == false ? (Event.Bass == null || Event.Bass == false ? giRBBorderColor : bgiRBBorderColor) : siRBBorderColor);
      adapter.DrawLine(new PointF(drawableRect.MaxX(), drawableRect.MinY()), new PointF(drawableRect.MaxX(), drawableRect.MaxY()));
      adapter.DrawLine(new PointF(drawableRect.MaxX(), drawableRect.MaxY()), new PointF(drawableRect.MinX(), drawableRect.MaxY()));

      adapter.SetFillColor(giTextColor);
    }

    protected RectangleF GetDrawableRect()
    {
      return GetDrawableRect(this.Frame);
    }

    protected RectangleF GetDrawableRect(RectangleF rect)
    {
      // An edge counts as a boundary when its position is a multiple of Denumerator.To128th(), and
      // each boundary edge gets an extra half padding. Example with innerPadding p and both edges
      // on boundaries: x moves by 1.5p and the width shrinks by 3p.
      bool isFirstInBar = Event.Start % ParentGrid.EditorContainer.Track.Denumerator.To128th() == 0;
      bool isLastInBar = (Event.Start + Event.Duration) % ParentGrid.EditorContainer.Track.Denumerator.To128th() == 0;

      float padLeft = isFirstInBar ? innerPadding * 0.5f : 0f;
      float padRight = isLastInBar ? innerPadding * 0.5f : 0f;
      return new RectangleF(rect.X + innerPadding + padLeft, rect.Y + innerPadding, rect.Width - innerPadding * 2 - padLeft - padRight, rect.Height - innerPadding * 2);
    }

    public override void OnTapped(PointF position, Zendelix.Enums.GestureRecognizerState state)
    {
      // Selection is updated on every tap state; editing starts only at Ended and only in edit
      // mode.
      ParentGrid.CurrEventSelected = this.Event;
      ParentGrid.CurrGridItemSelected = this;

      if (state == GestureRecognizerState.Ended)
      {
        if (ParentGrid.EditorContainer.ParentActivity.EditMode)
        {
          ParentGrid.EditItem(this);
        }
      }
    }

    public override void OnDoubleTapped(PointF position, GestureRecognizerState state)
    {
      // Removal is deferred: the flag is set here, and InteractionEnded removes the event once the
      // gesture finishes.
      ParentGrid.SetSelectedGridItem(this);

      if (state == GestureRecognizerState.Ended)
      {
        if (ParentGrid.EditorContainer.ParentActivity.EditMode)
        {
          _shouldRemove = true;
        }
      }
    }

    public override void InteractionEnded()
    {
      if (_shouldRemove)
      {
        _shouldRemove = false;
        ParentGrid.Section.RemoveEvent(this.Event);
      }
    }

    public override void OnPaned(PointF position, GestureRecognizerState recognizerState)
    {
      if (recognizerState == GestureRecognizerState.Began)
      {
        // Scrolling is locked while panning so the parent scroller does not move with the drag;
        // other states leave it as it is.
        ParentGrid.EditorContainer.ParentScroller.CanScroll = false;
      }
      else if (recognizerState == GestureRecognizerState.Ended)
      {
        ParentGrid.EditorContainer.ParentScroller.CanScroll = true;
      }
    }
  }
}
