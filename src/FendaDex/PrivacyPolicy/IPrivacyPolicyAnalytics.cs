/*
 * Logs consent changes as a before-and-after UserConsentState pair, and logs when policy or terms
 * pages are opened.
 */
namespace FendaDex.PrivacyPolicy
{
    internal interface IPrivacyPolicyAnalytics
    {
        void LogPrivacyConsentChanged(UserConsentState previousConsent, UserConsentState newConsent);
        void LogTermsOfServiceOpened();
        void LogPrivacyPolicyOpened();
    }
}
