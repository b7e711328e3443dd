/*
 * Main screen content page whose constructor adds nothing beyond the base page.
 */
namespace Zendelix.Screens
{
	public class MainScreen : BaseContentPage
	{
		#region Constructor
		public MainScreen()
		{
		}
		#endregion
	}
}
