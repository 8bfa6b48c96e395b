/*
 * Picks which of the caretaker's egg pouches are shielded. On enable it plays an armour sound,
 * sets the "Boss" music parameter and chooses a random SIDE value that differs from the previous
 * choice and is not all. It switches each pouch's shield by whether that value holds the pouch's
 * side flag, passes the value to every animator as "Pouch Shield Mask", and returns to Idle at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class ShieldPouches : State
{
    [Header("FMOD Events")]
    [SerializeField][EventRef]
    private string armorPlateSound;

    #region Private Variables
    private CaretakerSharedData sharedData;
    private CaretakerEggPouch.SIDE currentShieldedSides;
    private CaretakerEggPouch.SIDE[] sides;
    #endregion

    #region Overrides
    public override List<string> SetupTransitionKeys()
    {
        List<string> transitions = new List<string>();

        transitions.Add("Idle");

        return transitions;
    }

    public override void Initialize()
    {
        base.Initialize();

        sharedData = GetComponent<CaretakerSharedData>();
        // Caches every SIDE enum value once for random picks.
        sides = (CaretakerEggPouch.SIDE[])System.Enum.GetValues(typeof(CaretakerEggPouch.SIDE));
    }

    public override void DoEnable()
    {
        base.DoEnable();
        if (!string.IsNullOrEmpty(armorPlateSound))
        {
            AudioController.PlayOneShot(armorPlateSound, this.transform.position);

        }
        AudioController.MusicEvent.setParameterValue("Boss", 1.0f);
        UpdateShields();
    }
    #endregion

    #region Private Methods
    private void UpdateShields()
    {
        CaretakerEggPouch.SIDE newShieldedSides;
        do
        {
            // The loop draws until a value passes both checks, so SIDE needs at least one value
            // other than all and the current one.
            newShieldedSides = sides[NetRandom.Range(0, sides.Length)];
        }
        while (newShieldedSides == currentShieldedSides || newShieldedSides == CaretakerEggPouch.SIDE.all);//so that all shields are never active

        currentShieldedSides = newShieldedSides;

        foreach (var eggPouch in sharedData.EggPouches)
        {
            // HasFlag treats the chosen value as a bit mask, so a pouch is shielded when its side
            // bits are included.
            var shouldShield = newShieldedSides.HasFlag(eggPouch.Side);
            eggPouch.ActivateShield(shouldShield);
        }

        foreach (var animator in sharedData.Animators)
        {
            animator.SetInteger("Pouch Shield Mask", (int)newShieldedSides);
            animator.SetTrigger("Trigger Shields");
        }

        parentStateMachine.ReceiveMessage("Idle");
    }
    #endregion

    public override void DoDisable()
    {
        base.DoDisable();
    }
}
