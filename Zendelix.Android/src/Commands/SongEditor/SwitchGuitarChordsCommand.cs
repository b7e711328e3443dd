/*
 * Behind a subscription check, toggles the chord overlay between guitar chords and none, saves the
 * setting and rebuilds the options menu. From piano chords it goes straight to guitar chords, and
 * whenever chords end up on it also requests fullscreen.
 */
using Zendelix.Commands.Subscription;
using Zendelix.Services;
using System.Threading.Tasks;

namespace Zendelix.Commands.SongEditor
{
	public class SwitchGuitarChordsCommand : BaseUICommand
	{
		public SwitchGuitarChordsCommand()
		{
		}

		public override async Task Execute()
		{
			await RunCommand(new CheckSubscriptionCommand(() => {

				Settings.ChordsMode = Settings.ChordsMode == ChordsMode.GuitarChords ? ChordsMode.None : ChordsMode.GuitarChords;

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
