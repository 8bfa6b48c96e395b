using UnityEngine;
using console = cakeslice.DebugConsole;


public class ShipController : MonoBehaviour
{
    public DialogueUI dialogueUI;
    public bool defaultKeyboard = true;

    void Awake()
    {
        //ONLY called here so that DesignOptions can access GameInfoManager
        Singleton<GameInfoManager>.Instance.Initialize();
    }
}
