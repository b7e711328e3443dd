/*
 * Exports a song as a MIDI file and opens the system share chooser for it, but only after the
 * subscription check passes; otherwise nothing is written. The resolved MidiService turns the song
 * into MIDI events, which are written to progression.mid in the cache directory and shared through
 * the content provider under that same file name.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using NAudio.Midi;
using Zendelix.Midi;
using Zendelix.Sequencer;
using System.IO;
using System.Threading.Tasks;

namespace Zendelix.Commands.Songs
{
	public class ExportMidiCommand : BaseUICommand
	{
		private Song _song;

		public ExportMidiCommand(Song song)
		{
			_song = song;
		}

		public override async Task Execute()
		{
			Helper.Analytics.TrackEvent(Context, "Export MIDI Start");

			await RunCommand(new Commands.Subscription.CheckSubscriptionCommand(() => {

				var externalFilePath = Context.CacheDir.AbsolutePath + "/progression.mid";

				var midiService = Resolve<MidiService>();
				MidiEventCollection events = midiService.SaveSong(_song);

				// File.Create truncates, so each export overwrites the previous progression.mid.
				using (var file = File.Create(externalFilePath))
				{
					MidiFile.Export(file, events);
				}

				var Subject = _song.Name + " - Zendelix";
				var Body = Localization.GetString("song") + ": " + _song.Name + " created with Zendelix.com";

				var intent = new Intent(Intent.ActionSend);

				intent.PutExtra(Intent.ExtraSubject, Subject);
				intent.PutExtra(Intent.ExtraText, Body);
				intent.SetType("audio/midi");
				intent.PutExtra(Intent.ExtraStream, ContentProvider.GetUri("progression.mid"));

				Context.StartActivity(Intent.CreateChooser(intent, "MIDI"));

				// Logged once the chooser has been started, not when sharing finishes.
				Helper.Analytics.TrackEvent(Context, "Export MIDI End");
			}));
		}
	}
}
