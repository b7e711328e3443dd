/*
 * Declares a cache item that reports its own size as an int.
 */
namespace Zendelix.Helpers
{
    public interface ICacheItem
    {
        int GetSizeOfItem();
    }
}
