/*
 * Applies a PlayerPalette to a player's visuals: torso and leg sprites, animators and materials,
 * the color of every colorized light, the material of every colorized renderer, the icon sprite
 * tinted with the primary color, and the hover particle tint. The PlayerDescription overload only
 * forwards that description's palette and icon.
 */
using UnityEngine;

public class PlayerPaletteController : MonoBehaviour
{
    // Some elements of the character can be reassigned colors, such as torso and leg sprites.
    //  Such elements will need the following
    public SpriteRenderer torsoSpriteRenderer;
    public Animator torsoAnimator;

    public SpriteRenderer legsSpriteRenderer;
    public Animator legsAnimator;

    public Light[] colorizedLights;
    public SpriteRenderer[] colorizedRenderers;
    public SpriteRenderer playerIcon;
    public ParticleSystemRenderer hoverRenderer;

    public void SwapPalette(PlayerDescription aPlayerDescription)
    {
        SwapPalette(aPlayerDescription.palette, aPlayerDescription.icon);
    }
    
    public void SwapPalette(PlayerPalette aNewPalette, Sprite aPlayerIcon)
    {
        torsoSpriteRenderer.sprite = aNewPalette.torsoSprite;
        torsoAnimator.runtimeAnimatorController = aNewPalette.torsoAnimator;
        torsoSpriteRenderer.material = aNewPalette.torsoMaterial;

        legsSpriteRenderer.sprite = aNewPalette.legSprite;
        legsAnimator.runtimeAnimatorController = aNewPalette.legAnimator;
        legsSpriteRenderer.material = aNewPalette.legMaterial;

        foreach (Light torsoLight in colorizedLights)
        {
            torsoLight.color = aNewPalette.colorizedLights;
        }

        foreach (SpriteRenderer colorizedRenderer in colorizedRenderers)
        {
            colorizedRenderer.material = aNewPalette.colorizedEffects;
        }

        playerIcon.sprite = aPlayerIcon;
        playerIcon.color = aNewPalette.primaryColor;

        // Renderer.material gives this renderer its own material instance, so the tint leaves the
        // shared material asset unchanged.
        hoverRenderer.material.SetColor("_TintColor", aNewPalette.colorizedLights);
    }
}
