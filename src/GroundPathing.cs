/*
 * A state with no transition keys and no behaviour beyond its base State.
 */
using UnityEngine;

public class GroundPathing : State
{
  public override System.Collections.Generic.List<string> SetupTransitionKeys()
  {
    System.Collections.Generic.List<string> transitionKeys = new System.Collections.Generic.List<string>();
    return transitionKeys;
  }
}
