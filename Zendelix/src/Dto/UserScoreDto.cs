/*
 * Score data objects: one user's scored entry, a leaderboard summary, and a MIDI event record.
 */
using System.Collections.Generic;

namespace Zendelix.Dto
{
    public class UserScoreDto
    {
        public UserDto User { get; set; }
        public int Score { get; set; }
        public string Source { get; set; }
        public int Position { get; set; }
    }

    /// <summary>
    /// Best score and best position are nullable and stay null when absent; Top3 and CloseResults
    /// hold the listed entries.
    /// </summary>
    public class UserScoresDto
    {
        public int? BestScore { get; set; }
        public int? BestPosition { get; set; }
        public IList<UserScoreDto> Top3 { get; set; }
        public IList<UserScoreDto> CloseResults { get; set; }
    }

    /// <summary>
    /// One MIDI event: note, time, an optional velocity and a code.
    /// </summary>
    public class MidiEventDto
    {
        public int Note { get; set; }
        public int Time { get; set; }
        public int? Velocity { get; set; }
        public int Code { get; set; }
    }
}
