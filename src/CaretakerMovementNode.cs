/*
 * Empty marker component; CaretakerSharedData collects every instance in the scene as waypoints
 * for the body.
 */
using UnityEngine;

public class CaretakerMovementNode : MonoBehaviour 
{
}
