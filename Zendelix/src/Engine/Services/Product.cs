using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Zendelix.Engine.Services
{
	public class Product
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public decimal Price { get; set; }
		/// <summary>
		/// Price string formatted using the current locale.
		/// </summary>
		public string FormattedPrice { get; set; }
		public bool IsPurchased { get; set; }
		public string ReceiptId { get; set; }
		public string Token { get; set; }
		/// <summary>
		/// The ISO 4217 currency code for price. For example, if price is specified in British pounds sterling, priceCurrencyCode is "GBP". <br/>
		/// If you are not using the Billing Library in your Android app, this code is not included in the JSON data.
		/// </summary>
		public string CurrencyCode { get; set; }
		public DateTime Expiration { get; set; }
		public DateTime? TransactionDate { get; set; }
		public bool AutoRenewing { get; set; }
		public object Tag { get; set; }

		/// <summary>
		/// Calculates the discounted price.
		/// </summary>
		/// <value>The discounted price.</value>
		public string DiscountedFormattedPrice
		{
			// A price at or below 0.0001 is returned unchanged, with no markup applied.
			get
			{
				if (Price <= 0.0001m)
					return FormattedPrice;

				// The pre-discount price shown is 1.5 times the price, rounded up to a whole unit,
				// minus 0.01. For example, 3.99 becomes 6.985, then 7, then 6.99.
				var discountPrice = (Math.Ceiling((double)Price * 1.5) - 0.01).ToString("0.00", CultureInfo.CurrentCulture);
				// Every run of digits, spaces, dots and commas in the formatted price is replaced
				// by the new figure, so the currency symbol is kept. A price with several such
				// runs gets the figure several times.
				return new Regex(@"[\d\s\.\,]+").Replace(FormattedPrice, discountPrice);
			}
		}
	}
}
