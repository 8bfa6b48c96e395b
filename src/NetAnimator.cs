using UnityEngine;

/// <summary>
/// In lockstep play the Animator beside this is stepped by the game clock instead of the engine,
/// so animation-driven events land on the same frame on every peer.
/// </summary>
[RequireComponent(typeof(Animator))]
public class NetAnimator : MonoBehaviour
{
    private Animator animator;
    private bool driving;

    private void OnEnable()
    {
        animator = GetComponent<Animator>();
        driving = NetPlayer.UseNet && animator != null;
        if (driving)
            animator.enabled = false;
    }

    private void Update()
    {
        if (driving && animator != null)
            animator.Update(NetTime.deltaTime);
    }

    private void OnDisable()
    {
        if (driving && animator != null)
            animator.enabled = true;
        driving = false;
    }
}
