using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controls what goo correlates to for each local player <br />
/// Eg. How much goo each player has, and setting the new goo
/// amount for each player
/// </summary>
public class GooManager : MonoBehaviour
{
    public Color addGooColor;				/// <summary>The color to use when the Bit Bub amount increases</summary>
    public Color subtractGooColor;			/// <summary>The color to use when the Bit Bub amount decreases</summary>

    [ReadOnly]
    public int goo;							/// <summary>The number of Goo the player has</summary>
    private int totalAccumulatedGoo;		/// <summary>The total number of Goo the player has accumulated since the start of the level</summary>
    private PlayerUIController playerUI;    /// <summary>The player UI for the Goo count</summary>

    private Dictionary<DISCOUNT_TYPE, float> discounts = new Dictionary<DISCOUNT_TYPE, float>();
    
    [HideInInspector]
    public int bonusGooThreshhold;
    /// <summary>
    /// Counts currency pickups since the last bonus; every bonusGooThreshhold pickups pays
    /// bonusGooAmount.
    /// </summary>
    private int bonusGooCollectCount;
    private int bonusGooAmount = 10;

    void Start ()
    {
    }

    public void SetupUI(PlayerUIController aPlayerUI)
    {
        playerUI = aPlayerUI;
        playerUI.UpdateGooAmount(goo, false);
    }

    /// <summary>
    /// Add Goo to the player.
    /// </summary>
    /// <param name="aAmount">The amount of Goo to add.</param>
    /// <param name="aDisplayGoo">Whether or not the Goo should be displayed.</param>
    public void AddGoo(int aAmount, bool aDisplayGoo = true)
    {
        goo += aAmount;
        playerUI.UpdateGooAmount(goo, aDisplayGoo);
        // The running total only grows; subtractions never reduce it.
        totalAccumulatedGoo += aAmount;
    }

    /// <summary>
    /// Subtract Goo from the player.
    /// </summary>
    /// <param name="aAmount">The amount of Goo to subtract.</param>
    /// <param name="aDisplayGoo">Whether or not the Goo should be displayed.</param>
    public void SubtractGoo(int aAmount, bool aDisplayGoo = true)
    {
        goo -= aAmount;
        playerUI.UpdateGooAmount(goo, aDisplayGoo);
    }

    /// <summary>
    /// Spawn a floater via the floater object pool.
    /// </summary>
    /// <param name="aText">The text to display on the floater.</param>
    /// <param name="aColoring">The color of the floater.</param>
    private void SpawnFloater(string aText, Color aColoring)
    {
        GameObject lText = HiveManager.Instance.GetPool("TextFloater").SpawnObject();
        FloatingText floatingText = lText.GetComponent<FloatingText>();
        floatingText.TextField.text = aText;
        floatingText.TextField.color = aColoring;
        lText.transform.position = transform.position;
        lText.GetComponent<Rigidbody2DExtended>().AddForce(new FixedVector2((Fixed32)NetRandom.Range(-3, 3), (Fixed32)NetRandom.Range(4, 4)));
    }

    public int GetGoo
    {
        get { return goo; }
    }

    public int GetTotalGoo
    {
        get { return totalAccumulatedGoo; }
    }

    /// <summary>
    /// The int is stored as a percentage; GetDiscount divides it by 100.
    /// </summary>
    public void SetDiscount(DISCOUNT_TYPE discountType, int discount)
    {
        discounts[discountType] = discount;
    }

    public float GetDiscount(DISCOUNT_TYPE discountType)
    {
        float value;
        if (discounts.TryGetValue(discountType, out value))
        {
            // Returns a multiplier: a stored 75 gives 0.75, while zero or an unset type gives 1,
            // meaning no change.
            return ((value == 0) ? 1 : value / 100);
        }
        return 1;
    }

    public void IncrementBonusGoo()
    {
        // A threshold of zero disables the bonus count.
        if (bonusGooThreshhold != 0)
        {
            bonusGooCollectCount++;
            if (bonusGooCollectCount >= bonusGooThreshhold)
            {
                bonusGooCollectCount = 0;
                // The bonus goes through AddGoo, so it also counts toward the accumulated total.
                AddGoo(bonusGooAmount);

            }
        }
    }

}
