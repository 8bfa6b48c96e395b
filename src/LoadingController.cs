using UnityEngine;
using System;
using SmartLocalization;
using UnityEngine.UI;

/*
 * Class for loading levels.
 */
public class LoadingController : MonoBehaviour
{
    /*
     * Member Variables
     */
    [SerializeField]
    [Tooltip("Keys associated to tips or other loading message")]
    private string[] messageKeys;

    //Previous index used for random selection
    private static int lastMessageIndex = -1;

    [SerializeField]
    [Header("UI")]
    private Canvas[] canvases;

    [SerializeField]
    private Text messageField;

    private void OnEnable()
    {
        // The manager is initialized before any localized text is looked up.
        Singleton<GameInfoManager>.Instance.Initialize();

        //Holy schnikes. Canvases do not get camera attached for some reason, fix given here.
        foreach(Canvas canvas in canvases)
        {           
            CameraUtilities.AttachCameraToCanvas(canvas);
        }

        //Select random message if loading messages available
        if (messageKeys != null && messageKeys.Length > 0)
        {
            //Never select the same message twice
            int index;
            // lastMessageIndex is static, so it is remembered across loading screens. Drawing
            // repeats until the pick differs from the previous one, when more than one message exists.
            do { index = NetRandom.Range(0, messageKeys.Length); } while (lastMessageIndex == index && messageKeys.Length > 1);
            lastMessageIndex = index;

            //Set message
            messageField.text = LanguageManager.Instance.GetTextValue(messageKeys[index]);
        }
    }
}
