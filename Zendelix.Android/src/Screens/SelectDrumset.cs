/*
 * Multi-select pages. SelectMultipleBasePage places a search bar over a list of WrappedSelection
 * rows, each with a switch, and asks the subclass's PrepareList to rebuild the rows whenever the
 * search text changes. SelectDrumset fills the rows from the instruments service's drum kits and
 * pre-marks the kits already in the user's selection. As rows toggle, it keeps that selection in
 * step and plays a newly selected kit's Id as a note on channel 9 for one second. Tapping a row
 * and flipping its switch both go through IsSelected, which raises PropertyChanged only on a real
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zendelix.Controls;
using Zendelix.Services;
using Xamarin.Forms;

namespace Zendelix.Screens
{
	public class SelectDrumset : SelectMultipleBasePage<SelectionItem>
	{
		public SelectDrumset ()
		{
			Helper.Analytics.TrackView ("SelectDrumset");
			var localizator = Container.Instance.Resolve<ILocalization> ();
			this.Title = localizator.GetString ("instruments");
			ToolbarItems.Add (
				new ToolbarItem (Container.Instance.Resolve<ILocalization> ().GetString ("ok"), null, async () => 
				{
					// OK only returns to the previous page, because each change has already been
					// written to UserSelectedDrumskit as rows toggled.
					await this.Navigation.PopAsync ();
				}, ToolbarItemOrder.Default, 0));
		}

		protected override List<WrappedSelection<SelectionItem>> PrepareList (string name)
		{
			var service = Container.Instance.Resolve<InstrumentsService>();
			var availableKits = service.Drumskit;
			var selectedKits = Container.Instance.Resolve<InstrumentsService>().UserSelectedDrumskit;
			var listItems = new List<WrappedSelection<SelectionItem>> ();
			foreach (var keyValuePair in availableKits) 
			{
				// A kit is kept when its name contains the search text, ignoring case; null or
				// empty text keeps every kit.
				if (string.IsNullOrEmpty (name) || keyValuePair.Value.IndexOf (name, StringComparison.OrdinalIgnoreCase) >= 0) 
				{
					var sw = new WrappedSelection<SelectionItem> () 
					{
						Item = new SelectionItem () 
						{ 
							Id = keyValuePair.Key, 
							Name = keyValuePair.Value 
						}, 
						IsSelected = selectedKits.Contains (keyValuePair.Key)
					};
					// This handler runs for row taps, switch toggles and any other IsSelected
					// change on this wrapper. Every search builds new wrappers, so each one
					// subscribes here.
					sw.PropertyChanged += Sw_PropertyChanged;

					listItems.Add (sw);
				}
			}
			// string.CompareTo orders the names using the current culture.
			listItems.Sort ((x, y) => x.Item.Name.CompareTo (y.Item.Name));
			return listItems;
		}

		void Sw_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var sw = sender as WrappedSelection<SelectionItem>;
			var service = Container.Instance.Resolve<InstrumentsService> ();
			if (e.PropertyName == "IsSelected") 
			{
				// The Id is removed first and added back only when selected. A re-selected kit is
				// therefore stored once, as long as it was stored at most once before.
				service.UserSelectedDrumskit.Remove (sw.Item.Id);
				if (sw.IsSelected) 
				{
					service.UserSelectedDrumskit.Add (sw.Item.Id);
				}
			}
			if (sw.IsSelected && e.PropertyName == "IsSelected")
			{
				var player = Container.Instance.Resolve<Player>();
				player.NoteOn(9, sw.Item.Id, 100);
				// The note is released on a pool thread after one second, so the handler returns
				// at once instead of waiting.
				Task.Run(async () => 
				{
					await Task.Delay(1000);
					player.NoteOff(9, sw.Item.Id);
				});
			}
		}
	}

	public class SelectionItem
	{
		public string Name { get; set; }
		public int Id { get; set; }
	}

	public abstract class SelectMultipleBasePage<T> : ContentPage
	{
		ListView _mainList;

		// Must be overriden - builds the list for the given search text
		protected abstract List<WrappedSelection<T>> PrepareList (string name);

		/// <summary>
		/// Replaces WrappedItems with a freshly prepared list and rebinds the ListView to it. The
		/// subclass's PrepareList decides the starting selection of each new wrapper.
		/// </summary>
		private void SearchList (string name)
		{
			WrappedItems = PrepareList (name);
			_mainList.ItemsSource = WrappedItems;
		}

		/// <summary>
		/// This list is replaced on every search, so GetSelection, SelectAll and SelectNone only
		/// see rows that match the current search text.
		/// </summary>
		public List<WrappedSelection<T>> WrappedItems = new List<WrappedSelection<T>> ();

		public SelectMultipleBasePage ()
		{
			var layout = new StackLayout () 
			{ 
				Orientation = StackOrientation.Vertical, 
				HorizontalOptions = LayoutOptions.FillAndExpand 
			};

			var searchbar = new SearchBar () 
			{ 
				VerticalOptions = LayoutOptions.Start, 
				HorizontalOptions = LayoutOptions.FillAndExpand 
			};

			_mainList = new ListView () 
			{ 
				ItemTemplate = new DataTemplate (typeof (WrappedItemSelectionTemplate)), 
				VerticalOptions = LayoutOptions.FillAndExpand, 
				HorizontalOptions = LayoutOptions.FillAndExpand 
			};

			_mainList.ItemSelected += (object sender, SelectedItemChangedEventArgs e) =>
			{
				if (e.SelectedItem == null)
					return; //ItemSelected is called on deselection, which results in SelectedItem being set to null
				var item = (WrappedSelection<T>)e.SelectedItem;
				// A tap flips the row's state, and the subclass hook runs only when the row turns
				// on.
				item.IsSelected = !item.IsSelected;
				if (item.IsSelected)
				{
					OnItemSelected(item);
				}
				((ListView)sender).SelectedItem = null; //de-select the row
			};

			layout.Children.Add (searchbar);
			layout.Children.Add (_mainList);

			searchbar.TextChanged += (object sender, TextChangedEventArgs e) =>
			{
				_mainList.BeginRefresh ();
				SearchList (e.NewTextValue);
				_mainList.EndRefresh ();
			};

			// This runs inside the base constructor, so a subclass's PrepareList executes before
			// that subclass's own constructor body.
			SearchList (null);

			Content = layout;
		}

		protected virtual void OnItemSelected (WrappedSelection<T> item)
		{

		}

		private void SelectAll ()
		{
			foreach (var item in WrappedItems) 
			{
				item.IsSelected = true;
			}
		}

		private void SelectNone ()
		{
			foreach (var item in WrappedItems) 
			{
				item.IsSelected = false;
			}
		}

		public List<T> GetSelection()
		{
			return WrappedItems.Where (item => item.IsSelected).Select (wrappedItem => wrappedItem.Item).ToList();
		}

		public class WrappedItemSelectionTemplate : ViewCell
		{
			public WrappedItemSelectionTemplate ()
			{
				var label = new Label ();
				label.SetBinding (Label.TextProperty, "Item.Name");

				var tgl = new Switch ();
				// The switch binds two-way to IsSelected, so toggling it goes through the
				// wrapper's setter just as a tap does.
				tgl.SetBinding (Switch.IsToggledProperty, "IsSelected");

				var relativeLayout = new RelativeLayout ();
				// Constraints are x, y, width and height. With a parent 400 wide, the label spans
				// x 20 to 360 and the switch spans 345 to 395.
				relativeLayout.Children.Add (label, Constraint.Constant (20), Constraint.Constant (12), Constraint.RelativeToParent ((RelativeLayout p) => p.Width - 60), Constraint.RelativeToParent ((RelativeLayout p) => p.Height - 10));
				relativeLayout.Children.Add (tgl, Constraint.RelativeToParent ((RelativeLayout p) => p.Width - 55), Constraint.Constant (6), Constraint.Constant (50), Constraint.RelativeToParent ((RelativeLayout p) => p.Height - 10));

				View = relativeLayout;
			}
		}

		public class WrappedSelection<T1> : System.ComponentModel.INotifyPropertyChanged
		{
			private bool isSelected;

			public T1 Item { get; set; }

			public bool IsSelected
			{
				get
				{
					return isSelected; 
				} 
				set 
				{ 
					// The equality check stops PropertyChanged from firing when the same value is
					// written again, for example by the bound switch.
					if (isSelected != value)
					{
						isSelected = value; 
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsSelected"));
					}
				}
			}

			/// <summary>
			/// The event starts with an empty delegate, so the setter can raise it without a null
			/// check.
			/// </summary>
			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };

		}
	}
}
