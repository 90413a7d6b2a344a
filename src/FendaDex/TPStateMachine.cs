/*
 * A string-keyed state machine: each State holds start and stop callbacks and a table from
 * transition name to target state name. Initialize is left to subclasses; nothing here fills
 * states or sets the first current state.
 */
using System;
using System.Collections.Generic;

namespace FendaDex
{
    public class State
    {
        public delegate void OnEvent();

        public Dictionary<string, string> transitions;
        public OnEvent OnStart;
        public OnEvent OnStop;

        public State(OnEvent _onStart, OnEvent _onStop, Dictionary<string, string> _transitions)
        {
            this.OnStart = _onStart;
            this.OnStop = _onStop;
            this.transitions = _transitions;
        }
    }

    public abstract class TPStateMachine
    {
        public Dictionary<string, State> states;

        protected State _currentState;
        protected string _currentStateName;

        public State currentState
        {
            get { return _currentState; }
        }

        public string currentStateName
        {
            get { return _currentStateName; }
        }

        public abstract void Initialize();

        protected TPStateMachine()
        {
        }


        public bool IsCurrentState(string name)
        {
            return _currentState.Equals(states[name]);
        }

        /// <summary>
        /// Unknown transitions and a machine with no current state are ignored. Otherwise the old
        /// state's OnStop runs before the new state's OnStart, so transition open from closed stops
        /// closed and then starts open.
        /// </summary>
        public void TransitionState(string transition)
        {
            if (_currentState == null || !_currentState.transitions.ContainsKey(transition))
            {
                return;
            }

            if (_currentState != null && _currentState.transitions[transition] != null)
            {
                _currentState.OnStop();
                string newState = _currentState.transitions[transition];
                _currentStateName = newState;
                // The target name must be a key in states, or this lookup throws after OnStop has
                // already run; OnStart and OnStop must also be non-null, since they are invoked
                // unchecked.
                _currentState = states[newState];
                _currentState.OnStart();
            }
        }
    }
}
