using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Fragment = Android.Support.V4.App.Fragment;
using ActionBar = Android.Support.V7.App.ActionBar;
using Color = Android.Graphics.Color;
using Plugin.CurrentActivity;
using SQLitePCL;
using Zendelix.Adapters;
using Zendelix.Engine;
using Zendelix.Extensions;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Views;
using UserDto = Zendelix.Dto.UserDto;

namespace Zendelix.Activities
{
    [Activity(Name = "com.zendelix.android.ProfileActivity", Label = "Profile", Theme = "@style/MyTheme")]
    [IntentFilter(actions: new [] { Intent.ActionView }, DataScheme = "user", Categories = new []{ Intent.CategoryBrowsable, Intent.CategoryDefault })]
    public class ProfileActivity : BaseBarActivity, ActionBar.ITabListener, ViewPager.IOnPageChangeListener
    {
        private LinearLayout _page_container;
        private Task<Bitmap> _background;
        private ProfileAdapter  _tabAdapter;
        private ViewPagerEx     _viewPager;
        private AvatarView      _avatar;
        private TextView        _firstLast, 
                                _username, 
                                _about, 
                                _website, 
                                _followersCount,
                                _rank;
        private Button          _changeProfile;
        private SwitchButton    _followBtn;
        private UserDto         _user;

        public UserDto User { get { return _user; } }
        private int             _cntFollowers;

        public const int paRequestCode = 18;
        // Request code for the settings dialog started in ChangeProfileClick, matched again in
        // OnActivityResult.
        private const int ProfileSettingsRequestCode = 32;

        // The setter both stores the count and rewrites the label: 12 gives "12 " followed by the
        // follower string. While _followersCount has not been looked up yet, an assignment is
        // dropped and the stored count keeps its old value.
        private int CntFollowers
        {
            get => _cntFollowers;
            set
            {
                if (_followersCount != null)
                {
                    _cntFollowers = value;
                    _followersCount.Text = $"{_cntFollowers.ToString()} {GetString(Resource.String.follower)}";
                }
            }
        }

        protected override void TrackView()
        {
            Analytics.TrackView("UserProfile");
        }

        // Being async void lets this override await the user lookup and the background load; the
        // rest of the setup runs only after both have finished.
        protected override async void PostOnCreate(Bundle savedInstanceState)
        {
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.activity_new_profile);

            // getting user from intent
            if (Intent.Data != null)
            {
                var userName = Intent.Data.Host;

                _user = await Resolve<ServiceClient>().GetUserByUserName(userName);
            }
            else
            {
                // Otherwise the user comes from the object handed over under the userForProfile
                // key, the same key OnSaveInstanceState writes.
                _user = this.GetObjectOnce<UserDto>("userForProfile");
            }

            // background
            await LoadAvatarBackground();


            // With no user, only the placeholder layout with a grey 40 dp avatar is shown and
            // setup stops here. The pager, tabs, buttons and header fields stay null, which is why
            // CleanActivity null-checks each one.
            if (_user == null)
            {
                var profileLayout = FindViewById<LinearLayout>(Resource.Id.profileLayout);
                profileLayout.Visibility = ViewStates.Visible;
                FindViewById<ImageView>(Resource.Id.imgAvatarDummy).SetImageDrawable(Graphics.Elements.User(ScreenHelper.DpToPx(40), Color.Gray));
                return;
            }
            else
            {
                var profileView = FindViewById<LinearLayout>(Resource.Id.profileView);
                profileView.Visibility = ViewStates.Visible;
            }

            //set navigation mode to tabs
            SupportActionBar.NavigationMode = (int)ActionBarNavigationMode.Tabs;

            // _fromMenu is read before InvalidateOptionsMenu, so the rebuilt menu shows the logout
            // item only when the extra was true.
            _fromMenu = Intent.GetBooleanExtra("fromMenu", false);
            InvalidateOptionsMenu();
            Title = GetProfileTitle();

            // The adapter is built for this user's Id. The three tabs added below reach its pages
            // by position.
            _tabAdapter = new ProfileAdapter(this, SupportFragmentManager, _user.Id);

            //setup view pager containing fragment holder for each pager tab
            _viewPager = FindViewById<ViewPagerEx>(Resource.Id.pager);
            _viewPager.Adapter = this._tabAdapter;
            _viewPager.AddOnPageChangeListener(this);

            // profile rounded on avatar view
            _avatar = FindViewById<AvatarView>(Resource.Id.imgAvatar);
            _avatar.ManualCornerRadius = 5f;

            //set avatar of the user
            _avatar.IsPro = UserHelper.HasItemPro(_user);
            _avatar.AvatarUrl = _user.Picture;

            //set rank
            _rank = FindViewById<TextView>(Resource.Id.tvRank);
            _rank.Text = _user.Rank.ToString();

