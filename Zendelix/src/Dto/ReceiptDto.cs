/*
 * Data object for a purchase receipt; expiration and status are nullable, so absent values stay
 * null.
 */
using System;

namespace Zendelix.Dto
{
    public class ReceiptDto
    {
        public DateTime? ProExpiration { get; set; }
        public int? Status { get; set; }
        public string Token { get; set; }
        public string ProductId { get; set; }
    }
}
