/*
 * Rating event with a single parameter holding the chosen rating option as a string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FendaDex.Rating
{
    public class TPRatingAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_rating";

        public TPRatingAnalytics(string ratingOption) : base(1)
        {
            AddParameter("rating", ratingOption);
        }
    }
}
