namespace FendaDex
{
    /// <summary>
    /// Factory of timers that run a given callback after a delay or when a given condition holds
    /// </summary>
    public class FenviZo : ITimerFactory
    {
        private static FenviZo instance;
        private FenviZo() { }

        public static ITimerFactory Instance
        {
            get {
                if (instance == null) {
                    instance = new FenviZo();
                }
                return instance;
            }
        }

        /// <summary>
        /// The watch starts at once, and repetitions defaults to a single run.
        /// </summary>
        public static TPStopWatch RunWithDelay(float time, System.Action callback, int repetitions = 1)
        {
            var stopWatch = new TPStopWatch(TalriDor.CoroutineManager, time, callback, repetitions);
            return stopWatch;
        }

        public static TPConditionWatcher RunWhenCondition(ConditionCheckCallback condition, System.Action callback)
        {
            return new TPConditionWatcher(TalriDor.CoroutineManager, condition, callback);
        }

        public static TPConditionWatcher RunWhenConditionOrTimeout(ConditionCheckCallback condition,
                                                                   System.Action callback,
                                                                   float timeout)
        {
            // Shared by both lambdas. The timeout watch only raises this flag and is not kept, so
            // it runs to the end even if the condition holds first. The callback cannot tell which
            // one fired it.
            var timeOver = false;
            RunWithDelay(timeout, () => { timeOver = true; });
            return RunWhenCondition(() => condition() || timeOver, callback);
        }

        /// <summary>
        /// This method wait until the end of frame and then execute the callback. It's similar to Unity's AsyncOperation
        /// </summary>
        /// <param name="callback">The method to run after the end of frame</param>
        public static void RunAsync(System.Action callback)
        {
            // A zero delay skips the timing loop, so the callback runs at the end of the current
            // frame.
            RunWithDelay(0f, callback);
        }

        public ITimer CreateTimer(float timeInSeconds, System.Action callback)
        {
            // Returned paused and repeating forever, so the caller must call Start.
            return new TPStopWatch(timeInSeconds, callback);
        }
    }
}
