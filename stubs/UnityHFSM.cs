// Stand-in for UnityHFSM (namespace UnityHFSM): a flat state machine fired by triggers, whose
// states and transitions are handed on to the Stateless package. Only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Stateless;
using UnityEngine;

namespace UnityHFSM
{
    public class State<TStateId, TEvent>
    {
        private readonly Action<State<TStateId, TEvent>> _onEnter;
        private readonly Action<State<TStateId, TEvent>> _onExit;

        public State(Action<State<TStateId, TEvent>> onEnter = null, Action<State<TStateId, TEvent>> onExit = null)
        {
            _onEnter = onEnter;
            _onExit = onExit;
        }

        public virtual void OnEnter() => _onEnter?.Invoke(this);
        public virtual void OnExit() => _onExit?.Invoke(this);
    }

    /// <summary>
    /// Runs its coroutine on the MonoBehaviour from entry until it ends or the state is left.
    /// </summary>
    public class CoState<TStateId, TEvent> : State<TStateId, TEvent>
    {
        private readonly MonoBehaviour _mono;
        private readonly Func<IEnumerator> _coroutine;
        private Coroutine _running;

        public CoState(MonoBehaviour mono, Func<IEnumerator> coroutine)
        {
            _mono = mono;
            _coroutine = coroutine;
        }

        public override void OnEnter() => _running = _mono.StartCoroutine(_coroutine());

        public override void OnExit()
        {
            if (_running != null)
            {
                _mono.StopCoroutine(_running);
                _running = null;
            }
        }
    }

    /// <summary>
    /// A trigger fired inside an enter or exit handler takes effect at once; a trigger with no
    /// transition from the active state is ignored.
    /// </summary>
    public class StateMachine<TStateId, TEvent>
    {
        private readonly Dictionary<TStateId, State<TStateId, TEvent>> _states = new Dictionary<TStateId, State<TStateId, TEvent>>();
        private readonly Stateless.StateMachine<TStateId, TEvent> _machine;
        private TStateId _activeState;

        public TStateId ActiveStateName => _activeState;

        public StateMachine()
        {
            _machine = new Stateless.StateMachine<TStateId, TEvent>(() => _activeState, s => _activeState = s, FiringMode.Immediate);
            _machine.OnUnhandledTrigger((state, trigger) => { });
        }

        public void AddState(TStateId name, State<TStateId, TEvent> state)
        {
            _states[name] = state;
            _machine.Configure(name).OnEntry(state.OnEnter).OnExit(state.OnExit);
        }

        public void AddState(TStateId name, Action<State<TStateId, TEvent>> onEnter = null, Action<State<TStateId, TEvent>> onExit = null)
        {
            AddState(name, new State<TStateId, TEvent>(onEnter, onExit));
        }

        public void AddTriggerTransition(TEvent trigger, TStateId from, TStateId to)
        {
            _machine.Configure(from).Permit(trigger, to);
        }

        public void SetStartState(TStateId name)
        {
            _activeState = name;
        }

        /// <summary>
        /// Enters the start state, running its enter handler.
        /// </summary>
        public void Init()
        {
            _states[_activeState].OnEnter();
        }

        public void TriggerLocally(TEvent trigger)
        {
            _machine.Fire(trigger);
        }
    }
}
