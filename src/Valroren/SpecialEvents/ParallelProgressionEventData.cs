/*
 * Plain state record for one parallel progression event. The constructor starts the event at stage
 * one, with the furthest stage also one, no repeats and every flag false.
 */
namespace Valroren.SpecialEvents
{
    public class ParallelProgressionEventData
    {
        public string ID;
        public int TotalStages;
        public int CurrentStage;
        public int FurthestStage;

        public bool ShouldReset;
        public bool PlayerAccessed;
        public bool PlayerWon;
        public int RepeatedTimes;

        public bool IsEventOver;
        public bool WonLastStage;

        /// <summary>
        /// totalStages is stored as given, with no check against the starting stage.
        /// </summary>
        public ParallelProgressionEventData(string eventId, int totalStages)
        {
            ID = eventId;
            CurrentStage = 1;
            FurthestStage = 1;
            TotalStages = totalStages;
            ShouldReset = false;
            PlayerAccessed = false;
            PlayerWon = false;
            RepeatedTimes = 0;
            IsEventOver = false;
            WonLastStage = false;
        }
    };
}
