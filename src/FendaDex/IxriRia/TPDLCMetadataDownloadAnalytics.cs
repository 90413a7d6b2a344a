/*
 * Records a DLC metadata download with its name, request id and download time; the error code and
 * HTTP status are both passed as strings.
 */
namespace FendaDex.IxriRia
{
    public class TPDLCMetadataDownloadAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_dlc_metadata_download";

        public TPDLCMetadataDownloadAnalytics(string dlcName, string dlcRequestId, float downloadTime, string errorCode, string httpStatus) : base(5)
        {
            AddParameter("dlc_name", dlcName);
            AddParameter("dlc_request_id", dlcRequestId);
            AddParameter("download_time", downloadTime);
            AddParameter("error_code", errorCode);
            AddParameter("http_status", httpStatus);
        }
    }
}
