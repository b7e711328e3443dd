/*
 * Data object holding an app name, a coupon string and an optional assignment time.
 */
using System;
using Android.Runtime;

namespace Zendelix.Dto
{
    [Preserve(AllMembers = true)]  
    public class CouponDto
    {
        public string App { get; set; }

        public string Coupon { get; set; }

        public DateTime? AssignedAt { get; set; }
    }
}
