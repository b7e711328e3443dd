using System;
using System.Collections.Generic;
using ServiceStack;

namespace Zendelix.Dto
{		
	public enum EventType 
	{
		Default = 0,
		SongCommentAdded,
		Follow,
		Unfollow,
		TrackCommentAdded,
		SongRemixed,
		NewSongAdded,
		NewTrackAdded,
		FollowUser = Follow,
		UserFollow = Follow,
		CreateSong = NewSongAdded,
		CreateSongTrack = NewTrackAdded,
		ReceivedLike = 8,
		SongLike = ReceivedLike,
		SongView,
		SongDownload,
		TrackView,
		TrackDownload,
		UserProfilePageView,
		ApproveSong,
		RejectSong,
		RejectSongTrack
	}
		
	/// <summary>
	/// Values are single bits so a user or song can list several instruments at once, e.g. Drumset
	/// | Piano is 1 + 128 = 129.
	/// </summary>
	[Flags]
	public enum Instruments
	{ 
		None = 0, 
		Drumset = 1 << 0,
		AcousticGuitar = 1 << 1, 
		Violine = 1 << 2,
		Sax = 1 << 3,
		Flute = 1 << 4, 
		ElectricGuitar = 1 << 5,
		Bass = 1 << 6,
		Piano = 1 << 7,
		Solo = 1 << 8,
		NOINSTR = None,
		DRUMSET = Drumset,
		AGUITAR = AcousticGuitar,
		VIOLIN = Violine,
		SAX = Sax,
		FLUTE = Flute,
		EGUITAR = ElectricGuitar,
		BASS = Bass,
		PIANO = Piano,
		SOLO = Solo
	}
}

namespace Zendelix.Engine
{		
	public enum AuthenticationType
	{
		Facebook,
		Google,
		Twitter,
		Local,
		DebugLogin,
		GooglePlus = Google,
		ZendelixUser = Local,
		/// <summary>
		/// Given 10 rather than the next value, so the stored number stays apart from the login
		/// providers if more are added.
		/// </summary>
		System = 10
	}
}
namespace Zendelix.Engine.AndroidEx
{
	public enum StorageType
	{
		ExternalAlternative,
		External,
		Internal,
		Auto,
		EXTERNAL_WRITABLE = External
	}
}

namespace Zendelix.Engine
{
	public interface IRemoteConfig
	{
		void Fetch(Action<bool> callback);

		string GetString(string name);

		List<Zendelix.Dto.CourseDto> GetCourses();
	}
}
namespace Zendelix.Sequencer 
{
	/// <summary>
	/// Spaced by ten, so stored numbers stay fixed even if more values are placed between these.
	/// </summary>
	public enum TrackType 
	{
		Default,
		Style = Default,
		Styles = Default,
		Lyrics = Default,
		Chord = Default,
		Drumset = 10,
		DrumKit = Drumset,
		Drums = Drumset,
		Drumskit = Drumset,
		PercussionTemplate = Drumset,
		Solo = 20,
		Melody = Solo,
		Harmony = Solo,
		CustomDrums = 30,
		Guitar = 40,
		Bass = 50
	}

	public enum TrackItemType 
	{
		Silence = 0,
		Chord = 1,
		Formula = 2
	}

	public enum EventType 
	{ 
		Chord = 1
	}

	public enum SectionType
	{
		Default = 0,
		Intro,
		SectionStart,
		A,
		Main,
		SectionEnd,
		Outro,
		Empty
	}

	public enum PercussionSet 
	{
		Standard1 = 0,
		Standard2,
		Room,
		Power,
		Electronic,
		S808909,
		Dance,
		Jazz,
		Brush,
		Orchestra
	}

	/// <summary>
	/// Each number matches the note division, for example Triplet8 is 8.
	/// </summary>
	public enum BehaviorType 
	{
		Default = 0,
		Triplet2 = 2,
		Triplet4 = 4,
		Triplet8 = 8,
		Triplet16 = 16,
		None = Default,
		Normal = Default,
		normal = Default,
		TripletHalf = Triplet2,
		TripletQuarter = Triplet4,
		TripletEighth = Triplet8,
		TripletSixteenth = Triplet16
	}

	/// <summary>
	/// No value is zero, so an empty mode tests false against every flag; ManualMode starts at bit
	/// 1, and bit 0 is unused.
	/// </summary>
	[Flags]
	public enum EventChordMode 
	{
	  ManualMode = 1 << 1,
	  MiddleInversion = 1 << 2,
	  UpperInversion = 1 << 3,
	  LowerInversion = 1 << 4
	}
}
namespace Zendelix.Services.Scales
{
  public enum ScaleCharacteristic
  {
    None = 0,
    Descending = 1
  }
}
namespace Zendelix.Services
{
  /// <summary>
  /// Default is zero, so a note without flags has no accidental; the values are single bits and can
  /// be tested one at a time.
  /// </summary>
  [Flags]
  public enum AccidentalType
  {
    Default = 0,
    Sharp = 1 << 0,
    Flat = 1 << 1,
    Natural =1 << 2,
    DoubleFlat = 1 << 3,
    DoubleSharp = 1 << 4,
    TripleFlat = 1 << 5,
    TripleSharp = 1 << 6,
    QuadrupleFlat = 1 << 7,
    QuadrupleSharp = 1 << 8
  }

