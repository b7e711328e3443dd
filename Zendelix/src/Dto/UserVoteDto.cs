/*
 * Vote record that names a song and a track by string, with a toggle flag and an update time.
 */
using System;

namespace Zendelix.Dto
{
    public class UserVoteDto
    {
        public string Id { get; set; }
        public string Song { get; set; }
        public string Track { get; set; }
        public bool Toggle { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
