/*
 * Sets the health and shield sliders to current-to-maximum ratios for display.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthUIController : BaseUIController
{
    [SerializeField] private Slider healthSlider;
    public Slider HealthSlider { get { return healthSlider; } }

    [SerializeField] private Slider shieldSlider;
    public Slider ShieldSlider{ get { return shieldSlider; } }

    public void UpdateHealthSlider(float currentHealth, float maxHealth)
    {
        // For example, 30 of 120 health gives 0.25, a quarter-filled bar on a slider ranging 0 to
        // 1.
        healthSlider.value = currentHealth / maxHealth;
    }

    public void UpdateShieldSlider(float currentShield, float maxShield)
    {
        shieldSlider.value = currentShield / maxShield;
    }

    public virtual void TriggerHealth()
    {
       
    }
}
