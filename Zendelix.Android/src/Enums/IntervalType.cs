/*
 * Bit flags where Asc is 1, Desc is 2 and Both is 3, so Both includes either direction.
 */
namespace Zendelix.Enums
{
    public enum IntervalType
    {
        Asc = 1,
        Desc = 1 << 1,
        Both = Asc | Desc,
    }
}
