/*
 * Reports three kinds of DLC events to an injected IAnalytics: metadata download, content error
 * and content download. Each method wraps its arguments in named AnalyticsParameter entries and
 * passes the list, with a fixed event name, to SendEvent. The class keeps no state beyond the
 * analytics reference, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;

namespace FendaDex.DLC
{
	public class DLCAnalytics : IDLCAnalytics
	{
		/// <summary>
		/// Event names passed to SendEvent; the constants after them are the parameter keys used
		/// inside each event.
		/// </summary>
		private const string DLC_METADATA_DOWNLOAD = "tp_dlc_metadata_download";
		private const string DLC_CONTENT_ERROR = "tp_dlc_content_error";
		private const string DLC_CONTENT_DOWNLOAD = "tp_dlc_content_download";

		private const string DLC_NAME = "dlc_name";
		private const string DLC_REQUEST_ID = "dlc_request_id";
		private const string DOWNLOAD_TIME = "download_time";
		private const string ERROR_CODE = "error_code";
		private const string HTTP_STATUS = "http_status";
		private const string REASON = "reason";
		private const string DLC_SIZE = "dlc_size";
		private const string LAST_PROGRESS = "last_progress";

		private readonly IAnalytics analytics;

		public DLCAnalytics(IAnalytics analytics)
		{
			analytics.ThrowIfNull(nameof(analytics));
			this.analytics = analytics;
		}

		/// <summary>
		/// Download time is sent as TimeSpan.TotalSeconds, a double with fractions, so 1500 ms is
		/// reported as 1.5; errorCode and httpStatus pass through unchanged as strings.
		/// </summary>
		public void LogMetadataDownload(string dlcName, string dlcRequestId, TimeSpan downloadTime, string errorCode, string httpStatus)
		{
			var analyticsParams = new List<AnalyticsParameter>()
			{
				new AnalyticsParameter(DLC_NAME, dlcName),
				new AnalyticsParameter(DLC_REQUEST_ID, dlcRequestId),
				new AnalyticsParameter(DOWNLOAD_TIME, downloadTime.TotalSeconds),
				new AnalyticsParameter(ERROR_CODE, errorCode),
				new AnalyticsParameter(HTTP_STATUS, httpStatus),
			};

			analytics.SendEvent(DLC_METADATA_DOWNLOAD, analyticsParams);
		}

		public void LogContentError(string dlcName, string dlcRequestId, string reason)
		{
			var analyticsParams = new List<AnalyticsParameter>()
			{
				new AnalyticsParameter(DLC_NAME, dlcName),
				new AnalyticsParameter(DLC_REQUEST_ID, dlcRequestId),
				new AnalyticsParameter(REASON, reason),
			};

			analytics.SendEvent(DLC_CONTENT_ERROR, analyticsParams);
		}

		/// <summary>
		/// Unlike the other two events this one carries no request id, and size and last progress
		/// are sent as floats.
		/// </summary>
		public void LogContentDownload(string dlcName, float dlcSize, TimeSpan downloadTime, string httpStatus, float lastProgress)
		{
			var analyticsParams = new List<AnalyticsParameter>()
			{
				new AnalyticsParameter(DLC_NAME, dlcName),
				new AnalyticsParameter(DLC_SIZE, dlcSize),
				new AnalyticsParameter(DOWNLOAD_TIME, downloadTime.TotalSeconds),
				new AnalyticsParameter(HTTP_STATUS, httpStatus),
				new AnalyticsParameter(LAST_PROGRESS, lastProgress),
			};

			analytics.SendEvent(DLC_CONTENT_DOWNLOAD, analyticsParams);
		}
	}
}
