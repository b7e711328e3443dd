/*
 * Backs the navigation menu list: each MainMenuItem subclass supplies its own layout resource and
 * a view type number (0 plain, 1 section header, 2 icon row, 3 login row), and the adapter
 * inflates or reuses a row, caches its child views in an AdapterWrapper kept in the view's Tag,
 * then fills it from the item. Section headers are not enabled, so they cannot be clicked or
 * selected. The login row's user details are written only while IsDirty is true, and the first
 * GetView for a login item clears the flag. Callers must set IsDirty back to true and redraw the
 * list after the sign-in state or profile details change. A click reaches the handler given to the
 * item's constructor through MainMenuItem.OnClick.
 */
using System;
using System.Linq;

using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;

using Java.Lang;

using Zendelix.Views;
using Zendelix.Graphics;
using Zendelix.Services;
using Zendelix.Engine;

namespace Zendelix.Adapters
{
	class MainMenuAdapter : BaseAdapterEx<MainMenuItem>
	{
		public bool IsDirty
		{
			get;
			set;
		}

		public MainMenuAdapter(Activity context, MainMenuItem[] items) : base(context)
		{
			// ToList throws on a null array; an empty array gives an empty menu.
			_items.Value = items.ToList();

			// Starts dirty so the first bind of the login row fills in the user details.
			IsDirty = true;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			if (position < 0)
			{
				return null;
			}

			var item = this[position];
			// Android only passes back a convertView of the same view type, so a recycled view
			// already has this item's layout.
			var view = convertView ?? Context.LayoutInflater.Inflate(item.Layout, parent, false);

			if (view == null)
			{
				return null;
			}

			// Each row's child views are looked up once, when its wrapper is created, and reused
			// from the Tag on later binds.
			var wrapper = view.Tag as AdapterWrapper;

			if (wrapper == null)
			{
				wrapper = new AdapterWrapper
				{
					Title = view.FindViewById<TextView>(Resource.Id.title),
					Icon = view.FindViewById<ImageView>(Resource.Id.icon),
					Avatar = view.FindViewById<AvatarView>(Resource.Id.avatar),
					Name = view.FindViewById<TextView>(Resource.Id.name),
					UserName = view.FindViewById<TextView>(Resource.Id.userName)
				};

				// Only rows whose layout contains an avatar view get these settings.
				if (wrapper.Avatar != null)
				{
					wrapper.Avatar.Clickable = false;
					wrapper.Avatar.InLoginMenu = true;
					wrapper.Avatar.ManualCornerRadius = 5;
					wrapper.Avatar.EmptyAvatarSize = Elements.NavigationMenuIconSize;
				}

				view.Tag = wrapper;
				WrapperList.Add(wrapper);
			}

			// A Title of zero or less gives empty text instead of a resource lookup;
			// MainMenuSection defaults to -1, which gives a header with no text.
			var title = item.Title > 0 ? Context.GetString(item.Title) : string.Empty;
			wrapper.Title.Text = title;

			if (item is MainMenuItemWithIcon)
			{
				wrapper.Icon.SetImageDrawable(((MainMenuItemWithIcon)item).Icon);
			}
			else if (item is MainMenuItemLogin && IsDirty)
			{
				// The flag is cleared before filling, so later binds of a login item leave
				// whatever the row views already hold.
				IsDirty = false;

				var m = (MainMenuItemLogin)item;

				if (Container.Instance.Resolve<Profile>().IsAuthenticated)
				{
					wrapper.Avatar.HasUser = true;
					// A null Name is shown as "..." instead of an empty label.
					wrapper.Name.Text = m.Name == null ? "..." : m.Name.ToUpper();
					wrapper.UserName.Text = m.UserName;
					wrapper.Title.Visibility = ViewStates.Gone;
					wrapper.Name.Visibility = ViewStates.Visible;
					wrapper.UserName.Visibility = ViewStates.Visible;
					wrapper.Avatar.ForceDownload = m.ForceDownload;
					wrapper.Avatar.IsPro = m.HasPro;
					wrapper.Avatar.AvatarUrl = m.AvatarUrl;
				}
				else
				{
					// Signed out: the avatar is reset and the title is shown in place of the name
					// and user name.
					wrapper.Avatar.HasUser = false;
					wrapper.Avatar.IsPro = false;
					wrapper.Avatar.AvatarUrl = null;
					wrapper.Title.Visibility = ViewStates.Visible;
					wrapper.Name.Visibility = ViewStates.Gone;
					wrapper.UserName.Visibility = ViewStates.Gone;
				}
			}

			return view;
		}

