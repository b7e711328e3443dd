namespace Zendelix.Dto
{
    /// <summary>
    /// Reply to a track vote; a null reply means the vote did not go through.
    /// </summary>
    public class VoteStatusDto
    {
    }
}
