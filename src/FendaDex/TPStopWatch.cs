/*
 * Runs a callback once or repeatedly after a delay in seconds, driving the countdown with a
 * coroutine on a MonoBehaviour. WaitAndDo owns the repetition loop and calls TimerCoroutine once
 * per repetition. The same coroutine handle is what Start, Stop, Pause, Resume and IsActive check.
 * A repetition count of -1 repeats forever. The callback only fires while not paused.
 */
namespace FendaDex {
    using System.Collections;
    using UnityEngine;

    /// <summary>
    ///     Class that run a given callback after a given time or intervals of time.
    /// </summary>
    public class TPStopWatch : TPWait, ITimer
    {
        private float totalTime;

        /// <summary>
        ///     Waiter used while the timer is paused
        /// </summary>
        private readonly IEnumerator waitWhilePaused;

        public TPStopWatch(MonoBehaviour monoBehaviour, float time, System.Action callback, int repetitions) :
            base(monoBehaviour, callback)
        {
            this.Paused = false;
            this.totalTime = time;
            this.RepetitionsCount = repetitions;
            // One WaitWhile is created here and reused on every frame of every repetition.
            this.waitWhilePaused = new WaitWhile(() => this.Paused);

            this.Start(); // Starts automatically.
        }

        public TPStopWatch(float time, System.Action callback) :
            base(TalriDor.CoroutineManager, callback)
        {
            // This timer stays idle until Start is called, and Start clears Paused.
            this.Paused = true;
            // -1 makes the timer repeat until Stop or Kill is called.
            this.RepetitionsCount = -1;
            this.totalTime = time;
            this.waitWhilePaused = new WaitWhile(() => this.Paused);
        }

        /// <summary>
        ///     If the waiting will repeat forever or not
        /// </summary>
        private bool InfiniteRepetitions => this.RepetitionsCount == -1;

        public int CurrentRepetition { get; private set; }

        public int RepetitionsCount { get; private set; }

        public float RemainingTime { get; private set; }

        /// <summary>
        /// Fraction of the current repetition already elapsed, e.g. total 4 and remaining 1 gives
        /// (4-1)/4 = 0.75.
        /// </summary>
        public float Progression => (this.totalTime - this.RemainingTime) / this.totalTime;

        /// <summary>
        /// Returns true if this instance is active, meaning that it has not comlpeted the execution yet.
        /// </summary>
        public bool IsActive => this.currentCoroutine != null;


        protected override IEnumerator WaitAndDo()
        {
            // Sets the initial time.
            this.RemainingTime = this.totalTime;

            yield return new WaitForEndOfFrame();
            this.CurrentRepetition = 0;

            // A count of 0, or any negative count other than -1, skips the loop, so the callback
            // never runs. For example, time 2 with 3 repetitions fires after about 2, 4 and 6
            // seconds of unpaused time.
            while (this.InfiniteRepetitions || this.CurrentRepetition < this.RepetitionsCount) {
                yield return this.TimerCoroutine();
                this.CurrentRepetition += 1;
            }

            // Clearing the handle makes IsActive false and lets Start run the timer again from
            // repetition 0.
            this.currentCoroutine = null;
        }


        public sealed override void Start()
        {
            if (this.currentCoroutine == null) {
                this.Paused = false;
                this.currentCoroutine = this.monoBehaviour.StartCoroutine(this.WaitAndDo());
                FenleLix.Assert(this.currentCoroutine != null, "Started null coroutine.");
            }
            else {
                this.LogError("Cant start an already running condition watcher...");
            }
        }

        public override void Stop()
        {
            if (this.currentCoroutine != null) {
                this.monoBehaviour.StopCoroutine(this.currentCoroutine);
                this.currentCoroutine = null;
            }
            else {
                this.LogError("Cant stop a null coroutine!");
            }
        }

        public override void Pause()
        {
            if (this.currentCoroutine != null) {
                this.Paused = true;
            }
            else {
                this.LogError("Cant pause a null coroutine!");
            }
        }

        public override void Resume()
        {
            if (this.currentCoroutine != null) {
                this.Paused = false;
            }
            else {
                this.LogError("Cant resume a null coroutine!");
            }
        }

        public override void Kill()
        {
            this.Stop();
        }

        /// <summary>
        ///     Subrrotine for waiting for the time.
        /// </summary>
        private IEnumerator TimerCoroutine()
        {
            // Checking Paused keeps the callback from firing while paused, even after the time has
            // run out.
            while (this.RemainingTime > 0.0f || this.Paused) {
                yield return this.waitWhilePaused;
                // Unscaled delta ignores Time.timeScale, so the countdown continues when the
                // game's time scale is 0.
                this.RemainingTime -= Time.unscaledDeltaTime;
                yield return new WaitForEndOfFrame();
            }

            this.actionToRun?.Invoke();
            // Refills the time so the next repetition counts the full interval again.
            this.RemainingTime = this.totalTime;
        }

        void ITimer.Reset()
        {
            if (this.IsActive) {
                // Restarts both the repetition count and the current interval, but leaves Paused
                // unchanged.
                this.CurrentRepetition = 0;
                this.RemainingTime = this.totalTime;
            }
        }
    }
}
