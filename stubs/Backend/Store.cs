// Stand-in for the backend's database: users, sessions, songs and tracks (kept as the JSON the
// app sends), votes, comments, follow links, events and avatar images, all in memory. Replies are
// shaped as the DTOs of Zendelix/src/Dto (camelCase names, enums as numbers, ISO dates).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Zendelix.Backend
{
    /// <summary>
    /// The ApiErrorCode numbers of 002 TypesDto.cs that the replacement answers with.
    /// </summary>
    public enum ApiErrorCode
    {
        GenericError = 1,
        InvalidId = 100,
        MultipleVotes = 200,
        InvalidUser = 300,
        NotFound = 403,
        VoteForYourself = 500,
        UserNotFoundOrPasswordInvalid = 800,
        UsernameExists = 901,
        EmailExists = 909,
        SubscriptionDeclined = 1000
    }

    /// <summary>
    /// The Dto.EventType numbers of 002 TypesDto.cs that the replacement records.
    /// </summary>
    public enum EventType
    {
        Follow = 2,
        SongRemixed = 5,
        NewSongAdded = 6,
        NewTrackAdded = 7,
        ReceivedLike = 8
    }

    /// <summary>
    /// An error reply: the HTTP status and the ErrorReply body that ServiceClient reads.
    /// </summary>
    public class ApiException : Exception
    {
        public int Status { get; }
        public ApiErrorCode Code { get; }

        public ApiException(int status, ApiErrorCode code, string message) : base(message)
        {
            Status = status;
            Code = code;
        }
    }

    public class User
    {
        public string Id, Username, Email, Salt, PasswordHash, SocialKey, DeviceToken;
        public string FirstName, LastName, Picture, PendingPicture, About, Website;
        public DateTime CreatedAt;
        public DateTime? SeenAt;
    }

    /// <summary>
    /// A song or a track: the app's JSON as sent, plus what the server keeps beside it.
    /// </summary>
    public class Item
    {
        public string Id, OwnerId, RootId, InspiredById;
        public bool IsSong;
        public JsonObject Body;
        public DateTime CreatedAt;
        public DateTime? UpdatedAt;
        public int Version;
        public long Views;

        public bool IsPrivate => Store.Bool(Body["isPrivate"]);
        public string Name => Store.Str(Body["name"]);
        public int Type => Store.Int(Body["type"]);
        public bool HasTag(string tag) => Body["tags"] is JsonArray tags && tags.Any(t => t is JsonObject o && Store.Same(Store.Str(o["name"]), tag));
    }

    public class Vote
    {
        public string Id, UserId, ItemId;
        public bool IsSong, Toggle;
        public DateTime UpdatedAt;
    }

    public class Comment
    {
        public string ItemId, UserId, Text;
        public DateTime CreatedAt;
    }

    public class Event
    {
        public string Id, UserId, ByUserId, SongId, TrackId;
        public EventType Type;
        public DateTime CreatedAt;
        public DateTime? ViewedAt;
    }

    public class Store
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        };
        public static readonly JsonNodeOptions NodeOptions = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();
        public readonly Dictionary<string, Item> Items = new Dictionary<string, Item>();
        public readonly List<Vote> Votes = new List<Vote>();
        public readonly List<Comment> Comments = new List<Comment>();
        /// <summary>
        /// Follow links as (follower id, followed id).
        /// </summary>
        public readonly HashSet<(string From, string To)> Links = new HashSet<(string, string)>();
        public readonly List<Event> Events = new List<Event>();
        public readonly Dictionary<string, (byte[] Data, string Type)> Images = new Dictionary<string, (byte[], string)>();

        public static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 24);

        public static bool Bool(JsonNode n) => n is JsonValue v && v.TryGetValue(out bool b) && b;
        public static string Str(JsonNode n) => n is JsonValue v && v.TryGetValue(out string s) ? s : null;
        public static int Int(JsonNode n) => n is JsonValue v && v.TryGetValue(out int i) ? i : 0;

        public static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        public User FindUser(string id) => id != null && Users.TryGetValue(id, out var u) ? u : null;

        public User FindByName(string name) => Users.Values.FirstOrDefault(u => Same(u.Username, name));

        public static string Hash(string password, string salt) =>
            Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password ?? "", Convert.FromBase64String(salt), 10000, HashAlgorithmName.SHA256, 32));

        public User AddUser(string username, string email, string password, string socialKey)
        {
            var user = new User { Id = NewId(), Username = username, Email = email, SocialKey = socialKey, CreatedAt = DateTime.UtcNow };
            if (password != null)
            {
                user.Salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
                user.PasswordHash = Hash(password, user.Salt);
            }
            Users[user.Id] = user;
            return user;
        }

        /// <summary>
        /// A free user name made from the wanted one: its letters and digits, numbered when taken.
        /// </summary>
        public string FreeUsername(string wanted)
        {
            var name = new string((wanted ?? "").Where(char.IsLetterOrDigit).Take(16).ToArray());
            if (name.Length == 0) name = "user";
            var result = name;
            for (var i = 2; FindByName(result) != null; i++)
                result = name + i;
            return result;
        }

        public string NewSession(User user)
        {
            var token = Guid.NewGuid().ToString("N");
            Sessions[token] = user.Id;
            return token;
        }

        public Item FindItem(string id, bool isSong) =>
            id != null && Items.TryGetValue(id, out var i) && i.IsSong == isSong ? i : null;

        public bool CanSee(Item item, User caller) => !item.IsPrivate || (caller != null && item.OwnerId == caller.Id);

        public bool HasVote(string userId, Item item) => Votes.Any(v => v.ItemId == item.Id && v.UserId == userId && v.Toggle);

        public long VoteCount(Item item) => Votes.Count(v => v.ItemId == item.Id && v.Toggle);

        public DateTime LastVote(Item item) => Votes.Where(v => v.ItemId == item.Id && v.Toggle).Select(v => v.UpdatedAt).DefaultIfEmpty().Max();

        public void AddEvent(string userId, User by, EventType type, Item item)
        {
            if (userId == null || userId == by.Id)
                return;

            Events.Add(new Event
            {
                Id = NewId(), UserId = userId, ByUserId = by.Id, Type = type, CreatedAt = DateTime.UtcNow,
                SongId = item != null && item.IsSong ? item.Id : null,
                TrackId = item != null && !item.IsSong ? item.Id : null
            });
        }

        /// <summary>
        /// The UserDto of a user; HasPro stays false, since no purchase is real here.
        /// </summary>
        public object UserDto(User u) => u == null ? null : new
        {
            u.Id, u.Username, u.FirstName, u.LastName, u.Picture, u.About, u.Website,
            Follows = Links.Count(l => l.From == u.Id),
            Followed = Links.Count(l => l.To == u.Id),
            HasPro = false,
            Rank = Votes.Count(v => v.Toggle && Items.TryGetValue(v.ItemId, out var i) && i.OwnerId == u.Id),
            CreatedAt = (DateTime?)u.CreatedAt,
            u.SeenAt
        };

        /// <summary>
        /// The Profile that a login answers: the user's fields and the new session token.
        /// </summary>
        public object Profile(User u, string token) => new
        {
            u.Id, Name = ((u.FirstName + " " + u.LastName).Trim() is var n && n.Length > 0) ? n : u.Username,
            u.Username, Token = token, u.Picture, u.FirstName, u.LastName, AccessLevel = 0, u.About, u.Website, u.CreatedAt
        };

        public static JsonNode Node(object value) => JsonSerializer.SerializeToNode(value, Json);

        /// <summary>
        /// The list entry of a song (SongDto) or track (TrackDto) as the caller sees it; deep adds
        /// what a remix was made from.
        /// </summary>
        public JsonObject Summary(Item i, User caller, bool deep = true)
        {
            if (i == null)
                return null;

            var o = new JsonObject
            {
                ["id"] = i.Id,
                ["url"] = i.Id,
                ["version"] = i.Version,
                ["name"] = i.Body["name"]?.DeepClone(),
                ["description"] = i.Body["description"]?.DeepClone(),
                ["tags"] = i.Body["tags"]?.DeepClone(),
                ["isPrivate"] = i.IsPrivate,
                ["comments"] = Comments.Count(c => c.ItemId == i.Id),
                ["views"] = i.Views,
                ["remixes"] = Items.Values.Count(r => r.RootId == i.Id),
                ["votes"] = VoteCount(i),
                ["createdAt"] = i.CreatedAt,
                ["updatedAt"] = i.UpdatedAt,
                ["createdBy"] = Node(UserDto(FindUser(i.OwnerId))),
                ["instruments"] = Instruments(i),
                ["hasMyVote"] = caller != null && HasVote(caller.Id, i)
            };
            if (!i.IsSong)
                o["type"] = i.Type;
            if (deep && i.InspiredById != null)
            {
                Items.TryGetValue(i.InspiredById, out var from);
                Items.TryGetValue(i.RootId, out var root);
                o["inspiredBySong"] = Summary(from, caller, false);
                o["inspiredByRootSong"] = Summary(root, caller, false);
                o["inspiredByUser"] = from == null ? null : Node(UserDto(FindUser(from.OwnerId)));
                o["inspiredBySongDate"] = from?.CreatedAt;
            }
            return o;
        }

        /// <summary>
        /// The whole song or track: the JSON the app sent with the server fields laid over it.
        /// </summary>
        public JsonObject Full(Item i, User caller)
        {
            var o = (JsonObject)i.Body.DeepClone();
            foreach (var p in Summary(i, caller).ToList())
                o[p.Key] = p.Value?.DeepClone();
            return o;
        }

        /// <summary>
        /// The Instruments flags of 002 TypesDto.cs for the tracks of a song or for one track:
        /// drum tracks give Drumset, the others their General MIDI program's family.
        /// </summary>
        static int Instruments(Item i)
        {
            var tracks = new List<JsonNode>();
            if (i.IsSong)
            {
                tracks.Add(i.Body["solo"]);
                if (i.Body["accompaniment"] is JsonArray a)
                    tracks.AddRange(a);
            }
            else
            {
                tracks.Add(i.Body);
            }

            var flags = 0;
            foreach (var t in tracks.Where(t => t is JsonObject))
            {
                var program = Int(t["instrument"]);
                if (Int(t["type"]) == 10) flags |= 1;                       // Drumset
                else if (program <= 7) flags |= 1 << 7;                     // Piano
                else if (program == 24 || program == 25) flags |= 1 << 1;   // AcousticGuitar
                else if (program >= 26 && program <= 31) flags |= 1 << 5;   // ElectricGuitar
                else if (program >= 32 && program <= 39) flags |= 1 << 6;   // Bass
                else if (program >= 40 && program <= 47) flags |= 1 << 2;   // Violine
                else if (program >= 64 && program <= 67) flags |= 1 << 3;   // Sax
                else if (program >= 72 && program <= 79) flags |= 1 << 4;   // Flute
            }
            return flags;
        }
    }
}
