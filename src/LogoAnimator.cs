/*
 * Exposes a logo's animator, canvas and controller, and forwards NextLogo to the controller.
 */
using UnityEngine;

public class LogoAnimator : MonoBehaviour
{
	[SerializeField]
	private Animator animator;
	[SerializeField]
	private Canvas canvas;

	[SerializeField]
	private LogosController controller;

	#region Property
	public Animator Animator { get { return animator; } }
	public LogosController Controller { get { return controller; } }
	public Canvas Canvas { get { return canvas; } }
	#endregion

	public void NextLogo() { controller.NextLogo(); }
}
