/*
 * Holds the fields of a Unity IAP receipt JSON, as read by GetIAPValidationForm; each field starts
 * empty rather than null, and ToString formats all three for logging.
 */
namespace FendaDex.Shop.Internal
{
    class IAPReceipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;

        public IAPReceipt()
        {
            this.Store = string.Empty;
            this.TransactionID = string.Empty;
            this.Payload = string.Empty;
        }

        public override string ToString()
        {
            return string.Format (
				"[IAPReceipt : store={0} transaction={1} payload={2} ]", this.Store, this.TransactionID, this.Payload);
        }
    }
}
