/*
 * Base element for the track editor grid. It holds the current Track and Section, works out bar
 * and row sizes from platform dp values and zoom, and owns the ruller, the playing position
 * markers, the vertical list and the signature layer. ShowSection swaps the track and section and
 * calls Reload, which runs LoadLeftPanel (a subclass sets Rows there), the ruller, DoPositioning,
 * the main grid, a redraw and a marker recalculation, in that order. Draw paints striped rows,
 * beat and sub-beat lines, bar separators, and in Solo mode tinted chord frames.
 */
using System;
using System.Drawing;
using System.Linq;
using Android.Content;
using Android.Util;
using Zendelix.Activities;
using Zendelix.Controls;
using Zendelix.EngineElements;
using Zendelix.Helpers;
using Zendelix.Renderers;
using Zendelix.Services;
using Zendelix.Enums;
using Zendelix.Sequencer;
using Zendelix.UI;
using Zendelix.Views.Chords;
using Android.Widget;
using SQLite;

namespace Zendelix.Views
{
	internal class EditorContainerBase : Element
	{
		/// <summary>
		/// Assigned by the subclass; the base methods call it without a null check, so it must
		/// exist before ShowSection or Reload runs.
		/// </summary>
		protected ContainerGridBase mainListBase;
		protected Signature signatureLayer;
		protected Ruller ruller;
		protected SoloChords soloChords;
		protected SectionName songSectionName;
		protected PlayingPosition playingPosition;
		protected PlayingPosition playingPositionRuller;
		/// <summary>
		/// Only created in Solo mode, which is why calls on it use ?.
		/// </summary>
		protected PlayingPosition playingPositionChords;
		protected VerticalListElement verticalList;
		protected EditorUIMode _uiMode;

		public readonly float gridWidth = ScreenHelper.DpToPx(2f);
		public readonly float gridWidthHalf = ScreenHelper.DpToPx(1f);
		private EngineColor dmVerticalListBackgroundColor = new EngineColor(64, 63, 74);
		public EngineColor blHorizontalGridColor = new EngineColor(222, 221, 217);
		public EngineColor blVerticalGridColor = new EngineColor(244, 243, 238);
		public EngineColor blOddCellColor = new EngineColor(251, 250, 246);
		public EngineColor blEvenCellColor = new EngineColor(255, 255, 255);
		public EngineColor blBarSeparatorColor = new EngineColor(97, 95, 107);

		public float initialHorizontalZoom = 1f, initialVerticalZoom = 1f;
		public Section Section { get; set; }
		public float HorizontalZoom { get; set; }
		public float VerticalZoom { get; set; }
		/// <summary>
		/// Example: on a phone InitialBarWidth is 200dp, so a zoom of 1.5 gives 300dp per bar.
		/// </summary>
		public float BarWidth => InitialBarWidth * HorizontalZoom;
		public Track Track { get; set; }
		public bool IsPinchMode { get; set; } = false;
		public PinchAxis PinchAxisMode { get; set; }
		public int Rows { get; set; }
		public Ruller Ruller => ruller;
		public SoloChords SoloChords => soloChords;

		public float AutoScrollPosY { get; set; }
		public Event LastAddedEvent { get; set; }

		public EditorContainerBaseRenderer NativeView => (EditorContainerBaseRenderer)base.NativeView;

		protected override Renderer NewNativeView()
		{
			// The stored frame is passed to the renderer only when a size has already been set.
			if (Size != SizeF.Empty)
			{
				return new EditorContainerBaseRenderer(this.Context, this, this.Frame);
			}

			return new EditorContainerBaseRenderer(this.Context, this);
		}