  /// <summary>
  /// Single bits so a toggle can join a direction with Set or Unset, e.g. Sharp | Set is 1 + 4 = 5.
  /// </summary>
  [Flags]
  public enum ToggleAction
  {
    Sharp = 1 << 0,
    Flat = 1 << 1,
    Set = 1 << 2,
    Unset = 1 << 3,
    DoubleFlat = 1 << 4
  }
}

namespace Zendelix.UI
{
  public enum ColorMode
  {
    Value,
    Clear,
    ARGB
  }
}
namespace Zendelix.Services
{
  public enum ScaleDegreeNotation
  {
    Roman = 0,
    NashvilleNumber = 1
  }
}
namespace Zendelix.Services
{
  /// <summary>
  /// Values follow declaration order from 0, so stored settings depend on it; add new entries only
  /// at the end.
  /// </summary>
  public enum Notation
  {
		English = 0,
    Italian,
    Russian,
    Japanese,
    German,
    French,
    Korean,
    ChineseNumbers,
    Numbers
  }
}
namespace Zendelix.Services
{
  public enum ModeType 
  {
    Major = 0,
    Minor,
    Lydian,
    Mixolydian,
    Dorian,
    Phrygian,
    Locrian
  }
}
namespace Zendelix.Services
{
  public enum ParallelNotation
  {
    None = 0,
    IndianHindustani = 1
  }
}
namespace Zendelix.Services
{
  public enum PlayerState 
  {
    Stopped = 0,
    Playing,
    Paused,
    Stopping,
    Loading,
    Preloading
  }
}
namespace Zendelix.Services
{
  public interface ISerializer
  {
    string ToString(object obj);
    T FromString<T>(string value);
  }
}
namespace Zendelix.Services
{
  /// <summary>
  /// The server sends back these numbers, so they have to stay as they are; NotFound is 403, not
  /// 404.
  /// </summary>
  public enum ApiErrorCode 
  {
    Default = 0,
    InvalidId = 100,
    MultipleVotes = 200,
    InvalidUser = 300,
    TooManyComments = 400,
    NotFound = 403,
    VoteForYourself = 500,

    UserNotFoundOrPasswordInvalid = 800,
    EmailActivationIsRequired = 801,
    UsernameExists = 901,
    EmailExists = 909,

    Undefined = Default,
    Success = Default,
    GenericError = 1,
    InternalServerError = 600,
    ExpiredCredentials = 700,
    EmailNotConfirmed = EmailActivationIsRequired,
    SubscriptionDeclined = 1000,
    Captcha_Needed = 1100
  }
}
namespace Zendelix.Services
{
  /// <summary>
  /// Raised with the playback position while the sequencer runs.
  /// </summary>
  public delegate void TickHandler(double time);
}
namespace Zendelix.Services
{
	/// <summary>
	/// Each value is the sample rate in hertz, so it can be cast straight to an int rate.
	/// </summary>
	public enum SampleRate 
	{
		VeryLow = 11025,
		Low = 22050,
		Normal = 44100,
		High = 48000
	}
}
namespace Zendelix.Services
{
	/// <summary>
	/// Numbering starts at 1, so zero never names a platform.
	/// </summary>
	public enum OS
	{
		IOS = 1,
		Android = 2,
		Windows = 3,
		OSX = 4
	}
}
namespace Zendelix.Services
{
	public interface ILogger
	{
		void Debug(object message);
		void Debug(string format, params object[] args);
		void Error(Exception e);
		void Error(string format, params object[] args);
	}
}
namespace Zendelix.Services
{
  public enum SubForm 
  {
    Default = 0,
    InfoTab,
    None = Default,
    Notes = Default,
    Info = InfoTab,
    Project = InfoTab,
    Comments = InfoTab,
    Page,
    Combinator
  }
}
namespace Zendelix.Services 
{
  public enum SongsListMode 
  {
    Top = 0,
    Hot,
    Week,
    Month,
    Recent,
    MostDownloadedSongs,
    RecentlyRatedSongs,
    Favourites,
    New = Recent
  }
}
namespace Zendelix.Services
{
  /// <summary>
  /// GetString returns defaultValue when the key has not been stored.
  /// </summary>
  public interface ISettingsManager
  {
    void SetString(string key, string value);
    string GetString(string key, string defaultValue = null);

