/*
 * A single-choice instrument picker. A search bar filters the instruments service's names into a
 * list sorted by name, and tapping a row records its Id and raises ItemSelected. Setting
 * SelectedInstrument from code selects the row with that Id in the list currently shown and
 * scrolls to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Zendelix.Screens
{
	public class SelectInstrument : BaseContentPage
	{
		ListView _mainList;

		public event EventHandler<EventArgs> ItemSelected;

		public class InstrumentName
		{
			public int Id { get; set; }

			public string Name { get; set; }
		}

		private ObservableCollection<InstrumentName> _list;

		private int _selectedInstrument;

		public int SelectedInstrument
		{
			get
			{
				return _selectedInstrument;
			}
			set
			{
				_selectedInstrument = value;
				// When no row in the current, possibly filtered, list has this Id, item is null
				// and null is what gets assigned as the selection.
				var item = _list.FirstOrDefault (t => t.Id == _selectedInstrument);
				_mainList.SelectedItem = item;
				_mainList.ScrollTo (item, ScrollToPosition.Center, true);
			}
		}

		public SelectInstrument ()
		{
			Title = GetString ("instruments"); 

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
				ItemTemplate = new DataTemplate (typeof (ListViewItemTemplate)), 
				VerticalOptions = LayoutOptions.FillAndExpand, 
				HorizontalOptions = LayoutOptions.FillAndExpand 
			};

			_mainList.ItemSelected += (object sender, SelectedItemChangedEventArgs e) =>
			{
				// Unlike the multi-select page, the row is not deselected here, so it stays marked
				// as the current instrument.
				if (e.SelectedItem == null)
					return;
				_selectedInstrument = ((InstrumentName)e.SelectedItem).Id;
				ItemSelected?.Invoke (sender, EventArgs.Empty);
			};

			layout.Children.Add (searchbar);
			layout.Children.Add (_mainList);

			searchbar.TextChanged += (object sender, TextChangedEventArgs e) =>
			{
				_mainList.BeginRefresh ();
				SearchList (e.NewTextValue);
				_mainList.EndRefresh ();
			};

			// This builds _list inside the constructor, which the SelectInstrument setter needs
			// before it can be used.
			SearchList (null);

			Content = layout;
		}

		private void SearchList (string name)
		{
			// A name matches when it contains the search text once both are lowercased; null or
			// whitespace-only text keeps every instrument. For example, "pia" matches "Piano".
			IEnumerable<InstrumentName> instrumentNames = this.Resolve<Services.InstrumentsService> ().Instruments.Where (i => string.IsNullOrWhiteSpace (name) || i.Value.ToLower ().Contains (name.ToLower ())).OrderBy (t => t.Value).Select (t => new InstrumentName () { Id = t.Key, Name = t.Value});
			_list = new ObservableCollection<InstrumentName> (instrumentNames);
			_mainList.ItemsSource = _list;
		}
	}
}
