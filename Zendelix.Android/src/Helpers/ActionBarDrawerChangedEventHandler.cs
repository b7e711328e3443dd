/*
 * Declares the handler signature that takes a sender and ActionBarDrawerEventArgs.
 */
namespace Zendelix.Helpers
{
    public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
}