		/// <summary>
		/// Resolves through the scroller's Context; it is null when that context is not a
		/// TrackEditorBaseActivity.
		/// </summary>
		public TrackEditorBaseActivity ParentActivity => (ParentScroller.Context as TrackEditorBaseActivity);
		public HVScrollContainer ParentScroller => NativeView.ParentScrollView;
		public ContainerGridBase MainListBase => mainListBase;
		public PlayingPosition PlayingPosition => playingPosition;
		public PlayingPosition PlayingPositionRuller => playingPositionRuller;
		public PlayingPosition PlayingPositionChords => playingPositionChords;
		public VerticalListElement VerticalList => verticalList;
		public Signature SignatureLayer => signatureLayer;
		public SectionName SongSectionName => songSectionName;

		public event EventHandler<EventArgs> SignatureTapped;

		/// <summary>
		/// Example: 4 bars at 200dp give 800dp, and 10 rows at 30dp give 300dp.
		/// </summary>
		public float GridWidth => BarWidth * Section.Bars;
		public float GridHeight => LineHeight * Rows;

		public PointF ContentOffset
		{
			get => new PointF(ParentScroller.ScrollX, ParentScroller.ScrollY);
			set
			{
				// Scroll positions are integers, so fractional offsets are truncated.
				ParentScroller.ScrollX = (int) value.X;
				ParentScroller.ScrollY = (int) value.Y;
			}
		}

		public SizeF ContentSize => new SizeF(ParentScroller.ContentContainer.Width + ParentScroller.LeftContainer.Width,
			ParentScroller.ContentContainer.Height + ParentScroller.TopContainer.Height);

		public EditorContainerBase(HVScrollContainer parentScroll, EditorUIMode uiMode, Context context)
		{
			this.Context = context;
			// Set first, because ParentScroller and ParentActivity both read it through
			// NativeView.
			NativeView.ParentScrollView = parentScroll;
			UsePartialDrawing = true;

			this._uiMode = uiMode;

			BackgroundColor = EngineColors.Black;
			HorizontalZoom = PlatformHelper.IsPhone ? 1f : 1f;
			VerticalZoom = 1f;
			IsPinchMode = false;

			ruller = new Ruller(this, context);

			playingPositionRuller = new PlayingPosition(Context, this,
				new RectangleF(0, 0, ScreenHelper.DpToPx(2f), RullerHeight)) { Hidden = true };
			ruller.AddSubview(playingPositionRuller);

			// Rows is still 0 here, so the marker starts with zero height until DoPositioning
			// resizes it.
			playingPosition = new PlayingPosition(Context, this, new RectangleF(0, 0, ScreenHelper.DpToPx(2f), GridHeight));
			this.AddSubview(playingPosition);

			#region Vertical list

			verticalList = new VerticalListElement(this.Context);
			verticalList.BackgroundColor = dmVerticalListBackgroundColor;

			signatureLayer = new Signature(Context, new RectangleF(0, 0, VerticalListWidth, RullerHeight), (o, e) =>
			{
				SignatureTapped?.Invoke(o, e);
			});

			#endregion
		}

		public void SetContentOffset(PointF offset, bool animated)
		{
			ParentScroller.SmoothScrollTo(new Point((int)offset.X, (int)offset.Y));
		}

		public virtual void OnParentScrolled(float scrollX, float scrollY)
		{
		}

		public void Appeared(bool toggle)
		{
			playingPosition.Appeared(toggle);
			playingPositionRuller.Appeared(toggle);
			playingPositionChords?.Appeared(toggle);
		}

		public virtual void Reload()
		{
			// A track without a tempo is shown as 120.
			signatureLayer.SetParameters(Track.Tempo ?? 120, Track.Numerator, Track.Denumerator);
			LoadLeftPanel();
			ruller.ShowSection(Track, Section);

			DoPositioning();

			// DoPositioning runs before the grid is shown, so the frames already match the new
			// Rows.
			mainListBase.ShowSection();

			Redraw(false);

			playingPosition.Recalculate();
			playingPositionRuller.Recalculate();
			playingPositionChords?.Recalculate();
		}

