using JetBrains.Annotations;

namespace FendaDex.PrivacyPolicy
{
    /// <summary>
    /// HasConsented has no setter, so consent changes only through SetConsent, and data sending
    /// depends on it being true. IPrivacyPolicyAnalytics has a matching log call for a consent
    /// change and for each of the two Open methods.
    /// </summary>
    public interface IPrivacyPolicy
    {
        /// <summary>
        /// Gets a value indicating whether the user has consented to the Privacy Policy.
        /// Set this value upon acceptance or refusal of the policy (and possibly the automatic user data consent),
        /// by calling the <see cref="SetConsent"/> method.
        /// The SDKs rely on the value of this property and will only start sending private user data if
        /// it is <see langword="true"/>.
        /// </summary>
        bool HasConsented { get; }

        /// <summary>
        /// Sets whether the user has consented to the Privacy Policy.
        /// </summary>
        /// <param name="agree">
        /// By setting the <paramref name="agree"/> parameter to <see langword="true"/>
        /// the user gives consent to start sending his personal data collected by the SDKs.
        /// On the other hand, setting the <paramref name="agree"/> parameter to <see langword="false"/> means that
        /// the user DOES NOT consent with our Privacy Policy, and all the analytical information will not be saved.
        /// </param>
        void SetConsent(bool agree);

        /// <summary>
        /// Opens the Privacy Policy URL in the user's internet browser.
        /// </summary>
        void OpenPrivacyPolicy();

        /// <summary>
        /// Opens the Terms of Use URL in the user's internet browser.
        /// </summary>
        void OpenTermsOfService();
    }
}
