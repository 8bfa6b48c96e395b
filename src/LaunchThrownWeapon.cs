/*
 * Handles a player's thrown-weapon input. A Throw press launches a pooled bomb, Back throws the
 * player's backpack and Interact detonates the remote bombs already thrown. Ammo is bounded by a
 * maximum derived from the current bomb type's bombCount and an optional multiplier. The UI text
 * shows the ammo count, and a cooldown that depends on the bomb's explosion type spaces out
 * throws.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LaunchThrownWeapon : InputWeapon
{
    /// <summary>
    /// Seconds between throws; every throw sets it again from the explosion type.
    /// </summary>
    private float fireRate = 0.5f;

    private int ammo = 3;

    private int maxAmmo;

    [SerializeField, ReadOnly]
    private int maxAmmoMulitplier;

    public float linearForce;

    public float verticalForce;

    private float throwCooldown;

    private Vector3 lastDirection;

    /// <summary>
    /// Remote bombs thrown but not yet detonated; Interact empties it.
    /// </summary>
    private List<LaunchThrownWeaponProjectile> thrownBombs = new List<LaunchThrownWeaponProjectile>();

    private PlayerBackpack playerBackpack;

    private float backpackHorizontalForce;

    private float backpackVerticalForce;

    private bool useAmmo = true;

    private LaunchThrownWeaponProjectile currentBombType;

    public bool UseAmmo
    {
        get
        {
            return this.useAmmo;
        }
        set
        {
            this.useAmmo = value;
        }
    }

    public LaunchThrownWeaponProjectile AmmoType
    {
        get
        {
            return currentBombType;
        }
    }

    public void Initialize(PlayerUIController aPlayerUI, float aBackpackHorizontalForce, float aBackpackVerticalForce)
    {
        playerUI = aPlayerUI;
        // Requires a non-null UI, unlike UpdatePlayerUI, which checks for null.
        playerUI.BombTextField.text = ammo.ToString();
        backpackHorizontalForce = aBackpackHorizontalForce;
        backpackVerticalForce = aBackpackVerticalForce;
    }

    public void FillAmmo()
    {
        UpdateMaxAmmo();
        ammo = maxAmmo;
        UpdatePlayerUI();
    }

    public void ResetAmmo()
    {
        ammo = 0;
        UpdatePlayerUI();
    }

    public void IncreaseAmmo(int amt)
    {
        // For example, ammo 3, max 4 and amt 5 give 4; negative amounts stop at 0.
        ammo = Mathf.Clamp(ammo + amt, 0, maxAmmo);
        UpdatePlayerUI();
    }

    public void UpdateMaxAmmo()
    {
        // A multiplier of 0 or less means no multiplier: bombCount 4 with multiplier 2 gives 8,
        // and with 0 gives 4. A bomb type must already be set.
        maxAmmo = ((maxAmmoMulitplier > 0) ? (currentBombType.bombCount * maxAmmoMulitplier) : currentBombType.bombCount);
        UpdatePlayerUI();
    }

    public void ModifyMaxAmmoMultiplier(int amount)
    {
        // Does not recompute maxAmmo, so UpdateMaxAmmo or FillAmmo must follow for the new
        // multiplier to take effect.
        maxAmmoMulitplier = amount;
        UpdatePlayerUI();
    }

    public int GetMaxAmmoMultiplier()
    {
        return maxAmmoMulitplier;
    }

    private void UpdatePlayerUI()
    {
        if (null != playerUI)
        {
            playerUI.BombTextField.text = ammo.ToString();
        }
    }

    public int Ammo
    {
        get
        {
            return ammo;
        }
        set
        {
            ammo = value;
        }
    }

    public int MaxAmmo
    {
        get
        {
            return maxAmmo;
        }
    }

    public LaunchThrownWeaponProjectile BombType
    {
        set
        {
            currentBombType = value;
        }
    }

    public override bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring)
    {
        // The buttons are checked in this order and the first one pressed this frame wins. A Throw
        // press returns true even when the cooldown or empty ammo prevents the spawn.
        if (device.GetButtonDown("Throw"))
        {
            SpawnThrownObject(aPivot, aDirection);
            aIsFiring = true;
            return true;
        }
        if (device.GetButtonDown("Back"))
        {
            ThrowBackpack(aDirection);
            aIsFiring = true;
            return true;
        }
        if (device.GetButtonDown("Interact"))
        {
            float delay = 0f;
            // Detonations are staggered by 0.1 seconds; for example, three bombs go off after 0,
            // 0.1 and 0.2 seconds.
            for (int i = 0; i < thrownBombs.Count; i++)
            {
                thrownBombs[i].GetComponent<GrenadeRemote>().RemoteDetonate(delay);
                delay += 0.1f;
            }
            thrownBombs.Clear();
        }
        aIsFiring = false;
        return false;
    }

    private void SpawnThrownObject(GameObject aPivot, FixedVector2 aDirection)
    {
        // Throws only after the cooldown time has passed and while at least one bomb is left.
        if (throwCooldown < NetTime.time && ammo > 0)
        {
            LaunchThrownWeaponProjectile bomb = bulletObjectPool.GetObjectComponent<LaunchThrownWeaponProjectile>();
            bomb.transform.position = aPivot.transform.position;
            bomb.shooter = transform.root.gameObject;
            // The force is the aim direction scaled by linearForce plus an upward push; for
            // example, direction (1, 0), linear 10 and vertical 5 give (10, 5).
            FixedVector2 force = aDirection * (Fixed32)linearForce;
            force += FixedVector2.up * (Fixed32)verticalForce;
            bomb.Rigidbody.AddForce(force);
            bomb.OnThrow();
            AudioController.PlayOneShot(weaponSoundPath, transform.position);
            // With useAmmo off, throws are unlimited.
            if (useAmmo)
            {
                ammo--;
            }
            // Remote bombs wait for Interact instead of running a fuse.
            if (bomb.ExplosionType == WeaponSupplier.eExplosionTypes.BombRemote)
            {
                thrownBombs.Add(bomb);
            }
            else
            {
                bomb.BeginCountdown();
            }
            if (null != playerUI)
            {
                playerUI.BombTextField.text = ammo.ToString();
            }
            // A pinwheel bomb holds off the next throw for 5 seconds; every other type holds it
            // off for 0.5.
            if (bomb.ExplosionType == WeaponSupplier.eExplosionTypes.PinwheelExplosion)
            {
                fireRate = 5f;
            }
            else
            {
                fireRate = 0.5f;
            }
            throwCooldown = NetTime.time + fireRate;
        }
    }

    private void ThrowBackpack(FixedVector2 aDirection)
    {
        if (null == playerBackpack)
        {
            // The backpack component is looked up once on the root object and then cached.
            playerBackpack = transform.root.GetComponent<PlayerBackpack>();
        }
        // Throws only when a backpack is carried and throwing it is allowed; the velocity uses the
        // same direction-plus-upward formula as bombs.
        if (playerBackpack.HasBackpack && playerBackpack.canThrowBackpack)
        {
            FixedVector2 velocity = aDirection * (Fixed32)backpackHorizontalForce;
            velocity += FixedVector2.up * (Fixed32)backpackVerticalForce;
            playerBackpack.DropBackpack((Vector3)velocity, false, false);
            AudioController.PlayOneShot(weaponSoundPath, transform.position);
        }
    }

    public override void ClearEffects()
    {
    }

    public override void OnDeath()
    {
    }
}