		public void ShowSection(Track track, Section section)
		{
			// Unsubscribing from the old track keeps TempoChanged from firing for a track that is
			// no longer shown and from being attached twice.
			if (Track != null) {
				Track.TempoChanged -= TempoChanged;
			}

			this.Track = track;
			Track.TempoChanged += TempoChanged;

			// Item-change handlers are unbound only when a previous section was bound.
			if (Section != null)
			{
				mainListBase.UnbindSectionItemChanged();
			}

			// Selections are cleared because they point into the section that is being replaced.
			mainListBase.CurrGridItemSelected = null;
			mainListBase.CurrEventSelected = null;

			this.Section = section;
			Reload();
		}


		/// <summary>
		/// True shows the ruller and chord markers and hides the grid marker; false does the
		/// reverse.
		/// </summary>
		public void SwitchSecondaryPlayingPositionsVisibility(bool state)
		{
			if (playingPositionRuller != null)
			{
				playingPositionRuller.Hidden = !state;
			}

			if (playingPositionChords != null)
			{
				playingPositionChords.Hidden = !state;
			}

			if (playingPosition != null)
			{
				playingPosition.Hidden = state;
			}
		}

		protected virtual void DoPositioning()
		{
			playingPosition.AdjustFrame(height: GridHeight);

			ruller.Frame = new RectangleF(new PointF(0, 0), ruller.GetPreferredSize());
			ruller.NativeView.RequestLayout();

			// In Drumset mode the list is one row taller than the grid so the add pad fits below
			// the last drum.
			var verticalListHeight = GridHeight + (_uiMode == EditorUIMode.Drumset ? LineHeight : 0);
			verticalList.Frame = new RectangleF(0, 0, VerticalListWidth, verticalListHeight);
			verticalList.NativeView.RequestLayout();

			mainListBase.Frame = new RectangleF(0, 0, GridWidth, GridHeight);

			// The width follows the ruller's preferred width and the height follows the grid.
			Size = new SizeF(ruller.GetPreferredSize().Width, GridHeight);

			NativeView.RequestLayout();
		}

		public virtual void LoadLeftPanel()
		{

		}

		public virtual void RefreshLeftPanel()
		{
		}


		/// <summary>
		/// Rebuilds the grid through Reload, whereas RefreshContainerLayout only refreshes the
		/// existing items.
		/// </summary>
		public void ReloadContainerLayout(bool updateFrame = false)
		{
			DoPositioning();

			mainListBase.Reload();

			Redraw(true);

			playingPosition.Recalculate(updateFrame);
			playingPositionRuller.Recalculate(updateFrame);
			playingPositionChords?.Recalculate(updateFrame);
		}

		public void RefreshContainerLayout(bool updateFrame = false)
		{
			DoPositioning();

			mainListBase.RefreshItems();

			Redraw(true);

			playingPosition.Recalculate(updateFrame);
			playingPositionRuller.Recalculate(updateFrame);
			playingPositionChords?.Recalculate(updateFrame);
		}

		public void InvalidateMenu()
		{
			this.ParentActivity.SupportInvalidateOptionsMenu();
		}

		public void ShowCopyDeleteMenu(PointF point)
		{
			this.ParentActivity.ShowCopyDeleteMenu(point);
		}

		public void CancelEventsCopy()
		{
			this.ParentActivity.CancelEventsCopy();
		}

		public void ApplySectionChanged()
		{
			// Bars are numbered from 0, so after shrinking to 4 bars every item with Bar 4 or more
			// is dropped.
			Section.Items.RemoveAll(i => i.Bar >= Section.Bars);
			ReloadContainerLayout();
		}

		public void SwitchEditMode()
		{
			// Edit mode changes which rows are listed, so the left panel is rebuilt before the
			// layout is recalculated.
			LoadLeftPanel();
			ReloadContainerLayout();
		}

