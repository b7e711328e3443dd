/*
 * Routes saving, opening and listing of songs and tracks between the server client and on-device
 * LocalStorage according to network state, and merges stored vote data into song lists. One static
 * semaphore marks a running offline-to-server synchronization: TrySyncLocalItems holds it while
 * the sync command runs, and SaveSong and SaveTrack refuse to save while it is held. Online saves
 * are also refused while LocalStorage still reports items of the same kind. Services are resolved
 * from Container.Instance on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.Content;

using Zendelix.Commands;
using Zendelix.Dto;
using Zendelix.Dto.LocalStorage;
using Zendelix.Engine;
using Zendelix.Helpers;
using Zendelix.Screens;
using Zendelix.Services;

namespace Zendelix
{
  public static class DataStorageManager
  {
    /// <summary>
    /// Count is 1 when idle and 0 while a synchronization holds it; only TrySyncLocalItems acquires
    /// it.
    /// </summary>
    private static SemaphoreSlim _lock = new SemaphoreSlim(1, 1);

    public static bool IsSynchronizationActive { get { return _lock.CurrentCount == 0; } }

    private static bool IsNetworkConnected
    {
      get { return Container.Instance.Resolve<INetworkService>().IsNetworkConnected; }
    }

    private static T Resolve<T>()
    {
      return Container.Instance.Resolve<T>();
    }

    /// <summary>
    /// Picks the server or the local save command from network state and hands songSaved to
    /// whichever runs; when an alert is shown instead, no command runs.
    /// </summary>
    public static async Task SaveSong(Sequencer.Song song, SongSavedHandler songSaved, Context context = null, bool asNew = false)
    {
      var workspace = Resolve<Workspace>();
      var localization = Resolve<ILocalization>();

      if (IsSynchronizationActive)
      {
        workspace.ShowAlert("", localization.GetString("cant_save_when_during_synch"), null, context);
        return;
      }

      if (IsNetworkConnected)
      {
        // Online saving waits until LocalStorage no longer reports songs, and reuses the
        // synchronization alert text.
        if (LocalStorage.Instance.HasSongs)
        {
          workspace.ShowAlert("", localization.GetString("cant_save_when_during_synch"), null, context);
          return;
        }

        await workspace.RunCommand(new SaveSongCommand(song, songSaved, asNew), context);
      }
      else
      {
        await workspace.RunCommand(new SaveSongLocalCommand(song, songSaved, asNew), context);
      }
    }

    public static async Task SaveTrack(Sequencer.Track track, TrackSavedHandler trackSaved, Context context = null, bool asNew = false)
    {
      var workspace = Resolve<Workspace>();
      var localization = Resolve<ILocalization>();

      if (IsSynchronizationActive)
      {
        workspace.ShowAlert("", localization.GetString("cant_save_when_during_synch"), null, context);
        return;
      }

      if (IsNetworkConnected)
      {
        // Styles and drumsets are checked separately: a Style track is blocked only by local
        // styles, any other type only by local drumsets.
        if (track.Type == Sequencer.TrackType.Style ? LocalStorage.Instance.HasStyles : LocalStorage.Instance.HasDrumsets)
        {
          workspace.ShowAlert("", localization.GetString("cant_save_when_during_synch"), null, context);
          return;
        }

        await workspace.RunCommand(new SaveTrackCommand(track, trackSaved, asNew), context);
      }
      else
      {
        await workspace.RunCommand(new SaveTrackLocalCommand(track, trackSaved, asNew), context);
      }
    }

    public static async Task OpenSong(ListItemDto item, Context context = null, int? requestCode = null, Action refreshList = null)
    {
      Workspace workspace = Resolve<Workspace>();

      // A LocalId means the item lives in LocalStorage, so the server id is passed as null;
      // otherwise the server Id is used.
      if (item.LocalId != null)
      {
        await workspace.RunCommand(new OpenSongCommand(null, SubForm.Default, true, localId: item.LocalId, requestCode: requestCode, refreshList: refreshList), context);
      }
      else
      {
        await workspace.RunCommand(new OpenSongCommand(item.Id, SubForm.Default, true, requestCode: requestCode, refreshList: refreshList), context);
      }
    }

    public static async Task OpenTrack(ListItemDto item, Sequencer.TrackType trackType, Context context = null, int? requestCode = null, Action refreshList = null)
    {
      Workspace workspace = Resolve<Workspace>();

      if (item.LocalId != null)
      {
        // Only the local branch passes trackType along with LocalId; the server branch leaves the
        // type null.
        await workspace.RunCommand(new OpenTrackCommand(null, SubForm.Default, true, null, null, false, trackType, false, item.LocalId, requestCode: requestCode
          , refreshList: refreshList), context);
      }
      else
      {
        await workspace.RunCommand(new OpenTrackCommand(item.Id, SubForm.Default, true, null, null, false, null, false, requestCode: requestCode, refreshList: refreshList), context);
      }
    }

    /// <summary>
    /// LocalId takes priority over id, and with neither the result is null. Songs with TypeVersion
    /// below 4 get their scale chords calculated after loading, whichever source they came from.
    /// </summary>
    public static async Task<Sequencer.Song> GetSong(string id = null, int? localId = null)
    {
      Sequencer.Song song = null;
      if (localId.HasValue)
      {
        song = LocalStorage.Instance.GetSong(localId.Value);
      }
      else if (id != null)
      {
        song = await Resolve<ServiceClient>().GetSong(id);
      }

      if (song != null && song.TypeVersion < 4)
      {
        Resolve<SongService>().CalculateScaleChordsForSong(song);
      }

      return song;
    }

    public static async Task<Sequencer.Track> GetTrack(string id = null, int? localId = null, Sequencer.TrackType? trackType = null)
    {
      Sequencer.Track track = null;
      if (localId.HasValue)
      {
        // A local lookup requires trackType; a null trackType together with a localId throws
        // InvalidOperationException from Nullable.Value.
        track = LocalStorage.Instance.GetTrack(trackType.Value, localId.Value);
      }
      else if (id != null)
      {
        track = await Resolve<ServiceClient>().GetTrack(id);
      }

      return track;
    }

    /// <summary>
    /// Runs the vote refresh and the song listing as two parallel tasks, then marks voted items.
    /// With rootSongId, only its remixes are listed, and the filter, mode, search and paging
    /// arguments are ignored.
    /// </summary>
    public static async Task<List<ListItemDto>> GetSongs(string filterByUserId, string rootSongId, SongsListMode mode, string searchQuery, bool votedMode, int? skip = null, int? limit = 25)
    {
      var items = new List<ListItemDto>();

      Workspace workspace = Container.Instance.Resolve<Workspace>();

      // Initialize new votes.
      Task vote = Task.Run(async () =>
      {
        // Fetches only votes newer than the last stored update for this user and stores them, so
        // FillVotes can read them below.
        if (Resolve<INetworkService>().IsNetworkConnected && workspace.Profile != null && workspace.Profile.IsAuthenticated)
        {
          string userId = workspace.Profile.Id;

          DateTime lastVoteUpdate = LocalStorage.Instance.LastUpdatedVote(userId);
          var votes = await Resolve<ServiceClient>().GetUserSongsVotes(userId, workspace.Profile.Username, lastVoteUpdate);
          if (votes != null)
          {
            await LocalStorage.Instance.SaveVotes(votes, userId);
          }
        }
      });

      Task gettingSongs = Task.Run(async () =>
      {
        if (rootSongId != null)
        {
          var remixes = await Resolve<ServiceClient>().ListSongRemixes(rootSongId);
          if (remixes != null)
          {
            items.AddRange(remixes.Cast<ListItemDto>());
          }
        }
        else
        {
          // Local songs are added only on the first page, and only when IsCurrentUserOwner returns
          // true for filterByUserId, so later pages hold server results only.
          if (UserHelper.IsCurrentUserOwner(filterByUserId) && (!skip.HasValue || skip.Value == 0))
          {
            if (Resolve<INetworkService>().IsNetworkConnected)
            {
              // Online, only local songs that already have a server Id and whose creator is not
              // the current user are added; offline, all local songs for the filter are added.
              var localSongs = LocalStorage.Instance.GetSongsDto(true, filterByUserId).Where(s => s.Id != null && !UserHelper.IsCurrentUserOwner(s.CreatedBy != null ? s.CreatedBy.Id : null));
              if (localSongs != null)
              {
                items.AddRange(localSongs);
              }
            }
            else
            {
              var songs = LocalStorage.Instance.GetSongsDto(true, filterByUserId);
              if (songs != null)
              {
                items.AddRange(songs);
              }
            }
          }

          // The server list is requested in every non-remix case and appended after any local
          // songs.
          var servicesSongs = await Resolve<ServiceClient>().ListSongs(mode, filterByUserId, searchQuery, votedMode, skip, limit);

          if (servicesSongs != null)
          {
            items.AddRange(servicesSongs.Cast<ListItemDto>());
          }
        }
      });

      // Waiting for both tasks ensures the fetched votes are saved before FillVotes reads them.
      await Task.WhenAll(vote, gettingSongs);

      // Unauthenticated users and empty lists skip vote marking, leaving HasMyVote as the items
      // arrived.
      if (workspace.Profile != null && workspace.Profile.IsAuthenticated && items ?.Count > 0)
      {
        using (Logger.Step("GetSongs.FillVotes"))
        {
          FillVotes(workspace.Profile.Id, items);
        }
      }

      return items;
    }

    /// <summary>
    /// Marks each item voted when its id appears among the user's stored votes; a local item
    /// never saved to the server has no id and no vote.
    /// </summary>
    private static void FillVotes(string userId, IEnumerable<ListItemDto> items)
    {
      var votedItems = LocalStorage.Instance.FindVotedSongs(userId, items.Select(t => t.Id));
      
      foreach (var song in items)
      {
        song.HasMyVote = song.Id != null && votedItems.ContainsKey(song.Id);
      }
    }

    /// <summary>
    /// Returns how many vote records were fetched and stored: 0 when offline, when not
    /// authenticated, or when the server returns none or null.
    /// </summary>
    public static async Task<int> FillUserVotes(string userId)
    {
      // Initialize new votes.
      if (Resolve<INetworkService>().IsNetworkConnected)
      {
        Workspace workspace = Container.Instance.Resolve<Workspace>();
        if (workspace.Profile != null && workspace.Profile.IsAuthenticated)
        {
          DateTime lastVoteUpdate = LocalStorage.Instance.LastUpdatedVote(userId);
          var votes = await Resolve<ServiceClient>().GetUserSongsVotes(userId, workspace.Profile.Username, lastVoteUpdate);
          if (votes == null || votes.Count == 0)
          {
            return 0;
          }

          await LocalStorage.Instance.SaveVotes(votes, userId);
          return votes.Count;
        }
      }

      return 0;
    }

    public static async Task<List<ListItemDto>> GetTracks(string userId, Sequencer.TrackType trackType, string searchQuery, bool voteMode, int? skip = null, int? limit = 25)
    {
      var items = new List<ListItemDto>();

      // Unlike GetSongs, local tracks are added only when offline, and only on the first page of a
      // list for which IsCurrentUserOwner returns true; the server is queried in every case.
      if (UserHelper.IsCurrentUserOwner(userId) && (!skip.HasValue || skip.Value == 0))
      {
        if (!Resolve<INetworkService>().IsNetworkConnected)
        {
          var tracks = LocalStorage.Instance.GetTracksDto(trackType, true, userId);
          if (tracks != null)
          {
            items.AddRange(tracks);
          }
        }
      }

      var servicesTracks = await Resolve<ServiceClient>().ListTracks(trackType, userId, searchQuery, voteMode, skip, limit);
      if (servicesTracks != null)
      {
        items.AddRange(servicesTracks.Cast<ListItemDto>());
      }

      return items;
    }

    /// <summary>
    /// Syncrhonizes items stored locally.
    /// </summary>
    /// <returns>Whether we tried to sync.</returns>
    public static async Task<bool> TrySyncLocalItems()
    {
      // Wait(0) does not block: if a sync already holds the semaphore, the method returns false at
      // once without syncing.
      if (_lock.Wait(0))
      {
        try
        {
          Profile profile = Resolve<Profile>();
          ServiceClient service = Resolve<ServiceClient>();

          // Sync needs an authenticated profile and a non-null server status reply; failing either
          // returns false.
          bool statusGet = profile.IsAuthenticated;
          if (statusGet)
          {
            var status = await service.GetStatus();
            statusGet = status != null;
          }

          if (statusGet)
          {
            // The semaphore stays held until the sync command finishes, so saves are rejected for
            // the whole run.
            await Resolve<Workspace>().RunCommand(new SynchronizeOfflineDBCommand(profile.Id), null, false);
            return true;
          }
          else
          {
            return false;
          }
        }
        finally
        {
          // Released in finally, so an exception from the status call or the command still frees
          // the lock for later syncs and saves.
          _lock.Release();
        }
      }

      return false;
    }
  }
}
