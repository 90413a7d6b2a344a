/*
 * Abstract base for a helper that runs an action after a wait, using a MonoBehaviour's coroutines.
 * Subclasses supply WaitAndDo and the start, pause, resume, stop and kill controls. They share the
 * host behaviour, the action to run, the coroutine handle and a Paused flag.
 */
using System;
using UnityEngine;
using System.Collections;

namespace FendaDex {
    public abstract class TPWait {
        protected readonly MonoBehaviour monoBehaviour;
        /// <summary>
        /// Null until a subclass starts a coroutine.
        /// </summary>
        protected Coroutine currentCoroutine;

        public bool Paused { get; protected set; }

        protected readonly Action actionToRun;

        protected abstract IEnumerator WaitAndDo();

        /// <summary>
        /// To start the timer, the Monobehaviour must be activated
        /// </summary>
        public abstract void Start();

        public abstract void Pause();

        public abstract void Resume();

        public abstract void Stop();

        public abstract void Kill();

        protected TPWait (MonoBehaviour monoBehaviour, Action callback) {
            Paused = false;
            actionToRun = callback;
            this.monoBehaviour = monoBehaviour;
            currentCoroutine = null;
        }
    }
}
