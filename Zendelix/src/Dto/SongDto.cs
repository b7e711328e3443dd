/*
 * Song form of ListItemDto.
 */
using Zendelix.Sequencer;

namespace Zendelix.Dto
{
    public class SongDto : ListItemDto
    {
        public SongDto()
        {
        }

        /// <summary>
        /// Hides the inherited Main, so code that holds a ListItemDto reference reads the base
        /// property and not this one.
        /// </summary>
        public TrackDto Main { get; set; }
    }
}
