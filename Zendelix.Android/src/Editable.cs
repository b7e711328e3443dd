/*
 * Declares two flag interfaces: one toggles editing, the other saving.
 */
namespace Zendelix
{
    public interface IEditable
    {
        bool EditEnabled {get; set;}
    }
    
    public interface ISavable
    {
        bool CanSave { get; set; }
    }
}
