/*
 * An empty MonoBehaviour that adds no fields, methods or behaviour of its own.
 */
using UnityEngine;

namespace HiveJump.Campaign
{
    public class AlienAttackScreenProp : MonoBehaviour
    {
    }
}
