namespace FendaDex.PrivacyPolicy
{
	public enum UserConsentState
	{
		/// <summary>
		/// NotAnswered is value 0, the default for any unset consent field.
		/// </summary>
		NotAnswered, // User has never answered the consent prompt
		Declined,
		Accepted
	}
}
