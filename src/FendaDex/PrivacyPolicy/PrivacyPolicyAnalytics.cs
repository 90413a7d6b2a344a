/*
 * Turns consent changes and page openings into analytics events. Consent states become boolean
 * parameters, where true means Accepted. The previous status is left out when it was NotAnswered,
 * and the two page-open events carry no parameters.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine.Scripting;

namespace FendaDex.PrivacyPolicy
{
    internal class PrivacyPolicyAnalytics : IPrivacyPolicyAnalytics
    {
        private IAnalytics analytics;

        private const string PRIVACY_CONSENT_CHANGED_EVENT = "tp_privacy_consent_changed";
        private const string PRIVACY_CONSENT_PREVIOUS_STATUS = "previous_status";
        private const string PRIVACY_CONSENT_NEW_STATUS = "new_status";

        private const string OPENED_PRIVACY_POLICY = "tp_opened_pp";
        private const string OPENED_TERMS_OF_SERVICE = "tp_opened_tos";

        public PrivacyPolicyAnalytics(IAnalytics analytics)
        {
            analytics.ThrowIfNull("analytics");
            this.analytics = analytics;
        }

        public void LogPrivacyConsentChanged(UserConsentState previousConsent, UserConsentState newConsent)
        {
            if (newConsent == UserConsentState.NotAnswered)
            {
                // The new status has no boolean form for NotAnswered, so a call with NotAnswered
                // is refused instead of being sent as false.
                throw new InvalidEnumArgumentException("newStatus can not be NotAnswered.");
            }

            // For example, Accepted to Declined sends new_status=false and previous_status=true,
            // while NotAnswered to Accepted sends only new_status=true.
            List<AnalyticsParameter> parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(PRIVACY_CONSENT_NEW_STATUS, newConsent == UserConsentState.Accepted)
            };

            // An event without previous_status therefore marks the user's first answer.
            if (previousConsent != UserConsentState.NotAnswered)
            {
                parameters.Add(new AnalyticsParameter(PRIVACY_CONSENT_PREVIOUS_STATUS,
                    previousConsent == UserConsentState.Accepted));
            }

            analytics.SendEvent(PRIVACY_CONSENT_CHANGED_EVENT, parameters);
        }

        public void LogTermsOfServiceOpened()
        {
            analytics.SendEvent(OPENED_TERMS_OF_SERVICE, new List<AnalyticsParameter>());
        }

        public void LogPrivacyPolicyOpened()
        {
            analytics.SendEvent(OPENED_PRIVACY_POLICY, new List<AnalyticsParameter>());
        }
    }
}
