using System;
using System.Collections.Generic;

namespace FendaDex
{
    /// <summary>
    /// Interface to the credits container. It can be used to add or subtract
    /// credits, get current credits and check if player has enough credits to spend.
    /// </summary>
    public interface ICredits
    {
        /// <summary>
        /// Triggered when a credit is changed
        /// </summary>
        event Action<string> CreditChangedEvent;

        /// <summary>
        /// Immediately persist current credits
        /// </summary>
        void ForcePersist();

        /// <summary>
        /// Names of the credits this container tracks; TPCreditType holds string constants for such
        /// names. Values are doubles, so whole counts such as lives stay exact only up to 2^53.
        /// Only ExchangeCredits and PlayerHasCredits return an outcome. AddCredits, SubtractCredits
        /// and SetCredits return void, so their signatures give no success result, and a shortfall
        /// has to be checked with PlayerHasCredits before spending. Every change also takes a
        /// placement or source string.
        /// </summary>
        IEnumerable<string> CreditKeys { get; }

        /// <summary>
        /// Gets the current value of the credit.
        /// </summary>
        /// <param name="creditName">Name of the credit.</param>
        double GetCreditValue(string creditName);

        /// <summary>
        /// Adds the credits.
        /// </summary>
        /// <param name="creditName">Name of the credit.</param>
        /// <param name="value">Add value.</param>
        /// <param name="placement">Placement where the credits are acquired.</param>
        void AddCredits(string creditName, double value, string placement);

        /// <summary>
        /// Adds the credits.
        /// </summary>
        /// <param name="credit">Dictionary of credits to add</param>
        /// <param name="placement">Placement where the credits are acquired.</param>
        void AddCredits(IDictionary<string, double> credit, string placement);

        /// <summary>
        /// Subtracts the credits.
        /// </summary>
        /// <param name="creditName">Name of the credit.</param>
        /// <param name="value">Subtract value.</param>
        /// <param name="placement">Placement where the credits are spent.</param>
        void SubtractCredits(string creditName, double value, string placement);

        /// <summary>
        /// Subtracts the credits.
        /// </summary>
        /// <param name="credit">Dictionary of credits to subtract</param>
        /// <param name="placement">Placement where the credits are spent.</param>
        void SubtractCredits(IDictionary<string, double> credit, string placement);

        /// <summary>
        /// Sets the current value of the credit.
        /// </summary>
        /// <param name="creditName">Name of the credit.</param>
        /// <param name="value">Set value.</param>
        /// <param name="placement">Placement where the credits are set.</param>
        void SetCredits(string creditName, double value, string placement);

        /// <summary>
        /// Exchanges credits.
        /// </summary>
        /// <param name="toSpend">Dictionary of credits to subtract.</param>
        /// <param name="toReceive">Dictionary of credits to add</param>
        /// <param name="source">source of exchange.</param>
        /// <returns>true if success, false otherwise.</returns>
        bool ExchangeCredits(IDictionary<string, double> toSpend, IDictionary<string, double> toReceive,
            string source);

        /// <summary>
        /// Determines whether player has the specified credits.
        /// </summary>
        /// <param name="credits">Dictionary of credits to verify</param>
        /// <returns><c>true</c> if player has the credits; otherwise, <c>false</c>.</returns>
        bool PlayerHasCredits(IDictionary<string, double> credits);
    }
}
