/*
 * Supplies four track-list pages to a pager, in this order: styles, drumsets, and then styles and
 * drumsets created with the workspace profile's id. The three events have no backing field; their
 * accessors forward each handler to all four fragments, so one subscription hears from whichever
 * page raises the event. The fragments are created once in the constructor and returned by
 * GetItem, and Dispose releases them.
 */
using System;
using Android.Support.V4.App;
using Java.Lang;
using Zendelix.Fragments;
using Zendelix.Sequencer;
using Services = Zendelix.Services;
using Container = Zendelix.Services.Container;
using Zendelix.Engine;

namespace Zendelix.Adapters
{
    public class TrackSelectorAdapter : FragmentPagerAdapter
    {
        private TracksListFragment _styles;
        private TracksListFragment _drumsets;
        private TracksListFragment _myStyles;
        private TracksListFragment _myDrumsets;

        /// <summary>
        /// Subscribing adds the handler to each fragment, and removal must pass the same delegate
        /// so it comes off all four. Both accessors go through the fragment fields, which Dispose
        /// sets to null, so handlers have to be removed before disposal.
        /// </summary>
        public event EventHandler<TrackEventArgs> TrackSelected
        {
            add
            {
                _styles.TrackSelected += value;
                _drumsets.TrackSelected += value;
                _myStyles.TrackSelected += value;
                _myDrumsets.TrackSelected += value;
            }
            remove
            {
                _styles.TrackSelected -= value;
                _drumsets.TrackSelected -= value;
                _myStyles.TrackSelected -= value;
                _myDrumsets.TrackSelected -= value;
            }
        }

        /// <summary>
        /// Forwards handlers to all four fragments, the same way TrackSelected does.
        /// </summary>
        public event EventHandler<NeedPlayPreviewArgs> NeedPlayTrack
        {
            add {
                _styles.NeedPlayTrack += value;
                _drumsets.NeedPlayTrack += value;
                _myStyles.NeedPlayTrack += value;
                _myDrumsets.NeedPlayTrack += value;
            }
            remove
            {
                _styles.NeedPlayTrack -= value;
                _drumsets.NeedPlayTrack -= value;
                _myStyles.NeedPlayTrack -= value;
                _myDrumsets.NeedPlayTrack -= value;
            }
        }

        public event EventHandler NeedStopTrack
        {
            add {
                _styles.NeedStopTrack += value;
                _drumsets.NeedStopTrack += value;
                _myStyles.NeedStopTrack += value;
                _myDrumsets.NeedStopTrack += value;
            }
            remove {
                _styles.NeedStopTrack -= value;
                _drumsets.NeedStopTrack -= value;
                _myStyles.NeedStopTrack -= value;
                _myDrumsets.NeedStopTrack -= value;
            }
        }

        public TrackSelectorAdapter(FragmentManager fm)
            : base(fm)
        {
            // The two lists without a profile id differ only in track type and in their last
            // argument, which is true for styles and false for drumsets.
            _styles = new TracksListFragment(TrackType.Style, null, true, false, null, false, true);
            _drumsets = new TracksListFragment(TrackType.Drumset, null, true, false, null, false, false);
            // The profile id is resolved from the Workspace in the Container during construction,
            // so the Workspace and its Profile must exist before this adapter is created.
            _myStyles = new TracksListFragment(TrackType.Style,
                                               Container.Instance.Resolve<Services.Workspace>().Profile.Id,
                                               true, true, null, true, false);
            _myDrumsets = new TracksListFragment(TrackType.Drumset,
                                                 Container.Instance.Resolve<Services.Workspace>().Profile.Id,
                                                 true, true, null, true, false);
        }

        /// <summary>
        /// Matches the four cases in GetItem; any other position throws.
        /// </summary>
        public override int Count => 4;

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            switch (position)
            {
                case 0: return _styles;
                case 1: return _drumsets;
                case 2: return _myStyles;
                case 3: return _myDrumsets;
                default: throw new IndexOutOfRangeException("There is no fragment at " + position + " index.");
            }
        }

        /// <summary>
        /// Each fragment is disposed and its field cleared, and the null checks make a repeated
        /// call skip fields that are already cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_styles != null)
                {
                    _styles.Dispose();
                    _styles = null;
                }
                if (_drumsets != null)
                {
                    _drumsets.Dispose();
                    _drumsets = null;
                }
                if (_myStyles != null)
                {
                    _myStyles.Dispose();
                    _myStyles = null;
                }
                if (_myDrumsets != null)
                {
                    _myDrumsets.Dispose();
                    _myDrumsets = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