            //set fist and last name
            _firstLast = FindViewById<TextView>(Resource.Id.txtFirstLast);
            _firstLast.Text = $"{_user.FirstName} {_user.LastName}";

            // set username
            _username = FindViewById<TextView>(Resource.Id.txtUserName);
            _username.Text = _user.Username;

            // set about
            _about = FindViewById<TextView>(Resource.Id.txtAbout);
            // LinkMovementMethod makes links in the HTML-converted text clickable. A null or empty
            // About is passed on as an empty string.
            _about.MovementMethod = LinkMovementMethod.Instance;
            _about.SetText(TextHelper.GetSpannedHtmlString(String.IsNullOrEmpty(_user.About) ? string.Empty : _user.About), TextView.BufferType.Spannable);

            // set website
            _website = FindViewById<TextView>(Resource.Id.txtWebSite);
            _website.MovementMethod = LinkMovementMethod.Instance;
            _website.SetText(TextHelper.GetSpannedHtmlString(String.IsNullOrEmpty(_user.Website) ? string.Empty : _user.Website), TextView.BufferType.Spannable);

            // set followers multilanguage string count
            _followersCount = FindViewById<TextView>(Resource.Id.txtCntFollowers);
            // Set only after _followersCount has been looked up, since the setter ignores values
            // while the label is null.
            CntFollowers = _user.Followed;
            
            // set change profile button action for owner
            _changeProfile = FindViewById<Button>(Resource.Id.btnChangeProfile);
            _changeProfile.Click += ChangeProfileClick;


            // side size for vector icons
            var vSz = Resources.GetDimension(Resource.Dimension.viconsize);

            // The button's text, icon and colours are applied while the renderer is alive; the
            // renderer is disposed at the end of the block.
            using (var renderer = new BackgroundRenderer<Button>(_changeProfile))
            {
                _changeProfile.Text = GetString(Resource.String.change_profile).ToUpper();
                _changeProfile.SetTextColor(Color.Black);
                _changeProfile.SetCompoundDrawablesWithIntrinsicBounds(Graphics.Elements.Settings(vSz, Color.Black), null, null, null);

                renderer.BackgroundColor = Resources.GetColor(Resource.Color.greyish_opaque);
                renderer.BoundsStrokeColor = Resources.GetColor(Resource.Color.greyish_dark_opaque);
            }
            

            //set follow button action
            _followBtn = FindViewById<SwitchButton>(Resource.Id.btnFollow);
            // The normal state offers follow with a black add icon; the activated state offers
            // unfollow with a white remove icon.
            _followBtn.NormalIcon = Graphics.Elements.UserAdd(vSz, Color.Black);
            _followBtn.ActivatedIcon = Graphics.Elements.UserRemove(vSz, Color.White);
            _followBtn.NormalText = GetString(Resource.String.follow_short);
            _followBtn.ActivatedText = GetString(Resource.String.unfollow);
            // ButtonClicked passes the new state, which FollowClicked reads as follow when true
            // and unfollow when false.
            _followBtn.ButtonClicked += FollowClicked;

            // On the user's own profile only the change-profile button is shown; for anyone else
            // only the follow button is shown.
            if (_user.IsItMe())
            { 
                _followBtn.Visibility = ViewStates.Gone;
                _changeProfile.Visibility = ViewStates.Visible;
            }
            else 
            {
                _followBtn.Visibility = ViewStates.Visible;
                _changeProfile.Visibility = ViewStates.Gone;
            }

            //add tab titles using localized strings

            // Creating tabs in usual way because of lambda bug
            ActionBar.Tab songsTab = SupportActionBar.NewTab();
            // Tab order matters: OnTabSelected passes tab.Position straight to the pager, so
            // songs, followed and followers must stay in the adapter's page order.
            songsTab.SetText(((Context) this).GetString(Resource.String.tab_title_songs));

            //associate tab selection listener
            songsTab.SetTabListener(this);

            SupportActionBar.AddTab(songsTab);


            // Creating tabs in usual way because of lambda bug
            ActionBar.Tab followedTab = SupportActionBar.NewTab();
            followedTab.SetText(((Context)this).GetString(Resource.String.tab_title_followed));

            // associate tab selection listener
            followedTab.SetTabListener(this);

            SupportActionBar.AddTab(followedTab);

            // Creating tabs in usual way because of lambda bug
            ActionBar.Tab followersTab = SupportActionBar.NewTab();
            followersTab.SetText(((Context)this).GetString(Resource.String.followers));

            // associate tab selection listener
            followersTab.SetTabListener(this);
            SupportActionBar.AddTab(followersTab);


