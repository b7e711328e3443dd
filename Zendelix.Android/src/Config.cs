/*
 * Holds compile-time constants for the server address and two passwords.
 */
namespace Zendelix
{
	internal static class Config
	{
        internal const string ServerUrl = "https://www.musicapp.example";

        internal const string SystemPassword    = "";
        internal const string PaymentPassword    = "<PAYMENT_PASSWORD>";
    }
}
