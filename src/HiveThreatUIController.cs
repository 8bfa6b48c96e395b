/*
 * Shows hive threat as a slider ratio and the bug count as text, and is visible only in
 * development builds.
 */
using UnityEngine;
using UnityEngine.UI;

public class HiveThreatUIController : BaseUIController
{
    public Slider threatSlider;
    public Text bugCountText;

    private void Start()
    {
        // Checked once at startup, so a later change to the build type does not toggle the panel.
        if(Singleton<GameInfoManager>.Instance.BuildType == BUILD_TYPE.Development)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void UpdateSlider(float currentHiveThreat, float maxHiveThreat)
    {
        threatSlider.value = currentHiveThreat / maxHiveThreat;
    }

    public void SetBugCount(int bugCount, int maxBugCount)
    {
        // For example, 12 and 40 produce "Bug Count: 12/40".
        bugCountText.text = "Bug Count: " + bugCount.ToString() + "/" + maxBugCount.ToString();
    }
}
