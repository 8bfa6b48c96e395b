/*
 * Applies a relic's player bonus according to its BonusType, changing the components held by
 * PlayerSharedData. Most types apply only while the relic count from PauseUIController is below 4,
 * and this controller keeps running totals so that each further stack builds on the last.
 * Knockback resistance is the exception, with no count check.
 */
using UnityEngine;

public class PlayerBonusController : MonoBehaviour {

  private PlayerSharedData playerSharedData;

  private float speedBonus = 1.0f;
  private float jetpackBonus = 1.0f;
  private float overheatCapBonusModifier = 1.0f;
  /// <summary>
  /// Per-stack steps for the three multipliers above; capacity and cooldown multipliers fall by
  /// this step while regen rises, e.g. 1.0, 0.8, 0.6 for capacity.
  /// </summary>
  private float overheatCapBonusPerStack = 0.2f;
  private float overheatRegenBonusModifier = 1.0f;
  private float overheatRegenBonusPerStack = 0.2f;
  private float utilityCooldownBonusModifier = 1.0f;
  private float utilityCooldownBonusPerStack = 0.2f;
  /// <summary>
  /// Per-stack resistance amounts, each lowered by resistBonusFalloff after use, so successive acid
  /// stacks add 17.5, 12.5 and 7.5.
  /// </summary>
  private float acidResistBonus = 17.5f;
  private float fireResistBonus = 17.5f;
  private float iceResistBonus = 17.5f;
  private float gasResistBonus = 17.5f;
  private float electricResistBonus = 17.5f;
  private float plasmaResistBonus = 17.5f;
  private float physResistBonus = 17.5f;
  private float impaleResistBonus = 17.5f;
  private float resistBonusFalloff = 5.0f;
  private int healthBonus = 25;

  private int regenBonusAmt = 2;
  private float regenBonusFreq = 2.0f;
  private float deathResistBonus = 7.5f;

  /// <summary>
  /// Goo threshold value pushed to GooManager, lowered by gooBonusIncrement per stack: 10, then 9,
  /// then 8.
  /// </summary>
  private int gooGetReqBonus = 11;
  private int gooBonusIncrement = 1;

  /// <summary>
  /// ApplyBonus needs this reference, so it must not be called before Start runs.
  /// </summary>
  void Start () {
    playerSharedData = GetComponent<PlayerSharedData>();
  }

  public void ApplyBonus(RelicData aRelicData) {
    // The count check below compares against this value, so whether it includes the relic being
    // applied decides how many stacks take effect.
    var count = PauseUIController.Instance.GetRelicCount(aRelicData);
    switch (aRelicData.BonusType) {
      case BONUS_TYPE.PlayerHealth:
        if (count < 4) {
          playerSharedData.Health.ModifyMaxHealth(healthBonus);
        }
        break;
      case BONUS_TYPE.PlayerJetpackFuel:
        if (count < 4) {
          playerSharedData.JetpackSharedData.initialJetpackTime += jetpackBonus;
        }
        break;
      case BONUS_TYPE.PlayerKnockbackResist:
        playerSharedData.PhysSharedData.ImmuneToKnockback = true;
        break;
      case BONUS_TYPE.PlayerOverheatCapacity:
        if (count < 4) {
          overheatCapBonusModifier -= overheatCapBonusPerStack;
          playerSharedData.WeaponManager.SetOverheatBonusReduction(overheatCapBonusModifier);
        }
        break;
      case BONUS_TYPE.PlayerOverheatRegen:
        if (count < 4) {
          overheatRegenBonusModifier += overheatRegenBonusPerStack;
          playerSharedData.WeaponManager.SetOverheatCooldownBonus(overheatRegenBonusModifier);
        }
        break;
      case BONUS_TYPE.PlayerSpeed:
        if (count < 4) {
          playerSharedData.PhysSharedData.maxHorizontalSpeed += speedBonus;
        }
        break;
      case BONUS_TYPE.PlayerUtilityCooldown:
        if (count < 4) {
          utilityCooldownBonusModifier -= utilityCooldownBonusPerStack;
          playerSharedData.UtilityManager.SetCooldownBonusModifier(utilityCooldownBonusModifier);
        }
        break;
      case BONUS_TYPE.PlayerHealthRegen:
        if (count < 4) {
          // Regen amount grows per stack: 4, then 6, then 8, every regenBonusFreq seconds.
          regenBonusAmt += 2;
          var tempHealth = playerSharedData.Health;
          tempHealth.regeneratesHealth = true;
          tempHealth.regenAmount = regenBonusAmt;
          tempHealth.regenFrequency = regenBonusFreq;
          tempHealth.StartHealthRegen();
        }
        break;
      case BONUS_TYPE.PlayerGooBonus:
        if (count < 4) {
          gooGetReqBonus -= gooBonusIncrement;
          playerSharedData.GooManager.bonusGooThreshhold = gooGetReqBonus;
        }
        break;
      case BONUS_TYPE.PlayerAcidResist:
        if (count < 4) {
          playerSharedData.Health.acidReduction += acidResistBonus;
          acidResistBonus -= resistBonusFalloff;
        }
        break;
      case BONUS_TYPE.PlayerFireResist:
        if (count < 4) {
          playerSharedData.Health.fireReduction += fireResistBonus;
          fireResistBonus -= resistBonusFalloff;
        }
        break;
      case BONUS_TYPE.PlayerIceResist:
        if (count < 4) {
          playerSharedData.Health.iceReduction += iceResistBonus;
          iceResistBonus -= resistBonusFalloff;
        }
        break;
      case BONUS_TYPE.PlayerGasResist:
        if (count < 4) {
          playerSharedData.Health.gasReduction += gasResistBonus;
          gasResistBonus -= resistBonusFalloff;
        }
        break;
      case BONUS_TYPE.PlayerElectricResist:
        if (count < 4) {
          playerSharedData.Health.electricReduction += electricResistBonus;
          electricResistBonus -= resistBonusFalloff;
        }
        break;
      case BONUS_TYPE.PlayerPlasmaResist:
        if (count < 4) {
          playerSharedData.Health.plasmaReduction += plasmaResistBonus;
          plasmaResistBonus -= resistBonusFalloff;
        }
        break;
      case BONUS_TYPE.PlayerPhysResist:
        if (count < 4) {
          // Unlike the other resistances, physResistBonus is not reduced afterwards, so each
          // physical stack adds the same 17.5.
          playerSharedData.Health.physReduction += physResistBonus;
        }
        break;
      case BONUS_TYPE.PlayerImpaleResist:
        if (count < 4) {
          playerSharedData.Health.impaleReduction += impaleResistBonus;
          impaleResistBonus -= resistBonusFalloff;
        }
        break;
      case BONUS_TYPE.PlayerDeathResist:
        if (count < 4) {
          playerSharedData.Health.canResistDeath = true;
          // Each stack adds 7.5 to the death resist chance.
          playerSharedData.Health.deathResistChance += deathResistBonus;
        }
        break;

      case BONUS_TYPE.None:
        Debug.Log("No bonus applied");
        break;
      // A relic type with no case here only logs an error and changes nothing.
      default:
        Debug.LogError("Error: does this relic have a bonus type applied? It should!");
        break;
    }
  }
}
