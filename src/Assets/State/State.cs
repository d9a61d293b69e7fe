/*
 * Bundles three optional callbacks that a state machine calls: enter with the previous state, exit
 * with the next state, and a per-tick update; any may be null.
 */
using UnityEngine;

public class State {

    public State(OnUpdate _Update, OnEnter _Enter, OnExit _Exit)
    {
        Enter = _Enter;
        Exit = _Exit;
        Update = _Update;
    }

    public delegate void OnEnter(State _LastState);
    public delegate void OnExit(State _NextState);
    public delegate void OnUpdate();

    public OnEnter Enter;
    public OnExit Exit;
    public OnUpdate Update;

}
