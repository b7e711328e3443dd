/*
 * Edits a UserDto received as a stored object. Its fields fill edit boxes, and the upload menu
 * action copies them back and saves through ServiceClient, closing with Result.Ok on success.
 * Tapping the avatar offers camera or gallery, and each choice first asks for runtime permissions,
 * with OnRequestPermissionsResult as the follow-up. The picked image is uploaded at once and shown
 * in the avatar, and a flag marks the picture as changed for the next save. The user object and
 * the camera target path are kept across state saves.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Zendelix.Adapters;
using Zendelix.Dto;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Views;
using Android.Graphics;
using Android.Support.Design.Widget;
using Android.Graphics.Drawables;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.Provider;
using Android.Net;
using Java.IO;
using Android.Support.V4.Content;
using Android.Content.Res;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Java.Lang;
using Zendelix.Fragments;
using Zendelix.Graphics;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Orientation = Android.Widget.Orientation;
using File = Java.IO.File;
using Uri = Android.Net.Uri;

namespace Zendelix.Dialogs
{
    [Activity(Theme = "@style/PopupActivityTheme")]
    public class ProfileSettingsDialogActivity : BaseDialogBarActivity
    {
        public const int psRequestCode = 32;
        
        /// <summary>
        /// These ids are the codes passed as the literals 1 and 2 to DoWithPermission and matched
        /// again in OnRequestPermissionsResult.
        /// </summary>
        public const int RequestCameraWriteStorageId = 1;
        public const int RequestReadStorageId = 2;

        /// <summary>
        /// These request codes for StartActivityForResult are told apart in OnActivityResult, and
        /// they differ from the permission ids.
        /// </summary>
        private const int cameraRequestCode = 101;
        private const int galleryRequestCode = 102;

        private LinearLayout _avatarContainer;
        
        private AvatarView _avatar;

        private TextView _firstName;

        private TextView _lastName;

        private TextView _username;

        private TextView _website;

        private TextView _about;

        private UserDto _user;

        /// <summary>
        /// This flag is set after a successful avatar upload and consumed by the next save, which
        /// turns it into IsPictureChanged on the user.
        /// </summary>
        private bool avatarWasChanged;

        /// <summary>
        /// This is the file the camera app writes to. OnActivityResult reads its path, so the path
        /// is saved and restored in case the activity is recreated while the camera is open.
        /// </summary>
        private File _file;

        protected override void PostOnCreate(Bundle bundle)
        {
            base.PostOnCreate(bundle);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.profile_settings);
            // The key matches the one written in OnSaveInstanceState, so a recreated activity
            // reads the same user back.
            _user = GetObjectOnce<UserDto>("userForProfileSettings");
            // The bundle is null on a first launch, so the capture file is only restored after a
            // state save.
            var capturePath = bundle?.GetString("avatarCaptureFilePath");
            if (capturePath != null)
            {
                _file = new File(capturePath);
            }
            
            _avatarContainer = FindViewById<LinearLayout>(Resource.Id.avatar_container);
            _avatarContainer.Click += ChangeAvatarClick;
            _avatar = FindViewById<AvatarView>(Resource.Id.avatar);
            _avatar.ManualCornerRadius = 5f;
            // The pro badge and the current picture come straight from the user object.
            _avatar.IsPro = _user.HasPro;
            _avatar.AvatarUrl = _user.Picture;

            _firstName = FindViewById<EditText>(Resource.Id.firstName);
            _firstName.Text = _user.FirstName;

            _lastName = FindViewById<EditText>(Resource.Id.lastName);
            _lastName.Text = _user.LastName;

            _username = FindViewById<EditText>(Resource.Id.username);
            _username.Text = _user.Username;

            _website = FindViewById<EditText>(Resource.Id.website);
            _website.Text = _user.Website;

            _about = FindViewById<EditText>(Resource.Id.about);
            _about.Text = _user.About;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            SetOrReplaceObject("userForProfileSettings", _user, true);
            if (_file != null)
            {
                // The path is written only when a capture has been started, and PostOnCreate
                // rebuilds _file from it.
                outState.PutString("avatarCaptureFilePath", _file.Path);
            }
            base.OnSaveInstanceState(outState);
        }

        private void ChangeAvatarClick(object sender, EventArgs e)
        {
            // The dialog index follows this array order: 0 takes a photo and 1 picks from the
            // gallery.
            Resolve<Workspace>().FormPresenter.ShowSingleChoiceDialog(new[]
            {
                GetString(Resource.String.take_photo),
                GetString(Resource.String.choose_from_gallery)
            }, async (s, args) =>
            {
                switch (args.Index)
                {
                    case 0:
                        // Camera and write-storage permissions are requested together because the
                        // capture is written to a file in a pictures directory. The code 1 equals
                        // RequestCameraWriteStorageId.
                        await PlatformHelper.DoWithPermission(this,
                                                              new[] {Manifest.Permission.Camera, Manifest.Permission.WriteExternalStorage},
                                                              1,
                                                              new []{GetString(Resource.String.permission_camera),
                                                                  GetString(Resource.String.permission_camera_info)},
                                                              ShowCamera, _firstName);
                        break;
                    case 1:
                        await PlatformHelper.DoWithPermission(this,
                                                              new[] {Manifest.Permission.ReadExternalStorage},
                                                              2,
                                                              new[] {GetString(Resource.String.permission_read_storage)},
                                                              ShowGallery, _firstName);
                        break;
                }
            });
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            switch (requestCode)
            {
                case RequestCameraWriteStorageId:
                    // Every requested permission must be granted. For example, results [Granted,
                    // Denied] show the denial message and skip the camera.
                    if (grantResults.Cast<int>().Any(gr => gr == (int)Permission.Denied))
                    {
                        Snackbar.Make(_avatar, Resource.String.permission_camera_denied, Snackbar.LengthShort).Show();
                    }
                    else
                    {
                        // On grant the camera opens directly from here, without going back through
                        // DoWithPermission.
                        Snackbar.Make(_avatar, Resource.String.permission_camera_grant, Snackbar.LengthShort).Show();
                        ShowCamera();
                    }
                    break;
                case RequestReadStorageId:
                    // Only one permission was asked for on this path, so the first result decides;
                    // an empty result array, from an interrupted request, counts as denied.
                    if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                    {
                        Snackbar.Make(_avatar, Resource.String.permission_read_storage_grant, Snackbar.LengthShort).Show();
                        ShowGallery();
                    }
                    else
                    {
                        Snackbar.Make(_avatar, Resource.String.permission_read_storage_denied, Snackbar.LengthShort).Show();
                    }
                    break;
            }
        }

        private Task ShowCamera()
        {
            // When no installed app can take pictures, nothing is started and no message is shown.
            if (CameraHelper.IsThereAnAppToTakePictures(this))
            {
                using (var dir = CameraHelper.CreateDirectoryForPictures())
                {
                    var intent = new Intent(MediaStore.ActionImageCapture);
                    // Every capture uses the same file name in that directory, and _file keeps it
                    // for OnActivityResult.
                    _file = new File(dir, "temp_avatar.png");
                    intent.PutExtra(MediaStore.ExtraOutput, Uri.FromFile(_file));
                    StartActivityForResult(intent, cameraRequestCode);
                }
            }
            // A completed task is returned so the method fits the Task-returning callback that
            // DoWithPermission takes.
            return Task.FromResult(0);
        }

        private Task ShowGallery()
        {
            using (var intent = new Intent())
            {
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionGetContent);
                // A chooser lets the user pick which app supplies the image, and any image type is
                // accepted.
                StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), galleryRequestCode);
            }
            return Task.FromResult(0);
        }

        protected override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Cancelled or failed results do nothing, and only Result.Ok goes on to an upload.
            await Workspace.FormPresenter.WithProgress(async () =>
                                                       {
                                                           if (resultCode == Result.Ok)
                                                           {
                                                               string path = null;
                                                               switch (requestCode)
                                                               {
                                                                   case cameraRequestCode:
                                                                       path = _file.Path;
                                                                       // The media scanner broadcast makes the saved photo
                                                                       // visible in other apps' media listings.
                                                                       using (Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile))
                                                                       {
                                                                           Uri contentUri = Uri.FromFile(_file);
                                                                           mediaScanIntent.SetData(contentUri);
                                                                           SendBroadcast(mediaScanIntent);
                                                                       }
                                                                       break;
                                                                   case galleryRequestCode:
                                                                       // The returned content URI is turned into a file
                                                                       // path, and a null path leads to the error alert
                                                                       // below.
                                                                       path = GalleryHelper.GetPathToImage(data.Data, this);
                                                                       break;
                                                               }

                                                               if (path != null)
                                                               {
                                                                   // The avatar is uploaded at once, before the profile
                                                                   // itself is saved. ForceDownload is set before the
                                                                   // returned URL is assigned to the view.
                                                                   UploadAvatarDto dto = await Resolve<ServiceClient>().UploadAvatar(path);
                                                                   if (dto != null)
                                                                   {
                                                                       _avatar.ForceDownload = true;
                                                                       _avatar.AvatarUrl = dto.Avatar;
                                                                       avatarWasChanged = true;
                                                                   }
                                                                   else
                                                                   {
                                                                       // When the upload returns nothing, a generic error
                                                                       // is shown and the avatar and flag stay as they
                                                                       // were.
                                                                       DialogHelper.ShowAlert(this, "", GetString("unknown_error_ocurred"));
                                                                   }
                                                               }
                                                               else
                                                               {
                                                                   DialogHelper.ShowAlert(this, "", GetString("unknown_error_ocurred"));
                                                               }
                                                           }
                                                       }, this);
        }

        private async void SaveUserAsync()
        {
            await NavigationHelper.WithProgress(async () =>
                                                {
                                                    // The activity closes with Result.Ok only when the
                                                    // save returns a result. On null it stays open with
                                                    // the edits in place.
                                                    var dto = await Resolve<ServiceClient>().SaveUser(_user);
                                                    if (dto != null)
                                                    {
                                                        SetResult(Result.Ok);
                                                        Finish();
                                                    }
                                                }, this);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.zendelix_upload_pro_log_menu, menu);
            // The action icon is drawn in code at 20 dp converted to pixels.
            menu.FindItem(Resource.Id.zendelix_upload_pro_log_menu_action).SetIcon(Elements.Upload(ScreenHelper.DpToPx(20)));
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // The shared menu also has a title item, which is hidden here so only the upload
            // action shows.
            using (var protocol = menu.FindItem(Resource.Id.zendelix_upload_pro_log_menu_title))
            {
                protocol.SetVisible(false);    
            }
                    
            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.zendelix_upload_pro_log_menu_action)
            {
                // Each edit box is copied into the same user object that is stored on state save,
                // so these values persist there even if the save does not succeed.
                _user.FirstName = _firstName.Text;
                _user.LastName = _lastName.Text;
                _user.Username = _username.Text;
                // The website text is passed through AddUrlPrefixIfNeeded before saving.
                _user.Website = StringHelper.AddUrlPrefixIfNeeded(_website.Text);
                _user.About = _about.Text;
                if (avatarWasChanged)
                {
                    // The flag is cleared before saving, so a later save without a new upload does
                    // not set IsPictureChanged again.
                    avatarWasChanged = false;
                    _user.IsPictureChanged = true;
                }
                SaveUserAsync();
            }

            // Other items, such as the up button, fall through to the base handling.
            return base.OnOptionsItemSelected(item);
        }

        protected override void CleanActivity()
        {
            // Each field is null-checked and cleared after disposal, so a second call skips it.
            if (_file != null)
            {
                _file.Dispose();
                _file = null;
            }
            
            if (_avatarContainer != null)
            {
                _avatarContainer.Dispose();
                _avatarContainer = null;
            }

            if (_avatar != null)
            {
                _avatar.Dispose();
                _avatar = null;
            }

            if (_firstName != null)
            {
                _firstName.Dispose();
                _firstName = null;
            }

            if (_lastName != null)
            {
                _lastName.Dispose();
                _lastName = null;
            }

            if (_username != null)
            {
                _username.Dispose();
                _username = null;
            }

            if (_website != null)
            {
                _website.Dispose();
                _website = null;
            }

            if (_about != null)
            {
                _about.Dispose();
                _about = null;
            }

            base.CleanActivity();
        }
    }
}