            // The shared follower cache is cleared before CheckCurrentUser runs. That method
            // refills the cache through PullMyFollowersIfNeeded and then sets the follow button's
            // state.
            FollowersIdsCache.Clear();
            if (FollowersIdsCache.IsClear()) {
                CheckCurrentUser(); 
            }
        }

        // Fetches the user's picture. Then, on the main thread, it either paints the profile view
        // black or shows a blurred and darkened copy of the picture.
        private async Task LoadAvatarBackground()
        {
            var imageSender = Container.Instance.Resolve<ImageDownloader>();
            Bitmap background = null;
            try
            {
                // ConfigureAwait(false) lets the rest of the method run off the main thread, which
                // is why the view work below is posted back with BeginInvokeOnMainThread. Any
                // failure here, including a null user or picture URL, is logged and leaves
                // background null.
                var image = await imageSender.GetImageAsync(new Uri(_user.Picture), false).ConfigureAwait(false);
                background = (Bitmap) image;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            Workspace.BeginInvokeOnMainThread(() =>
            {
                if (background == null)
                {
                    FindViewById<LinearLayout>(Resource.Id.profileView).SetBackgroundColor(Color.Black);
                    return;
                }

                var originalImage = ImageHelper.CreateBlurredImage(this, background, 25);

                var drawable = new BitmapDrawable(Resources, originalImage);
                // Multiply with 117 on each channel scales every colour channel by 117/255. For
                // example, a channel of 200 becomes about 92, darkening the blurred picture.
                drawable.SetColorFilter(Color.Argb(255, 117, 117, 117), PorterDuff.Mode.Multiply);

                FindViewById<ImageView>(Resource.Id.imgBackground).SetImageDrawable(drawable);
            });
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Check which request we're responding to
            if (requestCode == ProfileSettingsRequestCode)
            {
                // Make sure the request was successful
                if (resultCode == Result.Ok)
                {
                    // After a successful settings dialog the header is refreshed with
                    // clearImageCache true, which sets the avatar's ForceDownload flag. The title
                    // is then rebuilt.
                    RefreshProfileView(true);
                    Title = GetProfileTitle();
                }
            }
        }

        // Joins first and last name, with null parts rendered as empty. If both are missing the
        // result is a single space, which counts as whitespace and falls back to Username. With
        // only a first name of Sam, "Sam " is trimmed to Sam.
        string GetProfileTitle()
        {
            var str = $"{_user.FirstName} {_user.LastName}";

            return string.IsNullOrWhiteSpace(str) ? _user.Username : str.Trim();
        }

        // Re-reads the header text and avatar from _user. Rank, follower count and tabs are not
        // touched.
        private void RefreshProfileView(bool clearImageCache = false)
        {
            _avatar.ForceDownload = clearImageCache;
            _avatar.AvatarUrl = _user.Picture;
            _firstLast.Text = $"{_user.FirstName} {_user.LastName}";
            _username.Text = _user.Username;
            _about.SetText(TextHelper.GetSpannedHtmlString(String.IsNullOrEmpty(_user.About) ? string.Empty : _user.About), TextView.BufferType.Spannable);
            _website.SetText(TextHelper.GetSpannedHtmlString(String.IsNullOrEmpty(_user.Website) ? string.Empty : _user.Website), TextView.BufferType.Spannable);
        }

        // For lambda supporting we should use named function instead of Anon
        private async void FollowClicked(object sender, bool state)
        {
            var button = sender as SwitchButton;

            // The button stays disabled while the request runs. The counter moves by one in the
            // chosen direction, so 10 becomes 11 on follow and 9 on unfollow.
            button.Enabled = false;            

            if (state)
            {
                await Resolve<ServiceClient>().Follow(_user.Id);
                // The shared cache is updated with the server call so that later
                // CheckUserFollowing lookups reflect this change.
                FollowersIdsCache.AddFollower(_user.Id);
                CntFollowers++;
            }
            else
            {
                await Resolve<ServiceClient>().Unfollow(_user.Id);
                FollowersIdsCache.RemoveFollower(_user.Id);
                CntFollowers--;
            }

            if (_tabAdapter == null)
            {
                return;
            }
            // The Followed tab is reloaded through its refresh handler, with a null sender.
            _tabAdapter.Followed.OnRefresh(null, EventArgs.Empty);

            button.Enabled = true;            
        }


        void ChangeProfileClick(object sender, System.EventArgs e)
        {
            // A fresh GUID keys the stored user. The settings dialog receives that GUID as the
            // activityGuid extra and uses it to find this exact object.
            var intentGuid = Guid.NewGuid().ToString();
            NavigationRepository.SetOrReplaceObject("userForProfileSettings", _user, intentGuid, true);

            using (var intent = new Intent(this, typeof(Dialogs.ProfileSettingsDialogActivity)))
            {
                intent.PutExtra("activityGuid", intentGuid);

                // The result comes back to OnActivityResult with ProfileSettingsRequestCode.
                StartActivityForResult(intent, ProfileSettingsRequestCode);
            }
        }

        // Awaits the cache pull, then marks the follow button active when the current user already
        // follows this profile.
        async void CheckCurrentUser()
        {
            bool tempFollowing = false;

            await FollowersIdsCache.PullMyFollowersIfNeeded();

            tempFollowing = FollowersIdsCache.CheckUserFollowing(_user.Id);

            OnCheckedCurrentUser(tempFollowing);
        }

        void OnCheckedCurrentUser(bool following)
        {
            // The button can be null here if CleanActivity ran before the asynchronous check
            // finished.
            if (_followBtn != null)
            {
                _followBtn.IsActive = following;
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Stores _user under the same key that PostOnCreate reads, so a recreated activity can
            // rebuild the profile from it.
            SetOrReplaceObject("userForProfile", _user, true);
        }

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
            MenuInflater.Inflate(Resource.Menu.profile_actions, menu);

            using (var logoutItem = menu.FindItem(Resource.Id.action_logout))
            {
                // The logout icon is drawn at 20 dp converted to pixels.
                logoutItem.SetIcon(Graphics.Elements.Logout(ScreenHelper.DpToPx(20)));
            }

			return base.OnCreateOptionsMenu(menu);
		}

        bool _fromMenu;

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // Takes the first item of the menu, so the logout entry must stay first in
            // profile_actions.
            using (var logoutItem = menu.GetItem(0))
            {
                logoutItem.SetVisible(_fromMenu);
            }

            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The menu item wrapper is disposed once handling ends, whichever branch ran.
            using (item)
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        // Home needs no work here and goes on to the base handler.
                        break;

                    case Resource.Id.action_logout:
                        // Logout calls Logout on the profile and on SocialServices, marks all
                        // notifier events as read, drops the user object stored for this activity
                        // and closes the activity.
                        var profile = this.Resolve<Zendelix.Engine.Profile>();
                        profile.Logout();
                        SocialServices.Logout();
                        ZendelixNotifier.Instance.MarkAllEventsAsRead();
                        NavigationRepository.RemoveObject(string.Format("userForProfile_{0}", _activityGuid));
                        this.Finish();
                        break;
                }

