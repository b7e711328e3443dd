/*
 * Data objects for a link between users: LinkDto holds both users in full, and LinkedIdDto holds
 * only the target's id.
 */
namespace Zendelix.Dto
{
    public class LinkDto
    {
        public UserDto LinkedTo { get; set;}
        public UserDto CreatedBy { get; set;}
    }

    public class LinkedIdDto
    {
        public string LinkedTo { get; set; }
    }
}
