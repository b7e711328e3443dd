/*
 * Data object for a course: id, name, link and banner string.
 */
namespace Zendelix.Dto
{
    public class CourseDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string Banner { get; set; }
    }
}
