/*
 * Records a content error as an analytics event: the caller sets the three public fields, then
 * Submit sends them as named parameters and ToString formats them for logging.
 */
namespace FendaDex.IxriRia
{
    public class TPDLCContentError : AnalyticsEvent
    {
        private const string LOG_ANALYTICS_FORMAT =
            "[TPDLCContentError: dlc_name={0}, dlc_request_id={1}, reason={2}]";
        
        public string DlcName;
        public string DlcRequestId;
        public string Reason;

        public override string ToString()
        {
            // Argument order must match the placeholder order in LOG_ANALYTICS_FORMAT.
            return string.Format(LOG_ANALYTICS_FORMAT, DlcName, DlcRequestId, Reason);
        }

        public override void Submit()
        {
            var paramList = new System.Collections.Generic.List<AnalyticsParameter>();

            {
                paramList.Add(new AnalyticsParameter("dlc_name", DlcName));
                paramList.Add(new AnalyticsParameter("dlc_request_id", DlcRequestId));
                paramList.Add(new AnalyticsParameter("reason", Reason));
            }

            SyriVik.instance.SendEvent("tp_dlc_content_error", paramList);
        }
    }
}
