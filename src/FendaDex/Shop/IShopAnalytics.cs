namespace FendaDex.Shop
{
	/// <summary>
	/// Interface que controla a forma de que as analyticas da loja e compras é feita.
	/// </summary>
	public interface IShopAnalytics
	{
		/// <summary>
		/// Prices and currency codes arrive as strings, while credit amounts are doubles.
		/// </summary>
		void LogIapPurchase(string productId, string currencyCode, string iapId, string price, bool restore, bool valid, string validateError);
		void LogIapRequest(string productId, string currencyCode, string iapId, string price);
		/// <summary>
		/// LogNoCurrency takes the same fields as LogVirtualTransaction.
		/// </summary>
		void LogNoCurrency(string transactionId, string transactionCredit, double creditCurrent, double creditDelta, string transactionSource);
		void LogVirtualTransaction(string transactionId, string transactionCredit, double creditCurrent, double creditDelta, string transactionSource);
	}
}
