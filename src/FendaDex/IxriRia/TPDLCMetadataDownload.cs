/*
 * Records a metadata download as an analytics event. The caller sets request id, timing, error
 * code and HTTP status, then Submit sends them as named parameters and ToString formats them for
 * logs.
 */
namespace FendaDex.IxriRia
{
    public class TPDLCMetadataDownload : AnalyticsEvent
    {
        private const string LOG_ANALYTICS_FORMAT =
            "[TPDLCMetadataDownload: dlc_name={0}, dlc_request_id={1},download_time={2}, error_code={3}, http_status={4}]";
        
        public string DlcName;
        public string DlcRequestId;
        /// <summary>
        /// Kept as a float and passed as a number, unlike the string fields around it.
        /// </summary>
        public float DownloadTime;
        public string ErrorCode;
        public string HttpStatus;

        public override string ToString()
        {
            // Each argument fills the placeholder with the same index in LOG_ANALYTICS_FORMAT, so
            // reordering one means reordering the other.
            return string.Format(LOG_ANALYTICS_FORMAT, DlcName, DlcRequestId, DownloadTime, ErrorCode, HttpStatus);
        }

        public override void Submit()
        {
            var paramList = new System.Collections.Generic.List<AnalyticsParameter>();

            {
                paramList.Add(new AnalyticsParameter("dlc_name", DlcName));
                paramList.Add(new AnalyticsParameter("dlc_request_id", DlcRequestId));
                paramList.Add(new AnalyticsParameter("download_time", DownloadTime));
                paramList.Add(new AnalyticsParameter("error_code", ErrorCode));
                paramList.Add(new AnalyticsParameter("http_status", HttpStatus));
            }

            SyriVik.instance.SendEvent("tp_dlc_metadata_download", paramList);
        }
    }
}
