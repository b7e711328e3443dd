using System;
using System.Collections.Generic;
using System.Drawing;
using Zendelix.Enums;
using Zendelix.Sequencer;
using Zendelix.EngineElements;
using Zendelix.Helpers;
using Android.Graphics.Drawables;
using static Android.Graphics.ColorFilter;
using Android.Graphics;
using Zendelix.Controls;
using Zendelix.UI;
using Zendelix.Views;
using System.Linq;
using Android.OS;
using Android.Support.V4.Content;
using Zendelix.Services;
using Zendelix.Services.Scales;

namespace Zendelix.Views
{
	/// <summary>
	/// Lays out and draws a song's main track as section, bar and event views, reusing event views
	/// through a pool.
	/// </summary>
	class TrackItemView : BaseItemView
	{

        private Song _song;
        private Track _track;
		public EditorEngine _engine;
        private CEditorContainer _editorContainer;

        public string Header { get; set; }
        public string Subheader { get; set; }
        public List<SectionItemView> TrackSections { get; set; }
        private EventItemView EventWithMaxLyricsDensity { get; set; }

        public bool ShowsSelection { get; set; }
        public bool MultiSelect { get; set; }
        public bool BufferHasItems { get; set; }
        public bool DrawChords { get; set; }
        public RectangleF[] SelectionRects { get; set; }
        public List<EventItemView> SelectedEventItems { get; set; }

        public CEditorContainer EditorContainer { get { return _editorContainer; } }
        public Song Song { get { return _song; } }
        public ObjectPool<EventItemView> Deadpool { get; set; }
        int _startIdx = 0;
        public TrackItemView(Song song, EditorEngine engine, CEditorContainer editorContainer, string header, string subheader)
		{
            // Pooled event views are hidden and unselected when released, so a reused view never
            // shows stale state.
            Deadpool = new ObjectPool<EventItemView>(() => new EventItemView(RectangleF.Empty, EditorContainer.PlatformEditorEngine, EditorContainer.Context),
            eiv => 
            {
                eiv.Hidden = true;
                eiv.IsSelected = false;
                eiv.NeedsHighlightning = false;
            });

            _song = song;
            _track = song.Main;
            _engine = engine;
            _editorContainer = editorContainer;
            

            Header = header;
            Subheader = subheader;
            _startIdx = 0;
            // GetSectionStartIndex returns the running bar total before adding this section, so it
            // relies on Select running in section order; e.g. sections of 4 and 8 bars start at 0
            // and 4.
            TrackSections = _track.Sections.Select(s => new SectionItemView(s, _engine, _track, this, GetSectionStartIndex(s.Bars), _track.Sections.IndexOf(s))).ToList();


        }

        private int GetSectionStartIndex(int increment)
        {
            int origin = _startIdx;
            _startIdx += increment;
            return origin;
        }

        public void DisposeHandlers()
        {
            foreach (var sec in TrackSections)
            {
                sec.UnbindSections();
            }
        }

        public void RemoveChords()
        {
            foreach (var section in TrackSections)
            {
                foreach (var bar in section.SectionBars)
                {
                    bar.BarEvents.ForEach(e => { Deadpool.ReleaseObject(e); });
                    bar.BarEvents.Clear();
                }
            }
        }

        /// <summary>
        /// Engine render position, bar counter and row are reset first; each bar's rendering
        /// advances them, so bars must be measured in order.
        /// </summary>
        public void UpdateLayout(float zoom, bool refreshEvents = true)
        {
            _engine.RenderPosX = EditorEngine.RenderStartX;
            _engine.RenderPosY = EditorEngine.RenderStartY;
            _engine.BarNumber = 0;
            _engine.CurrRow = 0;
            
            MultiSelect = false;
            ShowsSelection = false;

            bool isFirstBar = true;
            foreach (var section in TrackSections)
            {
                foreach (var bar in section.SectionBars)
                {
                    bar.CalculateBarRendering(_engine, zoom, isFirstBar);
                    if(isFirstBar) isFirstBar = false;
                }
            }

            // Add-bar buttons need bar frames, so they come after bar measurement and before
            // events are placed.
            RefreshAddButtons();

            foreach (var section in TrackSections)
            {
                section.CalculateSectionRendering();
                foreach (var bar in section.SectionBars)
                {
                    if(refreshEvents) bar.PopulateBarWithEvents();
                    else bar.UpdateBarEventsFrames();
                }
            }

            TrySelectFirstEvent();
            CalculateLyricsDensity();

        }

