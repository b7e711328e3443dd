/*
 * Binds FollowerDto entries into RecyclerView rows and handles two row actions: opening a user's
 * profile and following or unfollowing. OnCreateViewHolder inflates a row and wraps its views in a
 * FollowersAdapterWrapper. OnBindViewHolder fills that wrapper from the item at the position and
 * stores it in the Tag of the follow button and the avatar. The click handlers read the wrapper
 * back from the sender's Tag to find their item, so a row must be bound before it can be clicked.
 * The mode given to the constructor only decides whether the rank block is shown.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Zendelix.Extensions;
using Zendelix.Fragments;
using Zendelix.Graphics;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Views;
using System;
using Activity = Android.App.Activity;

namespace Zendelix.Adapters
{
    /// <summary>
    /// Looks up the row's child views once, so later binds reuse them instead of searching the
    /// layout again.
    /// </summary>
    internal class FollowersAdapterWrapper : RecyclerView.ViewHolder
    {
        public TextView FirstLastName { get; set; }
        public TextView Username { get; set; }
        public TextView FollowersCount { get; set; }
        public AvatarView Avatar { get; set; }
        public SwitchButton FollowButton { get; set; }
        public LinearLayout RankContainer { get; set; }
        public TextView RankCount { get; set; }

        public FollowersAdapterWrapper(View view) : base(view)
        {
            Avatar = view.FindViewById<AvatarView>(Resource.Id.avtFollow);
            FirstLastName = view.FindViewById<TextView>(Resource.Id.txtFirstLastName);
            Username = view.FindViewById<TextView>(Resource.Id.txtUsername);
            FollowersCount = view.FindViewById<TextView>(Resource.Id.txtFollowers);
            FollowButton = view.FindViewById<SwitchButton>(Resource.Id.btnFollow);
            RankContainer = view.FindViewById<LinearLayout>(Resource.Id.lytRankContainer);
            RankCount = view.FindViewById<TextView>(Resource.Id.txtRankValue);
        }

        /// <summary>
        /// The follow button's Tag and click listener are cleared before it is disposed, so it no
        /// longer points back at this wrapper. Each view is then set to null, and base disposal
        /// runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FirstLastName.Dispose();
                FirstLastName = null;
                Username.Dispose();
                Username = null;

                FollowersCount.Dispose();
                FollowersCount = null;

                FollowButton.Tag = null;
                FollowButton.SetOnClickListener(null);
                FollowButton.Dispose();
                FollowButton = null;

                Avatar.Dispose();
                Avatar = null;

                RankContainer.Dispose();
                RankContainer = null;

                RankCount.Dispose();
                RankCount = null;
            }

            base.Dispose(disposing);
        }
    }

    internal class FollowersAdapter : BaseRecyclerViewAdapter<FollowerDto>
    {
        private Enums.FollowMode _mode;

        public FollowersAdapter(Activity context, Enums.FollowMode mode)
            : base(context)
        {
            _mode = mode;
        }

        public FollowersAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Passing parent with attachToRoot false gives the row its layout params and leaves
        /// attaching it to the RecyclerView.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var wrapper = new FollowersAdapterWrapper(LayoutInflater.From(parent.Context)
                                                                    .Inflate(Resource.Layout.ListItem_Followers,
                                                                             parent,
                                                                             false));
            // Every holder created is kept in the base class WrapperList.
            WrapperList.Add(wrapper);
            return wrapper;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (position < 0) { return; }
            var wrapper = holder as FollowersAdapterWrapper;

            var iconHeight = Context.Resources.GetDimension(Resource.Dimension.FollowButtonIconHeight);
            wrapper.FollowButton.NormalIcon = Elements.UserAdd(iconHeight, Android.Graphics.Color.Black);
            wrapper.FollowButton.ActivatedIcon = Elements.UserRemove(iconHeight, Android.Graphics.Color.White);
            wrapper.FollowButton.NormalText = null;
            wrapper.FollowButton.ActivatedText = null;

            // Removing before adding keeps exactly one FollowClicked subscription even when the
            // same holder is bound many times. Removing a handler that is not attached does
            // nothing.
            wrapper.FollowButton.ButtonClicked -= FollowClicked;
            wrapper.FollowButton.ButtonClicked += FollowClicked;
            wrapper.FollowButton.Tag = wrapper;
            // The bound position is stored on the avatar, and FollowClicked reads it from there.
            // AvatarInfoClicked uses AdapterPosition instead.
            wrapper.Avatar.ActualRowForTableView = position;
            wrapper.Avatar.Tag = wrapper;
            wrapper.Avatar.Click -= AvatarInfoClicked;
            wrapper.Avatar.Click += AvatarInfoClicked;

            var item = this[position];

            // A null name part becomes empty in the interpolation. FirstName "Ann" with no
            // LastName gives "Ann ", and both missing gives " ", which the whitespace check below
            // hides.
            wrapper.FirstLastName.Text = $"{item.UserDto.FirstName} {item.UserDto.LastName}";
            wrapper.FirstLastName.Visibility = (string.IsNullOrWhiteSpace(wrapper.FirstLastName.Text)
                                                   ? ViewStates.Gone
                                                   : ViewStates.Visible);

            wrapper.RankContainer.Visibility = _mode == Enums.FollowMode.UsersTop ? ViewStates.Visible : ViewStates.Gone;
            // The rank text is set in every mode, even when its container is hidden.
            wrapper.RankCount.Text = item.UserDto.Rank.ToString();

            wrapper.Username.Text = item.UserDto.Username;
            wrapper.FollowersCount.Text = item.UserDto.Followed.ToString();
            wrapper.Avatar.ManualCornerRadius = 5.0f;
            wrapper.Avatar.IsPro = UserHelper.HasItemPro(item);
            wrapper.Avatar.AvatarUrl = item.UserDto.Picture;
            // Invisible rather than Gone keeps the button's space in the layout for the user's own
            // entry.
            wrapper.FollowButton.Visibility = item.UserDto.IsItMe() ? ViewStates.Invisible : ViewStates.Visible;
            wrapper.FollowButton.IsActive = item.AmIFollow;
        }

        protected async void AvatarInfoClicked(object sender, EventArgs e)
        {
            // The sender is the avatar, whose Tag was set to the wrapper during binding.
            var wrapper = (FollowersAdapterWrapper)(sender as View).Tag;
            var item = this[wrapper.AdapterPosition];
            if (item.UserDto != null)
            {
                await Workspace.RunCommand(new Zendelix.Commands.OpenUserProfileCommand(item.UserDto.Id), Context);
            }
        }

        /// <summary>
        /// The model's AmIFollow changes before the request, and the button stays disabled while
        /// Follow or Unfollow is awaited. After the call completes, FollowersIdsCache gets the same
        /// change and the button is enabled again.
        /// </summary>
        private async void FollowClicked(object sender, bool state)
        {
            var button = sender as SwitchButton;
            var row = ((button.Tag as FollowersAdapterWrapper).Avatar).ActualRowForTableView;
            var follower = this[row];
            follower.AmIFollow = state;
            button.Enabled = false;

            if (state)
            {
                await Container.Instance.Resolve<ServiceClient>().Follow(follower.UserDto.Id);
                FollowersIdsCache.AddFollower(follower.UserDto.Id);
            }
            else
            {
                await Container.Instance.Resolve<ServiceClient>().Unfollow(follower.UserDto.Id);
                FollowersIdsCache.RemoveFollower(follower.UserDto.Id);
            }

            button.Enabled = true;
        }
    }
}
