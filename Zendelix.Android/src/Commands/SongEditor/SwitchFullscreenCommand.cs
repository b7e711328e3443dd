using static Zendelix.Views.CEditorContainer;
using System;
using System.Threading.Tasks;

namespace Zendelix.Commands.SongEditor
{
	internal class SwitchFullscreenCommand : BaseUICommand
	{
		private EditorTappedEventArgs _args;
		private const int MaxToasts = 5;

		internal SwitchFullscreenCommand(EditorTappedEventArgs e)
		{
			_args = e;
		}

		/// <summary>
		/// Kept as a string setting and capped at MaxToasts when saved, so the stored count never
		/// goes above 5.
		/// </summary>
		internal int ToastCounter
		{
			get
			{
				var s = SettingsManager.GetString("SwitchFullscreenCommand.Toast", "0");
				return int.Parse(s);
			}
			set
			{
				SettingsManager.SetString("SwitchFullscreenCommand.Toast", Math.Min(value, MaxToasts).ToString());
			}
		}

		public override Task Execute()
		{
			((Activities.SongEditorActivity)Context).SwitchFullscreen(_args);

			// The postfix increment compares the old value, so the hint shows on the first five
			// fullscreen entries; leaving fullscreen does not count. After that the stored value
			// stays at 5.
			if (_args.IsFullScreen && ToastCounter++ < MaxToasts)
			{
				Workspace.FormPresenter.ShowToast("double_tap_to_exit", 1000, Context);
			}
			return Task.FromResult(0);
		}
	}
}
