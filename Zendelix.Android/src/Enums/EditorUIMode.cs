/*
 * Lists four editor modes, and UserSong has the same value as Song.
 */
namespace Zendelix.Enums
{
    public enum EditorUIMode
    {
        Song,
        Style,
        Drumset,
        Solo,
        UserSong = Song
    }
}
