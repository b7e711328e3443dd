using System;

namespace Zendelix.Dto
{
    /// <summary>
    /// ScaleId and Semitone are nullable here. FingeringShortDto requires Semitone.
    /// </summary>
    public class FingeringDto
    {
        public string Id { get; set; }
        public string DeviceId { get; set; }
        public int? ScaleId { get; set; }
        public int? Semitone { get; set; }
        public bool IsUserFavourite { get; set; }
        public string LeftHand { get; set; }
        public string RightHand { get; set; }
        public int Favourites { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
