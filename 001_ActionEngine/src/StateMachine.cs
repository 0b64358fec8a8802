using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs one StateBehaviour at a time. SetState only asks for a state; the change happens at the
/// next ProceedState, which leaves the old state (OnExit) and enters the new one (OnEnter). When
/// no change is asked for, ProceedState updates the current state (OnUpdate).
/// </summary>
public class StateMachine : MonoBehaviour, IStateContext
{
    // A state that asks for another one in its OnEnter is left at once, up to this many times in
    // one ProceedState.
    private const int MAX_CHANGES_PER_PROCEED = 8;

    private static readonly Dictionary<string, Type> stateTypes_ = new Dictionary<string, Type>();

    /// <summary>
    /// The class name of the state the machine enters at its first ProceedState when no state
    /// has been asked for.
    /// </summary>
    [SerializeField]
    private string defaultState;

    private readonly Dictionary<string, StateBehaviour> states_ = new Dictionary<string, StateBehaviour>();
    private bool hasNextState_;
    private string nextStateName_;
    private object nextParam_;

    public StateBehaviour CurrentState { get; private set; }

    public object Data { get; private set; }

    public void SetData(object data)
    {
        Data = data;
    }

    /// <summary>
    /// stateName is the class name of a StateBehaviour; the last request before ProceedState
    /// wins.
    /// </summary>
    public void SetState(string stateName, object param = null)
    {
        hasNextState_ = true;
        nextStateName_ = stateName;
        nextParam_ = param;
    }

    public void SetState<T>(object param) where T : StateBehaviour
    {
        SetState(typeof(T).Name, param);
    }

    public void ProceedState()
    {
        if (CurrentState == null && !hasNextState_ && !string.IsNullOrEmpty(defaultState))
        {
            SetState(defaultState);
        }
        if (!hasNextState_)
        {
            if (CurrentState != null)
            {
                CurrentState.OnUpdate();
            }
            return;
        }

        for (int i = 0; i < MAX_CHANGES_PER_PROCEED && hasNextState_; ++i)
        {
            hasNextState_ = false;
            var next = GetState(nextStateName_);
            var param = nextParam_;
            nextParam_ = null;

            if (CurrentState != null)
            {
                CurrentState.OnExit();
            }
            CurrentState = next;
            next.OnEnter(param);
        }
    }

    private StateBehaviour GetState(string stateName)
    {
        StateBehaviour state;
        if (states_.TryGetValue(stateName, out state))
        {
            return state;
        }

        state = (StateBehaviour)Activator.CreateInstance(FindStateType(stateName));
        state.Context = this;
        states_.Add(stateName, state);
        return state;
    }

    private static Type FindStateType(string stateName)
    {
        Type type;
        if (stateTypes_.TryGetValue(stateName, out type))
        {
            return type;
        }

        foreach (var candidate in typeof(StateMachine).Assembly.GetTypes())
        {
            if (candidate.Name == stateName && !candidate.IsAbstract && typeof(StateBehaviour).IsAssignableFrom(candidate))
            {
                stateTypes_.Add(stateName, candidate);
                return candidate;
            }
        }

        throw new ArgumentException("No state named " + stateName);
    }
}
