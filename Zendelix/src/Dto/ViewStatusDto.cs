/*
 * Data object reporting whether an item is voted.
 */
namespace Zendelix.Dto
{
    public class ViewStatusDto
    {
        public bool IsVoted { get; set; }
    }
}
