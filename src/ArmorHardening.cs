/// <summary>
/// Adds healthModifier to the player's maximum health and refills health to the new maximum.
/// bonusApplied stops repeated Enable calls from stacking the bonus. A death Disable keeps the
/// bonus; any other Disable removes it and refills. Enable must run before Disable, because the
/// Health reference is only looked up in Enable.
/// </summary>
public class ArmorHardening : Utility
{
    public int healthModifier;
    private Health health;
    private bool bonusApplied;

    public override void Enable(bool aInitialEnable)
    {
        base.Enable(aInitialEnable);
        if (health == null)
        {
            health = player.GetComponent<Health>();
        }
        if (!bonusApplied)
        {
            health.ModifyMaxHealth(healthModifier);
            bonusApplied = true;
        }
        health.health = health.maxHealth;
        health.UpdateHealthUI();
    }
    public override void Disable(bool aIsDeath)
    {
        base.Disable(aIsDeath);
        if (!aIsDeath)
        {
            health.ModifyMaxHealth(-healthModifier);
            bonusApplied = false;
            health.health = health.maxHealth;
            health.UpdateHealthUI();
        }
    }
}
