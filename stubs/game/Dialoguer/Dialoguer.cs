// Stand-in for Dialoguer (the project's modified API), not the library.
using System.Collections.Generic;

public class DialoguerTextData
{
    public readonly int dialogueID;
    public readonly string text;
    public readonly string name;
    public readonly DialoguerTextPhaseType windowType;
    public readonly string[] choices;

    public DialoguerTextData(int aDialogueID, string aText, string aName, DialoguerTextPhaseType aWindowType, string[] aChoices)
    {
        dialogueID = aDialogueID;
        text = aText;
        name = aName;
        windowType = aWindowType;
        choices = aChoices;
    }
}

public class DialoguerEvents
{
    public delegate void StartedHandler();
    public delegate void EndedHandler();
    public delegate void SuddenlyEndedHandler();
    public delegate void TextPhaseHandler(DialoguerTextData data);
    public delegate void WindowCloseHandler();

    public event StartedHandler onStarted;
    public event EndedHandler onEnded;
    public event SuddenlyEndedHandler onInstantlyEnded;
    public event TextPhaseHandler onTextPhase;
    public event WindowCloseHandler onWindowClose;

    internal void Clear() { onStarted = null; onEnded = null; onInstantlyEnded = null; onTextPhase = null; onWindowClose = null; }
    internal void Started() { if (onStarted != null) onStarted(); }
    internal void Ended() { if (onEnded != null) onEnded(); }
    internal void InstantlyEnded() { if (onInstantlyEnded != null) onInstantlyEnded(); }
    internal void TextPhase(DialoguerTextData d) { if (onTextPhase != null) onTextPhase(d); }
    internal void WindowClose() { if (onWindowClose != null) onWindowClose(); }
}

// The dialogue trees are editor data that is not here: each dialogue is one empty text phase,
// so a flow starts, shows its window, and ends on the next Continue.
public static class Dialoguer
{
    public enum POSITION { middleBottom }

    public static readonly DialoguerEvents events = new DialoguerEvents();
    static readonly Dictionary<int, float> globalFloats = new Dictionary<int, float>();
    static DialoguerCallback endCallback;

    public static bool isInitialized { get; private set; }
    public static int currentDialogue { get; private set; } = -1;
    public static POSITION position { get; private set; }

    static Dialoguer()
    {
        UnityEngine.EngineHost.Resetting += () => {
            events.Clear();
            globalFloats.Clear();
            endCallback = null;
            currentDialogue = -1;
            isInitialized = false;
        };
    }

    public static void Initialize()
    {
        isInitialized = true;
    }

    public static void StartDialogue(DialoguerDialogues aDialogue, POSITION aPosition = POSITION.middleBottom, DialoguerCallback aCallback = null)
    {
        position = aPosition;
        Begin((int)aDialogue, aCallback);
    }

    public static void StartDialogue(int aDialogueID) { Begin(aDialogueID, null); }

    static void Begin(int aDialogueID, DialoguerCallback aCallback)
    {
        if (!isInitialized) Initialize();
        currentDialogue = aDialogueID;
        endCallback = aCallback;
        events.Started();
        events.TextPhase(new DialoguerTextData(aDialogueID, string.Empty, string.Empty, DialoguerTextPhaseType.Text, new string[0]));
    }

    public static void ContinueDialogue()
    {
        if (currentDialogue < 0) return;
        Finish();
        events.Ended();
        Callback();
    }

    public static void EndDialogue()
    {
        if (currentDialogue < 0) return;
        Finish();
        events.InstantlyEnded();
        Callback();
    }

    static void Finish()
    {
        currentDialogue = -1;
        events.WindowClose();
    }

    static void Callback()
    {
        DialoguerCallback c = endCallback;
        endCallback = null;
        if (c != null) c();
    }

    public static float GetGlobalFloat(int aFloatID) { float v; globalFloats.TryGetValue(aFloatID, out v); return v; }
    public static void SetGlobalFloat(int aFloatID, float aValue) { globalFloats[aFloatID] = aValue; }
}
