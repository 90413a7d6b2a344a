/*
 * Holds one running bundle offer: the bundle, its length in hours and its start time. The start
 * time is kept both as a DateTime and as the string form held in startTimeString. StartOffer
 * stamps a start, local now by default, and derives the end. ResumeOffer rebuilds both DateTimes
 * from the saved string and must run before StartTime or EndTime are read. Until then those
 * getters log an error and return default values.
 */
using System;
using System.Text;

using FendaDex;

namespace ModularBundle {
    [Serializable]
    public class ActiveBundleOfferConfig {
        public string startTimeString { get; set; }
        public ModularBundleConfig bundle;
        public float duration;

        private DateTime _startTime;
        private DateTime _endTime;

        public ActiveBundleOfferConfig() {
        }

        public DateTime StartTime {
            get {
                if(!HasStarted()) {
                    FenleLix.LogError("ActiveBundleOfferConfig: offer has not been started! Start Time Value is not right!");
                }
                return _startTime;
            }
        }
        
        public DateTime EndTime {
            get {
                if(!HasStarted()) {
                    FenleLix.LogError("ActiveBundleOfferConfig: offer has not been started! End Time Value is not right!");
                }
                return _endTime;
            }
        }

        public void ResumeOffer() {
            _startTime = DateTime.Parse(startTimeString);
            // A start of 10:00 with a duration of 48 ends two days later at 10:00.
            _endTime = _startTime.AddHours(duration);
        }

        public void StartOffer(DateTime dateTime) {
            _startTime = dateTime;
            startTimeString = _startTime.ToString();
            _endTime = _startTime.AddHours(duration);
        }

        public void StartOffer() {
            StartOffer(DateTime.Now);
        }

        public bool HasStarted() {
            // An unset start still equals default(DateTime), which is how "not started" is
            // detected.
            return !_startTime.Equals(default(DateTime));
        }

        public override string ToString() {
            StringBuilder strBuilder = new StringBuilder(bundle.ToString());
            return strBuilder.Append("\n START TIME:" + StartTime.ToString() + " , DURATION: " + duration + " hours").ToString();
        }

        public override bool Equals(object obj) {
            if(obj == null) {
                return false;
            }

            if(GetType() != obj.GetType()) {
                return false;
            }

            ActiveBundleOfferConfig other = (ActiveBundleOfferConfig)obj;
            // Reading EndTime and StartTime here logs errors for offers that have not started, but
            // the comparison still runs on the default values.
            return other.EndTime == EndTime && other.StartTime == StartTime 
                && other.bundle.Equals(bundle) && other.duration == duration && other.startTimeString == startTimeString;
        }
    }
}
