/*
 * User profile data: identity, names, picture, bio text, website, follow counts, pro flag and
 * rank.
 */
using System;

namespace Zendelix.Dto
{
    public class UserDto
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Picture { get; set; }
        public string About { get; set; }
        public string Website { get; set; }
        public int Follows { get; set; }
        public int Followed { get; set; }
        public bool HasPro { get; set; }
        public long Rank { get; set; }
        /// <summary>
        /// CreatedAt, SeenAt and IsPictureChanged are nullable, so null marks a value that was not
        /// provided.
        /// </summary>
        public DateTime? CreatedAt { get; set; }
        public DateTime? SeenAt { get; set; }
        public bool? IsPictureChanged { get; set; }
    }
}
