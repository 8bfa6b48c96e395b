/*
 * Sets up the boss panel. It binds the boss's Health to the HealthUIController on this panel,
 * shows the boss name, and swaps the background sprite and text color between the default and
 * enraged looks.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossUIController : BaseUIController
{
    [SerializeField]
    private Text nameTextField;
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Sprite defaultBackground;
    [SerializeField]
    private Color defaultTextColor;
    [SerializeField]
    private Sprite enragedBackground;
    [SerializeField]
    private Color enragedTextColor;

    private HealthUIController healthUI;
    private bool initialized;

    private void Initialize()
    {
        if (!initialized)
        {
            healthUI = GetComponent<HealthUIController>();
        }
    }

    public void InitializeBossComponents(GameObject aBoss)
    {
        Initialize();

        // The boss object must carry a Health component, which receives this panel's health UI.
        Health bossHealth = aBoss.GetComponent<Health>();
        bossHealth.Initialize(healthUI, true);       
    }

	public void UpdateName(string name){
        nameTextField.text = name;
    }

    public void ActivateEnragedState(bool aActivateEnrage = true)
    {
        if (aActivateEnrage)
        {
            backgroundImage.sprite = enragedBackground;
            nameTextField.color = enragedTextColor;
        }
        else
        {
            backgroundImage.sprite = defaultBackground;
            nameTextField.color = defaultTextColor;
        }
    }
}
