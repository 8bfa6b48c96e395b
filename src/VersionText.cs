/*
 * On start, writes "Version " plus the GameVersion of the NetControllerImpl found under
 * GameInfoManager into this object's Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionText : MonoBehaviour
{
    private string versionNumberMajor;
    private string versionNumberMinor;
    private string versionNumberRepo;
    private string versionNumberFinal;
    private Text versionText;

    void Start()
    {
        versionText = this.gameObject.GetComponent<Text>();
        string gameVersion = "Version " + Singleton<GameInfoManager>.Instance.GetComponentInChildren<NetControllerImpl>().GameVersion;
        versionText.text = gameVersion;
    }
}
