/*
 * Records one content download as an analytics event. Callers fill the public fields, then Submit
 * packs them into named parameters and sends them under one event name, and ToString renders the
 * same values for logs.
 */
namespace FendaDex.IxriRia
{
    public class TPDLCContentDownload : AnalyticsEvent
    {
        private const string LOG_ANALYTICS_FORMAT =
            "[TPDLCContentDownload: dlc_name={0}, dlc_size={1},download_time={2}, http_status={3}, last_progress={4}]";
        
        public string DlcName;
        public float DlcSize;
        public float DownloadTime;
        public string HttpStatus;
        public float LastProgress;

        public override string ToString()
        {
            // Each argument fills the placeholder with the same index in LOG_ANALYTICS_FORMAT, so
            // adding or reordering a field means changing both.
            return string.Format(LOG_ANALYTICS_FORMAT, DlcName, DlcSize, DownloadTime, HttpStatus, LastProgress);
        }

        public override void Submit()
        {
            var paramList = new System.Collections.Generic.List<AnalyticsParameter>();

            {
                paramList.Add(new AnalyticsParameter("dlc_name", DlcName));
                paramList.Add(new AnalyticsParameter("dlc_size", DlcSize));
                paramList.Add(new AnalyticsParameter("download_time", DownloadTime));
                paramList.Add(new AnalyticsParameter("http_status", HttpStatus));
                paramList.Add(new AnalyticsParameter("last_progress", LastProgress));
            }

            // Sending goes through the shared SyriVik instance; the base class Submit is not
            // called here.
            SyriVik.instance.SendEvent("tp_dlc_content_download", paramList);
        }
    }
}
