/*
 * Virtual transaction event with id, transaction credit, current credit and delta as doubles, and
 * source; TPNoCurrencyAnalytics sends the same values under fail_ keys.
 */
namespace FendaDex
{
    public class TPVirtualTransactionAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_virtual_transaction";

        public TPVirtualTransactionAnalytics(string transactionId, string transactionCredit, double creditCurrent, double creditDelta, string transactionSource) : base (5)
        {
            AddParameter("transaction_id", transactionId);
            AddParameter("transaction_credit", transactionCredit);
            AddParameter("credit_current", creditCurrent);
            AddParameter("credit_delta", creditDelta);
            AddParameter("transaction_source", transactionSource);
        }
    }
}