    void SetObject(string key, object value);
    T GetObject<T>(string key);
	}
}
namespace Zendelix.Services
{
  public interface IReactivateable 
  {
    void OnReactivated();
  }
}
namespace Zendelix.Services
{
  public enum InstrumentGroup
  {
    Default = 0,
		AcousticGuitar,
    Violine,
    Sax,
    Flute,
    ElectricGuitar,
    Bass,
    Piano
  }
}

namespace Zendelix.Services
{
  public interface INetworkService
  {
    bool IsNetworkConnected { get; }
    bool IsInternetAvailable { get; }
  }
}
namespace Zendelix.Services
{
  public enum TrackPreviewMode 
  {
    Realtime = 0,
    Midi,
    None,
    NotePlayer,
    OneShotPreview,
    PlayPause
  }
}
namespace Zendelix.Services
{
  public enum ClefType 
  {
    Treble = 1,
    Bass = 2,
    TrebleAndBass = 3
  }
}
namespace Zendelix.Services
{
  public enum RelatedChordsMode 
  {
    Off = 0,
    PrimaryRelated,
    PrimaryChordType
  }
}
namespace Zendelix.Services
{
  public interface ILocalization
  {
    /// <summary>
    /// Gets a translated string based on its key.
    /// </summary>
    /// <returns>The translated string.</returns>
    string GetString(string key);

    /// <summary>
    /// Gets the default language.
    /// </summary>
    /// <value>The default language.</value>
    string DefaultLanguage { get; }

    /// <summary>
    /// Changes the language.
    /// </summary>
    /// <param name="lang">Language code, for example: ru, en, de etc.</param>
    void ChangeLanguage(string lang);
  }
}
namespace Zendelix.Services
{
  public enum ChordsMode 
  {
    None = 0,
    Guitar = 1,
    Piano = 2,
    Off = None,
    GuitarChords = Guitar,
    PianoChords = Piano
  }
}
namespace Zendelix.Services
{
  /// <summary>
  /// Common to Thirteenth are single bits; the combined entries join them, e.g. SeventhSus24 is 2 +
  /// 4 + 8 = 14.
  /// </summary>
  [Flags]
  public enum ChordsTypes
  {
    Common = 1 << 0,
    Seventh = 1 << 1,
    Sus2 = 1 << 2,
    Sus4 = 1 << 3,
    Ninth = 1 << 4,
    Eleventh = 1 << 5,
    Thirteenth =  1 << 6,
    Sus24 = Sus2 | Sus4,
    SeventhSus2 = Seventh | Sus2,
    SeventhSus4 = Seventh | Sus4,
    SeventhSus24 = Seventh | Sus2 | Sus4,
    Main = Common,
    D7 = Seventh
  }
}
namespace Zendelix.Services 
{
	public enum ChordEditorScheme 
	{
		Color = 1,
		Green = 2,
		ByRoot = 3
	}
}
namespace Zendelix.Services
{
  public enum AdProvider
  {
    MoPub = 0,
    AdMob
  }
}
namespace Zendelix.Services
{
  public interface IFormPresenter
  {
    void ShowForm(Android.Content.Intent intent, bool isInCurrentStack, Android.Content.Context context = null);
    void ShowFormForResult(Android.Content.Intent intent, int resultCode, Android.Content.Context context = null);
    void ShowPopup(Android.Support.V4.App.DialogFragment fragment, string container = null, Android.Content.Context context = null);

    /// <summary>
    /// The delay is in milliseconds, 300 unless given.
    /// </summary>
    System.Threading.Tasks.Task WithProgress(Func<System.Threading.Tasks.Task> t, Android.Content.Context context = null, int delay = 300);

    void ShowToast(string stringId, int duration, Android.Content.Context context = null);

    /// <summary>
    /// A selectedIndex of -1 leaves every option unselected.
    /// </summary>
    void ShowSingleChoiceDialog(string[] options, EventHandler<DialogClickEventArgs> selectedHandler, Android.Content.Context context = null, string title = null, int selectedIndex = -1);
    /// <summary>
    /// The callback receives which of the buttons was tapped.
    /// </summary>
    void ShowYesNoDialog(string title, string question, string buttonCancel, string secondButton, string thirdButton, Action<int> buttonTapped, Android.Content.Context context = null);
  }
}
namespace Zendelix.Services
{

  public enum Form
  {
    Song = 1,
    Track = 2,
    User = 3,
    Login = 4
  }
}
namespace Zendelix.Services
{
  public interface IAdProvider
  {
    /// <summary>
    /// Returns false when no ad was shown, so the caller can go on without one.
    /// </summary>
    System.Threading.Tasks.Task<bool> TryShow(Android.Content.Context controller);
    System.Threading.Tasks.Task<bool> TryShowInMenu(Android.Content.Context controller);

    /// <summary>
    /// It starts preloading an ad so it will be ready when the user will need it. 
    /// </summary>
    void Preload(Android.Content.Context context);
  }
}
namespace Zendelix.Services
{
  public enum AuthMode
  {
    Facebook = 1
  }
}
