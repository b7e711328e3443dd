/*
 * Payment registration request body, kept whole by Preserve against linker stripping.
 */
using Android.Runtime;

namespace Zendelix.Dto.Requests
{
    [Preserve(AllMembers = true)]
    public class RegisterPaymentRQ
    {
        public string FormattedPrice { get; set; }
        public string ProductId { get; set; }
        public string TransactionId { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Months, Days and OneTimePurchase are nullable, so a request can leave any of them unset.
        /// </summary>
        public int? Months { get; set; }
        public int? Days { get; set; }
        public bool? OneTimePurchase { get; set; }
        public string Signature { get; set; }
        public string Source { get; set; }
        public string App { get; set; }
    }
}
