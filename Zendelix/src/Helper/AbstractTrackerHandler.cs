/*
 * Base class for analytics back ends. Every method is a virtual default. Share, checkout start,
 * purchase, screen view and error each build an action name and a property dictionary and pass
 * them to TrackEvent, which does nothing here. A subclass that overrides only TrackEvent therefore
 * receives all of those calls. StartGame, EndGame and SetUserProperties stay no-ops unless they
 * are overridden too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zendelix.Engine.Services;

namespace Zendelix.Helper
{
    public abstract class AbstractTrackerHandler
    {
        public virtual void TrackEvent(string screen, string action, Dictionary<string,object> properties)
        {

        }

        public virtual void Share(string screen)
        {
            TrackEvent(screen, "share", new Dictionary<string,object>());
        }

        /// <summary>
        /// Price is cast to double so that back ends which accept only double, long, int, string
        /// and bool values keep it.
        /// </summary>
        public virtual void StartCheckout(string screen, Product product)
        {
            TrackEvent(screen, "purchase_started", new Dictionary<string,object>
            {
                { "id", product?.Id },
                { "price", (double)product?.Price },
                { "currency", product?.CurrencyCode },
                { "receipt", product?.ReceiptId }
            });
        }

        public virtual void Purchase(string screen, Product product)
        {
            TrackEvent(screen, "purchase_success", new Dictionary<string, object>
            {
                { "id", product?.Id },
                { "price", (double)product?.Price },
                { "currency", product?.CurrencyCode },
                { "receipt", product?.ReceiptId },
                { "token", product?.Token },
            });
        }

        public virtual void StartGame(string name)
        {
        }

        public virtual void EndGame(string name, double score, bool isCompleted)
        {
        }

        public virtual void SetUserProperties(Dictionary<string, string> properties)
        {
           
        }

        /// <summary>
        /// Splits the exception into its message, stack trace and full type name; a null exception
        /// gives null for all three.
        /// </summary>
        public virtual void TrackException(string name, Exception exception, bool isFatal, Dictionary<string,object> properties)
        {
            TrackException(name, exception?.Message, exception?.StackTrace, exception?.GetType()?.FullName, isFatal, properties);
        }

        public virtual void TrackException(string name, string exceptionMessage, string stackTrace, string exceptionType, bool isFatal, Dictionary<String, object> properties)
        {
            // isFatal is sent as 1 or 0 rather than as a bool.
            var props = new Dictionary<string, object>
            {
                {"exception", exceptionMessage },
                {"stack", stackTrace },
                {"type", exceptionType },
                {"isFatal", isFatal ? 1 : 0 }
            };
            // Caller properties come first in the merge. A caller key named exception, stack, type
            // or isFatal makes ToDictionary throw on the duplicate key.
            if (properties != null)
                props = properties.Concat(props)
                               .ToDictionary(p => p.Key, p => p.Value);
            TrackEvent(name, "error", props);
        }

        public virtual void TrackScreen(string screen)
        {
            TrackEvent(screen, "screen_view", new Dictionary<string, object>());
        }

        /// <summary>
        /// Keeps the first maxLength characters, so "abcdef" with 3 gives "abc". Null and empty
        /// strings come back unchanged, and a negative maxLength makes Substring throw for any
        /// non-empty value.
        /// </summary>
        protected static string Truncate(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength);
            }
            return value;
        }
    }
}
