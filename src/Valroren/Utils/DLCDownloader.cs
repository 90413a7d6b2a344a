/*
 * Runs a list of bundle downloads through TalriDor.DLC.Fetch and tracks each entry with three
 * flags: running while its fetch is out, then done on a non-null bundle or failed on null.
 * EnqueueRequest only records a request, StartRequests sends every entry not yet running, done or
 * failed, and RetryMandatoryDownloads sends the failed mandatory ones again. Each answer goes
 * first to that request's own callback; only the answer that leaves nothing running decides
 * between the two events. Progress and the status key are read from the same flags.
 */
using System;
using System.Collections.Generic;
using FendaDex;
using FendaDex.DLC;
using UnityEngine;

namespace Valroren.Utils
{
    /// <summary>
    /// Downloads a queue of DLC bundles through TalriDor.DLC. Each request's callback gets the
    /// bundle (null on failure) and its status. Once no request is running, OnFailedDownload is
    /// raised if a mandatory one failed, else OnCompleteDownload.
    /// </summary>
    public class DLCDownloader
    {
        public enum CallbackStatus
        {
            Success,
            Failed
        }

        public const string STATUS_DOWNLOADING_LOCALE_KEY = "dlc_status_downloading";
        public const string STATUS_FAILED_LOCALE_KEY = "dlc_status_failed";
        public const string STATUS_DONE_LOCALE_KEY = "dlc_status_done";

        public event Action OnFailedDownload;
        public event Action OnCompleteDownload;

        private class Entry
        {
            public string dlcName;
            public string variant;
            public bool mandatory;
            public Action<AssetBundle, CallbackStatus, DLCRequest> callback;
            public DLCRequest request;
            public bool running;
            public bool failed;
            public bool done;
        }

        private readonly List<Entry> _entries = new List<Entry>();

        /// <summary>
        /// From 0 to 1 over every queued request.
        /// </summary>
        public float Progress
        {
            get
            {
                if (_entries.Count == 0)
                {
                    return 0f;
                }

                float total = 0f;
                foreach (var entry in _entries)
                {
                    // A failed entry counts 0, so the bar cannot reach 1 while any entry has
                    // failed: one done, one running at 0.5 and one failed give (1 + 0.5 + 0) / 3 =
                    // 0.5.
                    total += entry.done ? 1f : entry.running && entry.request != null ? entry.request.Progress : 0f;
                }

                return total / _entries.Count;
            }
        }

        public string DLCDownloaderStatusLocale
        {
            get
            {
                // A failure outranks everything else, even while other entries are still
                // downloading.
                if (_entries.Exists(entry => entry.failed))
                {
                    return STATUS_FAILED_LOCALE_KEY;
                }

                // TrueForAll holds on an empty list, so with no entries the done key is returned.
                return _entries.TrueForAll(entry => entry.done) ? STATUS_DONE_LOCALE_KEY : STATUS_DOWNLOADING_LOCALE_KEY;
            }
        }

        public void EnqueueRequest(string dlcName, string variant, bool mandatory, Action<AssetBundle, CallbackStatus, DLCRequest> callback)
        {
            _entries.Add(new Entry { dlcName = dlcName, variant = variant, mandatory = mandatory, callback = callback });
        }

        /// <summary>
        /// Starts every queued request that has not run yet.
        /// </summary>
        public void StartRequests()
        {
            // Loops over a copy, so an entry added while the loop runs does not break the
            // enumeration; it waits for the next call.
            foreach (var entry in _entries.ToArray())
            {
                if (!entry.running && !entry.done && !entry.failed)
                {
                    StartRequest(entry);
                }
            }
        }

        public void RetryMandatoryDownloads()
        {
            foreach (var entry in _entries.ToArray())
            {
                if (entry.mandatory && entry.failed)
                {
                    StartRequest(entry);
                }
            }
        }

        private void StartRequest(Entry entry)
        {
            // Clearing failed before the fetch keeps a retried entry out of the failed status and
            // out of the mandatory-failure check while it runs again.
            entry.failed = false;
            entry.running = true;
            // The lambda keeps this entry, so the answer updates the right one; the request is
            // kept for Progress and for the callback.
            entry.request = TalriDor.DLC.Fetch(entry.dlcName, entry.variant, bundle => OnRequestDone(entry, bundle));
        }

        private void OnRequestDone(Entry entry, AssetBundle bundle)
        {
            entry.running = false;
            // After an answer, done and failed are always opposites, and a null bundle is the only
            // sign of failure.
            entry.done = bundle != null;
            entry.failed = bundle == null;

            if (entry.callback != null)
            {
                entry.callback(bundle, entry.done ? CallbackStatus.Success : CallbackStatus.Failed, entry.request);
            }

            // While any fetch is still out, no event is raised, so one round of requests ends in
            // one event.
            if (_entries.Exists(e => e.running))
            {
                return;
            }

            // Only mandatory failures raise OnFailedDownload; failed optional entries still end in
            // OnCompleteDownload.
            if (_entries.Exists(e => e.mandatory && e.failed))
            {
                if (OnFailedDownload != null)
                {
                    OnFailedDownload();
                }
            }
            else if (OnCompleteDownload != null)
            {
                OnCompleteDownload();
            }
        }
    }
}
