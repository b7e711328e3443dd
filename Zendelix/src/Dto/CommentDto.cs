/*
 * Data object for a comment: its text, author and creation time.
 */
using System;

namespace Zendelix.Dto
{
    public class CommentDto
    {
        public DateTime CreatedAt { get; set; }
        public UserDto CreatedBy { get; set; }
        public string Text { get; set; }
    }
}
