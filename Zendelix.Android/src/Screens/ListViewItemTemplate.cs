/*
 * A list cell that shows one label bound to the item's Name, inside a stack layout with 14-unit
 * padding. It also carries two bindable colors for the selected state, which the constructor sets
 * to fixed values.
 */
using Xamarin.Forms;

namespace Zendelix.Screens
{
	public class ListViewItemTemplate : ViewCell
	{
		public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create("SelectedBackgroundColor", typeof(Color), typeof(ListViewItemTemplate), Color.Default);
		public static readonly BindableProperty SelectedColorProperty = BindableProperty.Create("SelectedColor", typeof(Color), typeof(ListViewItemTemplate), Color.Default);

		public Color SelectedBackgroundColor
		{
			get { return (Color)GetValue(SelectedBackgroundColorProperty); }
			set { SetValue(SelectedBackgroundColorProperty, value); }
		}

		public Color SelectedColor
		{
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}

		public Label Name { get; set; }

		public ListViewItemTemplate ()
		{
			// The channels are given as fractions of 255, so this is RGB 210, 88, 67 at full
			// opacity, the same values as AddBarButton's tint color.
			SelectedBackgroundColor = new Color (210 / 255f, 88 / 255f, 67 / 255f, 1);
			SelectedColor = Color.White;

			var layout = new StackLayout();
			layout.HorizontalOptions = LayoutOptions.FillAndExpand;
			layout.VerticalOptions = LayoutOptions.FillAndExpand;
			layout.Padding = new Thickness(14);

			Name = new Label () 
			{ 
				VerticalOptions = LayoutOptions.Center
			};
			// The binding reads Name from the cell's BindingContext, so any item with a Name
			// property works, such as SelectInstrument.InstrumentName.
			Name.SetBinding (Label.TextProperty, "Name");

			layout.Children.Add (Name);

			View = layout;
		}
	}
}