                return base.OnOptionsItemSelected(item);
            }
        }

        #region TabHandling

        public void OnTabReselected(ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
        {
        }
		
        public void OnTabSelected(ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
        {
            // Tab selection moves the pager, and OnPageSelected does the reverse, so the tabs and
            // pages stay in step in both directions.
            _viewPager.SetCurrentItem(tab.Position, true);
        }

        public void OnTabUnselected(ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
        {
            
        }

        #region View Pager Event Handling

        public void OnPageScrollStateChanged(int state)
        {
            
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            
        }

        public void OnPageSelected(int position)
        {
            if (SupportActionBar.NavigationMode == (int)ActionBarNavigationMode.Tabs)
            {
                 SupportActionBar.SetSelectedNavigationItem(position);
            }
        }



        #endregion




        #endregion

        public override void OnBackPressed()
        {
            // Removes the user object stored for this activity before leaving, under the same key
            // the logout path removes.
            NavigationRepository.RemoveObject(string.Format("userForProfile_{0}", _activityGuid));
            base.OnBackPressed();
        }

        protected override void CleanActivity()
        {
            // Handlers are detached before each view is disposed. Every field is null-checked
            // because setup stops early when no user was found.
            if (_changeProfile != null)
            {
                _changeProfile.Click -= ChangeProfileClick;
                _changeProfile.Dispose();
                _changeProfile = null;
            }

            if (_followBtn != null)
            {
                _followBtn.ButtonClicked -= FollowClicked;
                _followBtn.Dispose();
                _followBtn = null;
            }

            if (_avatar != null)
            {
                _avatar.Dispose();
                _avatar = null;
            }

            if (_firstLast != null)
            {
                _firstLast.Dispose();
                _firstLast = null;
            }

            if (_username != null)
            {
                _username.Dispose();
                _username = null;
            }

            if (_about != null)
            {
                _about.Dispose();
                _about = null;
            }

            if (_website != null)
            {
                _website.Dispose();
                _website = null;
            }

            if (_followersCount != null)
            {
                _followersCount.Dispose();
                _followersCount = null;
            }

            if (_viewPager != null)
            {
                // The adapter and page listeners are detached from the pager before the pager is
                // disposed. The adapter itself is disposed afterwards.
                _viewPager.Adapter = null;
                _viewPager.ClearOnPageChangeListeners();
                _viewPager.Dispose();
                _viewPager = null;
            }

            if (_tabAdapter != null)
            {
                _tabAdapter.Dispose();
                _tabAdapter = null;
            }

            base.CleanActivity();
        }
    }
}
