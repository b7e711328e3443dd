/*
 * Abstract base for the chord-strip views, giving each a frame, duration, selection flag and a
 * Draw to implement, plus localized string lookup.
 */
using System.Drawing;

using Zendelix.Services;

namespace Zendelix.Views.Chords
{
	abstract class BaseItemView
	{
		public RectangleF Frame { get; set; }

        public int Duration { get; set; }

        public bool IsSelected { get; set; }

        public string GetString(string key)
        {
            var localization = Container.Instance.Resolve<ILocalization>();
            return localization.GetString(key);
        }

		#region Methods

		public abstract void Draw(IDrawAdapter context);

		#endregion
	}
}
