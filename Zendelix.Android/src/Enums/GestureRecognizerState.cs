/*
 * Lists gesture recognizer states, and Started has the same value as Began, so the two compare
 * equal.
 */
namespace Zendelix.Enums
{
    public enum GestureRecognizerState
    {
        Began,
        Cancelled,
        Changed,
        Ended,
        Failed,
        Possible,
        Recognized,
        Unknown,
        Started = Began
    }
}
