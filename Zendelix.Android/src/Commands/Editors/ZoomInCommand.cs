/*
 * Raises the zoom of the primary or secondary editor by 0.1 (for example 1.0 becomes 1.1), with no
 * bound applied here. Each instance drops its editor after one run.
 */
using System.Threading.Tasks;

namespace Zendelix.Commands.Editors
{
	public class ZoomInCommand : BaseUICommand
	{
		private IZoomable _editor;
		private bool _isPrimary;

		public ZoomInCommand(IZoomable editor, bool isPrimary = true)
		{
			_editor = editor;
			_isPrimary = isPrimary;
		}
		  
		public override Task Execute()
		{
			var zoomLevel = _editor.GetEditorZoom(_isPrimary);

			_editor.SetEditorZoom(zoomLevel + 0.1f, _isPrimary);

			_editor = null;
			return Task.FromResult(0);
		}
	}
}
