/*
 * Recorder contract whose start call takes a callback that receives pitch, note and cents.
 */
namespace Zendelix.Services
{
	public delegate void PitchDetectedCallback(float pitch, int note, float cents);

    public interface IRecordable
    {
        void StartRecorder(PitchDetectedCallback callback);

        void StopRecorder();
    }
}