        public void RefreshAddButtons()
        {
            _editorContainer.CleanButtons();
            if (_editorContainer.IsEditMode)
            {
                float eDim = _engine.MeasureText("a", EditorEngine.SectionFontSize).Height;
                float bdim = eDim * 4;
                // Picks the last bar of each section, where the add-bar button sits.
                foreach (var bar in TrackSections.SelectMany(ts => ts.SectionBars, (ts, sb) => new { ts, sb }).Where(a => a.ts.SectionBars.IndexOf(a.sb) == a.ts.SectionBars.Count - 1).Select(a => a.sb))
                {
                    // Sections stop offering add-bar buttons at 100 bars.
                    if (bar.SectionItem.Section.Bars < 100)
                    {
                        // Button is four text heights square, right-aligned in the bar with a 2 dp
                        // inset and centred vertically on a text line.
                        var addBarButton = new AddBarButton(new RectangleF(bar.Frame.X + bar.Frame.Width - bdim - ScreenHelper.DpToPx(2), bar.Frame.Y - (bdim - eDim) / 2, bdim, bdim), delegate
                        {
                            bar.SectionItem.Section.Bars++;
                            _editorContainer.Refresh();
                        }, _editorContainer.Context);

                        _editorContainer.AddSubview(addBarButton);
                    }
                }
            }
        }

        public void TrySelectFirstEvent()
        {
            if (_engine.SelectFirstEvent)
            {
                _engine.SelectFirstEvent = false;

                var evt = TrackSections.SelectMany(s => s.SectionBars).SelectMany(b => b.BarEvents).FirstOrDefault();
                if (evt != null)
                {
                    _engine.EditEventItemView(evt);
                }
            }
        }
        public void CalculateLyricsDensity()
        {
            // Finds the lyric with the least width per character, whose fitted font size is then
            // used for all lyrics.
            EventWithMaxLyricsDensity = TrackSections.SelectMany(s => s.SectionBars).SelectMany(b => b.BarEvents).Where(ev => !string.IsNullOrWhiteSpace(ev.Event.Text)).OrderBy(evt => evt.Frame.Width / evt.Event.Text.Length).FirstOrDefault(); // Length can't be zero as we ignore empty strings in where
        }

        private EventItemView GetFirstSelectedEvent()
        {
            return TrackSections.SelectMany(s => s.SectionBars).SelectMany(b => b.BarEvents).Where(ev => ev.IsSelected).FirstOrDefault();
        }

        public override void Draw(EditorEngine context)
        {
            if (EventWithMaxLyricsDensity != null)
            {
                var evt = EventWithMaxLyricsDensity;
                MeasureResult ms = context.MeasureTextByFrame(new RectangleF(evt.Frame.MinX(),  evt.BarView.Frame.MaxY() - EditorEngine.BottomRullerOffset, evt.Frame.Width, EditorEngine.BottomRullerOffset), evt.Event.Text, HorizontalTextAlignment.Center, VerticalTextAlignment.Center, ScreenHelper.DpArrayToPxArray(new float[] { 2, 0, 2, 0 }));
                context.LyricsFontSize = ms.FontSize;
            }

            context.DrawTempo(_track.Tempo.Value);
            context.DrawSignature(_track.Numerator, _track.Denumerator);



            foreach (var section in TrackSections)
            {

                section.Draw(context);

            }

            if (ShowsSelection)
            {
                context.SetFillColor(EditorEngine.ChordSelectionColor, false);
                foreach (var selRect in SelectionRects)
                {
                    context.DrawFrame(selRect, false);
                }
            }
        }

        public override void Dispose()
        {
            DisposeHandlers();
            Deadpool.Dispose();
            base.Dispose();
        }
    }
}
