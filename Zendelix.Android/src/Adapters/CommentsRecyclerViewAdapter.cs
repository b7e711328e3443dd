/*
 * Defines CommentItem, the display record for one comment, and a RecyclerView adapter that lists
 * them with an optional header view at position 0. When HeaderView is set, every position shifts
 * by one: ItemCount adds one, position 0 reports the header type, and binding subtracts one to
 * reach the list index. The adapter holds the list passed to it rather than a copy, so later
 * changes to it appear after a notify call.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Text.Method;
using Java.Lang;
using Zendelix.Dto;
using Zendelix.Helpers;
using Zendelix.Views;

namespace Zendelix.Adapters {
	public class CommentItem {
		public UserDto User { get; set; }
		/// <summary>
		/// Requires User to be set; the parameterless constructor leaves it null.
		/// </summary>
		public string UserId { get { return User.Id; } }
		public string NameLabel { get; set; }
		public string TimeLabel { get; set; }
		public string CommentLabel { get; set; }
		public string AvatarURL { get; set; }

		/// <summary>
		/// Only AvatarURL gets a default (empty); the labels stay null.
		/// </summary>
		public CommentItem() {
			AvatarURL = string.Empty;
		}
		public CommentItem(UserDto user, string name, string time, string comment, string avatarId) {
			User = user;
			NameLabel = name;
			TimeLabel = time;
			CommentLabel = comment;
			AvatarURL = avatarId;
		}
	}
	
	public class CommentsRecyclerViewAdapter : RecyclerView.Adapter {

		public static readonly int ITEM_VIEW_TYPE_HEADER = 0;
		public static readonly int ITEM_VIEW_TYPE_ITEM = 1;
		private List<CommentItem> _wrapperList;

		public Android.Views.View HeaderView { get; set; }

		public CommentsRecyclerViewAdapter(List<CommentItem> wrapperList) : base() {
			_wrapperList = wrapperList;
		}

		public override int ItemCount
		{
			// Example: 5 comments with a header give 6 positions; without a header, 5.
			get { return !IsHeader(0) ? _wrapperList.Count : _wrapperList.Count + 1; }
		}

		private bool IsHeader(int position) {
			return HeaderView != null && position == 0;
		}

		public override int GetItemViewType(int position) {
			return !IsHeader(position) ? ITEM_VIEW_TYPE_ITEM : ITEM_VIEW_TYPE_HEADER;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder (ViewGroup viewGroup, int viewType) {
			if (ITEM_VIEW_TYPE_HEADER == viewType) {
				return new CommentViewHolder(HeaderView);
			} else {
				return new CommentViewHolder (LayoutInflater.From (viewGroup.Context).Inflate (Resource.Layout.LayoutProfile_TableRow_Comment, viewGroup, false));
			}
		}

		/// <summary>
		/// Header positions are left unbound. Example: with a header, position 3 binds list index
		/// 2, which is even and gets the commentCell color.
		/// </summary>
		public override void OnBindViewHolder (RecyclerView.ViewHolder commentViewHolder, int position) {
			if (!IsHeader (position)) {
				int actualPos = HeaderView != null ? position - 1 : position;
				var item = _wrapperList [actualPos];
				(commentViewHolder as CommentViewHolder).NameLabel.Text = item.NameLabel;
				(commentViewHolder as CommentViewHolder).TimeLabel.Text = item.TimeLabel;
				(commentViewHolder as CommentViewHolder).CommentLabel.Text = item.CommentLabel;
				var av = (commentViewHolder as CommentViewHolder).Avatar;
				// Avatar size and corner radius are reapplied on every bind because holders are
				// recycled between rows.
				av.EmptyAvatarSize = commentViewHolder.ItemView.Resources.GetDimension (Resource.Dimension.avatarComment);
				av.ManualCornerRadius = 3;
				av.AvatarUrl = item.AvatarURL;
				if (actualPos % 2 == 0) {
					commentViewHolder.ItemView.SetBackgroundColor (commentViewHolder.ItemView.Resources.GetColor (Resource.Color.commentCell));
				} else {
					commentViewHolder.ItemView.SetBackgroundColor (commentViewHolder.ItemView.Resources.GetColor (Resource.Color.contractCell));
				}
			}
		}

		/// <summary>
		/// Caches one row's child views so binding does not repeat FindViewById.
		/// </summary>
		public class CommentViewHolder : RecyclerView.ViewHolder {

			public TextView NameLabel { get; private set; }
			public TextView TimeLabel { get; private set; }
			public TextView CommentLabel { get; private set; }
			public AvatarView Avatar { get; private set; }

			public CommentViewHolder(View view) : base(view) {
				NameLabel 		= view.FindViewById<TextView>(Resource.Id.commentUser);
				TimeLabel 		= view.FindViewById<TextView>(Resource.Id.commentTime);
				CommentLabel 	= view.FindViewById<TextView>(Resource.Id.commentBody);
				Avatar 			= view.FindViewById<AvatarView>(Resource.Id.commentAvatar);
			}
		}
	}
}
