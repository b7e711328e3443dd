/*
 * Request body that submits a score with its source; it is preserved from linker stripping.
 */
using Android.Runtime;

namespace Zendelix.Dto.Requests
{
    [Preserve(AllMembers = true)]
    public class UserScoreRQ
    {
        public int Score { get; set; }
        public string Source { get; set; }
    }
}
