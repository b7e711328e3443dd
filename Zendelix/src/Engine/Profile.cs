/*
 * Holds the signed-in user's profile and subscription expiry, persisted as one object under the
 * "profile" key when built with a settings manager. Most setters raise Changed only on a real
 * change, while Load fills the backing fields directly and raises a single Changed at the end.
 * Save does nothing without a settings manager, so profiles from the other constructors live only
 * in memory.
 */
using System;
using Zendelix.Dto;
using Zendelix.Services;

namespace Zendelix.Engine
{
	public class Profile
	{
		public event EventHandler<EventArgs> Changed;

		ISettingsManager _settings;

		string _id;
		string _name;
		string _userName;
		string _token;
		string _picture;
		string _firstName;
		string _lastName;
		int _accessLevel;
		string _about;
		string _website;

		DateTime _createdAt;

		public string Id
		{
			get { return _id; }
			internal set
			{
				if (_id != value)
				{
					_id = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}

		public string Name
		{
			get { return _name; }
			internal set
			{
				if (_name != value)
				{
					_name = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}

		public string Username
		{
			get { return _userName; }
			set
			{
				if (_userName != value)
				{
					_userName = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}


		public string Token
		{
			get { return _token; }
			internal set
			{
				if (_token != value)
				{
					_token = value;
					// Clearing the token persists the profile right away; setting a new one does
					// not.
					if (value == null)
					{
						Save();
					}
					OnChanged(EventArgs.Empty);
				}
			}
		}
		public string Picture
		{
			get { return _picture; }
			internal set
			{
				if (_picture != value)
				{
					_picture = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}

		public string FirstName
		{
			get { return _firstName; }
			set
			{
				if (_firstName != value)
				{
					_firstName = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}
		public string LastName
		{
			get { return _lastName; }
			set
			{
				if (_lastName != value)
				{
					_lastName = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}

		public int AccessLevel
		{
			get
			{
				return _accessLevel;
			}
			set
			{
				if (_accessLevel != value)
				{
					_accessLevel = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}

		public bool IsPowered
		{
			// Any access level above zero counts as powered.
			get { return _accessLevel > 0; }
		}

		public string About
		{
			get { return _about; }
			set
			{
				if (_about != value)
				{
					_about = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}

		public string Website
		{
			get { return _website; }
			set
			{
				if (_website != value)
				{
					_website = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}

		public DateTime CreatedAt
		{
			get { return _createdAt; }
			set
			{
				if (_createdAt != value)
				{
					_createdAt = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}

		public DateTime? ProExpiration { get; set; }

		public string SocialToken { get; set; }

		public AuthenticationType AuthenticationType
		{
			get;
			set;
		}

		public bool IsAuthenticated
		{
			// Needs both an id and a token; either alone is treated as signed out.
			get { return Id != null && Token != null; }
		}

		public Profile()
		{
			
		}

		public Profile(string fixedToken)
		{
			Token = fixedToken;
		}

		public Profile(ISettingsManager settingsManager)
		{
			_settings = settingsManager;

			// A stored profile is copied in through Load, which also writes it straight back.
			Profile profile = _settings.GetObject<Profile>("profile");
			if (profile != null)
			{
				Load(profile);
			}
		}

		public bool IsLifetimeSubscription
		{
			get
			{
				if (!ProExpiration.HasValue)
				{
					return false;
				}

				// More than ten years left (3650 days from local today) is treated as a lifetime
				// subscription.
				return (ProExpiration.Value - DateTime.Today).TotalDays > 3650; //10 years
			}
		}

		public void ExtendExpiration(int months)
		{
			// A missing or past expiry restarts from now; otherwise months stack on the remaining
			// time, so an expiry in ten days plus 1 month ends a month after that date.
			if (ProExpiration == null || ProExpiration < DateTime.UtcNow.Date)
			{
				ProExpiration = DateTime.UtcNow;
			}

			ProExpiration = ProExpiration.Value.AddMonths(months);
			Save();
		}

		/// <summary>
		/// Replaces the expiry outright with the given date, as ConsumePurchase and BuyDays do with
		/// the server's value, then persists.
		/// </summary>
		public void ExtendExpiration(DateTime expiration)
		{
			ProExpiration = expiration;
			Save();
		}

		protected void Save()
		{
			if (_settings != null)
			{
				_settings.SetObject("profile", this);
			}
		}

		/// <summary>
		/// Each setter raises Changed if its value differs; nothing is saved here.
		/// </summary>
		public void Merge(UserDto user)
		{
			About = user.About;
			FirstName = user.FirstName;
			LastName = user.LastName;
			Picture = user.Picture;
			Username = user.Username;
			Website = user.Website;
		}
		/// <summary>
		/// Copies into fields so per-property events do not fire; ProExpiration is kept when the
		/// source has none.
		/// </summary>
		public void Load(Profile profile)
		{
			_id = profile.Id;
			_picture = profile.Picture;
			_name = profile.Name;
			_userName = profile.Username;
			_token = profile.Token;
			_firstName = profile.FirstName;
			_lastName = profile.LastName;
			_about = profile.About;
			_website = profile.Website;
			_createdAt = profile.CreatedAt;
			_accessLevel = profile.AccessLevel;
			if (profile.ProExpiration != null)
			{
				ProExpiration = profile.ProExpiration;
			}
			AuthenticationType = profile.AuthenticationType;
			SocialToken = profile.SocialToken;

			// Unlike Save, this writes through _settings with no null check, so it needs an
			// instance built with a settings manager.
			_settings.SetObject("profile", this);

			OnChanged(EventArgs.Empty);
		}

		public void Logout()
		{
			ProExpiration = null;
			Id = null;
			// Setting the token to null already saves, but SocialToken is still set at that point;
			// the final Save stores the fully cleared state.
			Token = null;
			SocialToken = null;

			Save();
		}

		protected virtual void OnChanged(EventArgs e)
		{
			// Copying the delegate first keeps the null check and the call on the same reference
			// if a handler unsubscribes between them.
			EventHandler<EventArgs> handler = Changed;
			if (handler != null) handler(this, e);
		}
	}
}
