/*
 * Base for level components set up through a parameterless Initialize that each subclass supplies.
 */
using UnityEngine;

public abstract class RandomLevelFeature : MonoBehaviour
{
  abstract public void Initialize();
}
