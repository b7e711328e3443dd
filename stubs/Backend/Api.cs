// Stand-in for the backend's /api/v1 routes: the ones that the app's jobs call through
// Zendelix/src/Services/ServiceClient.cs, doing their real work on the in-memory Store.
// Sessions come from the header "authorization: SNGTV <token>"; errors answer an ErrorReply.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Zendelix.Backend
{
    /// <summary>
    /// One request: its route values, query, JSON body and the signed-in caller (null if none).
    /// </summary>
    public class Call
    {
        public HttpContext Http;
        public JsonObject Body;
        public IFormFileCollection Files;
        public User User;
        public string Token;

        public string this[string name] => Http.Request.RouteValues.TryGetValue(name, out var v) ? v?.ToString() : Http.Request.Query[name].FirstOrDefault();
        public bool Flag(string name) => this[name] == "1";
        public string Text(string name) => Store.Str(Body?[name]);
        public string BaseUrl => Http.Request.Scheme + "://" + Http.Request.Host;
    }

    public static class Api
    {
        const string Ok = "OK";

        static ApiException NotFound() => new ApiException(404, ApiErrorCode.NotFound, "Not found");
        static ApiException NotYours() => new ApiException(400, ApiErrorCode.InvalidUser, "Only the owner may do this");

        public static void Map(WebApplication app, Store db)
        {
            void On(string method, string pattern, bool needsUser, Func<Call, object> handler) =>
                app.MapMethods("/api/v1/" + pattern, new[] { method }, (HttpContext c) => Run(c, db, needsUser, handler));

            // Users and sessions.
            On("POST", "auth/{type}", false, c => Login(db, c));
            On("POST", "auth/signup", false, c => Signup(db, c));
            On("POST", "auth/ping", false, c =>
            {
                if (c.Token != null && c.User == null) throw new ApiException(401, ApiErrorCode.InvalidUser, "Session expired");
                return Ok;
            });
            On("POST", "auth/status", true, c => new { Events = db.Events.Count(e => e.UserId == c.User.Id && e.ViewedAt == null) });
            On("POST", "user/device/register", true, c => { c.User.DeviceToken = c.Text("token"); return Ok; });
            On("GET", "users/{id}", false, c => db.UserDto(db.FindUser(c["id"]) ?? throw NotFound()));
            On("GET", "usernames/{name}", false, c => db.UserDto(db.FindByName(c["name"]) ?? throw NotFound()));
            On("PUT", "users/{id}", true, c => SaveUser(db, c));
            On("POST", "uploadavatar", true, c => UploadAvatar(db, c));
            On("GET", "user/songs/votes/{name}", false, c =>
            {
                var user = db.FindByName(c["name"]) ?? throw NotFound();
                var since = DateTime.UnixEpoch.AddMilliseconds(long.TryParse(c["startDate"], out var ms) ? ms : 0);
                return db.Votes.Where(v => v.UserId == user.Id && v.UpdatedAt >= since)
                    .Select(v => new { v.Id, Song = v.IsSong ? v.ItemId : null, Track = v.IsSong ? null : v.ItemId, v.Toggle, v.UpdatedAt }).ToList();
            });

            // Songs and tracks.
            foreach (var isSong in new[] { true, false })
            {
                var kind = isSong ? "songs" : "tracks";
                On("POST", kind, true, c => Save(db, c, isSong, true));
                On("PUT", kind, true, c => Save(db, c, isSong, false));
                On("GET", kind + "/{id}", false, c => db.Full(Visible(db, c, isSong), c.User));
                On("DELETE", kind + "/{id}", true, c =>
                {
                    var item = Visible(db, c, isSong);
                    if (item.OwnerId != c.User.Id) throw NotYours();
                    db.Items.Remove(item.Id);
                    return Ok;
                });
                On("GET", kind, false, c => List(db, c, isSong, false));
                On("GET", isSong ? "mysongs" : "mytracks", false, c => List(db, c, isSong, true));
                On("POST", kind + "/voteup/{id}", true, c => Vote(db, c, isSong, true));
                On("POST", kind + "/voteundo/{id}", true, c => Vote(db, c, isSong, false));
                On("POST", kind + "/{id}/view", false, c =>
                {
                    var item = Visible(db, c, isSong);
                    item.Views++;
                    return new { IsVoted = c.User != null && db.HasVote(c.User.Id, item) };
                });
                On("GET", "comments/" + (isSong ? "song" : "track") + "/{id}", false, c =>
                {
                    var item = Visible(db, c, isSong);
                    return db.Comments.Where(m => m.ItemId == item.Id).OrderByDescending(m => m.CreatedAt)
                        .Select(m => new { m.CreatedAt, CreatedBy = db.UserDto(db.FindUser(m.UserId)), m.Text }).ToList();
                });
                On("POST", "comments/" + (isSong ? "song" : "track") + "/{id}", true, c =>
                {
                    var comment = new Comment { ItemId = Visible(db, c, isSong).Id, UserId = c.User.Id, Text = c.Text("text"), CreatedAt = DateTime.UtcNow };
                    db.Comments.Add(comment);
                    return new { comment.CreatedAt, CreatedBy = db.UserDto(c.User), comment.Text };
                });
            }
            On("POST", "songs/remix", true, c => Remix(db, c));
            On("GET", "songs/{id}/remixes", false, c =>
            {
                var root = Visible(db, c, true);
                return db.Items.Values.Where(i => i.RootId == root.Id && db.CanSee(i, c.User))
                    .OrderByDescending(i => i.CreatedAt).Select(i => db.Summary(i, c.User)).ToList();
            });
            On("GET", "songs/{id}/voters", false, c =>
            {
                var song = Visible(db, c, true);
                return db.Votes.Where(v => v.ItemId == song.Id && v.Toggle).OrderByDescending(v => v.UpdatedAt)
                    .Select(v => new { CreatedBy = db.UserDto(db.FindUser(v.UserId)) }).ToList();
            });
            // No templates are kept here: an empty answer makes the app build its own default style.
            On("POST", "songs/new-song-template", false, c => null);

            // Follow links.
            On("POST", "links/{userId}", true, c =>
            {
                var user = db.FindUser(c["userId"]) ?? throw NotFound();
                if (user.Id == c.User.Id) throw new ApiException(400, ApiErrorCode.InvalidUser, "You cannot follow yourself");
                if (db.Links.Add((c.User.Id, user.Id)))
                    db.AddEvent(user.Id, c.User, EventType.Follow, null);
                return Ok;
            });
            On("DELETE", "links/{userId}", true, c => { db.Links.Remove((c.User.Id, c["userId"])); return Ok; });
            On("GET", "links/{userId}", false, c =>
            {
                var user = db.FindUser(c["userId"]) ?? throw NotFound();
                if (!c.Flag("full"))
                    return db.Links.Where(l => l.From == user.Id).Select(l => new { LinkedTo = l.To }).ToList();
                var followed = c.Flag("followed");
                return db.Links.Where(l => (followed ? l.To : l.From) == user.Id)
                    .Select(l => new { LinkedTo = db.UserDto(db.FindUser(l.To)), CreatedBy = db.UserDto(db.FindUser(l.From)) }).ToList();
            });

            // Events.
            On("GET", "events/{userId}/{stamp}", true, c =>
            {
                if (c["userId"] != c.User.Id) throw NotYours();
                return db.Events.Where(e => e.UserId == c.User.Id).OrderByDescending(e => e.CreatedAt).Take(100).Select(e => new
                {
                    e.Id, TypeId = (int)e.Type,
                    Song = db.Summary(db.FindItem(e.SongId, true), c.User, false),
                    Track = db.Summary(db.FindItem(e.TrackId, false), c.User, false),
                    CreatedBy = db.UserDto(db.FindUser(e.ByUserId)), e.CreatedAt, e.ViewedAt
                }).ToList();
            });
            On("POST", "events/read/{id}", true, c =>
            {
                var e = db.Events.FirstOrDefault(x => x.Id == c["id"] && x.UserId == c.User.Id) ?? throw NotFound();
                e.ViewedAt ??= DateTime.UtcNow;
                return Ok;
            });
            On("POST", "events/readall", true, c =>
            {
                foreach (var e in db.Events.Where(x => x.UserId == c.User.Id && x.ViewedAt == null))
                    e.ViewedAt = DateTime.UtcNow;
                return Ok;
            });

            // No purchase is real here, so payments are always refused.
            foreach (var route in new[] { "payments", "purchases/validate" })
                On("POST", route, false, c => throw new ApiException(400, ApiErrorCode.SubscriptionDeclined, "Purchases are not available"));

            app.MapGet("/avatars/{name}", (string name) =>
            {
                lock (db)
                    return db.Images.TryGetValue(name, out var image) ? Results.Bytes(image.Data, image.Type) : Results.NotFound();
            });
        }

        /// <summary>
        /// Reads the request, runs the handler under the store's lock and writes its answer as
        /// JSON, or an ErrorReply with the status of a thrown ApiException.
        /// </summary>
        static async Task Run(HttpContext http, Store db, bool needsUser, Func<Call, object> handler)
        {
            var call = new Call { Http = http };
            int status = 200;
            object result;
            try
            {
                if (http.Request.HasFormContentType)
                {
                    call.Files = (await http.Request.ReadFormAsync()).Files;
                }
                else
                {
                    var text = await new StreamReader(http.Request.Body).ReadToEndAsync();
                    if (!string.IsNullOrWhiteSpace(text))
                        call.Body = JsonNode.Parse(text, Store.NodeOptions) as JsonObject;
                }

                string auth = http.Request.Headers["authorization"];
                if (auth != null && auth.StartsWith("SNGTV ", StringComparison.OrdinalIgnoreCase))
                    call.Token = auth.Substring(6).Trim();

                lock (db)
                {
                    if (call.Token != null && db.Sessions.TryGetValue(call.Token, out var userId))
                        call.User = db.FindUser(userId);
                    if (call.User != null)
                        call.User.SeenAt = DateTime.UtcNow;
                    if (needsUser && call.User == null)
                        throw new ApiException(401, ApiErrorCode.InvalidUser, "Authentication required");
                    result = handler(call);
                }
            }
            catch (ApiException ex)
            {
                status = ex.Status;
                result = new { ex.Message, Code = (int)ex.Code };
            }
            catch (JsonException)
            {
                status = 400;
                result = new { Message = "Bad JSON", Code = (int)ApiErrorCode.GenericError };
            }

            http.Response.StatusCode = status;
            http.Response.ContentType = "application/json";
            if (result != null)
                await http.Response.WriteAsync(result is JsonNode node ? node.ToJsonString(Store.Json) : JsonSerializer.Serialize(result, Store.Json));
        }

        /// <summary>
        /// POST auth/{type}: a user name or e-mail with a password, a token handed over by a social
        /// sign-in (which makes or finds its user), or a debug login that moves a live session to
        /// the named user. Answers the Profile with a new session token.
        /// </summary>
        static object Login(Store db, Call c)
        {
            var type = c["type"].ToLowerInvariant();
            var token = c.Text("token");
            User user;
            switch (type)
            {
                case "zendelixuser":
                case "local":
                    var name = c.Text("userName");
                    user = db.Users.Values.FirstOrDefault(u => (Store.Same(u.Username, name) || Store.Same(u.Email, name))
                        && u.PasswordHash != null && u.PasswordHash == Store.Hash(c.Text("tokenSecret"), u.Salt));
                    break;
                case "facebook":
                case "google":
                case "googleplus":
                case "twitter":
                    if (string.IsNullOrEmpty(token))
                        throw new ApiException(400, ApiErrorCode.UserNotFoundOrPasswordInvalid, "No sign-in token");
                    var key = (type == "googleplus" ? "google" : type) + ":" + token;
                    user = db.Users.Values.FirstOrDefault(u => u.SocialKey == key)
                        ?? db.AddUser(db.FreeUsername(token), null, null, key);
                    break;
                case "debuglogin":
                    user = token != null && db.Sessions.ContainsKey(token) ? db.FindByName(c.Text("userName")) : null;
                    break;
                default:
                    throw NotFound();
            }

            if (user == null)
                throw new ApiException(400, ApiErrorCode.UserNotFoundOrPasswordInvalid, "User not found or password invalid");
            user.SeenAt = DateTime.UtcNow;
            return db.Profile(user, db.NewSession(user));
        }

        /// <summary>
        /// POST auth/signup {email, username, password}: refuses a taken user name or e-mail.
        /// </summary>
        static object Signup(Store db, Call c)
        {
            string email = c.Text("email"), username = c.Text("username"), password = c.Text("password");
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(username) || string.IsNullOrEmpty(password))
                throw new ApiException(400, ApiErrorCode.GenericError, "E-mail, user name and password are required");
            if (db.FindByName(username) != null)
                throw new ApiException(400, ApiErrorCode.UsernameExists, "This user name is taken");
            if (db.Users.Values.Any(u => Store.Same(u.Email, email)))
                throw new ApiException(400, ApiErrorCode.EmailExists, "This e-mail is taken");
            db.AddUser(username.Trim(), email.Trim(), password, null);
            return Ok;
        }

        /// <summary>
        /// PUT users/{id}: the caller's own names, website and about; the picture changes to the
        /// last uploaded avatar when IsPictureChanged is set.
        /// </summary>
        static object SaveUser(Store db, Call c)
        {
            var user = c.User;
            if (c["id"] != user.Id) throw NotYours();
            var username = c.Text("username");
            if (!string.IsNullOrWhiteSpace(username) && !Store.Same(username, user.Username))
            {
                if (db.FindByName(username) != null)
                    throw new ApiException(400, ApiErrorCode.UsernameExists, "This user name is taken");
                user.Username = username.Trim();
            }
            user.FirstName = c.Text("firstName");
            user.LastName = c.Text("lastName");
            user.Website = c.Text("website");
            user.About = c.Text("about");
            if (Store.Bool(c.Body?["isPictureChanged"]) && user.PendingPicture != null)
                user.Picture = user.PendingPicture;
            return Ok;
        }

        /// <summary>
        /// POST uploadavatar (multipart): keeps the image, served at /avatars/{name}, and answers
        /// its address; PUT users/{id} then makes it the user's picture.
        /// </summary>
        static object UploadAvatar(Store db, Call c)
        {
            var file = c.Files?.FirstOrDefault() ?? throw new ApiException(400, ApiErrorCode.GenericError, "No image");
            var data = new MemoryStream();
            file.CopyTo(data);
            var ext = Path.GetExtension(file.FileName);
            var name = Store.NewId() + (string.IsNullOrEmpty(ext) ? ".png" : ext.ToLowerInvariant());
            db.Images[name] = (data.ToArray(), ext.Equals(".jpg", StringComparison.OrdinalIgnoreCase) || ext.Equals(".jpeg", StringComparison.OrdinalIgnoreCase) ? "image/jpeg" : "image/png");
            c.User.PendingPicture = c.BaseUrl + "/avatars/" + name;
            return new { Avatar = c.User.PendingPicture, Picture = c.User.PendingPicture };
        }

        /// <summary>
        /// The song or track named by the route's id, if the caller may see it.
        /// </summary>
        static Item Visible(Store db, Call c, bool isSong)
        {
            var item = db.FindItem(c["id"], isSong);
            return item != null && db.CanSee(item, c.User) ? item : throw NotFound();
        }

        /// <summary>
        /// POST (new) or PUT (the owner's) song or track; the body is kept as sent. A new public
        /// item is an event for the caller's followers. Songs answer a SongDto, tracks the Track.
        /// </summary>
        static object Save(Store db, Call c, bool isSong, bool isNew)
        {
            var body = c.Body ?? throw new ApiException(400, ApiErrorCode.GenericError, "No body");
            Item item;
            if (isNew)
            {
                item = new Item { Id = Store.NewId(), OwnerId = c.User.Id, IsSong = isSong, CreatedAt = DateTime.UtcNow, Version = 1 };
            }
            else
            {
                item = db.FindItem(c.Text("id"), isSong) ?? throw NotFound();
                if (item.OwnerId != c.User.Id) throw NotYours();
                item.Version++;
                item.UpdatedAt = DateTime.UtcNow;
            }
            body.Remove("id");
            item.Body = body;
            db.Items[item.Id] = item;
            if (isNew)
                Published(db, c.User, item);
            return isSong ? db.Summary(item, c.User) : db.Full(item, c.User);
        }

        /// <summary>
        /// POST songs/remix: a new song of the caller that names the song it was made from and
        /// that song's root, counting on the root's remixes; the remixed song's owner gets an event.
        /// </summary>
        static object Remix(Store db, Call c)
        {
            var body = c.Body ?? throw new ApiException(400, ApiErrorCode.GenericError, "No body");
            var from = db.FindItem(Store.Str(body["id"]), true);
            if (from == null || !db.CanSee(from, c.User)) throw NotFound();
            body.Remove("id");
            var item = new Item
            {
                Id = Store.NewId(), OwnerId = c.User.Id, IsSong = true, CreatedAt = DateTime.UtcNow, Version = 1, Body = body,
                InspiredById = from.Id, RootId = from.RootId ?? from.Id
            };
            db.Items[item.Id] = item;
            db.AddEvent(from.OwnerId, c.User, EventType.SongRemixed, item);
            Published(db, c.User, item);
            return db.Summary(item, c.User);
        }

        static void Published(Store db, User by, Item item)
        {
            if (item.IsPrivate) return;
            foreach (var link in db.Links.Where(l => l.To == by.Id).ToList())
                db.AddEvent(link.From, by, item.IsSong ? EventType.NewSongAdded : EventType.NewTrackAdded, item);
        }

        /// <summary>
        /// POST voteup|voteundo/{id}: one like per user, none for one's own item; a song's like is
        /// an event for its owner.
        /// </summary>
        static object Vote(Store db, Call c, bool isSong, bool up)
        {
            var item = Visible(db, c, isSong);
            if (item.OwnerId == c.User.Id)
                throw new ApiException(400, ApiErrorCode.VoteForYourself, "You cannot like your own item");
            var vote = db.Votes.FirstOrDefault(v => v.ItemId == item.Id && v.UserId == c.User.Id);
            if ((vote != null && vote.Toggle) == up)
                throw new ApiException(400, ApiErrorCode.MultipleVotes, up ? "Already liked" : "Not liked");
            if (vote == null)
                db.Votes.Add(vote = new Vote { Id = Store.NewId(), UserId = c.User.Id, ItemId = item.Id, IsSong = isSong });
            vote.Toggle = up;
            vote.UpdatedAt = DateTime.UtcNow;
            if (up && isSong)
                db.AddEvent(item.OwnerId, c.User, EventType.ReceivedLike, item);
            return Ok;
        }

        /// <summary>
        /// GET songs|tracks (public charts) and mysongs|mytracks?userId (that user's items, the
        /// private ones only for themselves): type, name search (part of a name, or a whole tag),
        /// showOnlyVoted (the items that userId, else the caller, liked), mode order for songs,
        /// skip and limit.
        /// </summary>
        static object List(Store db, Call c, bool isSong, bool mine)
        {
            var userId = mine ? c["userId"] : null;
            var voter = userId ?? c.User?.Id;
            var name = c["name"];
            var q = db.Items.Values.Where(i => i.IsSong == isSong && db.CanSee(i, c.User));
            if (c.Flag("showOnlyVoted"))
                q = q.Where(i => voter != null && db.HasVote(voter, i));
            else if (mine)
                q = q.Where(i => i.OwnerId == userId);
            else
                q = q.Where(i => !i.IsPrivate);
            if (!isSong && int.TryParse(c["type"], out var type))
                q = q.Where(i => i.Type == type);
            if (!string.IsNullOrWhiteSpace(name))
                q = q.Where(i => (i.Name ?? "").Contains(name.Trim(), StringComparison.OrdinalIgnoreCase) || i.HasTag(name.Trim()));

            var now = DateTime.UtcNow;
            q = q.OrderByDescending(i => i.CreatedAt);
            var mode = isSong && int.TryParse(c["mode"], out var m) ? m : mine ? 4 : 0;
            switch (mode)
            {
                case 1: // Hot: the most likes of the last week
                    q = q.OrderByDescending(i => db.Votes.Count(v => v.ItemId == i.Id && v.Toggle && v.UpdatedAt > now.AddDays(-7))).ThenByDescending(i => i.CreatedAt);
                    break;
                case 2: // Week
                case 3: // Month
                    q = q.Where(i => i.CreatedAt > now.AddDays(mode == 2 ? -7 : -30)).OrderByDescending(db.VoteCount).ThenByDescending(i => i.CreatedAt);
                    break;
                case 4: // Recent
                    break;
                case 5: // MostDownloadedSongs
                    q = q.OrderByDescending(i => i.Views).ThenByDescending(i => i.CreatedAt);
                    break;
                case 6: // RecentlyRatedSongs
                    q = q.Where(i => db.VoteCount(i) > 0).OrderByDescending(db.LastVote);
                    break;
                default: // Top, Favourites
                    q = q.OrderByDescending(db.VoteCount).ThenByDescending(i => i.CreatedAt);
                    break;
            }

            var skip = int.TryParse(c["skip"], out var s) ? s : 0;
            var limit = int.TryParse(c["limit"], out var l) ? l : 50;
            return q.Skip(skip).Take(limit).Select(i => db.Summary(i, c.User)).ToList();
        }
    }
}