		public void InitPlayingPosition()
		{
			playingPosition.Recalculate();
			playingPositionRuller.Recalculate();
			playingPositionChords?.Recalculate();
		}

		private void TempoChanged(object sender, EventArgs e)
		{
			signatureLayer?.SetParameters(Track.Tempo, Track.Numerator, Track.Denumerator);
		}

		#region Bars & Segments Sizes

		public float MinBarWidth => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 150 : 225);
		public float MaxBarWidth => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 800 : 1200);
		public virtual float InitialBarWidth => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 200 : 300);

		public float MinLineHeight => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 15 : 18);
		public float MaxLineHeight => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 65 : 97.5f);
		public float InitialLineHeight => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 30 : 45);

		public float VerticalListWidth => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 100 : 150);
		public float RullerHeight => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 34 : 54);
		public float LineHeight => InitialLineHeight * VerticalZoom;

		public float MinSubsegmentedWidth => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 40f : 90f);
		public float MinSubsegmentedWidth2 => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 90f : 160f);
		public float MinSubsegmentedWidth3 => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 140f : 230f);

		public EditorUIMode UIMode => _uiMode;

		#endregion

		/// <summary>
		/// Splits a beat by its width on screen: on a phone, a 200dp bar with numerator 4 gives
		/// 50dp per beat, which is at least 40dp but under 90dp, so the result is 2. Below the
		/// first threshold it is 1, and it doubles up to 8 at the widest.
		/// </summary>
		public int SubsegmentsInSegment()
		{
			var subsegmentWidth = BarWidth / Track.Numerator;

			if (subsegmentWidth < MinSubsegmentedWidth)
			{
				return 1;
			}

			if (subsegmentWidth >= MinSubsegmentedWidth && subsegmentWidth < MinSubsegmentedWidth2)
			{
				return 2;
			}

			if (subsegmentWidth >= MinSubsegmentedWidth2 && subsegmentWidth < MinSubsegmentedWidth3)
			{
				return 4;
			}

			if (subsegmentWidth >= MinSubsegmentedWidth3)
			{
				return 8;
			}

			return 0;
		}

		public int SubsegmentsInBar()
		{
			var subsegmentsInSegment = SubsegmentsInSegment();

			// Example: numerator 4 with 2 subsegments per beat gives 8 per bar.
			return Track != null ? Track.Numerator * subsegmentsInSegment : 0;
		}

		public int SubsegmentsInSection()
		{
			var subsegmentsInBar = SubsegmentsInBar();

			// Example: 4 bars of 8 subsegments give 32.
			return Section != null ? Section.Bars * subsegmentsInBar : 0;
		}

		public Section GetCorrespondingSongSection()
		{
			var song = this.ParentActivity.ParentSong;
			// Picks the first song section of the same Type; failing that, the first Main section;
			// failing that, the first section; and null when the song has none.
			return
				song.Main.Sections.Where(s => s.Type == Section.Type).DefaultIfEmpty(song.Main.Sections.Where(ds => ds.Type == SectionType.Main).DefaultIfEmpty(
					song.Main.Sections.FirstOrDefault()).FirstOrDefault()).FirstOrDefault();
		}

		public virtual void ParentWillRotate()
		{
			mainListBase.DismissPopover();
		}

		#region Drawing

		public override void Draw(RectangleF rect = new RectangleF())
		{
			// origin is an empty Size, so every offset below adds zero.
			var origin = new Size();
			var width = BarWidth;
			var height = LineHeight;

			rect.X += origin.Width;
			rect.Y += origin.Height;
			rect.Width -= origin.Width;
			rect.Height -= origin.Height;

			for (var i = 0; i < Rows; i++)
			{
				// Row 0 and the other even rows use blOddCellColor, and odd rows use
				// blEvenCellColor.
				if (i % 2 == 0)
				{
					adapter.SetFillColor(blOddCellColor, false);
					adapter.SetStrokeColor(gridWidthHalf, blOddCellColor);
				}
				else
				{
					adapter.SetFillColor(blEvenCellColor, false);
					adapter.SetStrokeColor(gridWidthHalf, blEvenCellColor);
				}

				// Each cell starts 1dp below the row top and is shortened by one full grid line
				// width, leaving the horizontal lines visible.
				var cell = new RectangleF(origin.Width, i * height + ScreenHelper.DpToPx(1) + origin.Height, GridWidth, height - gridWidthHalf * 2);

				adapter.DrawFrame(cell, true);

				adapter.SetStrokeColor(gridWidthHalf, blHorizontalGridColor);

				adapter.DrawLine(new PointF(0, (i + 1) * height) + origin, new PointF(GridWidth, (i + 1) * height) + origin);
			}

			// This value is one beat's width, and maxBars counts beats; the loop is inclusive to
			// draw the closing line, e.g. 4 bars of 4 beats give 17 lines.
			var subsegmentWidth = (float)width / Track.Numerator;

			var maxBars = Section.Bars * Track.Numerator;

			for (var i = 0; i <= maxBars; i++)
			{
				adapter.SetStrokeColor(gridWidth, blVerticalGridColor);

				adapter.DrawLine(new PointF(i * subsegmentWidth, 0) + origin, new PointF(i * subsegmentWidth, GridHeight) + origin);

				// Half-beat, quarter-beat and eighth-beat lines are added as the beat width passes
				// each threshold; none are drawn after the final beat line.
				if (subsegmentWidth > MinSubsegmentedWidth && i < maxBars)
				{
					adapter.SetStrokeColor(gridWidthHalf, blVerticalGridColor);
					adapter.DrawLine(new PointF(i * subsegmentWidth + subsegmentWidth / 2, 0) + origin, new PointF(i * subsegmentWidth + subsegmentWidth / 2, GridHeight) + origin);
				}

				if (subsegmentWidth > MinSubsegmentedWidth2 && i < maxBars)
				{
					adapter.SetStrokeColor(gridWidthHalf, blVerticalGridColor);
					adapter.DrawLine(new PointF(i * subsegmentWidth + subsegmentWidth / 4, 0) + origin, new PointF(i * subsegmentWidth + subsegmentWidth / 4, GridHeight) + origin);
					adapter.DrawLine(new PointF(i * subsegmentWidth + subsegmentWidth / 4 * 3, 0) + origin, new PointF(i * subsegmentWidth + subsegmentWidth / 4 * 3, GridHeight) + origin);
				}

				if (subsegmentWidth > MinSubsegmentedWidth3 && i < maxBars)
				{
					adapter.SetStrokeColor(gridWidthHalf, blVerticalGridColor);
					adapter.DrawLine(new PointF(i * subsegmentWidth + subsegmentWidth / 8, 0) + origin, new PointF(i * subsegmentWidth + subsegmentWidth / 8, GridHeight) + origin);
					adapter.DrawLine(new PointF(i * subsegmentWidth + subsegmentWidth / 8 * 3, 0) + origin, new PointF(i * subsegmentWidth + subsegmentWidth / 8 * 3, GridHeight) + origin);
					adapter.DrawLine(new PointF(i * subsegmentWidth + subsegmentWidth / 8 * 5, 0) + origin, new PointF(i * subsegmentWidth + subsegmentWidth / 8 * 5, GridHeight) + origin);
					adapter.DrawLine(new PointF(i * subsegmentWidth + subsegmentWidth / 8 * 7, 0) + origin, new PointF(i * subsegmentWidth + subsegmentWidth / 8 * 7, GridHeight) + origin);
				}
			}

			//Main bar lines
			adapter.SetStrokeColor(gridWidth, blBarSeparatorColor);

			// Bar separators are drawn after the beat lines so they lie on top.
			for (var i = 0; i < Section.Bars; i++)
			{
				//Suggested chords frames drawing
				if (_uiMode == EditorUIMode.Solo && i < soloChords.SectionItem.SectionBars.Count)
				{
					foreach (var eventItemView in soloChords.SectionItem.SectionBars[i].BarEvents)
					{
						var eventFrame = Chords.BarItemView.GetEventFrame(eventItemView.Event, new RectangleF(i * width, 0, width, 0), Track);

						// Chord notes are folded to pitch classes 0 to 11: -1 becomes 11 and 14
						// becomes 2.
						var formula = eventItemView.Event.Chord.Formula.Select(n => n < 0 ? n + 12 : n % 12).ToArray();
						var dmInstruments = ((DrumsGrid)this.mainListBase).InstrumentsMaps.Where(inst => formula.Contains(inst % 12));

						foreach (var instrument in dmInstruments)
						{
							// The tinted row is the instrument's position in InstrumentsMaps,
							// which matches the grid's row order.
							var index = ((DrumsGrid)this.mainListBase).InstrumentsMaps.IndexOf(instrument);

							var cell = new RectangleF(eventFrame.X + origin.Width, index * height + ScreenHelper.DpToPx(1) + origin.Height,
								eventFrame.Width, height - gridWidthHalf * 2);

							var accentColor = EngineColors.ToEngineColor(new Semitone(instrument % 12,
								Services.AccidentalType.Sharp));
							// The alpha is cut to a tenth, e.g. 255 becomes 25, so the tint stays
							// faint.
							accentColor = new EngineColor(accentColor.R, accentColor.G, accentColor.B, (byte)(accentColor.A * 0.1f));

							adapter.SetStrokeColor(gridWidth, accentColor);
							adapter.SetFillColor(accentColor, false);

							adapter.DrawFrame(cell, true);
						}
					}

					// The chord frames changed the stroke, so the separator colour is set again
					// for the lines that follow.
					adapter.SetStrokeColor(gridWidth, blBarSeparatorColor);
				}

				// No separator is drawn at x = 0; the grid edge is there.
				if (i <= 0)
				{
					continue;
				}

				adapter.DrawLine(new PointF(i * width, 0) + origin, new PointF(i * width, GridHeight) + origin);
			}

			//Top and bottom grid axis lines
			adapter.SetStrokeColor(gridWidthHalf, blHorizontalGridColor);
			// The top edge and the bottom edge below the last row close the grid.
			adapter.DrawLine(new PointF(0, 0) + origin, new PointF(GridWidth, 0) + origin);
			adapter.DrawLine(new PointF(0, Rows * height) + origin, new PointF(GridWidth, Rows * height) + origin);
		}

		#endregion

		public override void Dispose()
		{
			// Handlers are detached first so the track and any listeners stop calling into this
			// element; each child is disposed and its field set to null.
			SignatureTapped = null;

			if (Track != null)
			{
				Track.TempoChanged -= TempoChanged;
			}

			if (mainListBase != null)
			{
				mainListBase.Dispose();
				mainListBase = null;
			}

			if (playingPosition != null)
			{
				playingPosition.Dispose();
				playingPosition = null;
			}

			if (playingPositionRuller != null)
			{
				playingPositionRuller.Dispose();
				playingPositionRuller = null;
			}

			if (playingPositionChords != null)
			{
				playingPositionChords.Dispose();
				playingPositionChords = null;
			}

			if (verticalList != null)
			{
				verticalList.Dispose();
				verticalList = null;
			}

			if (signatureLayer != null)
			{
				signatureLayer.Dispose();
				signatureLayer = null;
			}

			if (ruller != null)
			{
				ruller.Dispose();
				ruller = null;
			}

			if (soloChords != null)
			{
				soloChords.Dispose();
				soloChords = null;
			}

			if (songSectionName != null)
			{
				songSectionName.Dispose();
				songSectionName = null;
			}

			base.Dispose();
		}
	}
}
