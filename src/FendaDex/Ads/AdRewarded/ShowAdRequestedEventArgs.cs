using System;

namespace FendaDex.Ads.AdRewarded
{
    /// <summary>
    /// Raised by a ready rewarded request when the game asks to show its ad; the callback gets
    /// whether the reward was earned.
    /// </summary>
    public class ShowAdRequestedEventArgs : EventArgs
    {
        public ShowAdRequestedEventArgs(Action<bool> callback)
        {
            Callback = callback;
        }

        public Action<bool> Callback { get; private set; }
    }
}
