/*
 * Records one DLC content download as five parameters: name, size, download time, HTTP status as
 * text, and the last progress value reached, all passed through unchanged.
 */
namespace FendaDex.IxriRia
{
    public class TPDLCContentDownloadAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_dlc_content_download";

        public TPDLCContentDownloadAnalytics(string dlcName, float dlcSize, float downloadTime, string httpStatus, float lastProgress) : base(5)
        {
            AddParameter("dlc_name", dlcName);
            AddParameter("dlc_size", dlcSize);
            AddParameter("download_time", downloadTime);
            AddParameter("http_status", httpStatus);
            AddParameter("last_progress", lastProgress);
        }
    }
}
