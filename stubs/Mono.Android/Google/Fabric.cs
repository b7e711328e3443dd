// Stand-in for Fabric's Answers analytics kit: events go nowhere.
using System.Collections.Generic;

namespace AnswersKit
{
    public sealed partial class Answers
    {
        public static Answers Instance { get; } = new Answers();

        public void LogContentView(string name, string type, string id) { }
        public void LogAddToCart(decimal price, string currency, string name, string type, string id) { }
        public void LogLogin(string method, bool success) { }
        public void LogStartCheckout(decimal price, string currency, int count, IDictionary<string, object> attributes) { }
        public void LogPurchase(decimal price, string currency, bool success, string name, string type, string id) { }
        public void LogShare(string method, string name, string type, string id) { }
        public void LogCustom(string name, IDictionary<string, object> attributes) { }
        public void LogLevelStart(string name, IDictionary<string, object> attributes) { }
        public void LogLevelEnd(string name, double score, bool success, IDictionary<string, object> attributes) { }
    }
}
