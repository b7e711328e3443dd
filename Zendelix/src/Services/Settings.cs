/*
 * Holds app preferences and stores them as one object under the "settings" key through
 * ISettingsManager. Locale, Notation, ScaleDegreeNotation and ReverbLevel raise
 * GlobalChangesApplied when their value changes, and the first three also pass the new value to
 * the localization, NoteService or ScaleService. The full constructor applies defaults. Load
 * copies a stored instance property by property, or a fresh default one on first run or in test
 * mode.
 */
using System;

namespace Zendelix.Services
{
	public class Settings
	{
		public ChordEditorScheme ChordEditorScheme { get; set; }

		public int MetronomeLevel { get; set; }

		public bool MetronomeCountIn { get; set; }

		public bool MetronomeCountInSound { get; set; }

		public int MetronomeBell { get; set; }

		public int MetronomeTick { get; set; }

		public int SampleRate { get; set; }

		public int BufferSize { get; set; }

		int _reverbLevel;

		public int ReverbLevel {
			get { return _reverbLevel; }
			set {
				if (_reverbLevel != value) {
					_reverbLevel = value;
					OnGlobalChangesApplied (EventArgs.Empty);
				}
			}
		}

		string _locale;

		public string Locale {
			get { return _locale; }
			set {
				if (_locale != value) {
					_locale = value;
                    if (_localization != null) {
                        _localization.ChangeLanguage(_locale);
                    }
					OnGlobalChangesApplied (EventArgs.Empty);
				}
			}
		}

		Notation _notation;

		public Notation Notation {
			get { return _notation; }
			set {
				if (_notation != value) {
					_notation = value;
					NoteService.Notation = _notation;
					OnGlobalChangesApplied (EventArgs.Empty);
				}
			}
		}

		ScaleDegreeNotation _scaleDegreeNotation;

		public ScaleDegreeNotation ScaleDegreeNotation {
			get{ return _scaleDegreeNotation; }
			set {
				if (_scaleDegreeNotation != value) {
					_scaleDegreeNotation = value;
					ScaleService.ScaleDegreeNotation = _scaleDegreeNotation;
					OnGlobalChangesApplied (EventArgs.Empty);
				}
			}
		}

		AccidentalType _type;

		/// <summary>
		/// Unlike the notation and locale setters, this raises no change notification.
		/// </summary>
		public AccidentalType PreferableAccidental {
			get{ return _type; }
			set {
				_type = value;
			}
		}

		public bool StayAwake { get; set; }

		/// <summary>
		/// Set to true only by Load, when nothing is stored or the instance is test-driven.
		/// </summary>
		public bool IsFirstRun { get; private set; }

		public ChordsMode ChordsMode { get; set; }

		public RelatedChordsMode RelatedChordsMode { get; set; }

		public AdProvider AdProvider { get; set; }

		public TrackPreviewMode TrackPreviewMode { get; set; }

		public Settings ()
		{
            
		}

        /// <summary>
        /// Default instance with no manager, which Load uses as its fallback source.
        /// </summary>
        public Settings(ILocalization localization) : this(null, localization, false, TrackPreviewMode.Midi)
        {
            
        }

        public Settings (ISettingsManager manager, ILocalization localization, bool isTestDriven, TrackPreviewMode defaultTrackMode = TrackPreviewMode.Midi)
		{
			_manager = manager;
			_localization = localization;
			_isTestDriven = isTestDriven;
			RelatedChordsMode = RelatedChordsMode.PrimaryChordType;
			TrackPreviewMode = defaultTrackMode;
		    ChordEditorScheme = ChordEditorScheme.Color;
            AdProvider = AdProvider.MoPub;

			// Locale is set before Notation because the default notation derives from it, and
			// localization must not be null here. These property setters fire GlobalChangesApplied
			// before any outside handler can be attached.
			Locale = localization.DefaultLanguage;
			ReverbLevel = 50;
			Notation = NoteService.GetDefaultNotation (Locale);
			PreferableAccidental = AccidentalType.Sharp;
			MetronomeCountIn = true;
			MetronomeCountInSound = true;
			MetronomeLevel = 100;
			MetronomeBell = 34;
			MetronomeTick = 33;
		}

		public void Save ()
		{
			_manager.SetObject ("settings", this);
		}

		public void Load ()
		{
            Settings settings = _manager.GetObject<Settings>("settings");
            // In test mode, stored settings are ignored and defaults are used.
            if (settings == null || _isTestDriven)
            {
                settings = new Settings(_localization);
                IsFirstRun = true;
            }
			RelatedChordsMode = settings.RelatedChordsMode;
			TrackPreviewMode = settings.TrackPreviewMode;
			// A stored None preview mode is replaced by Midi.
			if (TrackPreviewMode == TrackPreviewMode.None) {
				TrackPreviewMode = TrackPreviewMode.Midi;
			}
			ChordsMode = settings.ChordsMode;
			AdProvider = settings.AdProvider;

            // Assigning through the properties makes each changed value fire GlobalChangesApplied
            // and update the matching service.
            Locale = settings.Locale;
            Notation = settings.Notation;
			ScaleDegreeNotation = settings.ScaleDegreeNotation;
			ReverbLevel = settings.ReverbLevel;
			StayAwake = settings.StayAwake;
			PreferableAccidental = settings.PreferableAccidental;
			ChordEditorScheme = settings.ChordEditorScheme;

			SampleRate = settings.SampleRate;
			BufferSize = settings.BufferSize;

			MetronomeLevel = settings.MetronomeLevel;
			MetronomeCountIn = settings.MetronomeCountIn;
			MetronomeCountInSound = settings.MetronomeCountInSound;
			MetronomeBell = settings.MetronomeBell;
			MetronomeTick = settings.MetronomeTick;
		}

		public string[] GetSupportedLanguages ()
		{
			return new[] { "en", "fr", "de", "es", "ru", "ko", "ja" };
		}

		protected virtual void OnGlobalChangesApplied (EventArgs e)
		{
			var handler = GlobalChangesApplied;
			if (handler != null) {
				handler (this, e);
			}
		}

		/// <summary>
		/// A plain delegate field rather than an event, so outside code can assign or clear it as
		/// well as subscribe.
		/// </summary>
		public EventHandler<EventArgs> GlobalChangesApplied;
		private ISettingsManager _manager;
        private ILocalization _localization;
		private bool _isTestDriven;
	}
}
