/*
 * Identity localization: keys are returned unchanged, and the language is always "en".
 */
namespace Zendelix.Services
{
	public class DefaultLocalization : ILocalization
	{
		public string GetString (string key)
		{
			return key;
		}

		public void ChangeLanguage (string lang)
		{
            
        }

		public string DefaultLanguage {
			get {
				return "en";
			}
		}
	}
}
