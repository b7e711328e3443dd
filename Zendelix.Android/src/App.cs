/*
 * Uses the navigation page passed in as the root page, or a new Loading screen when none is given.
 */
using Xamarin.Forms;
using Zendelix.Screens;

namespace Zendelix
{
  public class App : Application
  {
    public App(NavigationPage page = null)
    {
      if (page == null)
      {
        MainPage = new Loading();
      }
      else
      {
        MainPage = page;
      }
    }
  }
}
