/*
 * Behind a subscription check, toggles the chord overlay between piano chords and none, saves the
 * setting and rebuilds the options menu. From guitar chords it goes straight to piano chords, and
 * whenever chords end up on it also requests fullscreen.
 */
using Zendelix.Commands.Subscription;
using Zendelix.Services;
using System.Threading.Tasks;

namespace Zendelix.Commands.SongEditor
{
	public class SwitchPianoChordsCommand : BaseUICommand
	{
		public SwitchPianoChordsCommand()
		{
		}

		public override async Task Execute()
		{
			await RunCommand(new CheckSubscriptionCommand(()=> {

				Settings.ChordsMode = Settings.ChordsMode == ChordsMode.PianoChords ? ChordsMode.None : ChordsMode.PianoChords;

				Settings.Save();

				((BaseBarActivity)Context).SupportInvalidateOptionsMenu();

				if(Settings.ChordsMode != ChordsMode.None)
				{
					RunCommand(new SwitchFullscreenCommand(new Zendelix.Views.CEditorContainer.EditorTappedEventArgs(true)), false);
				}
			}));
		}
	}
}
