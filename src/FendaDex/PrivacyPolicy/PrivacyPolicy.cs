/*
 * Tracks whether the user accepted the privacy policy, keeps that choice through the serializer
 * under one key, and opens the policy and terms pages with the app identifier and system language
 * filled into their address templates. Initialize must run first. It loads the saved state, and if
 * that state is NotAnswered and a consent solver was given, it waits for the solver before
 * Initialized() reports true. SetConsent saves each change and reports the old and new states to
 * analytics.
 */
using UnityEngine;


namespace FendaDex.PrivacyPolicy
{
    internal class PrivacyPolicy : IPrivacyPolicy, ITPAppComponent
    {
        /// <summary>
        /// Returned by Initialized(). Initialize sets it false until the saved state is loaded or
        /// the solver settles, and Shutdown sets it false again.
        /// </summary>
        private bool initialized;
        private const string PRIVACY_POLICY_CONSENT_STATE_KEY = "_TP_PrivacyPolicyConsentState";
        private const string PRIVACY_POLICY_URL = "http://pp.lannedex.com/?app={0}&locale={1}";
        private const string TERMS_OF_SERVICE_URL = "http://tos.lannedex.com/?app={0}&locale={1}";

        /// <summary>
        /// Holds the enum's default value until Initialize reads the saved state into it.
        /// </summary>
        private UserConsentState consentState;
        private readonly ITPObjectSerializer serializer;
        private readonly IUserConsentSolver userConsentSolver;
        private IPrivacyPolicyAnalytics analytics;
        private IWebUtils webUtils;

        /// <summary>
        /// userConsentSolver is the only dependency not checked for null. A null solver is allowed,
        /// and Initialize then skips the solving step.
        /// </summary>
        public PrivacyPolicy(IUserConsentSolver userConsentSolver, ITPObjectSerializer serializer,
            IPrivacyPolicyAnalytics analytics, IWebUtils webUtils)
        {
            serializer.ThrowIfNull("serializer");
            analytics.ThrowIfNull("analytics");
            webUtils.ThrowIfNull("webUtils");

            this.analytics = analytics;
            this.serializer = serializer;
            this.userConsentSolver = userConsentSolver;
            this.webUtils = webUtils;
        }

        /// <summary>
        /// Only Accepted counts, so NotAnswered and Declined both read as not consented.
        /// </summary>
        bool IPrivacyPolicy.HasConsented
        {
            get { return consentState == UserConsentState.Accepted; }
        }

        void IPrivacyPolicy.SetConsent(bool agree)
        {
            UserConsentState previousConsent = consentState;
            consentState = agree ? UserConsentState.Accepted : UserConsentState.Declined;

            // Saved under the same key that Initialize reads, so the choice is restored on the
            // next start.
            serializer.SerializeAndSave(PRIVACY_POLICY_CONSENT_STATE_KEY, consentState);
            this.Log("Consent changed. Previous: {0} New: {1}", previousConsent, consentState);

            // The new state is never NotAnswered here, because agree maps only to Accepted or
            // Declined, which the analytics call requires.
            analytics.LogPrivacyConsentChanged(previousConsent, consentState);
        }

        void IPrivacyPolicy.OpenPrivacyPolicy()
        {
            // The template takes Application.identifier for {0} and the SystemLanguage enum for
            // {1}, which formats as its member name, for example English.
            webUtils.OpenURL(PRIVACY_POLICY_URL.FormatInvariant(Application.identifier, Application.systemLanguage));
            analytics.LogPrivacyPolicyOpened();
        }


        void IPrivacyPolicy.OpenTermsOfService()
        {
            webUtils.OpenURL(TERMS_OF_SERVICE_URL.FormatInvariant(Application.identifier, Application.systemLanguage));
            analytics.LogTermsOfServiceOpened();
        }

        void ITPAppComponent.Initialize()
        {
            initialized = false;
            UserConsentState consent = serializer.LoadAndDeserialize<UserConsentState>(PRIVACY_POLICY_CONSENT_STATE_KEY);

            // Only a NotAnswered state goes to the solver. A saved Accepted or Declined is used as
            // it is, and so is NotAnswered when there is no solver.
            if (userConsentSolver != null && consent == UserConsentState.NotAnswered)
            {
                consentState = consent;
                // Finally runs on both success and failure, so Initialized() becomes true either
                // way. A failure is only logged, and consentState keeps whatever value it has
                // then.
                userConsentSolver.SolveConsent()
                    .Then(() => { })
                    .Catch(exception => { this.LogError(exception.Message); })
                    .Finally(() => { initialized = true; });
            }
            else
            {
                consentState = consent;
                initialized = true;
            }
        }

        void ITPAppComponent.Shutdown()
        {
            // Only the flag is cleared. consentState keeps its value in memory.
            initialized = false;
        }

        void ITPAppComponent.NotifyAppPause()
        {
        }

        void ITPAppComponent.NotifyAppResume()
        {
        }

        void ITPAppComponent.NotifyGotFocus()
        {
        }

        void ITPAppComponent.NotifyLostFocus()
        {
        }

        void ITPAppComponent.ForcePersist()
        {
        }

        bool ITPAppComponent.Initialized()
        {
            return initialized;
        }
    }
}
