/*
 * Idle behaviour that, on top of BugIdle, heals every collider in healingLayers within
 * healingRadius by healingAmount each time more than healingRate seconds have passed.
 */
using UnityEngine;

public class HealerIdle : BugIdle
{
  [SerializeField]
  float healingRate;
  [SerializeField]
  float healingRadius;
  [SerializeField]
  int healingAmount;
  [SerializeField]
  LayerMask healingLayers;

  float currentTime = 0;

  public override void DoEnable()
  {
    base.DoEnable();
    currentTime = 0;
  }

  public override void DoAction()
  {
    base.DoAction();
    currentTime += NetTime.deltaTime;
    if( currentTime > healingRate )
    {
      currentTime = 0;
      Collider2D[] colliders = Physics2D.OverlapCircleAll( transform.position, healingRadius, healingLayers );
      if( colliders != null )
      {
        foreach( Collider2D collider in colliders )
        {
          Health health = collider.gameObject.GetComponent<Health>();
          if( health == null )
          {
            // Falls back to the root's Health when the collider belongs to a child object.
            health = collider.transform.root.GetComponent<Health>();
          }
          health.Heal( healingAmount );
        }
      }
    }
  }
}
