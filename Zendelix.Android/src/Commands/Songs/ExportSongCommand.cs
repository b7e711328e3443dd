/*
 * Shares a song as MIDI or MP3, or installs it as the device's default ringtone. Without the
 * ringtone-only flag, Execute offers a three-item choice whose index picks the path. MIDI is
 * handed to ExportMidiCommand, which does its own subscription check, while MP3 and ringtone run
 * inside a progress wrapper. The ringtone path first needs write-settings permission on
 * Marshmallow and later, then storage permission. It then encodes the song to ringtone.mp3,
 * registers the file with MediaStore and makes it the default ringtone.
 */
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using NAudio.Midi;
using Zendelix.Engine.AndroidEx;
using Zendelix.Helpers;
using Zendelix.Midi;
using Zendelix.Sequencer;
using Zendelix.Services;
using Plugin.CurrentActivity;
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Content.PM;

namespace Zendelix.Commands.Songs
{
    public class ExportSongCommand : BaseUICommand
    {
        private Song _song;
        private bool _ringtoneOnly;
        /// <summary>
        /// Request code sent with the storage permission request, so that the permission result can
        /// be matched to this export.
        /// </summary>
        public const int RequestWriteExternalStorageId = 3;

        public ExportSongCommand(Song song, bool ringtoneOnly = false)
        {
            _song = song;
            _ringtoneOnly = ringtoneOnly;
        }

        public override async Task Execute()
        {
            Helper.Analytics.TrackEvent(Context, "Export");
            if (_ringtoneOnly)
            {
                await Ringtone();
            }
            else
            {
                // The case indices below follow this array's order: 0 is MIDI, 1 is MP3 and 2 is
                // ringtone. Reordering the labels requires reordering the cases.
                Workspace.FormPresenter.ShowSingleChoiceDialog(new[] { "MIDI", "MP3", Localization.GetString("ringtone") }, async (s, args) =>
                {
                    switch (args.Index)
                    {
                        case 0:
                            await RunCommand(new ExportMidiCommand(_song));
                            break;
                        case 1:
                            await Workspace.FormPresenter.WithProgress(async () =>
                            {
                                Helper.Analytics.TrackEvent(Context, "Export MP3 Start");
                                await ExportMP3();
                                Helper.Analytics.TrackEvent(Context, "Export MP3 End");
                            }, Context, 300);
                            break;
                        case 2:
                            await Workspace.FormPresenter.WithProgress(async () =>
                            {
                                Helper.Analytics.TrackEvent(Context, "Ringtone Start");
                                await Ringtone();
                                Helper.Analytics.TrackEvent(Context, "Ringtone End");
                            }, Context, 300);
                            break;
                    }
                }, Context);
            }
        }

        private async Task ExportMP3()
        {
            string Subject = string.Format("{0} - Zendelix", _song.Name);
            string Body = string.Format("{0}: {1} created with Zendelix.com", Localization.GetString("song"), _song.Name);

            // EncodeMP3 returns the path it wrote. Only that path's file name is passed to
            // ContentProvider.GetUri to build the shared URI.
            var filepath = await Resolve<Player>().EncodeMP3(_song);
            var filename = Path.GetFileName(filepath);

            var intent = new Intent(Intent.ActionSend);

            intent.PutExtra(Intent.ExtraSubject, Subject);
            intent.PutExtra(Intent.ExtraText, Body);
            intent.SetType("audio/mpeg3");
            intent.PutExtra(Intent.ExtraStream, ContentProvider.GetUri(filename));

            Context.StartActivity(Intent.CreateChooser(intent, "MP3"));
        }

        private async Task Ringtone()
        {
            // Marshmallow and later need the user-granted write-settings permission before the
            // default ringtone can be changed; older versions skip this check.
            if (Compatibility.IsMarshmallowAndGreater)
            {
                if (Android.Provider.Settings.System.CanWrite(Context))
                {
                    await TrySetRingtone();
                }
                else
                {
                    // Without that permission, this opens the app's system settings page and the
                    // run ends without setting a ringtone, so the user must export again after
                    // granting it.
                    Intent intent = new Intent(Android.Provider.Settings.ActionManageWriteSettings);
                    intent.SetData(Android.Net.Uri.Parse(string.Format("package:{0}", Android.App.Application.Context.PackageName)));

                    Context.StartActivity(intent);
                }
            }
            else
            {
                await TrySetRingtone();
            }
        }

