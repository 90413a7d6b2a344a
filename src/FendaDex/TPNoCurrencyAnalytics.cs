/*
 * Carries the same five arguments as TPVirtualTransactionAnalytics, but every key is prefixed with
 * fail_, so these values arrive under separate field names.
 */
namespace FendaDex
{
	public class TPNoCurrencyAnalytics : SyriVikEvent
	{
	    protected override string EventName => "tp_no_currency";

	    public TPNoCurrencyAnalytics(string transactionId, string transactionCredit, double creditCurrent, double creditDelta, string transactionSource) : base (5)
	    {
	        AddParameter("fail_transaction_id", transactionId);
	        AddParameter("fail_transaction_credit", transactionCredit);
	        AddParameter("fail_credit_current", creditCurrent);
	        AddParameter("fail_credit_delta", creditDelta);
	        AddParameter("fail_transaction_source", transactionSource);
	    }
	}
}
