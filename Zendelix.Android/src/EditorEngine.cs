/*
 * Abstract base for a chord editor that lays a song's bars out in rows. It turns touches into
 * event edits: moving an event, resizing it, or inserting a new one. It also handles rectangle
 * multi-selection, and it leaves drawing, the toolbox and IsEditMode to subclasses. A gesture runs
 * TouchBegan, then any number of TouchMoved calls, then TouchEnded. These share _touchStart,
 * _isMoved, _draggedEvent, _editMode and _innerOffset, so TouchBegan must open each gesture.
 * Snapping of start and duration follows a grid chosen from Zoom, and the static colour helpers
 * pick a palette from the Settings chord scheme.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.App;
using Android.Graphics.Drawables;
using Android.Widget;
using Java.IO;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.UI;
using Zendelix.Views;
using Zendelix.Enums;

namespace Zendelix
{
	abstract class EditorEngine : IDisposable
	{
		public static readonly EngineColor TrackItemColor =
			new EngineColor(0, 0, 0, 255);

		public static readonly EngineColor RullerColor =
			new EngineColor(208, 207, 200, 255);

		public static readonly EngineColor SegmentNumberColor =
			new EngineColor(153, 0, 0, 255);

		public static readonly EngineColor NormalColor =
			new EngineColor(0, 0, 0, 255);

		public static readonly EngineColor ChordBackgroundColor =
			new EngineColor(92, 194, 118, 255);

		public static readonly EngineColor ChordLeftTopBorderColor =
			new EngineColor(114, 221, 141, 255);

		public static readonly EngineColor ChordRightBottomBorderColor =
			new EngineColor(56, 142, 79, 255);

		public static readonly EngineColor SelectedChordBackgroundColor =
			new EngineColor(210, 88, 67, 255);

		public static readonly EngineColor SelectedChordLeftTopBorderColor =
			new EngineColor(242, 92, 66, 255);

		public static readonly EngineColor SelectedChordRightBottomBorderColor =
			new EngineColor(181, 71, 52, 255);

		public static readonly EngineColor SelectedChordLeftTopBorderColorDark =
			new EngineColor(130, 129, 140, 255);

		public static readonly EngineColor SelectedChordRightBottomBorderColorDark =
			new EngineColor(64, 63, 74, 255);

		public static readonly EngineColor ChordLeftTopHighlightColor =
			new EngineColor(210, 88, 67, 255);

		public static readonly EngineColor ChordRightBottomHighlightColor =
			new EngineColor(210, 88, 67, 255);

		public static readonly EngineColor ChordNameColor =
			new EngineColor(255, 255, 255, 255);

		public static readonly EngineColor InversedChordNameColor =
			new EngineColor(255, 0, 0, 255);

		public static readonly EngineColor ChordSelectionColor =
			new EngineColor(250, 204, 46, 127);

		/// <summary>
		/// Factors handed to EngineColors.WithCoef to derive a chord's left/top and right/bottom
		/// border colours from its background when the scheme is ByRoot.
		/// </summary>
		public const float ChordLeftTopBorderCoef = 1.18f;
		public const float ChordRightBottomBorderCoef = 0.67f;



		#region FIELDS
		Sequencer.Song _song;

		/// <summary>
		/// Draw resets this counter to 0, and every read of BarNumber increments it first, so
		/// successive reads during one draw yield 1, 2, 3 and so on.
		/// </summary>
		int _barNumber;
		/// <summary>
		/// Upper bound for GetRowByPoint, so a touch below the last row maps to that row.
		/// </summary>
		int _currRow;
		/// <summary>
		/// Held within 0.5 to 2 by the Zoom setter; it also decides how finely starts and durations
		/// snap.
		/// </summary>
		float _zoom = 1;
		/// <summary>
		/// Distance from the dragged event's left edge to the finger, captured in TouchBegan for
		/// Start mode. Subtracting it while dragging keeps the finger at the same spot inside the
		/// event instead of snapping the event's left edge to the finger.
		/// </summary>
		float _innerOffset;

		/// <summary>
		/// Cleared at TouchBegan and set by any TouchMoved; TouchEnded uses it to tell a tap from a
		/// drag.
		/// </summary>
		bool _isMoved;

		/// <summary>
		/// Event view under the finger at TouchBegan when editing is allowed; it is replaced on
		/// each such TouchBegan.
		/// </summary>
		EventItemView _draggedEvent;
		EventItemView _currSelectedEvent;

		/// <summary>
		/// Duration when the touch started on the right 30% of the event, otherwise Start.
		/// </summary>
		ItemEditMode _editMode;

		/// <summary>
		/// Anchor corner for the selection rectangles built in TouchMoved.
		/// </summary>
		PointF _touchStart;
		#endregion

		#region EVENTS
		public Action RedrawEditor;
		/// <summary>
		/// Unlike CopyWasReset, these callbacks are invoked without null checks, so they must be
		/// assigned before edit-mode touches arrive.
		/// </summary>
		public Action DisableParentInteraction;
		public Action EnableParentInteraction;

		public Action<PointF> ShowCopyDeleteContextMenu;
		public Action<PointF> ShowPasteContextMenu;

		/// <summary>
		/// The only callback checked for null; it receives the externalCall flag passed to
		/// ResetSelection.
		/// </summary>
		public Action<bool> CopyWasReset;
		#endregion

		public EditorEngine(Action redraw)
		{
			RedrawEditor = redraw;
		}


		#region PROPERTIES
		public TrackItemView TrackView { get; set; }

		public float RenderPosX { get; set; }
		public float RenderPosY { get; set; }

		internal CEditorContainer View
		{
			get;
			set;
		}

		internal EditorToolbox Toolbox
		{
			get;
			set;
		}

		public bool SelectFirstEvent { get; set; }

		public Zendelix.Sequencer.Song Song
		{
			get { return _song; }
			set { _song = value; }
		}

		/// <summary>
		/// Timing comes from the song's Main track: Numerator is beats per bar and Denumerator
		/// gives 128ths per beat through To128th.
		/// </summary>
		public Zendelix.Sequencer.Track Track
		{
			get { return _song.Main; }
		}

		/// <summary>
		/// The full screen width; selection rectangles reaching a row's right end stop at this
		/// width minus HorizontalPadding.
		/// </summary>
		public float EditorWidth
		{
			get { return PlatformHelper.ScreenWidth; }
		}

		public bool IsMoved
		{
			get { return _isMoved; }
			set { _isMoved = value; }
		}

		/// <summary>
		/// When false, the touch handlers only reset gesture state and never edit or select.
		/// </summary>
		public abstract bool IsEditMode { get; }



		#region STATICS
		/// <summary>
		/// Each metric is a dp value chosen by phone or tablet and converted to pixels on every
		/// read; most tablet values are 1.5 times the phone ones.
		/// </summary>
		public static float BarHeight
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 84 : 124); }
		}

		public static float TopRullerOffset
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 19 : 26.5F); }
		}

		public static float BottomRullerOffset
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 10 : 15); }
		}

		public static float EventHeight
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 35 : 52.5F); }
		}

		public static float ZeroEventWidth
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 10 : 15); }
		}

		public static float BottomPadding
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 0 : 0); }
		}

		public static float RenderStartX
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 4 : 4); }
		}

		public static float RenderStartY
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 25 : 37.5F); }
		}

		public static float HorizontalPadding
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 4 : 4); }
		}

		public static float SignatureWidth
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 15 : 22.5F); }
		}

		public static float MinChordWidth
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 52 : 112.5F); }
		}

		public static SizeF BarNumberSize
		{
			get { return ScreenHelper.DpSizeFToPxSizeF(PlatformHelper.IsPhone ? new SizeF(25, 8) : new SizeF(25, 15)); }
		}

		public static float SectionFontSize
		{
			get { return ScreenHelper.SpToPx(PlatformHelper.IsPhone ? 10 : 13); }
		}
		#endregion

		/// <summary>
		/// The setter clamps instead of rejecting: setting 3 stores 2, and setting 0.2 stores 0.5.
		/// </summary>
		public float Zoom
		{
			get { return _zoom; }
			set
			{
				_zoom = value;
				if (_zoom > 2)
				{
					_zoom = 2;
					return;
				}
				if (_zoom < 0.5f)
				{
					_zoom = 0.5f;
					return;
				}
			}
		}

		/// <summary>
		/// Zoom thresholds for snapping. In TouchMoved, a zoom of at least 1.65 snaps to half a
		/// beat, at least 1.2 to one beat, and anything lower to a whole bar. TouchEnded compares
		/// with strict greater-than instead.
		/// </summary>
		public float SegmentedZoom
		{
			get { return 1.2f; }
		}

		public float ExtraSegmentedZoom
		{
			get { return 1.65f; }
		}

		/// <summary>
		/// The getter has a side effect: each read advances the counter before returning it.
		/// </summary>
		public int BarNumber
		{
			get
			{
				_barNumber++;
				return _barNumber;
			}
			set
			{
				_barNumber = value;
			}
		}

		public int CurrRow
		{
			get { return _currRow; }
			set { _currRow = value; }
		}

		/// <summary>
		/// The drawable ruller band of a bar. On a phone it is 84 − 19 − 10 = 55 dp, converted to
		/// pixels.
		/// </summary>
		public float RullerHeight
		{
			get { return BarHeight - TopRullerOffset - BottomRullerOffset; }
		}

		public float LyricsFontSize
		{
			get;
			set;
		}
		#endregion

		/// <summary>
		/// Resets numbering so bars are numbered from 1 on every frame, then lets the track view
		/// draw through this engine.
		/// </summary>
		public void Draw()
		{
			BarNumber = 0;
			TrackView.Draw(this);
		}

		/// <summary>
		/// True when the span [start, start+duration) meets any event in the bar other than
		/// eventItem's own; a null eventItem compares against all events. Three tests apply: start
		/// falls inside an event, the end falls inside one (only for positive duration), or the
		/// span covers one. With an event at 32..64, start 48 hits the first test, 16+32 hits the
		/// second, 0+96 hits the third, and start 64 overlaps nothing.
		/// </summary>
		bool OverlapsEvent(BarItemView bar, EventItemView eventItem, int start, int duration)
		{
			foreach (var e in bar.Events)
			{
				if (e != (eventItem?.Event))
				{
					if (start >= e.Start && start < (e.Start + e.Duration))
					{
						return true;
					}

					if ((start + duration) > e.Start && ((start + duration) <= (e.Start + e.Duration) && duration > 0) ||
						start < e.Start && (start + duration) > (e.Start + e.Duration))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Records the gesture start. With canEdit it picks the event to drag and chooses resize or
		/// move by where the finger lands. With an event frame at X 100 and width 50, a touch
		/// beyond X 135 resizes.
		/// </summary>
		public void TouchBegan(PointF point, bool canSelect = false, bool canEdit = true)
		{
			_isMoved = false;
			_touchStart = point;

			if (!IsEditMode) return;

			if (canEdit)
			{
				_draggedEvent = FindItemByPoint(point);

				if (_draggedEvent != null)
				{
					if (point.X > _draggedEvent.Frame.MinX() + _draggedEvent.Frame.Width * 0.7f)
					{
						_editMode = ItemEditMode.Duration;
					}
					else
					{
						_editMode = ItemEditMode.Start;
						_innerOffset = point.X - _draggedEvent.Frame.MinX();
					}
				}
			}							
			else if (canSelect)
			{
				if (TrackView.BufferHasItems)
				{					
					ShowPasteContextMenu(point);					
				}
				else
				{
					DeselectAll();
					HideToolbox();
					TrackView.MultiSelect = true;
				}							
			}
		}

		/// <summary>
		/// Dragging only edits an event that is already selected, so the first tap selects it and a
		/// later drag moves or resizes it.
		/// </summary>
		public void TouchMoved(PointF point, bool canSelect = false, bool canEdit = true)
		{
			_isMoved = true;

			if (!IsEditMode) return;

			if (_draggedEvent != null && _draggedEvent.IsSelected && canEdit)
			{
				// The snapping step is weight, in 128ths. If To128th gives 32 and the bar has 4
				// beats, weight is 16, 32 or 128 depending on Zoom.
				float barWidthPerBeat = _draggedEvent.BarView.Frame.Width / Track.Numerator;
				int beat = Track.Denumerator.To128th();
				int weight = 0;
				if (Zoom >= ExtraSegmentedZoom)
				{
					weight = beat / 2;
				}
				else if (Zoom >= SegmentedZoom)
				{
					weight = beat;
				}
				else
				{
					weight = beat * Track.Numerator;
				}

				if (_editMode == ItemEditMode.Start)
				{
					// Converts the event's intended left edge into beats and then 128ths, and
					// truncates that to the grid. With a 400 px bar of 4 beats, a beat of 32 and
					// weight 32, an x of 150 gives 1.5 beats, 48 in 128ths, then 32.
					point.X -= _innerOffset;
					float acceptedX = point.X - _draggedEvent.BarView.Frame.MinX();
					float movedStart = acceptedX / barWidthPerBeat;

					var totalStart = 0;
					totalStart = (int)(movedStart * beat);
					totalStart = (totalStart / weight) * weight;

					// Bar length in 128ths; an event may not extend past it.
					var maxDuration = Track.Numerator * Track.Denumerator.To128th();

					// A negative start is clamped to 0. A start that would run past the bar or
					// overlap another event is dropped, and the event keeps its current start.
					if (totalStart < 0)
					{
						totalStart = 0;
					}
					else if ((totalStart + _draggedEvent.Event.Duration) > maxDuration)
					{
						totalStart = _draggedEvent.Event.Start;
					}
					else if (OverlapsEvent(_draggedEvent.BarView, _draggedEvent, totalStart, _draggedEvent.Event.Duration))
					{
						totalStart = _draggedEvent.Event.Start;
					}
										
					// The frame is recomputed only when the snapped value actually changed.
					if (_draggedEvent.Event.Start != totalStart)
					{
						_draggedEvent.Event.Start = totalStart;
						_draggedEvent.BarView.UpdateEventFrame(_draggedEvent);
					}
				}
				else
				{
					// The new end is measured from the finger, and the width already covered by
					// the event's start is subtracted to get the raw duration in 128ths. That
					// value rounds to the nearest grid step, with an exact half rounding down.
					// With weight 32, a raw 50 becomes 64 and a raw 48 becomes 32.
					float barWidthPer128th = (_draggedEvent.BarView.Frame.Width / Track.Numerator) / Track.Denumerator.To128th();
					float eventAlreadyOccupiedWidth = _draggedEvent.Event.Start * barWidthPer128th;
					int rawDuration = (int)(((point.X - _draggedEvent.BarView.Frame.MinX()) - eventAlreadyOccupiedWidth) / barWidthPer128th);

					int movedDuration = (rawDuration / weight) * weight;
					if (rawDuration % weight > weight / 2)
					{
						movedDuration += weight;
					}
					var maxDuration = Track.Numerator * Track.Denumerator.To128th();

					// Durations that pass the bar end, drop to zero or below, or overlap another
					// event are dropped in favour of the current duration.
					if (_draggedEvent.Event.Start + movedDuration > maxDuration)
					{
						movedDuration = _draggedEvent.Event.Duration;
					}
					else if (movedDuration <= 0)
					{
						movedDuration = _draggedEvent.Event.Duration;
					}
					else if (OverlapsEvent(_draggedEvent.BarView, _draggedEvent, _draggedEvent.Event.Start, movedDuration))
					{
						movedDuration = _draggedEvent.Event.Duration;
					}

					if (_draggedEvent.Event.Duration != movedDuration)
					{
						_draggedEvent.Event.Duration = movedDuration;
						_draggedEvent.BarView.UpdateEventFrame(_draggedEvent);
					}
				}
			}
			else if (canSelect && !TrackView.BufferHasItems)
			{
				DisableParentInteraction();

				// Rows of the start and current points pick one of four shapes: same row going
				// right, rows going down, same row going left, or rows going up.
				var firstSelectedRow = GetRowByPoint(_touchStart);
				var secondSelectedRow = GetRowByPoint(point);
				var rowHeight = BarHeight - TopRullerOffset - BottomRullerOffset;

				if (point.X >= _touchStart.X && secondSelectedRow == firstSelectedRow)
				{
					var selectionRect1Frame = new RectangleF(
						_touchStart.X,
						RenderStartY + (secondSelectedRow * BarHeight) + TopRullerOffset,
						Math.Abs(_touchStart.X - point.X),
						rowHeight);

					var rects = new RectangleF[] { selectionRect1Frame };

					TrackView.ShowsSelection = true;
					TrackView.SelectionRects = rects;
				}
				else if (secondSelectedRow > firstSelectedRow)
				{
					// Going down, the first row is covered from the start point to its right end,
					// rows in between are covered fully, and the current row runs from its left
					// start to the finger. Going from row 1 to row 4 yields 4 rectangles.
					var selectionRect1Frame = new RectangleF(
						_touchStart.X,
						RenderStartY + (firstSelectedRow * BarHeight) + TopRullerOffset,
						Math.Abs(EditorWidth - HorizontalPadding - _touchStart.X),
						rowHeight);

					var rects = new RectangleF[] { selectionRect1Frame };

					var middleRectCount = secondSelectedRow - firstSelectedRow - 1;
					if (middleRectCount > 0)
					{
						var selectionRect2Frames = new RectangleF[middleRectCount];
						for (int i = 1; i <= middleRectCount; i++)
						{
							selectionRect2Frames[i - 1] = new RectangleF(
								RenderStartX,
								RenderStartY + ((firstSelectedRow + i) * BarHeight) + TopRullerOffset,
								EditorWidth - HorizontalPadding - RenderStartX,
								rowHeight);
						}
						rects = rects.Concat(selectionRect2Frames).ToArray();
					}

					var selectionRect3Frame = new RectangleF(
						RenderStartX,
						RenderStartY + (secondSelectedRow * BarHeight) + TopRullerOffset,
						Math.Abs(point.X - RenderStartX),
						rowHeight);

					rects = rects.Concat(new RectangleF[] { selectionRect3Frame }).ToArray();

					TrackView.ShowsSelection = true;
					TrackView.SelectionRects = rects;
				}
				else if (point.X < _touchStart.X && secondSelectedRow == firstSelectedRow)
				{
					var selectionRect1Frame = new RectangleF(
						point.X,
						RenderStartY + (secondSelectedRow * BarHeight) + TopRullerOffset,
						Math.Abs(_touchStart.X - point.X),
						rowHeight);

					var rects = new RectangleF[] { selectionRect1Frame };

					TrackView.ShowsSelection = true;
					TrackView.SelectionRects = rects;
				}
				else if (secondSelectedRow < firstSelectedRow)
				{
					// Going up mirrors that: the start row runs from its left start to the start
					// point, and the current row runs from the finger to its right end.
					var selectionRect1Frame = new RectangleF(
						RenderStartX,
						RenderStartY + (firstSelectedRow * BarHeight) + TopRullerOffset,
						_touchStart.X - RenderStartX,
						rowHeight);

					var rects = new RectangleF[] { selectionRect1Frame };

					var middleRectCount = firstSelectedRow - secondSelectedRow - 1;
					if (middleRectCount > 0)
					{
						var selectionRect2Frames = new RectangleF[middleRectCount];
						for (int i = 1; i <= middleRectCount; i++)
						{
							selectionRect2Frames[i - 1] = new RectangleF(
								RenderStartX,
								RenderStartY + ((secondSelectedRow + i) * BarHeight) + TopRullerOffset,
								EditorWidth - HorizontalPadding - RenderStartX,
								rowHeight);
						}
						rects = rects.Concat(selectionRect2Frames).ToArray();
					}

					var selectionRect3Frame = new RectangleF(
						point.X,
						RenderStartY + (secondSelectedRow * BarHeight) + TopRullerOffset,
						Math.Abs(EditorWidth - HorizontalPadding - point.X),
						rowHeight);

					rects = rects.Concat(new RectangleF[] { selectionRect3Frame }).ToArray();

					TrackView.ShowsSelection = true;
					TrackView.SelectionRects = rects;
				}
				else
				{
					TrackView.ShowsSelection = false;
				}

				// Updates the preview highlight against the new rectangles before redrawing.
				HighlightChoosenItems();
				RedrawEditor();
			}
		}

		/// <summary>
		/// Completes a gesture: a tap either edits or inserts, and a drag commits a pending
		/// rectangle selection.
		/// </summary>
		public void TouchEnded(PointF point, bool canSelect = false, bool canEdit = true)
		{
			if (!IsEditMode)
			{
				_isMoved = false;
				return;
			}

			EnableParentInteraction();

			if (!_isMoved)
			{
				if (canEdit)
				{
					// A tap during multi-select leaves that mode and opens the toolbox on the
					// first item of the previous selection.
					if (TrackView.MultiSelect)
					{
						var selectedItem = TrackView.SelectedEventItems[0];
						ResetSelection(false);
						EditEventItemView(selectedItem);
					}
					else
					{
						var eventItem = FindItemByPoint(point);

						if (eventItem != null)
						{
							EditEventItemView(eventItem);
						}
						else
						{
							// A tap on empty space inserts only inside the event strip, between
							// BottomRullerOffset + EventHeight and BottomRullerOffset above the
							// bar's bottom edge.
							var barItem = FindBarByPoint(point);

							if (barItem != null)
							{
								if (point.Y >= barItem.Frame.MaxY() - (BottomRullerOffset + EventHeight) &&
									point.Y <= barItem.Frame.MaxY() - BottomRullerOffset)
								{
									// The default slot is the grid cell under the finger. It is
									// half a beat above 1.65 zoom and one beat above 1.2;
									// otherwise the slot is the whole bar from 0. With a 400 px
									// bar of 4 beats, a beat of 32 and zoom 1.5, a touch 250 px in
									// gives slot 2, start 64, duration 32.
									float barWidthPerBeat = barItem.Frame.Width / Track.Numerator;
									int start = 0;
									int duration = 0;
									if (Zoom > ExtraSegmentedZoom)
									{
										var beat = Track.Denumerator.To128th();
										duration = beat / 2;
										var x = (point.X - barItem.Frame.X) / (barWidthPerBeat / 2);
										start = ((int)x) * (beat / 2);
									}
									else if (Zoom > SegmentedZoom)
									{
										var beat = Track.Denumerator.To128th();
										duration = beat;
										var x = (point.X - barItem.Frame.X) / barWidthPerBeat;
										start = ((int)x) * beat;
									}
									else
									{
										duration = Track.Denumerator.To128th() * Track.Numerator;
									}

									// When the slot is taken, the new event is fitted into the
									// free gap around the finger. In a 128-long whole-bar slot
									// with events at [0,48) and [96,128) and the finger at 80, the
									// start moves to 48. The duration becomes 128 − 48 = 80 and is
									// then trimmed to 96 − 48 = 48, giving [48,96).
									if (OverlapsEvent(barItem, null, start, duration))
									{
										var beat = Track.Denumerator.To128th();
										var beatsPerBar = Track.Numerator;

										float accStart = (beat * beatsPerBar / barItem.Frame.Width) * (point.X - barItem.Frame.X);

										if (barItem.Events.Any(e => (e.Start + e.Duration) <= accStart))
										{
											var lastEvent = barItem.Events
												.Where(e => (e.Start + e.Duration) <= accStart)
												.Aggregate((e1, e2) => e1.Start > e2.Start ? e1 : e2);

											var availableStart = lastEvent.Start + lastEvent.Duration;
											if (availableStart > start)
											{
												start = availableStart;
											}
										}

										duration = ((int)Math.Floor(accStart / duration) + 1) * duration - start;
										if (barItem.Events.Any(e => e.Start >= start))
										{
											var firstEvent = barItem.Events
												.Where(e => e.Start >= start)
												.Aggregate((e1, e2) => e1.Start < e2.Start ? e1 : e2);
											var availableDuration = firstEvent.Start - start;
											if (availableDuration < duration)
											{
												duration = availableDuration;
											}
										}
									}

									// A non-positive duration means no free room, so nothing is
									// inserted.
									if (duration <= 0)
									{
										_isMoved = false;
										return;
									}

									// Uses the chord chosen in the toolbox, or builds a C major
									// chord from the ChordService's Major when none is chosen.
									var orderService = Zendelix.Services.Container.Instance.Resolve<ChordService>();
									var selectedChord = CurrentToolboxChord;
									if (selectedChord == null)
									{
										selectedChord = new Zendelix.Sequencer.EventChord();
										selectedChord.Id = orderService.Major.Id;
										selectedChord.Formula = orderService.Major.ToFormula(Semitone.C, null, 0, null, false);
										selectedChord.Root = Semitone.C;
									}

									// When a scale can be detected from the song, the chord is
									// passed through FindCompatibleRelativeChord before use.
									var service = Zendelix.Services.Container.Instance.Resolve<ScaleService>();
									var scale = service.DetectScale(barItem.SectionItem.TrackView.Song);
									if (scale != null)
									{
										service.FindCompatibleRelativeChord(scale, selectedChord);
									}

									var evt = new Zendelix.Sequencer.Event()
									{
										Bar = barItem.Index,
										Chord = selectedChord,
										Start = start,
										Velocity = 100,
										Duration = duration
									};

									// After adding the event to its section, looks up its view by
									// the event reference and opens it for editing.
									barItem.SectionItem.Section.AddEvent(evt);
									EditEventItemView(FindItemViewByEvent(evt));
								}
							}
						}
					}
				}
			}
			else
			{
				// When a drag-selection ends, a hit shows the copy/delete menu. No hit leaves
				// multi-select entirely.
				if (canSelect && !TrackView.BufferHasItems)
				{
					var isSelected = SelectChoosenItems();
					if (isSelected)
					{
						ShowCopyDeleteContextMenu(point);
					}
					else
					{
						TrackView.MultiSelect = false;
						TrackView.BufferHasItems = false;
						TrackView.SelectedEventItems = null;
					}

					TrackView.ShowsSelection = false;
					RedrawEditor();
				}
			}

			// Resets the tap/drag flag for the next gesture.
			_isMoved = false;
		}

		public void TouchCanceled(PointF point)
		{
			_isMoved = false;
		}

		/// <summary>
		/// Clears selection flags, multi-select mode and the copy buffer, then reports whether the
		/// reset came from outside.
		/// </summary>
		public void ResetSelection(bool externalCall = false)
		{
			DeselectAll();
			TrackView.MultiSelect = false;
			TrackView.BufferHasItems = false;
			TrackView.SelectedEventItems = null;
			if (CopyWasReset != null)
				CopyWasReset(externalCall);
		}

		/// <summary>
		/// Copies the selected events into the section and bar under the point. It returns the
		/// copies, or null when the point misses every bar or nothing is selected.
		/// </summary>
		public List<Zendelix.Sequencer.Event> PasteChords(PointF point)
		{
			var barItem = FindBarByPoint(point);
			if (barItem != null && TrackView.SelectedEventItems != null && TrackView.SelectedEventItems.Count > 0)
			{
				return View.Song.Main.CopyEvents(TrackView.SelectedEventItems.Select(t => t.Event), barItem.SectionItem.Section, barItem.Index);
			}

			return null;
		}

		/// <summary>
		/// Truncates the row from y and clamps it to 0..CurrRow. With RenderStartY 25, BarHeight 84
		/// and padding 0, y = 200 gives 175 / 84 ≈ 2.08, which is row 2.
		/// </summary>
		int GetRowByPoint(PointF p)
		{
			int row = (int)((p.Y - RenderStartY) / (BarHeight + BottomPadding));
			if (row < 0)
			{
				row = 0;
			}
			else if (row > CurrRow)
			{
				row = CurrRow;
			}
			return row;
		}

		/// <summary>
		/// Clears both the preview highlight and the selection on every event view in every bar.
		/// </summary>
		public void DeselectAll()
		{
			TrackView.TrackSections.ForEach(ts =>
			{
				ts.SectionBars.ForEach(sb =>
				{
					sb.BarEvents.ForEach(be =>
					{
						be.NeedsHighlightning = false;
						be.IsSelected = false;
					});
				});
			});
		}

		/// <summary>
		/// Live preview during a drag: events whose frames touch any selection rectangle are
		/// highlighted, and all are unselected.
		/// </summary>
		public void HighlightChoosenItems()
		{
			foreach (var ts in TrackView.TrackSections)
			{
				foreach (var sb in ts.SectionBars)
				{
					foreach (var evt in sb.BarEvents)
					{
						if (TrackView.SelectionRects.Any(sr => sr.IntersectsWith(evt.Frame)))
						{
							evt.NeedsHighlightning = true;
						}
						else
						{
							evt.NeedsHighlightning = false;
						}

						evt.IsSelected = false;
					}
				}
			}
		}

		/// <summary>
		/// Turns the rectangle hits into real selection. It rebuilds SelectedEventItems in section,
		/// bar and event order and clears the preview highlight.
		/// </summary>
		bool SelectChoosenItems()
		{
			var isSelected = false;
			TrackView.SelectedEventItems = new System.Collections.Generic.List<EventItemView>();
			foreach (var ts in TrackView.TrackSections)
			{
				foreach (var sb in ts.SectionBars)
				{
					foreach (var evt in sb.BarEvents)
					{
						if (TrackView.SelectionRects.Any(sr => sr.IntersectsWith(evt.Frame)))
						{
							evt.IsSelected = true;
							TrackView.SelectedEventItems.Add(evt);
							isSelected = true;
						}
						else
						{
							evt.IsSelected = false;
						}

						evt.NeedsHighlightning = false;
					}
				}
			}

			// Moves the playing position to the first selected event's bar, at the fraction start
			// ÷ bar length. A start of 64 in a 128-long bar gives 0.5.
			if (isSelected)
			{
				var pl = TrackView.EditorContainer.PlayingPosition;
				pl.MoveToFront();

				var track = TrackView.Song.Main;
				var firstItem = TrackView.SelectedEventItems[0];
				var bar = firstItem.BarView;
				var barProgressCoef = (float)firstItem.Event.Start /
										(float)(track.Numerator * track.Denumerator.To128th());

				pl.SetPosition(
					 bar.Frame,
					 bar.SectionItem.Index,
					 bar.Index,
					 bar.TotalIndex,
					 barProgressCoef);
			}

			return isSelected;
		}

		/// <summary>
		/// Returns the first bar, in section then bar order, whose frame contains the point, or
		/// null when none does.
		/// </summary>
		public BarItemView FindBarByPoint(PointF point)
		{
			return (from s in TrackView.TrackSections from b in s.SectionBars select new { sb = b, ts = s })
				.Where(a => a.sb.Frame.Contains(point)).Select(a => a.sb).FirstOrDefault();
		}

		/// <summary>
		/// Hit-tests against each event's unselected drawable frame, whether or not the event is
		/// selected; it returns the first match or null.
		/// </summary>
		EventItemView FindItemByPoint(PointF point)
		{
			foreach (var ts in TrackView.TrackSections)
			{
				foreach (var sb in ts.SectionBars)
				{
					foreach (var evt in sb.BarEvents)
					{
						if (evt.UnselectedDrawableFrame.Contains(point))
						{
							return evt;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the view whose Event compares equal with ==, or null.
		/// </summary>
		public EventItemView FindItemViewByEvent(Sequencer.Event @event)
		{
			foreach (var ts in TrackView.TrackSections)
			{
				foreach (var sb in ts.SectionBars)
				{
					foreach (var evt in sb.BarEvents)
					{
						if (evt.Event == @event)
						{
							return evt;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Marks the item as the single selected event and then shows the toolbox for it.
		/// </summary>
		public void EditEventItemView(EventItemView item)
		{
			SetSelectedEvent(item);
			ShowToolbox(item);
		}

		/// <summary>
		/// Keeps at most one event selected this way. The previous one is unselected unless its
		/// view is disposed, and passing null just clears the tracked event.
		/// </summary>
		void SetSelectedEvent(EventItemView newSelectedEvent)
		{
			if (_currSelectedEvent != null && !_currSelectedEvent.IsDisposed)
			{
				_currSelectedEvent.IsSelected = false;
			}

			if (newSelectedEvent != null)
			{
				newSelectedEvent.IsSelected = true;
			}

			_currSelectedEvent = newSelectedEvent;
		}

		/// <summary>
		/// Scales the time within the bar to 128ths, then searches forward from the current bar for
		/// the first event starting strictly later. In later bars posInBar is −1, so an event at 0
		/// also counts. Later sections restart at bar 0, and null is returned past the last event.
		/// </summary>
		public EventItemView GetNextEvent()
		{
			var player = TrackView.EditorContainer.PlayingPosition;
			var currSection = player.CurrSection;
			var currBar = player.CurrBar;
			var posInBar = (player.CurrTimeInBar / Track.BarLengthInBeats) * Track.BarWidthIn128th;

			for (int i = currSection; i < TrackView.TrackSections.Count; i++)
			{
				var section = TrackView.TrackSections[i];

				for (int j = currBar; j < section.SectionBars.Count; j++)
				{
					var evt = section.SectionBars[j].BarEvents
						.Where(be => be.Event.Start > posInBar)
						.OrderBy(be => be.Event.Start)
						.FirstOrDefault();

					if (evt != null)
						return evt;

					posInBar = -1;
				}

				currBar = 0;
			}

			return null;
		}

		/// <summary>
		/// Mirror of GetNextEvent. With posInBar 40 and events at 0, 32 and 64, it returns the one
		/// at 32. In earlier bars any event with Start below 1000 qualifies, and earlier sections
		/// are searched from their last bar.
		/// </summary>
		public EventItemView GetPreviousEvent()
		{
			var player = TrackView.EditorContainer.PlayingPosition;
			var currSection = player.CurrSection;
			var currBar = player.CurrBar;
			var posInBar = (player.CurrTimeInBar / Track.BarLengthInBeats) * Track.BarWidthIn128th;

			for (int i = currSection; i >= 0; i--)
			{
				var section = TrackView.TrackSections[i];
				currBar = i == currSection ? currBar : section.SectionBars.Count - 1;

				for (int j = currBar; j >= 0; j--)
				{
					var evt = section.SectionBars[j].BarEvents
						.Where(be => be.Event.Start < posInBar)
						.OrderBy(be => be.Event.Start)
						.LastOrDefault();

					if (evt != null)
						return evt;

					posInBar = 1000;
				}
			}

			return null;
		}

		/// <summary>
		/// In the ByRoot scheme each chord is coloured by its root; otherwise every chord uses
		/// ChordBackgroundColor.
		/// </summary>
		public static EngineColor GetChordBackgroundColor(Semitone s)
		{
			if (Container.Instance.Resolve<Settings>().ChordEditorScheme == ChordEditorScheme.ByRoot)
				return EngineColors.ToEngineColor(s);

			return ChordBackgroundColor;
		}

		/// <summary>
		/// Ignores the colour scheme. Positions below 1 are light gray, and position n maps to note
		/// index n − 1.
		/// </summary>
		public static EngineColor GetRelativeChordBackgroundColor(int pos)
		{
			if (pos < 1)
				return EngineColors.LightGray;		

			return EngineColors.ToEngineColor(Semitone.ParseNoteIndex(pos - 1));
		}

		/// <summary>
		/// Like the int overload but honours the scheme and the descriptor's accidental; a null
		/// descriptor or a position below 1 gives light gray.
		/// </summary>
		public static EngineColor GetRelativeChordBackgroundColor(RelativeChordDescriptor d)
		{
			if (Container.Instance.Resolve<Settings>().ChordEditorScheme == ChordEditorScheme.ByRoot)
			{
				if (d == null || d.Position < 1)
					return EngineColors.LightGray;

				return EngineColors.ToEngineColor(Semitone.ParseNoteIndex(d.Position - 1, d.Accidental));
			}

			return ChordBackgroundColor;
		}

		/// <summary>
		/// In ByRoot the border is derived from the given background; otherwise the fixed border
		/// colour is used.
		/// </summary>
		public static EngineColor GetChordLeftTopBorderColor(EngineColor back)
		{
			if (Container.Instance.Resolve<Settings>().ChordEditorScheme == ChordEditorScheme.ByRoot)
				return EngineColors.WithCoef(back, ChordLeftTopBorderCoef);

			return ChordLeftTopBorderColor;
		}

		public static EngineColor GetChordRightBottomBorderColor(EngineColor back)
		{
			if (Container.Instance.Resolve<Settings>().ChordEditorScheme == ChordEditorScheme.ByRoot)
				return EngineColors.WithCoef(back, ChordRightBottomBorderCoef);

			return ChordRightBottomBorderColor;
		}

		/// <summary>
		/// In ByRoot the selected border uses the dark variants instead of the standard selected
		/// colours.
		/// </summary>
		public static EngineColor GetSelectedChordLeftTopBorderColor()
		{
			if (Container.Instance.Resolve<Settings>().ChordEditorScheme == ChordEditorScheme.ByRoot)
				return SelectedChordLeftTopBorderColorDark;

			return SelectedChordLeftTopBorderColor;
		}

		public static EngineColor GetSelectedChordRightBottomBorderColor()
		{
			if (Container.Instance.Resolve<Settings>().ChordEditorScheme == ChordEditorScheme.ByRoot)
				return SelectedChordRightBottomBorderColorDark;

			return SelectedChordRightBottomBorderColor;
		}

		/// <summary>
		/// Drawing primitives implemented per platform by subclasses.
		/// </summary>
		public abstract void SetFillColor(EngineColor color, bool isChord = false);

		public abstract void SetStrokeColor(float lineWidth, EngineColor color);

		public abstract void DrawFrame(RectangleF rect, bool withBorder = false,
			EngineColor leftTopBorder = null, EngineColor rightBottomBorder = null);

		public abstract void DrawRoundedRect(RectangleF rect, float roundRadius);

		public abstract void DrawLine(PointF from, PointF to);

		/// <summary>
		/// Returns the size of the text as drawn.
		/// </summary>
		public abstract SizeF DrawText(RectangleF rect, string text,
			HorizontalTextAlignment horizontalAlignment = HorizontalTextAlignment.Left,
			VerticalTextAlignment verticalAlignment = VerticalTextAlignment.Top,
			float[] margins = null, float forcedFontSize = 0, float kerning = 0,
			string superScriptedTail = null, bool isChord = false);

		public abstract SizeF MeasureText(string text, float fontSize = 10);

		public abstract MeasureResult MeasureTextByFrame(RectangleF rect, string text,
			HorizontalTextAlignment horizontalAlignment = HorizontalTextAlignment.Left,
			VerticalTextAlignment verticalAlignment = VerticalTextAlignment.Top,
			float[] margins = null);

		public abstract void ShowToolbox(EventItemView elm);

		public abstract void HideToolbox();

		public abstract bool IsEditorShown();

		/// <summary>
		/// Null means nothing is chosen, and TouchEnded then inserts a C major chord.
		/// </summary>
		public abstract EventChord CurrentToolboxChord
		{
			get;
		}

		public abstract void DrawTempo(int tempo);

		public abstract void DrawSignature(int numerator, int denumerator);

		public abstract void DrawIcon(RectangleF rect, BitmapDrawable image);

		#region IDisposable implementation
		/// <summary>
		/// Disposes the owned track view and toolbox and drops all callbacks. Overrides should call
		/// this base method.
		/// </summary>
		public virtual void Dispose()
		{
			if (TrackView != null)
			{
				TrackView.Dispose();
				TrackView = null;
			}

			if (Toolbox != null)
			{
				Toolbox.Dispose();
				Toolbox = null;
			}

			
			this.View = null;
			this.RedrawEditor = null;
			this.DisableParentInteraction = null;
			this.EnableParentInteraction = null;
			ShowCopyDeleteContextMenu = null;
			ShowPasteContextMenu = null;
			CopyWasReset = null;
		}
		#endregion
	}
}
