/*
 * Shows a user's list of events. Once the view exists, it attaches an EventsListAdapter and loads
 * events from ServiceClient, which replaces the adapter's items and refreshes the options menu.
 * The menu's check action is shown only while the first event is unread; tapping it marks all
 * events read on the server, notifies ZendelixNotifier and reloads the list. Tapping a row runs
 * ReadEventCommand and then dims that row in place without reloading. The menu, load and click
 * handlers all cast the adapter back from _listView, so OnViewCreated must have run first.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Zendelix.Adapters;
using Zendelix.Commands;
using Zendelix.Graphics;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Views;
using Zendelix.Dto;

namespace Zendelix.Fragments
{
    public class EventsListFragment : BaseSwipeFragment
    {
        /// <summary>
        /// Default constructor for iOnBackPressed
        /// </summary>
        public EventsListFragment ()
        {
        }

        /// <summary>
        /// Gets a new instance of <see cref="EventsListFragment"/>.
        /// </summary>
        public EventsListFragment (string userId) : base(userId)
        {
        }

        public EventsListFragment(IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
            
        }

        protected override void Init(){
            base.Init ();
            // The lowercased localized name for these items and a gray 40 dp icon are stored in
            // base-class fields.
            _itemsName = GetString (Resource.String.activity).ToLower ();
            _noItemsIcon = Elements.Notifications (ScreenHelper.DpToPx (40), Android.Graphics.Color.Gray);
        }

        public override async void OnViewCreated (Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated (view, savedInstanceState);

            // The adapter is set before the first load because LoadItems and the menu both cast
            // _listView's adapter to EventsListAdapter.
            _listView.SetAdapter (new EventsListAdapter (Activity, this));
            await LoadItems();
        }

        public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.events_menu, menu);
            // Only the first menu item is configured, and its visibility tests only item 0: events
            // [unread, read] show it, while [read, unread] hide it.
            using (var menuItem = menu.GetItem (0)){
                menuItem.SetIcon (Elements.Check (ScreenHelper.DpToPx (20)));
                var items = ((EventsListAdapter)_listView.GetAdapter ()).Items;
                menuItem.SetVisible (items.Count > 0 && !items [0].ViewedAt.HasValue);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Control falls through to the base handler even after the check action is handled, so
            // the base class sees every selection.
            if (item.ItemId == Resource.Id.actionCheck)
            {
                MarkAllEventsAsRead();
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The base LoadItems is called with true before the fetch and again in finally with false
        /// and the adapter's HasItems, so the request is bracketed this way whether or not it
        /// fails. This method's own arguments are not passed on.
        /// </summary>
        public async override Task LoadItems (bool isRefreshing = false, bool hasItems = true, int? skip = default (int?), int? limit = 50)
        {
            try{
                await base.LoadItems(true);

                var events = await Resolve<ServiceClient>().GetEvents (UserId);
                // A null result, or a fragment disposed during the await, leaves the current items
                // untouched. After the items are replaced, the options menu is invalidated so the
                // check item's visibility is recomputed.
                if (events != null && !_isDisposed) {
                    ((EventsListAdapter)_listView.GetAdapter ()).Items = events;
                    Activity.SupportInvalidateOptionsMenu ();
                }
            }catch(Exception ex){
                // Any failure, including one from the service call, is shown as an alert instead
                // of escaping the async method.
                ShowAlert (ex.Message ?? ex.ToString ());
            }
            finally{
                // The second base call is skipped once the fragment is disposed or the list view's
                // Java handle is gone, because the adapter is read from that view.
                if (!_isDisposed && _listView != null && _listView.Handle != IntPtr.Zero) {
                    await base.LoadItems(false, ((EventsListAdapter)_listView.GetAdapter ()).HasItems);
                }
            }
        }

        public async override void ListOnItemClick (object sender, ItemListEventArgs e)
        {
            // e.Position indexes straight into the adapter's Items, so it must be a valid position
            // in that list.
            var item = ((EventsListAdapter)_listView.GetAdapter ()).Items [e.Position];
            await Workspace.RunCommand (new ReadEventCommand (item), Activity);
            // The row is dimmed only after the command has completed.
            MarkListItemAsRead (e.Position);
        }

        /// <summary>
        /// Only rows currently attached to the list are searched. A row matches when its
        /// AvatarView's ActualRowForTableView equals idx, and the first match gets alpha 0.5. If
        /// that row is scrolled off screen, nothing changes.
        /// </summary>
        void MarkListItemAsRead(int idx){
            for (int i = 0; i < _listView.ChildCount; i++) {
                var view = _listView.GetChildAt (i);
                if (view != null) {
                    var iv = view.FindViewById<AvatarView> (Resource.Id.event_avatar);
                    if ((iv != null) && (iv.ActualRowForTableView == idx)){
                        view.Alpha = 0.5f;
                        break;
                    }
                }
            }
        }

        async void MarkAllEventsAsRead(){
            var _serviceClient = Container.Instance.Resolve<ServiceClient> ();
            var updatedEvents = await _serviceClient.MarkAllEventsAsRead ();
            // A null reply leaves both the notifier and the list as they were.
            if (updatedEvents != null) {
                ZendelixNotifier.Instance.MarkAllEventsAsRead ();
                await LoadItems (false);
            }
        }
    }
}