        private async Task TrySetRingtone()
        {
            // Asks for external-storage write access, showing the rationale string and anchoring
            // to the activity's content view; SetRingtone runs as the granted callback. Context
            // must be an Activity here.
            await PlatformHelper.DoWithPermission((Android.App.Activity)Context, new[] { Android.Manifest.Permission.WriteExternalStorage }, RequestWriteExternalStorageId, new[] { Context.GetString(Resource.String.permission_storage_rationale) }, () => SetRingtone(), ((Android.App.Activity)Context).FindViewById(Android.Resource.Id.Content));
        }

        private async Task SetRingtone()
        {
            string path;
            try
            {
                // The public Ringtones directory is used when external storage is mounted or built
                // in; otherwise the file goes to a Ringtones folder under the app's private files
                // directory.
                if (Android.OS.Environment.ExternalStorageState == Android.OS.Environment.MediaMounted ||
                    !Android.OS.Environment.IsExternalStorageRemovable)
                {
                    path = Android.OS.Environment.GetExternalStoragePublicDirectory(
                        Android.OS.Environment.DirectoryRingtones).Path;
                }
                else
                {
                    // internal storage
                    path = System.IO.Path.Combine(Context.FilesDir.Path, "Ringtones");
                }

                // Directory creation sits inside the try, so an unusable location ends in the
                // alert below rather than in an exception.
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
            }
            catch (Exception ex)
            {
                // A path failure is reported and stops the export before any MP3 is encoded.
                Helper.Analytics.TrackException("Ringtone Error", ex);
                Workspace.ShowAlert("Error", "Can't save MP3 to sdcard.", null, Context);
                return;
            }

            // The returned path, not the requested one, is the path that MediaStore records and
            // that the delete below matches on.
            var originalFile = await Resolve<Player>().EncodeMP3(_song, System.IO.Path.Combine(path, "ringtone.mp3"));
            var file = originalFile;
            var cv = new ContentValues();
            cv.Put(Android.Provider.MediaStore.MediaColumns.Data, file);
            // A blank song name or artist falls back to a fixed label, so the media entry always
            // has a title and an artist.
            cv.Put(Android.Provider.MediaStore.IMediaColumns.Title, string.IsNullOrWhiteSpace(_song.Name) ? "Ringtone" : _song.Name);
            cv.Put(Android.Provider.MediaStore.IMediaColumns.MimeType, "audio/mpeg3");
            cv.Put(Android.Provider.MediaStore.Audio.IAudioColumns.Artist, string.IsNullOrWhiteSpace(_song.Artist) ? "Zendelix Generated" : _song.Artist);
            cv.Put(Android.Provider.MediaStore.Audio.IAudioColumns.IsRingtone, true);
            cv.Put(Android.Provider.MediaStore.Audio.IAudioColumns.IsNotification, false);
            cv.Put(Android.Provider.MediaStore.Audio.IAudioColumns.IsAlarm, false); ;
            cv.Put(Android.Provider.MediaStore.Audio.IAudioColumns.IsMusic, false);

            // Any earlier MediaStore row for this exact path is removed first, because the file
            // name is always ringtone.mp3 and repeated exports would otherwise leave older rows
            // for that path.
            var uri = MediaStore.Audio.Media.GetContentUriForPath(file);
            Context.ContentResolver.Delete(uri, Android.Provider.MediaStore.MediaColumns.Data + "=?",
                                           new[] { file });

            var newUri = Context.ContentResolver.Insert(uri, cv);
            // Sets the system's default phone ringtone to the newly inserted entry.
            RingtoneManager.SetActualDefaultRingtoneUri(Context, RingtoneType.Ringtone, newUri);
        }
    }
}
