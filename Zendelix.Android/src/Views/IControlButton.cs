/*
 * Declares whether a control button is enabled and whether it is visible.
 */
namespace Zendelix.Views
{
    public interface IControlButton
    {
        bool Enabled { get; set; }
        bool Visible { get; set; }
    }
}
