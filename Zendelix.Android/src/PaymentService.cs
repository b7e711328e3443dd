/*
 * In-app purchase backend built on the InAppBilling plugin. GetAvailableProducts and Buy each
 * connect to the store and disconnect in a finally block, so a connection lasts only one call.
 * Listing maps three fixed product ids to Product objects sorted by price text. Buying purchases a
 * product, or falls back to an existing purchase of it, then consumes it with the store and
 * reports it through the base class's ConsumePurchase.
 */
using System;
using System.Threading.Tasks;
using Zendelix.Services;
using Zendelix.Engine;
using Zendelix.Engine.Services;
using Zendelix.Helper;
using Android.App;
using Android.Content;
using System.Collections.Generic;
using Plugin.InAppBilling;
using System.Linq;
using System.Text.RegularExpressions;
using Plugin.InAppBilling.Abstractions;

namespace Zendelix
{
    class PaymentService : AbstractPaymentService
    {
		private const string PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        private TaskCompletionSource<IList<Product>> _listCompletion = new TaskCompletionSource<IList<Product>>();

        /// <summary>
        /// Removes every parenthesised part of a store title, so "Pro (My App)" becomes "Pro " with
        /// the space kept.
        /// </summary>
        private Regex filterName = new Regex(@"\([^)]*\)");

        public PaymentService(ServiceClient serviceClient, Workspace workspace, ILocalization localization)
            : base(serviceClient, workspace, localization)
        {

        }

        public async override Task<IList<Product>> GetAvailableProducts()
        {
            try
            {
				var connected = await CrossInAppBilling.Current.ConnectAsync(ItemType.InAppPurchase);
                if (!connected)
                {
                    // Thrown inside the try, so the finally still disconnects before the exception
                    // reaches the caller.
                    throw new CantConnectException();
                }

                var result = new List<Product>();

				var productInfos = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.InAppPurchase, new[]
				   {
						"com.zendelix.android.nonrenewingsubscription.duration6months",
						"com.zendelix.android.nonrenewingsubscription.duration1year",
						"com.zendelix.android.nonrenewingsubscription.durationlifetime"
				    });

				foreach (var productInfo in productInfos)
				{
					// Store prices arrive in micros, so 4990000 micros become 4.99m; the Name has
					// parenthesised parts stripped.
					var product = new Product
					{
						Id = productInfo.ProductId,
                        Name = filterName.Replace(productInfo.Name, ""),
                        Description = productInfo.Description,
						Price = (decimal)productInfo.MicrosPrice / 1000000m,
						CurrencyCode = productInfo.CurrencyCode,
						FormattedPrice = productInfo.LocalizedPrice
					};

					result.Add(product);
				}

                // Sorting by text length first puts "$9.99" before "$19.99", which plain string
                // order would reverse; prices of equal length then sort by character.
                return result
                    .OrderBy(t => t.FormattedPrice.Length)
                    .ThenBy(t => t.FormattedPrice)
                    .ToList();
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }

        public override void HandleActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
			InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
        }

        private async Task<Product> Consume(Product product, InAppBillingPurchase purchase)
        {
            // A null token means the store did not consume the purchase. It is then reported as
            // failed, and null is returned without calling ConsumePurchase.
            var token = await CrossInAppBilling.Current.ConsumePurchaseAsync(product.Id, purchase.PurchaseToken);
            if (token == null)
            {
                Analytics.TrackEvent(this, "purchase.cantconsume." + product.Id);
                Analytics.Purchase(this, product, false);
                return null;
            }

            // The backend result goes only to analytics; the product is returned whether or not
            // ConsumePurchase reports success.
            var consumed = await ConsumePurchase(product.Id, purchase.PurchaseToken, purchase.Payload, "YOUR_PAYMENT_SECRET");

            Analytics.Purchase(this, product, consumed);
            return product;
        }

        public async override Task<Product> Buy(Product product)
        {
            var productId = product.Id;
            Analytics.StartCheckout(this, product);
            try
            {
                try
                {
                    var connected = await CrossInAppBilling.Current.ConnectAsync(ItemType.InAppPurchase);
                    if (!connected)
                    {
                        throw new CantConnectException();
                    }

                    var result = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.InAppPurchase, "apppayload");

                    // A null result triggers a search of existing purchases for this product id,
                    // and the first match is consumed as the purchase. No match counts as a failed
                    // purchase and returns null.
                    if (result == null)
                    {
                        var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);
                        foreach (var purchase in purchases)
                        {
                            if (purchase.ProductId != productId)
                            {
                                continue;
                            }

                            return await Consume(product, purchase);
                        }

                        Analytics.Purchase(this, product, false);
                        return null;
                    }

		            return await Consume(product, result);
                }
                catch (CantConnectException)
                {
                    // Only connection failures get this extra event. They, and every other
                    // exception, still propagate after the finally disconnects.
                    Analytics.TrackEvent(this, "purchase.cantconnect." + productId);
                    throw;
                }
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }
    }
}
