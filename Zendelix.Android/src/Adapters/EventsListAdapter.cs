/*
 * Turns a list of event records into RecyclerView rows, each showing the creator's name and
 * avatar, a localized message chosen by event type, a relative creation time, and a dimmed look
 * once the event has been viewed. OnCreateViewHolder inflates a row, caches its child views in a
 * holder, stores that holder in the container's Tag and subscribes one click handler.
 * ContainerClicked reads the holder back from the Tag and forwards its current position to the
 * fragment, which the adapter holds only weakly. OnBindViewHolder fills the cached views for each
 * position.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Widget;
using Zendelix.Dto;
using Zendelix.Fragments;
using Zendelix.Services;
using Zendelix.Views;
using Android.Gms.Ads;
namespace Zendelix.Adapters
{
    /// <summary>
    /// Caches the row's child views, found once when the row is inflated, so binding does not
    /// search the view tree again.
    /// </summary>
    class EventsListAdapterWrapper : RecyclerView.ViewHolder
    {
        public LinearLayout Container { get; set; }
        public TextView Message { get; set; }
        public TextView CreatedAt { get; set; }
        public TextView CreatedBy { get; set; }
        public AvatarView Avatar { get; set; }

        public EventsListAdapterWrapper(View view) : base(view)
        {
            Container = view.FindViewById<LinearLayout>(Resource.Id.featureList_container);
            Message = view.FindViewById<TextView>(Resource.Id.event_message);
            CreatedAt = view.FindViewById<TextView>(Resource.Id.event_created_at);
            CreatedBy = view.FindViewById<TextView>(Resource.Id.event_created_by);
            Avatar = view.FindViewById<AvatarView>(Resource.Id.event_avatar);
        }
        /// <summary>
        /// When disposing, each cached view wrapper is disposed and its reference cleared before
        /// the base holder is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                Container.Dispose();
                Container = null;

                Message.Dispose();
                Message = null;

                CreatedAt.Dispose();
                CreatedAt = null;

                CreatedBy.Dispose();
                CreatedBy = null;

                Avatar.Dispose();
                Avatar = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Adapter responsible for converting a list of <see cref="EventDto"/>
    /// into <see cref="View"/> items to be displayed in a
    /// <see cref="RecyclerView"/> control.
    /// </summary>
    class EventsListAdapter : BaseRecyclerViewAdapter<EventDto>
    {
        /// <summary>
        /// Weak reference so the adapter does not keep the fragment alive; ListFragment yields null
        /// when no fragment was given, when it has been collected, or when the target is not a
        /// BaseSwipeFragment.
        /// </summary>
        WeakReference wListFragment;
        public BaseSwipeFragment ListFragment
        {
            get
            {
                if (wListFragment == null) return null;
                return wListFragment.Target as BaseSwipeFragment;
            }
        }
        /// <summary>
        /// Creates a new instance of <see cref="EventsListAdapter"/>.
        /// </summary>
        /// <param name="context">Reference to an <see cref="Activity"/> in which the control is displayed</param>
        /// <param name="listFragment">The fragment notified when an item is clicked</param>
        public EventsListAdapter(Activity context, BaseSwipeFragment listFragment) : base(context)
        {
            wListFragment = new WeakReference(listFragment);
        }

        /// <summary>
        /// Constructor for wrapping an existing Java object; wListFragment stays null here, so
        /// clicks reach no fragment.
        /// </summary>
        public EventsListAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflated with attachToRoot false because the RecyclerView attaches the row itself.
            EventsListAdapterWrapper wrapper = new EventsListAdapterWrapper(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_event, parent, false));
            var view = wrapper.Container;
            view.Clickable = true;
            view.Tag = wrapper;
            // Subscribed once per holder, not per bind, so rebinding a recycled row does not stack
            // handlers.
            view.Click += ContainerClicked;
            WrapperList.Add(wrapper);
            return wrapper;
        }

        private void ContainerClicked(object sender, EventArgs e)
        {
            // The position comes from AdapterPosition at click time, so after recycling it
            // reflects the row's current binding rather than the one at creation.
            var wrapper = (EventsListAdapterWrapper)((sender as View)?.Tag);
            ListFragment?.ListOnItemClick(this, new ItemListEventArgs(null, wrapper.AdapterPosition));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // A negative position leaves the holder unbound.
            if (position < 0) return;
            var viewHolder = holder as EventsListAdapterWrapper;
            viewHolder.Avatar.ActualRowForTableView = position;
            var song = this[position];
            // With no creator, the row shows the "unknown_user" text and clears pro state and
            // avatar URL, so a recycled row does not keep the previous user's picture.
            if (song.CreatedBy != null)
            {
                viewHolder.CreatedBy.Text = song.CreatedBy.Username;
                viewHolder.Avatar.IsPro = song.CreatedBy.HasPro;
                viewHolder.Avatar.AvatarUrl = song.CreatedBy.Picture;
            }
            else
            {
                viewHolder.CreatedBy.Text = GetString("unknown_user");
                viewHolder.Avatar.IsPro = false;
                viewHolder.Avatar.AvatarUrl = null;
            }

            viewHolder.Message.Text = GetEventName(song);
            // The timestamp is converted to local time before being formatted relative to now.
            viewHolder.CreatedAt.Text = this.Resolve<Engine.DataFormatter>().FromNow(song.CreatedAt.ToLocalTime());
            // Viewed events (ViewedAt set) are drawn at half opacity; unviewed ones are fully
            // opaque.
            viewHolder.Container.Alpha = song.ViewedAt.HasValue ? 0.5f : 1f;
        }

        /// <summary>
        /// Picks a localized format string by TypeId and inserts the song name, track name or
        /// creator username; a missing referenced object inserts an empty string, ReceivedLike
        /// takes no argument, and any other type yields an empty message. For example, a FollowUser
        /// event whose creator is "user42" formats Event_FollowUser with "user42".
        /// </summary>
        private string GetEventName(EventDto e)
        {
            string result;
            switch (e.TypeId)
            {
                case (EventType.CreateSong):
                    result = string.Format(Context.GetString(Resource.String.Event_CreateSong), e.Song == null ? "" : e.Song.Name);
                    break;
                case (EventType.FollowUser):
                    result = string.Format(Context.GetString(Resource.String.Event_FollowUser), e.CreatedBy == null ? "" : e.CreatedBy.Username);
                    break;
                case (EventType.ReceivedLike):
                    result = Context.GetString(Resource.String.Event_Like);
                    break;
                case (EventType.CreateSongTrack):
                    result = string.Format(Context.GetString(Resource.String.Event_CreateSongTrack), e.Track == null ? "" : e.Track.Name);
                    break;
                case (EventType.ApproveSong):
                    result = string.Format(Context.GetString(Resource.String.Event_ApproveSong), e.Song == null ? "" : e.Song.Name);
                    break;
                case (EventType.RejectSong):
                    result = string.Format(Context.GetString(Resource.String.Event_RejectSong), e.Song == null ? "" : e.Song.Name);
                    break;
                case (EventType.RejectSongTrack):
                    result = string.Format(Context.GetString(Resource.String.Event_RejectSongTrack), e.Track == null ? "" : e.Track.Name);
                    break;
                default:
                    result = "";
                    break;
            }
            return result;
        }
    }
}
