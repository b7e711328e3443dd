/*
 * Declares one member, OpenEditor, for items that can open an editor.
 */
namespace Zendelix.Interfaces
{
    public interface IAddSupportable
    {
        void OpenEditor();
    }
}
