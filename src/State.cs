using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for states whose transitions map an incoming message to the name of the next state.
/// </summary>
[System.Serializable]
public abstract class State : MonoBehaviour
{    
	[SerializeField]
	[DontSaveField]
	[HideInInspector]
	protected StateMachine parentStateMachine;

	
    [SerializeField]
    [HideInInspector]
    [DontSaveField]
	private TransitionHashTable transitions;
	[SerializeField]
	[HideInInspector]
    [DontSaveField]
	private TransitionHashTable customTransitions;


    protected bool initialized; 
    private bool safeToDelete = false;

    public bool Initialized 
    { 
        get { return initialized; } 
        set { initialized = value; } 
    }

    /// <summary>
    /// Transitions must be moved into their dictionaries before AcceptMessage or HasMessage are
    /// used, or those throw on a null dictionary.
    /// </summary>
    public virtual void Initialize()
    {
        // Prevents double initialization
        if (!initialized)
        {
            transitions.InitializeHashtable();
            customTransitions.InitializeHashtable();
            initialized = true;
        }
    }

    /// <summary>
    /// Copies transitions back into the serialized lists when play mode ends so the editor keeps
    /// them.
    /// </summary>
    public virtual void CleanUp()
    {
        // Playmode cleanup for serialization
        transitions.InitializeEditorLists();
        customTransitions.InitializeEditorLists();
    }

    // Returns new State or null, this must be checked by the parent FSM
    public string AcceptMessage(string aMessage)
    {
        string temp = null;
        
        // Built-in transitions are checked first; a custom transition with the same message is
        // never reached.
        if (transitions.hashtable.TryGetValue(aMessage, out temp) || customTransitions.hashtable.TryGetValue(aMessage, out temp))
        {
            // DoDisable runs only when a transition matches, so unknown messages leave the state
            // running.
            DoDisable();
        }
        return temp;
    }

    // Used when switching states to the enabled state
    public void EnableState()
    {
        DoEnable();
    }

    public bool HasMessage(string aMessage)
    {
        return transitions.hashtable.ContainsKey(aMessage) || customTransitions.hashtable.ContainsKey(aMessage);
    }


    // Virtual methods that the derived class can override
    // For custom state loading from state machine
    public virtual void OnAdd()
    { }

    // For custom state stuff when being enabled
    public virtual void DoEnable()
    { }

    // For custom state stuff
    public virtual void DoAction()
    { }

    // For custom state stuff when being disabled
    public virtual void DoDisable()
    { }

    // Derived classes set up a list of transition keys to easily ensure a key is loaded from the transition data asset
    public abstract List<string> SetupTransitionKeys();
}
