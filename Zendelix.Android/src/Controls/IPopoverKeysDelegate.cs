/*
 * Declares callbacks for a popover of keys: one when an item index is selected and one when it is
 * dismissed.
 */
namespace Zendelix.Controls
{
	interface IPopoverKeysDelegate
	{
		void PopoverViewDidSelectItemAtIndex (PopoverKeys popoverView, int index);
		void PopoverViewDidDismiss (PopoverKeys popoverView);
	}
}
