/*
 * Each frame, polls colliders overlapping this object through NetTriggerHelper. FindEntering runs
 * only when UpdateFor reports at least one overlap. Every newly entering collider on a trigger
 * layer sends "Died" to this object's StateMachine.
 */
using UnityEngine;

public class ProximityHazard : MonoBehaviour
{
	[SerializeField]
	private LayerMask triggerLayers;

	private NetTriggerHelper triggerHelper;

	private Collider2D objectCollider;
	private void Start()
	{
		this.triggerHelper = new NetTriggerHelper(this.triggerLayers, 4);
		this.objectCollider = base.GetComponent<Collider2D>();
	}
	private void Update()
	{
		int count = this.triggerHelper.UpdateFor(this.objectCollider);

		if(count > 0)
		{
			count = this.triggerHelper.FindEntering();
			for(int i = 0; i < count; i++)
			{
				Collider2D collider2D = this.triggerHelper.entering[i];

				if((this.triggerLayers.value & 1 << collider2D.gameObject.layer) != 0)
				{
					// The message is sent once per entering collider, so two entering on the same
					// frame send it twice.
					base.gameObject.GetComponent<StateMachine>().ReceiveMessage("Died");
				}
			}
		}
	}
}
