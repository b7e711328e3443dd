/*
 * Wraps the app's REST backend, building one request per server operation and returning the
 * decoded reply or null. Each public method calls PrepareRequest to get a JSON request carrying
 * the stored profile token, adds a body or query parameters, and passes it to SendRequest.
 * SendRequest runs the request on either the plain or the https client, turns the HTTP status into
 * typed exceptions, and maps each kind of failure to a Workspace event and a default result. The
 * constructor also installs a process-wide certificate validation callback, and authentication and
 * user saves write their results back into the shared workspace Profile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using RestSharp;
using RestSharp.Deserializers;
using ServiceStack.Text;
using Zendelix.Dto;
using Zendelix.Dto.Requests;
using Zendelix.Engine;
using Zendelix.Sequencer;

namespace Zendelix.Services
{
	public class ServiceClient
	{
		/// <summary>
		/// Adapts the engine's ISerializer to RestSharp in both directions: it is registered as the
		/// application/json response handler on both clients and set as the body serializer of
		/// every prepared request.
		/// </summary>
		public class ServiceStackSerializer : IDeserializer, RestSharp.Serializers.ISerializer
		{
			private readonly ISerializer _strategy;

			public ServiceStackSerializer(ISerializer strategy)
			{
				_strategy = strategy;
			}

			/// <summary>
			/// Maps a reply to exceptions before any body is read: 401 and 403 get their own
			/// exception types and 404 becomes a NotFound ServiceException. Any status other than
			/// 200, such as 201 or 500, is parsed as an ErrorReply, and the server's code and
			/// message are used only when that parse gives a defined code.
			/// </summary>
			public static void HandleStatusCode(IRestResponse response, ISerializer serializer)
			{
				if (response.StatusCode == HttpStatusCode.Unauthorized)
					throw new UnAuthorizedException(response.Content);
				if (response.StatusCode == HttpStatusCode.Forbidden)
					throw new ForbiddenException(response.Content);
				if (response.StatusCode == HttpStatusCode.NotFound)
					throw new ServiceException((int)response.StatusCode, response.Content, ApiErrorCode.NotFound);
				if (response.StatusCode != HttpStatusCode.OK)
				{
					var error = serializer.FromString<ErrorReply>(response.Content);
					// A body that doesn't parse as an ErrorReply, or one without a code, still
					// raises a ServiceException, carrying the raw content as its message.
					if (error == null || error.Code == ApiErrorCode.Undefined)
						throw new ServiceException((int) response.StatusCode, response.Content);

					throw new ServiceException((int) response.StatusCode, error.Message, error.Code);
				}
			}

			/// <summary>
			/// Runs the same status check before deserializing, so a non-OK body is never decoded
			/// as T.
			/// </summary>
			public T Deserialize<T>(IRestResponse response)
			{
				HandleStatusCode(response, _strategy);
				return _strategy.FromString<T>(response.Content);
			}

			public string RootElement { get; set; }
			public string Namespace { get; set; }
			public string DateFormat { get; set; }

			public string Serialize(object obj)
			{
				return _strategy.ToString(obj);
			}

			public string ContentType
			{
				get { return "application/json"; }
				set { throw new NotImplementedException(); }
			}
		}

		private readonly bool AllowSSL;
		private string _url;
		private readonly RestClient _client;
		private readonly RestClient _secureClient;

		private readonly SongService _songService;
		private ServiceStackSerializer _serializer;
		private Workspace _workspace;

		private Profile Profile => _workspace.Profile;

		private ISerializer _engineSerializer;

		internal virtual ISerializer Serializer => _engineSerializer;

		internal ServiceClient()
		{
		}

		public ServiceClient(string url, ISerializer serializer, Workspace workspace)
		{
			AllowSSL = url.IndexOf("zendelix.com", StringComparison.OrdinalIgnoreCase) > 0;
			_url = url;
			_engineSerializer = serializer;
			_workspace = workspace;
			_serializer = new ServiceStackSerializer(serializer);
			_client = new RestClient(url);
			_client.UserAgent = "zendelix";
			// Both clients time out after 6 * 1000 = 6000 ms.
			_client.Timeout = 6 * 1000;
			_client.AddHandler("application/json", _serializer);

			// Same base address with "http:" swapped for "https:"; a URL that already starts with
			// https is left unchanged, so both clients then point at the same address.
			_secureClient = new RestClient(url.Replace("http:", "https:"));
			_secureClient.Timeout = 6 * 1000;
			_secureClient.UserAgent = "zendelix";
			_secureClient.AddHandler("application/json", _serializer);

			// ServicePointManager is static, so this callback replaces certificate validation for
			// every connection in the process, not just this client's; each new ServiceClient sets
			// it again.
			ServicePointManager.ServerCertificateValidationCallback =
				ValidateServerCertficate;

		}

		public string SongUrl(string url, bool noOpen = false)
		{
			if (string.IsNullOrEmpty(url))
				return null;

			return _url + "/songs/" + url + (noOpen ? "?noOpen=true" : "");
		}

		public string TrackUrl(string url, bool noOpen = false)
		{
			if (string.IsNullOrEmpty(url))
				return null;

			return _url + "/tracks/" + url + (noOpen ? "?noOpen=true" : "");
		}

		private static readonly byte[] apiCertHash = new byte[] { 0xB7, 0x8B, 0x41, 0x0E, 0x2C, 0x25, 0xDB, 0xDD, 0x6E, 0xB6, 0x20, 0xA7, 0xF4, 0x88, 0xFA, 0x7E, 0x14, 0x6A, 0x68, 0xD3 };
		/// <summary>
		/// Accepts the certificate when the platform reports no policy errors. Otherwise it accepts
		/// only when the certificate's hash has the same length as apiCertHash and matches it byte
		/// for byte, stopping at the first mismatch.
		/// </summary>
		private static bool ValidateServerCertficate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			if (sslPolicyErrors == SslPolicyErrors.None)
				return true;
			// Check the certificate hash
			var match = false;
			byte[] certHash = cert.GetCertHash();
			if (certHash.Length == apiCertHash.Length) {
				match = true;
				for (int i = 0; i < certHash.Length; i++) {
					if (certHash [i] != apiCertHash [i]) {
						match = false;
						break;
					}
				}
			}
			return match;
		}

		public async Task<Profile> Authenticate(string usernameOrEmail, string password)
		{
			// Passes the password as TokenSecret and the login name as UserName, with no token.
			return await AuthenticateForType(AuthenticationType.ZendelixUser, null, password, usernameOrEmail);
		}

		public async Task<Profile> AuthenticateForType(AuthenticationType type, string token, string token_secret = null, string userName = null)
		{

			// The path ends with the enum member's name in lower case, so a member Foo posts to
			// /api/v1/auth/foo.
			var request = PrepareRequest("/api/v1/auth/" + type.ToString().ToLowerInvariant(), Method.POST);
			request.AddBody(new AuthenticateRQ
			{
				Token = token,
				TokenSecret = token_secret,
				UserName = userName,
				Source = _workspace.OSString,
				App = _workspace.AppNameIdWithOS + "-" + _workspace.AppVersion
			});

			var profile = await SendRequest<Profile>(request, true);

			// A null profile means SendRequest already handled a failure and raised its event, so
			// the shared Profile is left untouched.
			if (profile != null)
			{
				profile.AuthenticationType = type;
				// Token and secret are joined with '|', and a null part becomes an empty string,
				// so a token "t" with no secret gives "t|".
				profile.SocialToken = token + "|" + token_secret;
				Profile.Load(profile);
			}

			return profile;
		}

		public async Task<ReceiptDto> RegisterPayment(string paymentPassword, string productId, int? months, string transactionId, string formattedPrice, string signature = null, int? days = null, bool? oneTimePurchase = null)
		{
			var request = PrepareRequest("/api/v1/payments", Method.POST);
			request.AddBody(new RegisterPaymentRQ
			{
				FormattedPrice = formattedPrice,
				ProductId = productId,
				TransactionId = transactionId,
				Password = paymentPassword,
				Months = months,
				Days = days,
				OneTimePurchase = oneTimePurchase,
				Signature = signature,
				Source = _workspace.OSString,
				App = _workspace.AppNameIdWithOS + "-" + _workspace.AppVersion
			});

			return await SendRequest<ReceiptDto>(request, true);
		}

		public async Task RegisterDevice(string token)
		{

			var request = PrepareRequest("/api/v1/user/device/register", Method.POST);
			request.AddBody(new { token, source = _workspace.OSString });

			await SendRequest<string>(request, true);
		}

		public async Task<string> Ping()
		{
			var request = PrepareRequest("/api/v1/auth/ping", Method.POST);


			return await SendRequest<string>(request, false);
		}

		public async Task<string> SendFeedback(string message)
		{
			var request = PrepareRequest("/api/v1/sendfeedback", Method.POST);
			request.AddBody(new { message });

			return await SendRequest<string>(request, false);
		}


		/// <summary>
		/// Returns the decoded Data on a 200 reply and default(T) (null for reference types) on
		/// every failure, so callers test for null. The three suppress flags each silence one
		/// workspace event: authentication required, connection error and service error.
		/// </summary>
		private async Task<T> SendRequest<T>(RestRequest request, bool preferSSL = false, bool suppressUnAuthorized = false, bool suppressNoConnection = false, bool suppressServerErrors = false)
		{
			try
			{
				// The https client is used only when the caller prefers it and AllowSSL is set;
				// otherwise the plain client is used.
				var r = preferSSL && AllowSSL ? await _secureClient.ExecuteTaskAsync<T>(request) : await _client.ExecuteTaskAsync<T>(request);

				// Checks the status again on the returned response, so a non-OK reply becomes one
				// of the typed exceptions caught below before Data is read.
				ServiceStackSerializer.HandleStatusCode(r, _engineSerializer);
				return r.Data;
			}
			catch (WebException)
			{
				if (!suppressNoConnection) _workspace.OnConnectionError(EventArgs.Empty);
			}
			catch (ServiceException ex)
			{
				Logger.Error(ex);

				// When a network service is registered and reports no internet, a server error is
				// treated as a connection error instead. If connection errors are suppressed, it
				// falls through to the service-error event.
				var nservice = Container.Instance.HasService<INetworkService>();

				if (nservice)
				{
					if (!Container.Instance.Resolve<INetworkService>().IsInternetAvailable && !suppressNoConnection)
					{
						_workspace.OnConnectionError(EventArgs.Empty);
						return default(T);
					}
				}

				if (!suppressServerErrors) _workspace.OnServiceError(new ServiceErrorEventArgs(ex));
			}
			catch (UnAuthorizedException)
			{
				// Clearing the token makes PrepareRequest omit the authorization header on later
				// requests until a new login loads one. The token is cleared even when the event
				// is suppressed.
				Profile.Token = null;
				if (!suppressUnAuthorized) _workspace.OnAuthenticationRequired(EventArgs.Empty);
			}
			catch (Exception ex)
			{
				// Any other failure, including ForbiddenException unless it derives from a type
				// caught above, is logged and reported as a connection error.
				Logger.Error(ex);
				if (!suppressNoConnection) _workspace.OnConnectionError(EventArgs.Empty);
			}

			return default(T);
		}

		/// <summary>
		/// The token is read when the request is prepared, so a token set or cleared afterwards
		/// doesn't affect this request.
		/// </summary>
		private RestRequest PrepareRequest(string url, Method method)
		{
			var r = new RestRequest(url);
			if (Profile.Token != null)
				r.AddHeader("authorization", "SNGTV " + Profile.Token);

			r.RequestFormat = DataFormat.Json;
			r.Method = method;
			r.JsonSerializer = _serializer;
			return r;
		}

		public async Task<Track> GetTrack(string id)
		{
			var request = PrepareRequest("/api/v1/tracks/" + id, Method.GET);

			return await SendRequest<Track>(request);
		}

		public async Task<List<CommentDto>> GetSongComments(string songId)
		{
			var request = PrepareRequest("/api/v1/comments/song/" + songId, Method.GET);

			return await SendRequest<List<CommentDto>>(request);
		}

		public async Task<List<CommentDto>> GetTrackComments(string trackId)
		{
			var request = PrepareRequest("/api/v1/comments/track/" + trackId, Method.GET);

			return await SendRequest<List<CommentDto>>(request);
		}

		public async Task<CommentDto> SendSongComment(string songId, string text)
		{
			var request = PrepareRequest("/api/v1/comments/song/" + songId, Method.POST);
			request.AddBody(new CommentDto { Text = text });

			return await SendRequest<CommentDto>(request, true);
		}

		public async Task<CommentDto> SendTrackComment(string trackId, string text)
		{
			var request = PrepareRequest("/api/v1/comments/track/" + trackId, Method.POST);
			request.AddBody(new CommentDto { Text = text });

			return await SendRequest<CommentDto>(request, true);
		}

		public async Task<List<string>> GetFollowingIds(string userId)
		{
			var request = PrepareRequest("/api/v1/links/" + userId, Method.GET);

			var links = await SendRequest<List<LinkedIdDto>>(request);

			if (links == null)
				return null;

			// Keeps only each link's LinkedTo id, passing a failed request's null through.
			return links.Select(t => t.LinkedTo).ToList();
		}

		public async Task<List<LinkDto>> GetFollowingUsers(string userId)
		{
			var request = PrepareRequest("/api/v1/links/" + userId, Method.GET);
			request.AddParameter("full", "1");

			return await SendRequest<List<LinkDto>>(request);
		}

		public async Task<List<LinkDto>> GetFollowedUsers(string userId)
		{
			var request = PrepareRequest("/api/v1/links/" + userId, Method.GET);
			request.AddParameter("full", "1");
			request.AddParameter("followed", "1");

			return await SendRequest<List<LinkDto>>(request);
		}

		public async Task<List<LinkDto>> GetSongVoters(string songId)
		{
			var request = PrepareRequest("/api/v1/songs/" + songId + "/voters", Method.GET);

			return await SendRequest<List<LinkDto>>(request);
		}

		public async Task<UserDto> GetUser(string id)
		{
			var request = PrepareRequest("/api/v1/users/" + id, Method.GET);

			return await SendRequest<UserDto>(request);
		}

		public async Task<List<UserDto>> GetUsers(string name)
		{
			var request = PrepareRequest("/api/v1/users/top", Method.GET);
			if (name != null) request.AddParameter("name", name);

			return await SendRequest<List<UserDto>>(request);
		}

		public async Task<UserDto> GetUserByUserName(string userName)
		{
			var request = PrepareRequest("/api/v1/usernames/" + userName, Method.GET);

			return await SendRequest<UserDto>(request);
		}

		public async Task<UploadAvatarDto> UploadAvatar(string path)
		{
			var request = PrepareRequest("/api/v1/uploadavatar", Method.POST);
			request.AddFile(Path.GetFileName(path), path);

			return await SendRequest<UploadAvatarDto>(request);
		}

		public async Task<string> SaveUser(UserDto user)
		{
			var request = PrepareRequest("/api/v1/users/" + user.Id, Method.PUT);
			request.AddBody(user);

			var res = await SendRequest<string>(request);

			// A null result means the save failed, so the local profile stays as it was. On
			// success the sent user is merged into the profile and then reloaded from itself.
			if (res != null)
			{
				Profile.Merge(user);
				Profile.Load(Profile);
			}


			return res;
		}

		public async Task<Song> GetSong(string id)
		{
			var request = PrepareRequest("/api/v1/songs/" + id, Method.GET);

			var song = await SendRequest<Song>(request);
			// Post-load preparation runs only on a decoded song, never on the null returned after
			// a failure.
			if (song != null) 
				SongService.PrepareSongAfterLoad(song);

			return song;
		}

		public async Task<List<TrackDto>> ListTracks(TrackType? type, string userId, string name = null,
			bool? showOnlyVoted = null, int? skip = null, int? limit = 50)
		{
			// A userId switches the endpoint from tracks to mytracks and is also sent as a
			// parameter.
			var request = PrepareRequest("/api/v1/" + (userId != null ? "mytracks" : "tracks"), Method.GET);
			if (type != null) request.AddParameter("type", (int)type.Value);
			if (userId != null) request.AddParameter("userId", userId);
			if (name != null) request.AddParameter("name", name);
			// Nullable filters are added only when set, and booleans go out as 1 or 0; limit
			// defaults to 50 and is omitted only when the caller passes null.
			if (showOnlyVoted != null) request.AddParameter("showOnlyVoted", showOnlyVoted.Value ? 1 : 0);
			if (limit != null) request.AddParameter("limit", limit.Value);
			if (skip != null) request.AddParameter("skip", skip.Value);

			return await SendRequest<List<TrackDto>>(request);
		}

		public async Task<List<SongDto>> ListSongRemixes(string rootSongId)
		{
			var request = PrepareRequest("/api/v1/songs/" + rootSongId + "/remixes", Method.GET);

			return await SendRequest<List<SongDto>>(request);
		}

		public async Task<List<SongDto>> ListSongs(SongsListMode mode, string userId = null, string name = null,
			bool? showOnlyVoted = null, int? skip = null, int? limit = 50)
		{
			var request = PrepareRequest("/api/v1/" + (userId != null ? "mysongs" : "songs"), Method.GET);
			request.AddParameter("mode", (int)mode);
			if (userId != null) request.AddParameter("userId", userId);
			if (name != null) request.AddParameter("name", name);
			if (showOnlyVoted != null) request.AddParameter("showOnlyVoted", showOnlyVoted.Value ? 1 : 0);
			if (limit != null) request.AddParameter("limit", limit.Value);
			if (skip != null) request.AddParameter("skip", skip.Value);

			return await SendRequest<List<SongDto>>(request);
		}

		public async Task<string> Follow(string userId)
		{
			var request = PrepareRequest("/api/v1/links/" + userId, Method.POST);
			request.AddBody(new LinkedIdDto { LinkedTo = userId });

			return await SendRequest<string>(request);
		}

		public async Task<string> Unfollow(string userId)
		{
			var request = PrepareRequest("/api/v1/links/" + userId, Method.DELETE);

			return await SendRequest<string>(request);
		}

		public async Task<VoteStatusDto> VoteTrack(string trackId, bool upDownToggle)
		{
			// True posts to voteup and false to voteundo, each followed by the track id.
			var request = PrepareRequest("/api/v1/tracks/" + (upDownToggle ? "voteup" : "voteundo") + "/" + trackId, Method.POST);

			return await SendRequest<VoteStatusDto>(request);
		}

		public async Task<string> VoteSong(string songId, bool upDownToggle)
		{
			var request = PrepareRequest("/api/v1/songs/" + (upDownToggle ? "voteup" : "voteundo") + "/" + songId, Method.POST);

			return await SendRequest<string>(request);
		}

		public async Task<Track> SaveTrack(Track track, bool asNew = false)
		{
			// Without authentication no request is sent: the workspace is asked for a login and
			// null is returned.
			if (!Profile.IsAuthenticated) {
				_workspace.OnAuthenticationRequired (EventArgs.Empty);
				return null;
			}

			// Clearing Id changes the caller's track object and turns the save into a POST; a
			// track with an Id is sent with PUT.
			if (asNew) track.Id = null;

			var request = PrepareRequest("/api/v1/tracks", track.Id != null ? Method.PUT : Method.POST);
			request.AddBody(track);

			return await SendRequest<Track>(request);
		}

		public async Task<string> RemoveSong(string songId)
		{
			var request = PrepareRequest("/api/v1/songs/" + songId, Method.DELETE);

			return await SendRequest<string>(request);
		}

		public async Task<string> RemoveTrack(string trackId)
		{
			var request = PrepareRequest("/api/v1/tracks/" + trackId, Method.DELETE);

			return await SendRequest<string>(request);
		}


		public async Task<StatusDto> GetStatus()
		{
			var request = PrepareRequest("/api/v1/auth/status", Method.POST);

			// Suppresses the authentication and connection events but still reports server errors.
			return await SendRequest<StatusDto>(request, false, true, true);
		}

		public async Task<ViewStatusDto> ViewSong(string songId)
		{
			var request = PrepareRequest("/api/v1/songs/" + songId + "/view", Method.POST);

			return await SendRequest<ViewStatusDto>(request);
		}

		public async Task<ViewStatusDto> ViewTrack(string trackId)
		{
			var request = PrepareRequest("/api/v1/tracks/" + trackId + "/view", Method.POST);

			return await SendRequest<ViewStatusDto>(request);
		}

		public async Task<StatusDto> ViewSong()
		{
			var request = PrepareRequest("/api/v1/auth/status", Method.POST);

			return await SendRequest<StatusDto>(request);
		}

		public async Task<List<EventDto>> GetEvents(string userId)
		{
			// The last path segment is the UTC minute plus "30" when the seconds are past 30 and
			// "0" otherwise. At 12:05:45 on a given day it ends in "…1205" followed by "30", so
			// the path changes only twice a minute.
			var request = PrepareRequest("/api/v1/events/" + userId + "/" + DateTime.UtcNow.ToString("yyyyMMddHHmm") + ((DateTime.UtcNow.Second > 30) ? 30 : 0).ToString(),
				Method.GET);

			return await SendRequest<List<EventDto>>(request);
		}

		public async Task<string> MarkEventAsRead(string eventId)
		{
			var request = PrepareRequest("/api/v1/events/read/" + eventId, Method.POST);

			return await SendRequest<string>(request);
		}

		public async Task<string> MarkAllEventsAsRead()
		{
			var request = PrepareRequest("/api/v1/events/readall", Method.POST);

			return await SendRequest<string>(request);
		}

		public async Task<SongDto> SaveSong(Song song, bool asNew = false)
		{
			// Same rule as SaveTrack: the login event is raised and null returned before any
			// request, and asNew clears the caller's Id so a POST is made.
			if (!Profile.IsAuthenticated) {
				_workspace.OnAuthenticationRequired (EventArgs.Empty);
				return null;
			}

			if (asNew) song.Id = null;

			var request = PrepareRequest("/api/v1/songs", song.Id != null ? Method.PUT : Method.POST);
			request.AddBody(song);

			return await SendRequest<SongDto>(request);
		}

		public async Task<SongDto> RemixSong(Song song)
		{
			if (!Profile.IsAuthenticated) {
				_workspace.OnAuthenticationRequired (EventArgs.Empty);
				return null;
			}

			var request = PrepareRequest("/api/v1/songs/remix", Method.POST);
			request.AddBody(song);

			return await SendRequest<SongDto>(request);
		}

		public async Task<string> Signup(string email, string username, string password)
		{
			var request = PrepareRequest("/api/v1/auth/signup", Method.POST);

			request.AddBody(new { email, username, password, source = _workspace.OSString });

			return await SendRequest<string>(request, true);
		}

		public async Task<string> ForgotPassword(string email)
		{
			var request = PrepareRequest("/api/v1/user/forgot-password", Method.POST);

			request.AddBody(new { email = email });

			return await SendRequest<string>(request, true);
		}

		public async Task<string> ChangePassword(string activationHash, string password)
		{
			var request = PrepareRequest("/api/v1/user/change-password", Method.POST);

			request.AddBody(new { activationHash, password });

			return await SendRequest<string>(request, true);
		}

		public async Task<FingeringShortDto> SaveFingering(string deviceId, int scaleId, int semitone, string leftHand,
			string rightHand)
		{
			var request = PrepareRequest("/api/v1/fingering", Method.POST);

			request.AddBody(new FingeringDto
			{
				DeviceId = deviceId,
				ScaleId = scaleId,
				Semitone = semitone,
				LeftHand = leftHand,
				RightHand = rightHand
			});

			return await SendRequest<FingeringShortDto>(request);
		}

		public async Task<ReceiptDto> ValidatePurchase(string token, string productId)
		{
			var request = PrepareRequest("/api/v1/purchases/validate", Method.POST);

			request.AddBody(new ReceiptDto
			{
				Token = token,
				ProductId = productId
			});

			// Connection errors are suppressed here, but server and authentication errors still
			// raise their events.
			return await SendRequest<ReceiptDto>(request, false, false, true);

		}

		public async Task<FingeringShortDto> VoteFingering(string deviceId, string fingeringId)
		{
			var request = PrepareRequest("/api/v1/fingering/vote", Method.POST);

			request.AddBody(new FingeringDto
			{
				Id = fingeringId,
				DeviceId = deviceId
			});

			return await SendRequest<FingeringShortDto>(request);
		}

		public async Task<List<FingeringShortDto>> GetFingering(string deviceId, int scaleId)
		{
			// Connection errors are suppressed, so an offline lookup returns null without raising
			// an event.
			var request = PrepareRequest("/api/v1/fingering/" + deviceId + "/" + scaleId, Method.GET);

			return await SendRequest<List<FingeringShortDto>>(request, false, false, true);
		}

		public async Task<List<FingeringDto>> GetAllFingering(int scaleId, int semitone)
		{
			var request = PrepareRequest("/api/v1/fingering/all/" + scaleId.ToString() + "/" + semitone.ToString(), Method.GET);

			return await SendRequest<List<FingeringDto>>(request);
		}

		public async Task<UserScoresDto> GetUserScores(string leaderboardId)
		{
			var request = PrepareRequest("/api/v1/scores/" + leaderboardId, Method.GET);

			return await SendRequest<UserScoresDto>(request);
		}


		public async Task<List<UserVoteDto>> GetUserSongsVotes(string userId, string userName, DateTime startDate)
		{
			// The start date is sent as Unix milliseconds in the query string built into the path.
			var request = PrepareRequest("/api/v1/user/songs/votes/" + userName + "?startDate=" + startDate.ToUnixTimeMs(), Method.GET);

			return await SendRequest<List<UserVoteDto>>(request);
		}


		public async Task<UserScoresDto> PostUserScore(string leaderboardId, int score)
		{
			var request = PrepareRequest("/api/v1/scores/" + leaderboardId, Method.POST);

			request.AddBody(new UserScoreRQ
			{
				Score = score,
				Source = _workspace.OSString
			});

			return await SendRequest<UserScoresDto>(request);
		}

		public async Task<string> GetSetting(string application, string setting, bool suppressErrors = false)
		{
			var request = PrepareRequest("/api/v1/settings/" + application + "/" + setting, Method.GET);

			// The one suppressErrors flag silences both connection and server-error events;
			// authentication failures are still reported.
			return await SendRequest<string>(request, false, false, suppressErrors, suppressErrors);
		}

		public virtual async Task<Song> GetNewSongTemplate()
		{
			var request = PrepareRequest("/api/v1/songs/new-song-template", Method.POST);

			// Virtual so a subclass can supply the template. By default connection and server
			// errors are suppressed and a failure returns null.
			return await SendRequest<Song>(request, false, false, true, true);
		}
	}
}
