/*
 * Lists four follow modes, from follows and followed to voted users and top users.
 */
namespace Zendelix.Enums
{
    public enum FollowMode
    {
        Follows,
        Followed,
        VotedUsers,
        UsersTop
    }
}
