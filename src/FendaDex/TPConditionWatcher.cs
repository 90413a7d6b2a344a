namespace FendaDex {
    using System.Collections;
    using UnityEngine;

    /// <summary>
    ///     Runs a given callback once, on the first frame a given condition holds.
    /// </summary>
    public class TPConditionWatcher : TPWait
    {
        private readonly ConditionCheckCallback condition;

        /// <summary>
        /// Starts right away. The condition is first checked at the end of the current frame, so
        /// the callback never runs inside the call that made the watcher; after that it is checked
        /// once a frame. While paused it is not checked.
        /// </summary>
        public TPConditionWatcher(MonoBehaviour monoBehaviour, ConditionCheckCallback condition, System.Action callback) :
            base(monoBehaviour, callback)
        {
            this.condition = condition;

            this.Start(); // Starts automatically.
        }

        /// <summary>
        /// Returns true if this instance is active, meaning that it has not called back yet.
        /// </summary>
        public bool IsActive => this.currentCoroutine != null;

        protected override IEnumerator WaitAndDo()
        {
            yield return new WaitForEndOfFrame();

            while (this.Paused || !this.condition()) {
                yield return null;
            }

            // Clearing the handle marks the watcher inactive and lets Start run it again.
            this.currentCoroutine = null;
            this.actionToRun?.Invoke();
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
    }
}
