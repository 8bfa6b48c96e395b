using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Xml.Serialization;

/// <summary>
/// Forwards Update to the current state and switches states by message, using each state's
/// transition table to find the next state name.
/// </summary>
[System.Serializable]
public class StateMachine : MonoBehaviour
{
    /// <summary>
    /// Static, so all state machines share one lock.
    /// </summary>
    private static readonly object stateLock = new object();

    [SerializeField]
    private State currentState;
    [SerializeField][FormerlySerializedAs("currentEnumState")]
    private string currentStateName;

	[SerializeField]
    private bool initialized = false;
    [SerializeField]
    private StateHashTable allPossibleStates = new StateHashTable();
    private State previousState;
    private string previousStateName;

    public State CurrentState { get { return currentState; } }
    public string CurrentStateName { get { return currentStateName; } }
    public State PreviousState { get { return previousState; } }
    public string PreviousStateName { get { return previousStateName; } }

    public bool Initialized { get { return initialized; } }


    void Start()
    {
        InitializeStateMachine();
    }

    /// <summary>
    /// currentState must already be assigned in serialized data; it is enabled here without going
    /// through a transition.
    /// </summary>
    public void InitializeStateMachine()
    {
        if (!initialized)
        {
            initialized = true;
            allPossibleStates.InitializeHashtable();

            foreach (State s in allPossibleStates.hashtable.Values)
            {
                if (s != null)
                {
                    s.Initialize();
                }
            }
            currentState.DoEnable();
        }
    }

    /// <summary>
    /// Restores serialized lists for every state and the table itself so edits made in the editor
    /// survive leaving play mode.
    /// </summary>
    void OnApplicationQuit()
    {
        // HashTable doesn't exist yet, this can happen if you do a play and stop really fast.  Just return we don't need to serialize anything
        if (allPossibleStates.hashtable == null) return;

        foreach (State s in allPossibleStates.hashtable.Values)
        {
            if (s != null)
            {
                s.CleanUp();
            }
        }
        allPossibleStates.InitializeEditorLists();
    }

	private void Update()
	{
        currentState.DoAction();
	}

    // Public call for states and outside sources to send this state machine a message
	public void ReceiveMessage(string aMessage)
    {
        ChangeState(aMessage, false);
    }

    /// <summary>
    /// Assumes the previous state's type name is also the message leading back to it from the
    /// current state.
    /// </summary>
    public void ReturnToPreviousState()
    {
        ChangeState(previousState.GetType().Name, false);
    }

    /// <summary>
    /// Sets the state directly without DoDisable or DoEnable; an unknown name throws.
    /// </summary>
    public void ChangeLoadedState(string aStateName)
    {
        currentStateName = aStateName;
        currentState = allPossibleStates.hashtable[aStateName];
    }

    // State machine main function, where the state switching logic is
    private void ChangeState(string aMessage, bool aBypassEnable)
    {
        lock (stateLock)
        {
            // Attempt to change the state and do it if possible
            string tempState = currentState.AcceptMessage(aMessage);
            // A null result means the message has no transition, and nothing changes.
            if (tempState != null)
            {
                previousState = currentState;
                previousStateName = currentStateName;

                // The name from the transition table must be a key of allPossibleStates or this
                // throws after the old state was disabled.
                currentState = allPossibleStates.hashtable[tempState];
                currentStateName = tempState;

                if (!aBypassEnable)
                {
                    currentState.EnableState();
                }
            }
        }
    }

}
