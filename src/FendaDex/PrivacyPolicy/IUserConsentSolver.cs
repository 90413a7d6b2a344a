using RSG;
using UnityEngine.Events;

namespace FendaDex.PrivacyPolicy
{
    /// <summary>
    /// A class that marshals users when it is necessary for them to either
    /// answer the Privacy Policy prompt or to accept the new Privacy Policy
    /// guidelines. Implementations may show UI.
    /// </summary>
    public interface IUserConsentSolver
    {
        /// <summary>
        /// Checks whether the user has consented and if not,
        /// prompts the user for an answer, returning a promise that fails if the user fails
        /// to provide an answer.
        /// If the user has already consented, the promise won't show UI.
        /// </summary>
        /// <returns>
        /// A promise that returns a void if the user has provided an answer.
        /// The promise fails if the user hasn't provided an answer.
        /// </returns>
        IPromise SolveConsent();
    }
}
