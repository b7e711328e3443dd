/*
 * Base class for in-app purchase handling: a platform subclass implements Buy and
 * GetAvailableProducts and may override the empty lifecycle hooks, while the shared helpers turn a
 * completed purchase into a server-side payment. ConsumePurchase derives the subscription length
 * from the product id, registers the payment through _serviceClient, and copies the server's
 * expiration date onto _workspace.Profile, which persists it. BuyDays follows the same
 * register-then-extend path for a day count instead of a product.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Zendelix.Helper;
using Zendelix.Services;
using Zendelix.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zendelix.Engine.Services;

namespace Zendelix.Engine
{
	public abstract class AbstractPaymentService
	{
		protected Workspace _workspace;
		protected ILocalization _localization;
		protected ServiceClient _serviceClient;

		public const string OneMonthSubscription = "com.zendelix.android.nonrenewingsubscription.duration1month";
		public const string SixMonthsSubscription = "com.zendelix.android.nonrenewingsubscription.duration6months";
		public const string OneYearSubscription = "com.zendelix.android.nonrenewingsubscription.duration1year";
		public const string LifetimeSubscription = "com.zendelix.android.nonrenewingsubscription.durationlifetime";
			

		public AbstractPaymentService(ServiceClient serviceClient, Workspace workspace, ILocalization localization)
		{
			_workspace = workspace;
			_localization = localization;
			_serviceClient = serviceClient;
		}

		public abstract Task<Product> Buy(Product product);
		public abstract Task<IList<Product>> GetAvailableProducts();

		/// <summary>
		/// Empty hooks; subclasses override only the ones their billing flow needs.
		/// </summary>
		public virtual void HandleActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		public virtual void Init(Context context)
		{
		}

		public virtual void Detach()
		{
		}

		public virtual void Reset()
		{
		}

		/// <summary>
		/// Callers on a subclass that does not override this get NotImplementedException.
		/// </summary>
		public virtual Task RestorePreviousPurchases()
		{
			throw new NotImplementedException();
		}

		protected async Task<bool> ConsumePurchase(string id, string orderId, string purchaseSignature, string paymentPassword)
		{

			// Both stay null when the id matches no pattern below, and the payment is still
			// registered without a duration.
			int? months = null;
			bool? lifetime = null;

			// A match needs the substring at an index above 0, which holds for the product ids
			// above since they begin with the package prefix; lifetime is tested first. For
			// example "...duration6months" skips the first two branches and sets months to 6.
			if (id.IndexOf("durationlifetime") > 0)
			{
				//lifetime subscription
				lifetime = true;
			}
			else if (id.IndexOf("duration1year") > 0 || id.IndexOf(".1y") > 0)
			{
				//365 days subscription
				months = 12;
			}
			else if (id.IndexOf("duration6months") > 0 || id.IndexOf(".6m") > 0)
			{
				months = 6;
			}
			else if (id.IndexOf("duration1month") > 0 || id.IndexOf(".1m") > 0)
			{
				months = 1;
			}

			try
			{
				this.TrackEvent("purchase.success." + id);
				ReceiptDto receipt = await _serviceClient.RegisterPayment(paymentPassword, id, months, purchaseSignature, orderId, purchaseSignature, null, lifetime);
				if (receipt != null)
				{
					_workspace.Profile.ExtendExpiration(receipt.ProExpiration.Value);

					return true;
				}
				else
				{
					// Sends a null receipt into the same catch block, so it is logged and reported
					// as false like a server error.
					throw new Exception();
				}
			}
			catch (Exception ex)
			{
				Logger.Error("ConsumePurchase", ex);
				this.TrackEvent("purchase.success.fail." + id);

				// Failures never propagate; the caller gets false and the profile is left
				// unchanged.
				return false;
			}
		}

		/// <summary>
		/// Unlike ConsumePurchase, exceptions from RegisterPayment propagate to the caller, and the
		/// success event is then not tracked.
		/// </summary>
		public async Task BuyDays(string password, int days)
		{
			this.TrackEvent("purchase.started.days" + days);

			ReceiptDto receipt = await _serviceClient.RegisterPayment(password, "days", null, null, null, null, days);
			if (receipt != null)
			{
				_workspace.Profile.ExtendExpiration(receipt.ProExpiration.Value);
			}

			this.TrackEvent("purchase.success.days" + days);
		}
	}
}
