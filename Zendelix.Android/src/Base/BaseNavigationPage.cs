/*
 * Navigation page base that paints the bar dark grey and lets subclasses fetch services from the
 * shared container.
 */
using System;

using Xamarin.Forms;
using Zendelix.Services;

namespace Zendelix.Base
{
    public class BaseNavigationPage : NavigationPage
    {
        /// <summary>
        /// Color takes channels from 0 to 1, so each byte is divided by 255 (78f / 255 is about
        /// 0.306); the f suffix keeps the division from being integer division, which would give 0.
        /// </summary>
        public static Color NavigationBackgroundColor = new Color(78f / 255, 77f / 255, 87f / 255); // #4e4d57
        public static Color TintColor = new Color(210f / 255, 88f / 255, 67f / 255); // #d25843

        public Action CancelHandler;

        public BaseNavigationPage(ContentPage page) : base(page)
        {
            this.BarBackgroundColor = NavigationBackgroundColor;
        }

        protected T Resolve<T>()
        {
            return Container.Instance.Resolve<T>();
        }
    }
}
