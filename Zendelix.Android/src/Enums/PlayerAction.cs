/*
 * Lists player actions: play, pause, stop, and None as the last value.
 */
namespace Zendelix.Enums
{
    public enum PlayerAction
    {
        Play,
        Pause,
        Stop,
        None
    }
}
