/*
 * Plain data holders for lists. A ViewItem carries display text, an image name, a details flag
 * that starts true and a typed Tag. A ViewItemGroup holds a named list of such items, empty at
 * creation. The non-generic forms fix the tag type to object.
 */
using System.Collections.Generic;

namespace Zendelix.ViewModels
{
    public class ViewItem<T>
	{
		public string Name { get; set; }
		public string SubHeading { get; set; }
		public string ImageName { get; set; }
        public bool WithDetails { get; set; }
  
        public T Tag { get; set; }

		public ViewItem()
		{
            WithDetails = true;
        }
	}

    public class ViewItem : ViewItem<object>
    {
        public ViewItem()
        {
        }
    }

    public class ViewItemGroup<T>
	{
		public string Name { get; set; }
		public string Footer { get; set; }
		public List<ViewItem<T>> Items {
			get { 
				return _items;
			}
			set {
				_items = value;
			}
		}

		protected List<ViewItem<T>> _items = new List<ViewItem<T>>();

		public ViewItemGroup()
		{
		}
	}

    public class ViewItemGroup : ViewItemGroup<object>
    {
        public ViewItemGroup()
        {
        }
    }
}
