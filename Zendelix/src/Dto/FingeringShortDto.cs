
namespace Zendelix.Dto
{
    /// <summary>
    /// Semitone is a plain int here, so absent means 0.
    /// </summary>
    public class FingeringShortDto
    {
        public string Id { get; set; }
        public int Semitone { get; set; }
        public string LeftHand { get; set; }
        public string RightHand { get; set; }
    }
}