		public override bool IsEnabled(int position)
		{
			// Type 1 is MainMenuSection, so section headers are not clickable.
			return GetItemViewType(position) != 1;
		}

		public override int ViewTypeCount
		{
			get
			{
				return MainMenuItem.ViewTypeCount;
			}
		}

		public override int GetItemViewType(int position)
		{
			// ElementAt throws for a position outside the list.
			return _items.Value.ElementAt(position).Type;
		}

		internal class AdapterWrapper : Java.Lang.Object
		{
			public TextView Title
			{
				get;
				set;
			}
			public ImageView Icon
			{
				get;
				set;
			}
			public AvatarView Avatar
			{
				get;
				set;
			}
			public TextView Name
			{
				get;
				set;
			}
			public TextView UserName
			{
				get;
				set;
			}
		}
	}

	/// <summary>
	/// Login row, type 3; its user fields are read by the adapter only while the adapter's IsDirty
	/// is true.
	/// </summary>
	public class MainMenuItemLogin : MainMenuItem
	{
		public override int Layout
		{
			get
			{
				return Resource.Layout.NavigationMenuLogin;
			}
		}

		internal override int Type
		{
			get
			{
				return 3;
			}
		}

		public string Name
		{
			get;
			set;
		}

		public string UserName
		{
			get;
			set;
		}

		public string AvatarUrl
		{
			get;
			set;
		}

		public bool HasPro
		{
			get;
			set;
		}

		public bool ForceDownload
		{
			get;
			set;
		}

		public MainMenuItemLogin(int title, ClickedEventHandler clicked) : base(title, clicked)
		{
		}
	}

	/// <summary>
	/// Icon row, type 2; the drawable is set on every bind.
	/// </summary>
	public class MainMenuItemWithIcon : MainMenuItem
	{
		public override int Layout
		{
			get
			{
				return Resource.Layout.NavigationMenuItem;
			}
		}

		public Drawable Icon
		{
			get;
			set;
		}

		internal override int Type
		{
			get
			{
				return 2;
			}
		}

		public MainMenuItemWithIcon(Drawable icon, int title, ClickedEventHandler clicked) : base(title, clicked)
		{
			Icon = icon;
		}
	}

	public class MainMenuSection : MainMenuItem
	{
		public override int Layout
		{
			get
			{
				return Resource.Layout.NavigationMenuSection;
			}
		}

		internal override int Type
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// Headers pass a null handler, so OnClick does nothing for them.
		/// </summary>
		public MainMenuSection(int title = -1) : base(title, null)
		{
		}
	}

	public class MainMenuItem
	{
		public delegate void ClickedEventHandler(int idx, bool commitTrans = true);

		/// <summary>
		/// Android requires every Type value (0 to 3 here) to be below this count.
		/// </summary>
		public const int ViewTypeCount = 5;

		public int Title
		{
			get;
			set;
		}

		internal virtual int Type
		{
			get
			{
				return 0;
			}
		}

		public virtual int Layout
		{
			get
			{
				return Resource.Layout.NavigationMenuItem;
			}
		}

		public event ClickedEventHandler Clicked;

		public MainMenuItem(int title, ClickedEventHandler clicked)
		{
			Title = title;
			Clicked = clicked;
		}

		/// <summary>
		/// With no handler attached, the click is ignored.
		/// </summary>
		public void OnClick(int idx, bool commitTrans)
		{
			if (Clicked != null)
			{
				Clicked(idx, commitTrans);
			}
		}
	}
}
