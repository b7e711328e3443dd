/*
 * Keeps songs, styles, drumsets and votes in an on-device SQLite database. Each song or track is
 * stored as serialized data, along with a few plain columns used for listing and filtering. A
 * lazily created singleton owns the one connection, and most reads and writes lock on that
 * connection; the async save methods do their work on a thread-pool task under the same lock. Init
 * must run before queries, to create the tables and the settings row, and CleanUp disposes the
 * singleton so the next Instance access opens a new connection. Tracks of type Style go to the
 * LocalStyle table and every other type goes to LocalDrumset.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Zendelix.Dto;
using Zendelix.Dto.LocalStorage;
using Zendelix.Sequencer;
using SQLite;
using Environment = System.Environment;
using Path = System.IO.Path;
using Zendelix.Services;

namespace Zendelix.Helpers
{
    public class LocalStorage : IDisposable
    {
        /// <summary>
        /// Created on first access to Instance and set back to null by CleanUp.
        /// </summary>
        private static LocalStorage _instance;
        /// <summary>
        /// The single connection shared by every method, also used as the lock object; Dispose sets
        /// it to null.
        /// </summary>
        private SQLiteConnection _conn;

        public static LocalStorage Instance
        {
            get
            {
                // After CleanUp this is null again, so the next access opens a new connection to
                // the same database file.
                if (_instance == null)
                {
                    _instance = new LocalStorage();
                }
                return _instance;
            }
        }

        public bool HasData
        {
            get
            {
                // Votes and settings are not considered, and through HasSongs a table holding only
                // remixes counts as empty.
                return HasSongs || HasStyles || HasDrumsets;
            }
        }

        public bool HasSongs
        {
            get
            {
                // Only songs not flagged as remixes count, so songs saved from other users do not
                // make this true.
                return _conn.Table<LocalSong>().Any(s => s.IsRemix == false);
            }
        }

        public bool HasStyles
        {
            get
            {
                return _conn.Table<LocalStyle>().Any();
            }
        }

        public bool HasDrumsets
        {
            get
            {
                return _conn.Table<LocalDrumset>().Any();
            }
        }

        protected LocalStorage()
        {
            // The file name is fixed, so every instance opens the same database in the app's
            // personal folder.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            _conn = new SQLiteConnection(Path.Combine(folder, "zendelix-local.db"));
        }

        /// <summary>
        /// Must be called before the table-backed members are used; CreateTable creates each table
        /// if it does not exist yet.
        /// </summary>
        public void Init()
        {
            lock (_conn)
            {
                _conn.CreateTable<LocalSong>();
                _conn.CreateTable<LocalStyle>();
                _conn.CreateTable<LocalDrumset>();
                _conn.CreateTable<LocalVote>();
                InitVersion();
            }
        }

        private void InitVersion()
        {
            _conn.CreateTable<LocalSettings>();
            // The settings row is inserted only when the table is empty, so later runs keep the
            // row already stored.
            if (_conn.Table<LocalSettings>().FirstOrDefault() == null)
            {
                _conn.Insert(new LocalSettings());
            }
        }

        /// <summary>
        /// Does nothing if the singleton was never created; otherwise the connection is closed and
        /// the next Instance access builds a new one.
        /// </summary>
        public static void CleanUp()
        {
            if (_instance != null)
            {
                _instance.Dispose();
                _instance = null;
            }
        }

        /// <summary>
        /// Builds a parameterised IN list with one placeholder per id; for ids A and B the query
        /// ends "Song IN (?,?)" and the arguments are [userId, A, B].
        /// </summary>
        public Dictionary<string, LocalVote> FindVotedSongs(string userId, IEnumerable<string> songIds)
        {
            lock (_conn)
            {
                // Materialised once so the placeholder count and the argument list come from the
                // same sequence.
                var ids = songIds.ToArray();
                var placeholders = string.Join(",", ids.Select(id => "?"));
                // The user id goes first because "UserId=?" comes before the IN placeholders in
                // the query text.
                var args = new List<object> { userId };
                args.AddRange(ids);
                // Only Song is selected, so the returned LocalVote objects carry just the song id;
                // callers should use the dictionary keys, not the other fields. An empty songIds
                // gives "IN ()", and a song with several toggled votes for the user is kept once.
                var query = $"SELECT Song FROM LocalVote WHERE UserId=? AND Toggle=1 AND Song IN ({placeholders})";
                // ToDictionary alone would throw on a repeated song id, so the rows are grouped by
                // song first.
                return _conn.Query<LocalVote>(query, args.ToArray()).GroupBy(arg => arg.Song).ToDictionary(g => g.Key, g => g.First());
            }
        }

        /// <summary>
        /// Returns the newest UpdatedAt among this user's votes, or 1 January 2000 when the user
        /// has none, so SaveVotes then accepts every incoming vote dated on or after it.
        /// </summary>
        public DateTime LastUpdatedVote(string userId)
        {
            lock (_conn)
            {
                var votes = _conn.Table<LocalVote>().Where(t => t.UserId == userId);
                if (votes.Count() == 0)
                {
                    return new DateTime(2000, 1, 1);
                }
                return votes.Max(arg => arg.UpdatedAt);
            }
        }

        /// <summary>
        /// Upserts each incoming vote, matched by its server id, on a thread-pool task while
        /// holding the connection lock.
        /// </summary>
        public async System.Threading.Tasks.Task SaveVotes(IList<UserVoteDto> votes, string userId)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                lock (_conn)
                {
                    var votesList = _conn.Table<LocalVote>();
                    // Called while the lock is already held, which works because C# locks are
                    // re-entrant on the same thread. A vote older than the stored newest is
                    // skipped, while an equal date is still saved: with a stored newest of 10:00,
                    // 09:59 is skipped and 10:00 and 10:05 are written.
                    var updateDate = LastUpdatedVote(userId);
                    foreach (var v in votes)
                    {
                        if (v.UpdatedAt < updateDate) continue;
                        // The lookup is by ItemId across all users' votes, and a matched row is
                        // then reassigned to this user.
                        var localVote = votesList.Where(s => s.ItemId.Equals(v.Id)).FirstOrDefault();
                        if (localVote == null)
                        {
                            localVote = new LocalVote();
                        }
                        localVote.UserId = userId;
                        localVote.ItemId = v.Id;
                        localVote.UpdatedAt = v.UpdatedAt;
                        localVote.Song = v.Song;
                        localVote.Track = v.Track;
                        localVote.Toggle = v.Toggle;
                        // A newly created LocalVote still has Id 0, which selects Insert; a row
                        // loaded from the table is updated in place.
                        if (localVote.Id == 0)
                        {
                            _conn.Insert(localVote);
                        } else
                        {
                            _conn.Update(localVote);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The row is chosen in this order: asNew always creates a new row; otherwise LocalId is
        /// tried, then the server Id, and if neither finds a row a new one is created. Returns the
        /// row count from Insert or Update and writes the row key back to song.LocalId.
        /// </summary>
        public async System.Threading.Tasks.Task<int> SaveSong(Song song, string userId, bool asNew = false)
        {
            return await System.Threading.Tasks.Task.Run(() =>
            {
                lock (_conn)
                {
                    bool newLocalItem = false;
                    LocalSong localItem = null;
                    var serializer = Container.Instance.Resolve<ISerializer>();
                    if (asNew)
                    {
                        // Clears the server id on the caller's object and leaves localItem null,
                        // so a new row is created even when the song already has a LocalId.
                        song.Id = null;
                    } else if (song.LocalId.HasValue)
                    {
                        localItem = GetLocalItem<LocalSong>(song.LocalId.Value);
                    } else if (song.Id != null)
                    {
                        localItem = GetLocalItem<LocalSong>(song.Id);
                    }
                    if (localItem == null)
                    {
                        localItem = new LocalSong();
                        newLocalItem = true;
                    }
                    var serializedData = serializer.ToString(song);
                    // Example: another user's song that is not new is saved with IsRemix true, so
                    // HasSongs skips it and GetSongs drops it when withRemixes is false.
                    localItem.IsRemix = !UserHelper.IsCurrentUserOwner(song.CreatedBy?.Id) && !song.IsNew;
                    localItem.ItemId = asNew ? null : song.Id;
                    localItem.ItemData = serializedData;
                    localItem.UserId = userId;
                    localItem.Name = song.Name;
                    localItem.Views = song.Views;
                    localItem.Votes = song.Votes;
                    localItem.CreatedAt = song.CreatedAt;
                    localItem.CreatedBy = song.CreatedBy != null ? serializer.ToString(song.CreatedBy) : null;
                    // A null tag list and an empty one are both stored as null.
                    localItem.Tags = song.Tags != null && song.Tags.Count > 0 ? serializer.ToString(song.Tags) : null;
                    localItem.Instruments = (int)song.Instruments;

                    var result = newLocalItem ? _conn.Insert(localItem) : _conn.Update(localItem);
                    // Read after the write, so for a new row this takes the key that the insert
                    // left on localItem.
                    song.LocalId = localItem.Id;

                    return result;
                }
            });
        }

        /// <summary>
        /// Follows the same row-resolution order as SaveSong, but Type selects the table and no
        /// remix flag is set.
        /// </summary>
        public async System.Threading.Tasks.Task<int> SaveTrack(Track track, string userId, bool asNew = false)
        {
            return await System.Threading.Tasks.Task.Run(() =>
            {
                lock (_conn)
                {
                    bool newLocalItem = false;
                    LocalTrack localItem = null;
                    var serializer = Container.Instance.Resolve<ISerializer>();
                    if (track.Type == TrackType.Style)
                    {
                        if (asNew)
                        {
                            track.Id = null;
                        }
                        else if (track.LocalId.HasValue)
                        {
                            localItem = GetLocalItem<LocalStyle>(track.LocalId.Value);
                        }
                        else if (track.Id != null)
                        {
                            localItem = GetLocalItem<LocalStyle>(track.Id);
                        }
                        if (localItem == null)
                        {
                            localItem = new LocalStyle();
                            newLocalItem = true;
                        }
                    } else
                    {
                        if (asNew)
                        {
                            track.Id = null;
                        }
                        else if (track.LocalId.HasValue)
                        {
                            localItem = GetLocalItem<LocalDrumset>(track.LocalId.Value);
                        }
                        else if (track.Id != null)
                        {
                            localItem = GetLocalItem<LocalDrumset>(track.Id);
                        }
                        if (localItem == null)
                        {
                            localItem = new LocalDrumset();
                            newLocalItem = true;
                        }
                    }
                    // The track is serialized before LocalId is set below, so a first save stores
                    // data without its local key; ToItem restores it on read.
                    var serializedData = serializer.ToString(track);
                    localItem.ItemId = asNew ? null : track.Id;
                    localItem.ItemData = serializedData;
                    localItem.UserId = userId;
                    localItem.Name = track.Name;
                    localItem.Views = track.Views;
                    localItem.Votes = track.Votes;
                    localItem.CreatedAt = track.CreatedAt;
                    localItem.CreatedBy = track.CreatedBy != null ? serializer.ToString(track.CreatedBy) : null;
                    localItem.Tags = track.Tags != null && track.Tags.Count > 0 ? serializer.ToString(track.Tags) : null;
                    // The Type test is repeated so that the row is written to the same table it
                    // was looked up in.
                    int result = 0;
                    if (track.Type == TrackType.Style)
                    {
                        result = newLocalItem ? _conn.Insert(localItem as LocalStyle) : _conn.Update(localItem as LocalStyle);
                    } else
                    {
                        result = newLocalItem ? _conn.Insert(localItem as LocalDrumset) : _conn.Update(localItem as LocalDrumset);
                    }

                    track.LocalId = localItem.Id;

                    return result;
                }
            });
        }

        /// <summary>
        /// Three filters apply: withId false keeps only rows without a server id; a non-empty
        /// userId keeps that user's rows plus rows with no user; withRemixes false drops remixes.
        /// As an iterator it takes the lock on the first MoveNext and holds it until enumeration
        /// ends or is disposed, so other callers block while it is partly consumed.
        /// </summary>
        public IEnumerable<Song> GetSongs(bool withId = true, string userId = null, bool withRemixes = true)
        {
            lock (_conn)
            {
                foreach (var s in _conn.Table<LocalSong>())
                {
                    if (withId || String.IsNullOrEmpty(s.ItemId))
                    {
                        if (String.IsNullOrEmpty(userId) || String.IsNullOrEmpty(s.UserId) || s.UserId.Equals(userId))
                        {
                            if (withRemixes || s.IsRemix == false)
                            {
                                yield return s.ToItem<Song>();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same id and user filters as GetSongs, without a remix filter, and reads from
        /// the table chosen by trackType.
        /// </summary>
        public IEnumerable<Track> GetTracks(TrackType trackType, bool withId = true, string userId = null)
        {
            lock (_conn)
            {
                IEnumerable<LocalTrack> tracks;
                if (trackType == TrackType.Style)
                {
                    // Cast to the shared base type so both tables go through one loop.
                    tracks = _conn.Table<LocalStyle>().Cast<LocalTrack>();
                } else
                {
                    tracks = _conn.Table<LocalDrumset>().Cast<LocalTrack>();
                }
                foreach (var s in tracks)
                {
                    if (withId || String.IsNullOrEmpty(s.ItemId))
                    {
                        if (String.IsNullOrEmpty(userId) || String.IsNullOrEmpty(s.UserId) || s.UserId.Equals(userId))
                        {
                            yield return s.ToItem<Track>();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike GetSongs, remixes are not filtered out here.
        /// </summary>
        public IEnumerable<ListItemDto> GetSongsDto(bool withId = true, string userId = null)
        {
            return GetItemsDto<LocalSong>(withId, userId);
        }

        public IEnumerable<ListItemDto> GetTracksDto(TrackType trackType, bool withId = true, string userId = null)
        {
            if (trackType == TrackType.Style)
            {
                return GetItemsDto<LocalStyle>(withId, userId);
            } else
            {
                return GetItemsDto<LocalDrumset>(withId, userId);
            }
        }

        /// <summary>
        /// Returns null when no song row has this local key.
        /// </summary>
        public ListItemDto GetSongDto(int localId)
        {
            return GetItemDto<LocalSong>(localId);
        }

        public ListItemDto GetSongDto(string songId)
        {
            return GetItemDto<LocalSong>(songId);
        }

        public ListItemDto GetTrackDto(TrackType trackType, int localId)
        {
            if (trackType == TrackType.Style)
            {
                return GetItemDto<LocalStyle>(localId);
            }
            else
            {
                return GetItemDto<LocalDrumset>(localId);
            }
        }
        public ListItemDto GetTrackDto(TrackType trackType, string trackId)
        {
            if (trackType == TrackType.Style)
            {
                return GetItemDto<LocalStyle>(trackId);
            }
            else
            {
                return GetItemDto<LocalDrumset>(trackId);
            }
        }

        public int DeleteSong(int localId)
        {
            return DeleteItem<LocalSong>(localId);
        }

        public int DeleteSong(string itemId)
        {
            return DeleteItem<LocalSong>(itemId);
        }

        public int DeleteSongs()
        {
            return DeleteItems<LocalSong>();
        }

        public int DeleteTrack(TrackType trackType, int localId)
        {
            if (trackType == TrackType.Style)
            {
                return DeleteItem<LocalStyle>(localId);
            } else
            {
                return DeleteItem<LocalDrumset>(localId);
            }
        }

        public int DeleteTrack(TrackType trackType, string itemId)
        {
            if (trackType == TrackType.Style)
            {
                return DeleteItem<LocalStyle>(itemId);
            }
            else
            {
                return DeleteItem<LocalDrumset>(itemId);
            }
        }

        public int DeleteTracks(TrackType trackType)
        {
            if (trackType == TrackType.Style)
            {
                return DeleteItems<LocalStyle>();
            }
            else
            {
                return DeleteItems<LocalDrumset>();
            }
        }

        /// <summary>
        /// Returns null when no row has this local key; otherwise the entity is rebuilt from its
        /// stored data.
        /// </summary>
        public Song GetSong(int localId)
        {
            var localSong = GetLocalItem<LocalSong>(localId);
            if (localSong != null)
            {
                return localSong.ToItem<Song>();
            }
            return null;
        }

        /// <summary>
        /// LocalId is the key within the table chosen by trackType, so the same number can name
        /// different rows for styles and drumsets.
        /// </summary>
        public Track GetTrack(TrackType trackType, int localId)
        {
            LocalItem localTrack;
            if (trackType == TrackType.Style)
            {
                localTrack = GetLocalItem<LocalStyle>(localId);
            } else
            {
                localTrack = GetLocalItem<LocalDrumset>(localId);
            }
            if (localTrack != null)
            {
                return localTrack.ToItem<Track>();
            }
            return null;
        }

        public Song GetSong(string songId)
        {
            var localSong = GetLocalItem<LocalSong>(songId);
            if (localSong != null)
            {
                return localSong.ToItem<Song>();
            }
            return null;
        }

        public Track GetTrack(TrackType trackType, string trackId)
        {
            LocalItem localTrack;
            if (trackType == TrackType.Style)
            {
                localTrack = GetLocalItem<LocalStyle>(trackId);
            }
            else
            {
                localTrack = GetLocalItem<LocalDrumset>(trackId);
            }
            if (localTrack != null)
            {
                return localTrack.ToItem<Track>();
            }
            return null;
        }

        /// <summary>
        /// Applies the same withId and userId filters as GetSongs and yields list entries instead
        /// of full entities, holding the lock across yields in the same way.
        /// </summary>
        private IEnumerable<ListItemDto> GetItemsDto<T>(bool withId = true, string userId = null) where T : LocalItem, new()
        {
            lock (_conn)
            {
                foreach (var s in _conn.Table<T>())
                {
                    if (withId || String.IsNullOrEmpty(s.ItemId))
                    {
                        if (String.IsNullOrEmpty(userId) || String.IsNullOrEmpty(s.UserId) || s.UserId.Equals(userId))
                        {
                            yield return s.ToItemDto();
                        }
                    }
                }
            }
        }

        private ListItemDto GetItemDto<T>(int localId) where T : LocalItem, new()
        {
            var item = GetLocalItem<T>(localId);
            if (item != null)
            {
                return item.ToItemDto();
            }
            return null;
        }

        private ListItemDto GetItemDto<T>(string itemId) where T : LocalItem, new()
        {
            var item = GetLocalItem<T>(itemId);
            if (item != null)
            {
                return item.ToItemDto();
            }
            return null;
        }

        /// <summary>
        /// Looks up a row by its local primary key and returns null when none matches.
        /// </summary>
        private T GetLocalItem<T>(int localId) where T : LocalItem, new()
        {
            lock (_conn)
            {
                return _conn.Table<T>().Where(s => s.Id == localId).FirstOrDefault();
            }
        }

        /// <summary>
        /// Update affects 0 rows when no stored row has the item's key; in that case the item is
        /// inserted instead. An item already stored is simply updated.
        /// </summary>
        public void InsertOrUpdate<T>(T item)
        {
            lock (_conn)
            {
                if (_conn.Update(item) == 0)
                {
                    _conn.Insert(item);
                }
            }
        }

        private T GetLocalItem<T>(string itemId) where T : LocalItem, new()
        {
            lock (_conn)
            {
                // Matches on the server id and returns the first row found if several rows share
                // it.
                return _conn.Table<T>().Where(s => s.ItemId.Equals(itemId)).FirstOrDefault();
            }
        }

        private int DeleteItem<T>(int localId) where T : LocalItem, new()
        {
            lock (_conn)
            {
                // Deletes by local primary key and returns the number of rows removed, which is 0
                // when the key is absent.
                return _conn.Delete<T>(localId);
            }
        }

        private int DeleteItem<T>(string itemId) where T : LocalItem, new()
        {
            lock (_conn)
            {
                // Finds the row by server id and then deletes it by its local key, so only the
                // first matching row is removed; returns 0 when nothing matches.
                var item = _conn.Table<T>().Where(s => s.ItemId.Equals(itemId)).FirstOrDefault();

                if (item != null)
                {
                    return _conn.Delete<T>(item.Id);
                }
                return 0;
            }
        }

        private int DeleteItems<T>() where T : LocalItem, new()
        {
            lock (_conn)
            {
                // Removes every row of the table, whatever user it belongs to, and returns the
                // count removed.
                return _conn.DeleteAll<T>();
            }
        }

        /// <summary>
        /// A second call does nothing because _conn is already null; any later method on this
        /// instance finds no connection, so CleanUp also drops the singleton.
        /// </summary>
        public void Dispose()
        {
            if (_conn != null)
            {
                _conn.Close();
                _conn.Dispose(); _conn = null;
            }
        }
    }

    public static class LocalStorageExtensions
    {
        /// <summary>
        /// Deserializes ItemData with the registered ISerializer, then sets LocalId from the row's
        /// key, because the stored data may have been written before that key existed.
        /// </summary>
        public static T ToItem<T>(this LocalItem localItem) where T : BaseEntity
        {
            var item = Container.Instance.Resolve<ISerializer>().FromString<T>(localItem.ItemData);
            item.LocalId = localItem.Id;
            return item;
        }
    }
}
