/*
 * Drives the track mixer list of a StylesMixerDialogActivity, where each row shows one
 * StylesMixerItem with its name, instrument, volume seek bar, solo and mute toggles and a details
 * button. Row widgets carry their StylesMixerAdapterWrapper in Tag, and the wrapper's Position,
 * refreshed on each bind, tells the handlers which item to change. A long press stores
 * SelectedIndex and starts a support action mode with this adapter as its callback; its menu
 * renames, replaces, changes the instrument of or removes that track. Row 0 maps to the song's
 * solo track and row n to Accompaniment[n - 1]; solo, mute and volume changes go straight to the
 * song's player settings or the Track.
 */
using Android.Support.V7.View;
using Zendelix;
using Zendelix.Dialogs;
using Zendelix.Graphics;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Views;
using System;
using System.Linq;
using Color = Android.Graphics.Color;
using Zendelix.Sequencer;
using Xamarin.Forms;
using EngineColor = Zendelix.UI.EngineColor;
using Workspace = Zendelix.Services.Workspace;
using Zendelix.Engine;
using Zendelix.Enums;

namespace Zendelix.Adapters
{
    internal class StylesMixerAdapter : BaseAdapterEx<StylesMixerItem>,
        Android.Support.V7.View.ActionMode.ICallback
    {
        private Android.Widget.ListView _listView;
        /// <summary>
        /// Stays -1 until a row is long-pressed; the action-mode handlers index items with it, so
        /// they depend on a prior long press.
        /// </summary>
        private int _selectedIndex = -1;
        /// <summary>
        /// True between OnCreateActionMode and OnDestroyActionMode; while set, plain taps keep the
        /// selected row checked.
        /// </summary>
        private bool _isInEditMode;
        private const int TRACK_NAME = 0;
        private const int TRACK_REMOVE = 1;
        private const int TRACK_REPLACE = 2;
        private const int TRACK_CHANGE_INSTRUMENT = 3;

        private readonly EngineColor eDetailsButtonColor = new EngineColor(97, 95, 107, 255);
        private readonly EngineColor eInstrumentTextColor = new EngineColor(128, 125, 132, 255);

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; }
        }

        /// <summary>
        /// Hides the base property and casts on every access; it throws InvalidCastException when
        /// the host is a different Activity type or the weak reference has been emptied, because
        /// null also fails the cast.
        /// </summary>
        protected StylesMixerDialogActivity Context => base.Context
                                                       as StylesMixerDialogActivity
                                                       ?? throw new InvalidCastException(
                                                           "You need to use Android.Support.V7.App.ActionBarActivity to support Android.Support.V7.View.ActionMode.ICallback");

        /// <summary>
        /// Subscribes to the list's click events; Dispose unsubscribes them.
        /// </summary>
        public StylesMixerAdapter(Android.App.Activity context,
            Android.Widget.ListView listView)
            : base(context)
        {
            _listView = listView;
            _listView.ItemClick += MixerListItemClick;
            _listView.ItemLongClick += MixerListItemLongClick;
        }

        public StylesMixerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            if (position < 0)
            {
                return null;
            }

            // Reuses the recycled row or inflates one without attaching it.
            var view = convertView ?? Context.LayoutInflater
                .Inflate(Resource.Layout.ListItem_StylesMixer, parent, attachToRoot: false);

            if (view == null)
            {
                return null;
            }

            var wrapper = view.Tag as StylesMixerAdapterWrapper;
            // One-time setup per inflated row: handlers are subscribed once, each widget's Tag
            // points back at the wrapper, and the wrapper joins WrapperList for disposal.
            if (wrapper == null)
            {
                wrapper = new StylesMixerAdapterWrapper();
                wrapper.TrackName = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtTrackName);
                wrapper.TrackInstruments = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtTrackInstrumentsItem);
                wrapper.Volume = view.FindViewById<Android.Widget.SeekBar>(Resource.Id.volume);
                wrapper.Solo = view.FindViewById<CircleButton>(Resource.Id.stkSolo);
                wrapper.Mute = view.FindViewById<CircleButton>(Resource.Id.stkMute);
                wrapper.StyleDetails = view.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnTrackDetailsItem);

                // Sizes derive from DropDownWidth: glyphs at 55% and the chevron at 80%, and a
                // corner radius of half the size makes the buttons round. For example, a size of
                // 40 px gives a 22 px glyph and a 20 px radius.
                var buttonSize = Context.Resources.GetDimension(Resource.Dimension.DropDownWidth);
                wrapper.Solo.SetImageDrawable(Elements.Solo(buttonSize * 0.55f, Color.White));
                wrapper.Solo.ButtonRenderer.CornerRadius = buttonSize / 2f;
                wrapper.Solo.Tag = wrapper;
                wrapper.Solo.ButtonClicked += SoloClicked;

                wrapper.Mute.SetImageDrawable(Elements.Mute(buttonSize * 0.55f, Color.White));
                wrapper.Mute.ButtonRenderer.CornerRadius = buttonSize / 2f;
                wrapper.Mute.Tag = wrapper;
                wrapper.Mute.ButtonClicked += MuteClicked;

                wrapper.StyleDetails.SetBackgroundColor(Color.Transparent);
                wrapper.StyleDetails.SetImageDrawable(Elements.ChevronRight(
                    buttonSize * 0.8f,
                    eDetailsButtonColor.ToAndroidColor()));
                wrapper.StyleDetails.Tag = wrapper;
                wrapper.StyleDetails.Click += StyleDetailsClick;

                // Removes the seek bar's default thumb offset and padding in both absolute and
                // relative form.
                wrapper.Volume.ThumbOffset = 0;
                wrapper.Volume.SetPadding(0, 0, 0, 0);
                wrapper.Volume.SetPaddingRelative(0, 0, 0, 0);
                wrapper.Volume.Tag = wrapper;
                wrapper.Volume.ProgressChanged += VolumeChanged;
                wrapper.TrackInstruments.SetTextColor(eInstrumentTextColor.ToAndroidColor());

                view.Tag = wrapper;
                WrapperList.Add(wrapper);
            }

            // Refreshed on every bind because recycled rows move between items, and every handler
            // locates its item through it.
            wrapper.Position = position;
            var item = this[position];

            wrapper.TrackName.Text = item.TrackName;
            wrapper.TrackInstruments.Text = item.InstrumentName;
            // Setting Progress can raise ProgressChanged, which writes the same value back through
            // VolumeChanged.
            wrapper.Volume.Progress = item.Volume;
            wrapper.Solo.IsSelected = item.IsSolo;
            wrapper.Mute.IsSelected = item.IsMuted;

            return view;
        }

        /// <summary>
        /// Playback is stopped first; a failure is reported to analytics and navigation still goes
        /// ahead. For a Solo track, the player's tempo override (or the main tempo when none is
        /// set) and the main time signature are copied onto the track before it opens in the track
        /// screen.
        /// </summary>
        private async void StyleDetailsClick(object sender, EventArgs e)
        {
            try { await Resolve<Player>().Stop(); }
            catch (Exception ex)
            {
                Zendelix.Helper.Analytics.TrackException("StylesMixer-Stop", ex);
            }
            var wrapper = (sender as Android.Views.View).Tag as StylesMixerAdapterWrapper;
            var track = this[wrapper.Position].Track;
            if (track.Type == TrackType.Solo)
            {
                track.Tempo = Context.Song.PlayerSettings.Tempo ?? Context.Song.Main.Tempo;
                track.Numerator = Context.Song.Main.Numerator;
                track.Denumerator = Context.Song.Main.Denumerator;
            }
            Helpers.NavigationHelper.ShowTrack(Context,
                                               track,
                                               Context.Song,
                                               Context.Song.IsNew,
                                               isNew: false,
                                               canSave: false,
                                               isInSong: true,
                                               isInfoTabFirst: false,
                                               verifyBackNavigation: false,
                                               -1);
        }

        /// <summary>
        /// The progress value goes through StylesMixerItem.Volume, which divides by 127; for
        /// example, 64 becomes about 0.504 in Track.Volume.
        /// </summary>
        private void VolumeChanged(object sender, Android.Widget.SeekBar.ProgressChangedEventArgs e)
        {
            var wrapper = (sender as Android.Views.View).Tag as StylesMixerAdapterWrapper;
            var item = this[wrapper.Position];
            item.Volume = e.Progress;
        }

        /// <summary>
        /// Turning solo on makes this track the song's solo and clears IsSolo on every other row,
        /// so at most one row is soloed; turning it off clears both the setting and this row. The
        /// refresh repaints the other rows' buttons.
        /// </summary>
        private void SoloClicked(object sender, bool state)
        {
            var wrapper = (sender as Android.Views.View).Tag as StylesMixerAdapterWrapper;

            if (state)
            {
                Context.Song.PlayerSettings.Solo = this[wrapper.Position].Track;

                for (var i = 0; i < _items.Value.Count; i++)
                {
                    this[i].IsSolo = (i == wrapper.Position);
                }
            }
            else
            {
                Context.Song.PlayerSettings.Solo = null;
                this[wrapper.Position].IsSolo = false;
            }

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Updates the player settings and the item flag without refreshing the list.
        /// </summary>
        private void MuteClicked(object sender, bool state)
        {
            var wrapper = (sender as Android.Views.View).Tag as StylesMixerAdapterWrapper;
            Context.Song.PlayerSettings.Mute(this[wrapper.Position].Track, state);
            this[wrapper.Position].IsMuted = state;
        }

        /// <summary>
        /// The row is recorded before the action mode starts because OnCreateActionMode reads
        /// SelectedIndex.
        /// </summary>
        private void MixerListItemLongClick(object sender, Android.Widget.AdapterView.ItemLongClickEventArgs e)
        {
            SelectedIndex = e.Position;
            Context.StartSupportActionMode(this);
        }

        /// <summary>
        /// In edit mode any tap re-checks the selected row so the highlight stays on it; otherwise
        /// the tapped row is unchecked.
        /// </summary>
        private void MixerListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            if (_isInEditMode)
            {
                _listView.SetItemChecked(SelectedIndex, true);
            }
            else
            {
                _listView.SetItemChecked(e.Position, false);
            }
        }

        /// <summary>
        /// Called back by the rename dialog; the value is written through TrackName into
        /// Track.Name.
        /// </summary>
        private void StyleNameChanged(string text)
        {
            this[_selectedIndex].TrackName = text;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Each handled item finishes the action mode, and OnDestroyActionMode then leaves edit
        /// mode; unknown items return false.
        /// </summary>
        public bool OnActionItemClicked(ActionMode mode, Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.styleNameItem:
                    var renameFrag = new TrackNameDialog(this[_selectedIndex].TrackName)
                    {
                        NameChanged = StyleNameChanged
                    };
                    renameFrag.Show(Context.SupportFragmentManager, "styleName");
                    mode.Finish();
                    return true;

                case Resource.Id.styleExchangeItem:
                    // The same guid serves as the intent extra and as the key of the stored row
                    // index and song, which ties them to this one launch.
                    var guid = System.Guid.NewGuid().ToString();
                    var intentReplace = new Android.Content.Intent(Context, typeof(TrackSelectorDialogActivity));
                    intentReplace.PutExtra("activityGuid", guid);

                    NavigationRepository.SetOrReplaceObject("rowIdx", _selectedIndex, guid);
                    NavigationRepository.SetOrReplaceObject("songForTrackSelector", Context.Song, guid);
                    Context.StartActivityForResult(intentReplace, (int)ActivityCode.SelectTrack);
                    mode.Finish();
                    return true;

                case Resource.Id.styleChangeItem:
                    var mixerItem = this[_selectedIndex];

                    // The track's current instrument is passed as a short extra; the intent
                    // wrapper is disposed once the activity has been started.
                    using (var intentSelectInstrument = new Android.Content.Intent(Context, typeof(Zendelix.Activities.SelectInstrumentActivity)))
                    {
                        intentSelectInstrument.PutExtra("activityGuid", System.Guid.NewGuid().ToString());
                        intentSelectInstrument.PutExtra("selectedInstrument", (short)mixerItem.Track.Instrument);
                        Context.StartActivityForResult(intentSelectInstrument, (int)ActivityCode.InstrumentSelected);
                    }
                    mode.Finish();
                    return true;


                case Resource.Id.styleRemoveItem:
                    // Row n corresponds to Accompaniment[n - 1], so row 2 removes
                    // Accompaniment[1]; for the solo row 0, Remove is hidden in
                    // OnCreateActionMode. The activity then rebuilds the adapter items.
                    Context.Song.Accompaniment.RemoveAt(_selectedIndex - 1);
                    Context.RefreshAdapterItems();
                    mode.Finish();
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Row 0 receives the value on Song.Solo and any other row on Accompaniment[_selectedIndex
        /// - 1]; the value is narrowed to a byte.
        /// </summary>
        public void InstrumentChanged(int selectedInstrument)
        {
            var sortedInstruments = Resolve<InstrumentsService>().Instruments
                                                                 .OrderBy(t => t.Value)
                                                                 .ToList();

            if (_selectedIndex == 0)
            {
                Context.Song.Solo.Instrument = (byte)selectedInstrument;
            }
            else
            {
                Context.Song.Accompaniment[_selectedIndex - 1].Instrument = (byte)selectedInstrument;
            }

            Context.RefreshAdapterItems();
        }

        /// <summary>
        /// Stops playback without waiting, inflates the menu and hides actions that do not apply:
        /// Solo tracks cannot be replaced or removed, and Drumset tracks cannot change instrument.
        /// Menu entries are taken by index in the order edit, remove, replace, instrument.
        /// Returning true lets the mode start.
        /// </summary>
        public bool OnCreateActionMode(ActionMode mode, Android.Views.IMenu menu)
        {
            StopPlayer();
            var item = this[_selectedIndex];
            mode.MenuInflater.Inflate(Resource.Menu.MenuListCab, menu);
            using (var miEdit = menu.GetItem(0))
            using (var miRemove = menu.GetItem(1))
            using (var miReplace = menu.GetItem(2))
            using (var miInstr = menu.GetItem(3))
            {
                miEdit.SetIcon(Elements.EditText(ScreenHelper.DpToPx(20f)));
                miRemove.SetIcon(Elements.RemoveBin(ScreenHelper.DpToPx(20f)));
                if (item.Track.Type == Zendelix.Sequencer.TrackType.Solo)
                {
                    miReplace.SetVisible(false);
                    miRemove.SetVisible(false);
                }
                else if (item.Track.Type == Zendelix.Sequencer.TrackType.Drumset)
                {
                    miInstr.SetVisible(false);
                }
            }
            _isInEditMode = true;
            _listView.SetItemChecked(SelectedIndex, true);
            return true;
        }

        public void OnDestroyActionMode(ActionMode mode)
        {
            // Leaves edit mode, so later taps no longer re-check the previously selected row.
            _listView.SetItemChecked(-1, true);
            _isInEditMode = false;
        }

        public bool OnPrepareActionMode(ActionMode mode, Android.Views.IMenu menu)
        {
            // Returning false tells the action mode the menu was not changed.
            return false;
        }

        /// <summary>
        /// Fire-and-forget: callers continue without waiting for the player to stop.
        /// </summary>
        private async void StopPlayer()
        {
            await Resolve<Player>().Stop();
        }

        /// <summary>
        /// Unsubscribes the list events so the ListView drops its handlers into this adapter; the
        /// base class then disposes the row wrappers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _listView.ItemClick -= MixerListItemClick;
                _listView.ItemLongClick -= MixerListItemLongClick;
                _listView = null;
            }

            base.Dispose(disposing);
        }
    }

}
