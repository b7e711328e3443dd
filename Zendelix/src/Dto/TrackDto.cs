/*
 * Track form of ListItemDto, adding its TrackType.
 */
using System;
using Zendelix.Sequencer;

namespace Zendelix.Dto
{
    public class TrackDto : ListItemDto
    {
        public TrackDto()
        {
        }

        public TrackType Type { get; set; }
    }
}
