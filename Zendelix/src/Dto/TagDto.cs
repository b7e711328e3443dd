/*
 * Tag data object; the name-only constructor leaves Id null, and the parameterless one leaves both
 * null.
 */
namespace Zendelix.Dto
{
    public class TagDto
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public TagDto(string name)
        {
            Name = name;
        }

        public TagDto()
        {
        }
    }
}
