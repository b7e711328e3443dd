/*
 * Shows read-only comment rows in a ListView. Each row is inflated or reused, its child views are
 * cached once in a CommentsListViewAdapterWrapper stored in the view's Tag, and it is then filled
 * from the CommentItem at that position. Tapping an avatar reads the comment at the row the avatar
 * was last bound to and runs an OpenUserProfileCommand for its user through the Workspace. Rows
 * alternate background colors by position parity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Zendelix.Commands;
using Zendelix.Dto;
using Zendelix.Fragments;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Views;

namespace Zendelix.Adapters {
	class CommentsListViewAdapterWrapper : Java.Lang.Object 
	{		
		public TextView Name { get; set; }
		public TextView Time { get; set; }
		public TextView Comment { get; set; }
		public AvatarView Avatar { get; set; }

		/// <summary>
		/// Expects all four views to have been found; the base adapter disposes registered wrappers
		/// from its own Dispose.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				Name.Dispose(); Name = null;
				Time.Dispose(); Time = null;
				Comment.Dispose(); Comment = null;
				Avatar.Dispose();
				Avatar = null;
			}

			base.Dispose(disposing);
		}
	}

	class CommentsListViewAdapter : BaseAdapterEx<CommentItem> {
		
		public CommentsListViewAdapter(Activity context) : base(context) { }
		
		/// <summary>
		/// Rows cannot be selected or clicked as list items; only the avatar reacts to taps.
		/// </summary>
		public override bool IsEnabled (int position) {
			return false;
		}
		
		private CommentItem GetCommentInfo(int position) {
			return this [position];
		}

		/// <summary>
		/// pos is the row stored in ActualRowForTableView, so the handler reads the item the
		/// recycled row currently shows.
		/// </summary>
		private async void CommentUserAvatarClick(object sender, int pos) {
			var item = GetCommentInfo (pos);
			await this.Resolve<Workspace> ().RunCommand (new OpenUserProfileCommand (item.UserId), Context);
		}

		public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent) {
			if (position < 0)
				return null;
			
			// Reuses the recycled row when one is given, otherwise inflates without attaching and
			// leaves attaching to the ListView.
			var view = convertView != null ? convertView : Context.LayoutInflater.Inflate(Resource.Layout.LayoutProfile_TableRow_Comment, parent, false);

			if (view == null)
				return null;

			CommentsListViewAdapterWrapper holder = view.Tag as CommentsListViewAdapterWrapper;

			// Setup runs once per inflated view, so the avatar handler is subscribed once and
			// recycled rows do not gather extra subscriptions; the holder is registered for
			// disposal.
			if (holder == null) {
				holder = new CommentsListViewAdapterWrapper ();
				holder.Name = view.FindViewById<TextView> (Resource.Id.commentUser);
				holder.Time = view.FindViewById<TextView> (Resource.Id.commentTime);
				holder.Comment = view.FindViewById<TextView> (Resource.Id.commentBody);
				holder.Comment.MovementMethod = LinkMovementMethod.Instance;
				holder.Avatar = view.FindViewById<AvatarView> (Resource.Id.commentAvatar);
				holder.Avatar.EmptyAvatarSize = view.Resources.GetDimension (Resource.Dimension.avatarComment);
				holder.Avatar.ManualCornerRadius = 3;
				holder.Avatar.AvatarClicked += CommentUserAvatarClick;
				view.Tag = holder;
				WrapperList.Add (holder);
			}
			// Updated on every bind because the row may have been recycled from another position.
			holder.Avatar.ActualRowForTableView = position;

			var item = GetCommentInfo (position);
			// A null label leaves the text from the row's previous use in place.
			if (item.NameLabel != null) {
				holder.Name.Text = item.NameLabel;
			}
			if(item.TimeLabel != null) {
				holder.Time.Text = item.TimeLabel;
			}
			if (item.CommentLabel != null) {
				var commentText = string.IsNullOrEmpty (item.CommentLabel) ? string.Empty : item.CommentLabel;
				// The comment is rendered as HTML spans; the LinkMovementMethod set during setup
				// makes its links tappable.
				holder.Comment.SetText (TextHelper.GetSpannedHtmlString (commentText), TextView.BufferType.Spannable);
			}
			holder.Avatar.IsPro = UserHelper.HasItemPro (item);
			holder.Avatar.AvatarUrl = item.AvatarURL;

			// set proper cell color based on cell index
			if (position % 2 == 0) {
				// Even positions (0, 2, 4...) get commentCell, odd positions get contractCell.
				view.SetBackgroundColor (view.Resources.GetColor (Resource.Color.commentCell));
			} else {
				view.SetBackgroundColor (view.Resources.GetColor (Resource.Color.contractCell));
			}

			return view;
		}
	}
}
