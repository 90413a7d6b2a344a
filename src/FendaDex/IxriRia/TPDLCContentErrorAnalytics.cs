/*
 * Records a failed DLC content request by name, request id and free-text reason; dlc_request_id is
 * also written by the metadata download event.
 */
namespace FendaDex.IxriRia
{
    public class TPDLCContentErrorAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_dlc_content_error";

        public TPDLCContentErrorAnalytics(string dlcName, string dlcRequestId, string reason) : base(3)
        {
            AddParameter("dlc_name", dlcName);
            AddParameter("dlc_request_id", dlcRequestId);
            AddParameter("reason", reason);
        }
    }
}
