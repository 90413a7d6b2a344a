using FendaDex;
using FendaDex.Persistence;

namespace Valroren.SpecialEvents
{
    /// <summary>
    /// Saved progress of the parallel progression events, one ParallelProgressionEventData per
    /// event id, kept in TPPlayerPrefs under "ParallelProgression/Event/" + id; the id of the event
    /// being played is kept under "ParallelProgression/CurrentEvent". The "current" calls act on
    /// that event; with none, they read as stage 1, not won, not active.
    /// A level started in the event registers a reset (RegisterParallelProgressionReset); a stage
    /// update (a won level) clears it, and CheckResetParallelProgression (a lost or abandoned
    /// level) applies it: the event goes back to stage 1 and counts one more repetition.
    /// Nothing is cached: every call reads and writes the saved state.
    /// </summary>
    public static class ParallelProgressionPersistence
    {
        private const string CURRENT_EVENT_KEY = "ParallelProgression/CurrentEvent";
        private const string EVENT_KEY_PREFIX = "ParallelProgression/Event/";

        /// <summary>
        /// Logs the saved current event; the state is read on each call, so there is nothing to load.
        /// </summary>
        public static void Init()
        {
            ParallelProgressionEventData data = GetCurrentParallelProgressionData();
            if (data != null)
            {
                FenleLix.Log(string.Format("ParallelProgressionPersistence: current event {0}, stage {1}/{2}, over: {3}, won: {4}",
                    data.ID, data.CurrentStage, data.TotalStages, data.IsEventOver, data.PlayerWon));
            }
        }

        /// <summary>
        /// True while the event has been started and not ended.
        /// </summary>
        public static bool GetEventStarted(string eventId)
        {
            ParallelProgressionEventData data = GetEventData(eventId);
            return data != null && !data.IsEventOver;
        }

        public static void SetCurrentEvent(string eventId)
        {
            TPPlayerPrefs.Instance.Set(CURRENT_EVENT_KEY, eventId);
        }

        public static string GetCurrentEventId()
        {
            return TPPlayerPrefs.Instance.Get<string>(CURRENT_EVENT_KEY, null);
        }

        /// <summary>
        /// Starts the event's progress at stage 1. An event already running keeps its progress and
        /// only takes the new stage count; an event that ended before starts over.
        /// </summary>
        public static void SetEventStarted(string eventId, int totalStages)
        {
            ParallelProgressionEventData data = GetEventData(eventId);
            if (data == null || data.IsEventOver)
            {
                data = new ParallelProgressionEventData(eventId, totalStages);
            }
            data.TotalStages = totalStages;
            Save(data);
        }

        /// <summary>
        /// Marks the current event over. Its data stays (won or not) and it stays the current one
        /// until another event is set.
        /// </summary>
        public static void EndCurrentEvent()
        {
            ParallelProgressionEventData data = GetCurrentParallelProgressionData();
            if (data == null)
            {
                return;
            }
            data.IsEventOver = true;
            data.WonLastStage = data.PlayerWon;
            data.ShouldReset = false;
            Save(data);
        }

        public static void RegisterParallelProgressionReset()
        {
            ParallelProgressionEventData data = GetCurrentParallelProgressionData();
            if (data == null)
            {
                return;
            }
            data.ShouldReset = true;
            Save(data);
        }

        /// <summary>
        /// Applies a registered reset: back to stage 1, one more repetition. The furthest stage and a
        /// win are kept.
        /// </summary>
        public static void CheckResetParallelProgression()
        {
            ParallelProgressionEventData data = GetCurrentParallelProgressionData();
            if (data == null || !data.ShouldReset)
            {
                return;
            }
            data.ShouldReset = false;
            data.CurrentStage = 1;
            data.RepeatedTimes++;
            Save(data);
        }

        public static void SetPlayerWon(bool won)
        {
            ParallelProgressionEventData data = GetCurrentParallelProgressionData();
            if (data == null)
            {
                return;
            }
            data.PlayerWon = won;
            Save(data);
        }

        public static bool GetPlayerWon()
        {
            ParallelProgressionEventData data = GetCurrentParallelProgressionData();
            return data != null && data.PlayerWon;
        }

        public static void SetPlayerAccessed(bool accessed)
        {
            ParallelProgressionEventData data = GetCurrentParallelProgressionData();
            if (data == null)
            {
                return;
            }
            data.PlayerAccessed = accessed;
            Save(data);
        }

        /// <summary>
        /// The current event's data, or null when no event has been set.
        /// </summary>
        public static ParallelProgressionEventData GetCurrentParallelProgressionData()
        {
            return GetEventData(GetCurrentEventId());
        }

        public static void SetFurthestStage(int stage)
        {
            ParallelProgressionEventData data = GetCurrentParallelProgressionData();
            if (data == null)
            {
                return;
            }
            data.FurthestStage = stage;
            Save(data);
        }

        /// <summary>
        /// Started, not over and not yet won.
        /// </summary>
        public static bool IsCurrentEventActive()
        {
            ParallelProgressionEventData data = GetCurrentParallelProgressionData();
            return data != null && !data.IsEventOver && !data.PlayerWon;
        }

        /// <summary>
        /// A stage reached by winning a level: the registered reset no longer applies.
        /// </summary>
        public static void UpdateCurrentStage(int stage)
        {
            ParallelProgressionEventData data = GetCurrentParallelProgressionData();
            if (data == null)
            {
                FenleLix.LogError("ParallelProgressionPersistence: no current event to update the stage of!");
                return;
            }
            data.CurrentStage = stage;
            data.ShouldReset = false;
            Save(data);
        }

        public static int GetCurrentStage()
        {
            ParallelProgressionEventData data = GetCurrentParallelProgressionData();
            return data == null ? 1 : data.CurrentStage;
        }

        /// <summary>
        /// The saved data of any event, or null when it was never started.
        /// </summary>
        public static ParallelProgressionEventData GetEventData(string eventId)
        {
            return string.IsNullOrEmpty(eventId) ? null : TPPlayerPrefs.Instance.Get<SavedEvent>(EVENT_KEY_PREFIX + eventId);
        }

        private static void Save(ParallelProgressionEventData data)
        {
            TPPlayerPrefs.Instance.Set(EVENT_KEY_PREFIX + data.ID, data);
        }

        /// <summary>
        /// ParallelProgressionEventData as read back from the save: the serializer needs a
        /// parameterless constructor, which ParallelProgressionEventData has not.
        /// </summary>
        private class SavedEvent : ParallelProgressionEventData
        {
            public SavedEvent() : base(null, 0)
            {
            }
        }
    }
}
