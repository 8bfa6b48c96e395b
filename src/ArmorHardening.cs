public class ArmorHardening : Utility
{
    public int healthModifier;
    private Health health;

    /// <summary>
    /// Raising max health also refills health to the new maximum.
    /// </summary>
    public override void Enable(bool aInitialEnable)
    {
        base.Enable(aInitialEnable);
        if (health == null)
        {
            health = player.GetComponent<Health>();
        }
        health.ModifyMaxHealth(healthModifier);
        health.health = health.maxHealth;
        health.UpdateHealthUI();
    }
    public override void Disable(bool aIsDeath)
    {
        base.Disable(aIsDeath);
        // On death the bonus is left in place, so the next Enable must not stack it twice.
        if (!aIsDeath)
        {
            health.ModifyMaxHealth(-healthModifier);
            health.health = health.maxHealth;
            health.UpdateHealthUI();
        }
    }
}
