/*
 * Data object carrying Avatar and Picture strings for an avatar upload.
 */
namespace Zendelix.Dto
{
    public class UploadAvatarDto
    {
        public string Avatar { get; set; }
        public string Picture { get; set; }
    }
}
