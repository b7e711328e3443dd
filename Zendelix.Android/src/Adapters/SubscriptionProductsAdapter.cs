/*
 * Shows subscription products as list rows with name, description and formatted price. GetView
 * reuses convertView when given, caches its three text views in a wrapper stored in the view's
 * Tag, and adds each new wrapper to WrapperList.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Engine.Services;
using Zendelix.Extensions;

namespace Zendelix.Adapters
{
    class SubscriptionProductsAdapterWrapper : Java.Lang.Object
    {
        public TextView Title { get; set; }
        public TextView Description { get; set; }
        public TextView Price { get; set; }

        /// <summary>
        /// When disposing, each text view wrapper is disposed and its reference cleared before base
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                Title.Dispose();
                Title = null;

                Description.Dispose();
                Description = null;

                Price.Dispose();
                Price = null;
            }

            base.Dispose(disposing);
        }
    }

    public class SubscriptionProductsAdapter : BaseAdapterEx<Product>
    {
        public SubscriptionProductsAdapter(Activity context) : base(context)
        {

        }

        public SubscriptionProductsAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A negative position yields no view.
            if (position < 0) return null;
            View view = convertView ?? Context.LayoutInflater.Inflate(Resource.Layout.subscriptionproduct, parent, false);
            if (view == null) return null;
            SubscriptionProductsAdapterWrapper wrapper = view.Tag as SubscriptionProductsAdapterWrapper;
            // A wrapper is built only the first time an inflated view is seen, so FindViewById
            // runs once per view.
            if (wrapper == null)
            {
                wrapper = new SubscriptionProductsAdapterWrapper
                {
                    Title = view.FindViewById<TextView>(Resource.Id.productTitle),
                    Description = view.FindViewById<TextView>(Resource.Id.productDescription),
                    Price = view.FindViewById<TextView>(Resource.Id.productPrice)
                };
                view.Tag = wrapper;
                WrapperList.Add(wrapper);
            }

            var product = this[position];
            // All three texts are overwritten on every call, so a recycled row never shows the
            // previous product's values.
            wrapper.Title.Text =  product.Name;
            wrapper.Description.Text = product.Description;
            wrapper.Price.Text = product.FormattedPrice;
            return view;
        }
    }
}
