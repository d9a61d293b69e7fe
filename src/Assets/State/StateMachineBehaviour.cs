/*
 * Runs three independent state slots: one stepped in Update, one in LateUpdate and one in
 * FixedUpdate. Callers only queue a state with a SetNext method, and the switch happens at the
 * start of the next matching tick. Exit of the old state receives the new one, then Enter of the
 * new state receives the old one, then the new state's Update runs in that same tick. Queuing null
 * leaves a slot idle after exiting its state.
 */
using UnityEngine;

public class StateMachineBehaviour : MonoBehaviour
{

    public void SetNextState(State _NextState)
    {
        m_NextState = _NextState;
    }

    public State GetCurrentState()
    {
        return m_CurrentState;
    }

    public State GetNextState()
    {
        return m_NextState;
    }

    public void SetNextPostState(State _NextState)
    {
        m_NextPostState = _NextState;
    }

    public State GetCurrentPostState()
    {
        return m_CurrentPostState;
    }

    public State GetNextPostState()
    {
        return m_NextPostState;
    }

    public void SetNextPhysicState(State _NextState)
    {
        m_NextPhysicState = _NextState;
    }

    public State GetCurrentPhysicState()
    {
        return m_CurrentPhysicState;
    }

    public State GetNextPhysicState()
    {
        return m_NextPhysicState;
    }

    State m_CurrentState;
    State m_NextState;

    State m_CurrentPostState;
    State m_NextPostState;

    State m_CurrentPhysicState;
    State m_NextPhysicState;

    /// <summary>
    /// When set, logs the method name of the running main state's update delegate each frame.
    /// </summary>
    public bool m_DumpCurrentStateName = false;

    void Update()
    {
        // States are compared by reference, so queuing the current state again triggers no Exit or
        // Enter.
        if (m_CurrentState != m_NextState)
        {
            if (m_CurrentState != null && m_CurrentState.Exit != null)
                m_CurrentState.Exit(m_NextState);

            // Kept so Enter can be told which state it replaced once m_CurrentState is
            // overwritten.
            var OldState = m_CurrentState;
            m_CurrentState = m_NextState;

            if (m_CurrentState != null && m_CurrentState.Enter != null)
                m_CurrentState.Enter(OldState);
        }
        if (m_CurrentState != null && m_CurrentState.Update != null)
        {
            m_CurrentState.Update();
            if (m_DumpCurrentStateName)
            {
                // The logged text is the update delegate's method name, not a state name.
                if (m_CurrentState.Update != null)
                    Debug.Log(m_CurrentState.Update.Method.Name);
                else
                    Debug.Log("State with no Update!");
            }
        }
    }

    void LateUpdate()
    {
        if (m_CurrentPostState != m_NextPostState)
        {
            if (m_CurrentPostState != null && m_CurrentPostState.Exit != null)
                m_CurrentPostState.Exit(m_NextPostState);

            var OldState = m_CurrentPostState;
            m_CurrentPostState = m_NextPostState;

            if (m_CurrentPostState != null && m_CurrentPostState.Enter != null)
                m_CurrentPostState.Enter(OldState);
        }

        if (m_CurrentPostState != null && m_CurrentPostState.Update != null)
        {
            m_CurrentPostState.Update();
        }
    }

    /// <summary>
    /// Same switch-then-update sequence as Update, but on the physics timestep, so it may run zero
    /// or several times in one frame.
    /// </summary>
    void FixedUpdate()
    {
        if (m_CurrentPhysicState != m_NextPhysicState)
        {
            if (m_CurrentPhysicState != null && m_CurrentPhysicState.Exit != null)
                m_CurrentPhysicState.Exit(m_NextPhysicState);

            var OldState = m_CurrentPhysicState;
            m_CurrentPhysicState = m_NextPhysicState;

            if (m_CurrentPhysicState != null && m_CurrentPhysicState.Enter != null)
                m_CurrentPhysicState.Enter(OldState);
        }

        if (m_CurrentPhysicState != null && m_CurrentPhysicState.Update != null)
        {
            m_CurrentPhysicState.Update();
        }
    }
}
