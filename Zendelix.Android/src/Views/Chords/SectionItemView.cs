/*
 * Builds one BarItemView per bar of the section shown by its SoloChords container and lays them
 * out on request. Track and sections are read through the container, which must hold them before
 * construction. UpdateLayout positions every bar and the section frame first, then fills bars with
 * new event views or refits the existing ones.
 */
#region Using Directives

using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.UI;

#endregion

namespace Zendelix.Views.Chords
{
	class SectionItemView : BaseItemView
	{
        public Track Track => _container.Track;
        public Section Section => _container.Section;
        public Section TrackSection => _container.TrackSection;

        private SoloChords _container;

        public List<BarItemView> SectionBars = new List<BarItemView>();

		#region Constructors

        public SectionItemView(SoloChords container)
		{
            _container = container;

            for (var i = 0; i < Section.Bars; i++)
            { 
                // ToList runs the filter at once, so each bar gets exactly the items whose Bar
                // equals that i; items with a Bar at or past Section.Bars get no view.
                SectionBars.Add(new BarItemView(Section.Items.Where(e => e.Bar == i).ToList(), this, i, Track));
            }
		}

		#endregion

		#region Methods

        public void UpdateLayout(bool refreshEvents = true)
        {
            foreach (var barItem in SectionBars)
            {
                barItem.CalculateBarRendering(_container.ParentEditor);
            }

            CalculateSectionRendering();

            for (int i = 0; i < SectionBars.Count; i++)
            {
                var barItem = SectionBars[i];
                // Bars past the track section's length keep a frame but lose their events: with 8
                // section bars and 4 track bars, bars 4 to 7 are emptied.
                if (i < TrackSection.Bars)
                {
                    if (refreshEvents)
                    {
                        barItem.PopulateBarWithEvents();
                    }
                    else
                    {
                        barItem.UpdateBarEventsFrames();
                    }
                }
                else
                {
                    barItem.BarEvents.Clear();
                }
            }
        }

        public void CalculateSectionRendering()
        {
            if (SectionBars.Count > 0)
            {
                var firstBar = SectionBars[0];

                // The section frame only records the first bar's origin; its width and height stay
                // zero.
                Frame = new RectangleF(firstBar.Frame.X, firstBar.Frame.Y, 0, 0);
            }
        }

        public override void Draw(IDrawAdapter context)
        {
            foreach (var barItem in SectionBars)
            {
                barItem.Draw(context);
            }
        }

		#endregion
	}
}
