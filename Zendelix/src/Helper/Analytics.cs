/*
 * Static entry point for analytics. Registered tracker handlers receive screen views, events,
 * exceptions and user properties. Content views, cart, login, checkout, purchase, share, custom
 * and game events also go to the Answers kit. Screen and action names pass through SanitizeName
 * before they reach the handlers. Each public method catches and logs exceptions instead of
 * passing them to the caller. Handlers run in the order AddHandler added them, and a handler that
 * throws ends the loop, so the handlers after it miss that call.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Text.RegularExpressions;
using ServiceStack;
using Zendelix.Engine.Services;
using Zendelix.Services;

namespace Zendelix.Helper
{
    public static class Analytics
    {   
        /// <summary>
        /// There is no way here to remove a handler, and registering the same one twice makes it
        /// receive every call twice.
        /// </summary>
        public static void AddHandler(AbstractTrackerHandler abstractTrackerHandler)
        {
            _handlers.Add(abstractTrackerHandler);
        }

        static List<AbstractTrackerHandler> _handlers =
            new List<AbstractTrackerHandler>();

        private static readonly Regex cleanUp1 = new Regex(@"^md5[^_]*_", RegexOptions.IgnoreCase);
        private static readonly Regex cleanUp2 = new Regex(@"@.*$", RegexOptions.IgnoreCase);

        private static string SanitizeName(object name)
        {
            if (name == null) return null;
            
            // A non-string input is reduced to the full name of its type before normalizing.
            var str = (name is string ? (string) name : name.GetType().FullName);

            str = str.ToLowerInvariant()
                .Replace('.', '_')
                .Replace(' ', '_')
                .Replace(':', '_');
            
            // For example, "md5abc123.mainactivity@4f2" becomes "mainactivity". The leading
            // "md5..." segment up to the first dot, an underscore by now, is removed, then
            // everything from "@" onward is removed.
            str = cleanUp1.Replace(str, "");
            str = cleanUp2.Replace(str, "");

            return str;
        }

        internal static void Init(string trackerId)
        {
        }

        /// <summary>
        /// Unlike in TrackView and TrackEvent, the name is passed to the handlers without
        /// sanitizing; each handler turns it into an "error" event with that name as the screen.
        /// </summary>
        public static void TrackException(string name, Exception exception, bool isFatal = true, Dictionary<string, object> properties = null)
        {
            try
            {
                Logger.Error(name + ", " + exception);               
                _handlers.ForEach(t => t.TrackException(name, exception, isFatal, properties));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public static void TrackView(string view)
        {
            try
            {
                // For example, "Main Screen" becomes "main_screen" before any handler sees it.
                view = SanitizeName(view);
                _handlers.ForEach(t => t.TrackScreen(view));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// This extension form stores an int under "number" and a string under "string"; an absent
        /// value adds no entry. For example, TrackEvent(this, "Tap", 3) sends {"number": 3}.
        /// </summary>
        public static void TrackEvent(this object screen, string action, int? number = null, string customString = null)
        {
            var d = new Dictionary<string, object>();
            if (number != null) d["number"] = number;
            if (customString != null) d["string"] = customString;
            TrackEvent(screen, action, d);
        }

        public static void TrackEvent(object screen, string action, Dictionary<string, object> properties)
        {
            try
            {
                // A null screen becomes "unknown" after sanitizing; otherwise ToString decides the
                // name, which for most objects is the full type name.
                var view = (screen ?? "Unknown").ToString();

                view = SanitizeName(view);
                action = SanitizeName(action);
                // These casts act as type checks. A "number" entry that is not a boxed int, or a
                // "string" entry that is not a string, throws; the catch logs it and no handler
                // gets the event. A null properties dictionary also ends in the catch.
                if (properties.ContainsKey("number")) { var l = (int)properties["number"]; }
                if (properties.ContainsKey("string")) { var l = (string)properties["string"]; }

                _handlers.ForEach(t => t.TrackEvent(view, action, properties));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public static void SetUserProperties(Dictionary<string, string> properties)
        {
            try
            {
                _handlers.ForEach(t => t.SetUserProperties(properties));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public static void ContentView(string name, string type, string id)
        {
            try
            {
                AnswersKit.Answers.Instance.LogContentView(name, type, id);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public static void AddToCart(object screen, Product product)
        {
            try
            {
                // The product id becomes part of the action, so after sanitizing, an id
                // "Gold.Pack" gives "purchase_started_gold_pack".
                TrackEvent(screen, "purchase.started." + product.Id);
                AnswersKit.Answers.Instance.LogAddToCart(product.Price, product.CurrencyCode, product.Name, "purchase", product.Id);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public static void Login(object screen, string method, bool success)
        {
            try
            {
                // Only successful logins reach the handlers, as "login_completed"; Answers
                // receives both outcomes.
                if (success) TrackEvent(screen, "Login Completed");
                AnswersKit.Answers.Instance.LogLogin(method, success);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public static void StartCheckout(object screen, Product product)
        {
            try
            {
                // Reports to Answers only, with a quantity of 1 and the product's id and name as
                // attributes; the registered handlers receive nothing from this method.
                var attributes = new Dictionary<string, object>
                {
                    {"id", product.Id},
                    {"name", product.Name}
                };

                AnswersKit.Answers.Instance.LogStartCheckout(product.Price, product.CurrencyCode, 1, attributes);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public static void Purchase(object screen, Product product, bool isSucceeded)
        {
            try
            {
                // Success and cancel give separate actions per product, such as
                // "purchase_success_<id>" or "purchase_canceled_<id>" after sanitizing.
                if (isSucceeded)
                    TrackEvent(screen, "purchase.success." + product.Id);
                else
                    TrackEvent(screen, "purchase.canceled." + product.Id);

                AnswersKit.Answers.Instance.LogPurchase(product.Price, product.CurrencyCode, isSucceeded, product.Name, "purchase", product.Id);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        
        public static void Share(object screen)
        {
            try
            {
                // Handlers receive the sanitized action "share".
                TrackEvent(screen, "Share");
                AnswersKit.Answers.Instance.LogShare(screen.GetType().FullName, "Application", "", "");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public static void CustomEvent(object screen, string name, Dictionary<string, object> parameters, bool sendAnalytics = true)
        {
            try
            {
                // With sendAnalytics false, only Answers gets the event. Otherwise the handlers
                // also get the name, but without the parameters.
                if (sendAnalytics)
                    TrackEvent(screen, name);
                AnswersKit.Answers.Instance.LogCustom(name, parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Game start and end go only to Answers, not to the handlers' StartGame and EndGame.
        /// </summary>
        public static void StartGame(string name, Dictionary<string, object> parameters)
        {
            try
            {
                AnswersKit.Answers.Instance.LogLevelStart(name, parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public static void EndGame(string name, double score, bool isCompleted, Dictionary<string, object> parameters)
        {
            try
            {
                AnswersKit.Answers.Instance.LogLevelEnd(name, score, isCompleted, parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
