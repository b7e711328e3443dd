/*
 * Data object holding a count of events as an int.
 */
namespace Zendelix.Dto
{
    public class StatusDto
    {
        public int Events { get; set; }
    }
}
