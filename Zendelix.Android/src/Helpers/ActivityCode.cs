namespace Zendelix
{
    /// <summary>
    /// Request codes of the screens that the styles mixer opens for a result.
    /// </summary>
    public enum ActivityCode
    {
        SelectTrack = 12,
        InstrumentSelected = 9006
    }
}
