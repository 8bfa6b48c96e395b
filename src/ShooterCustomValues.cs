/*
 * Mirrors six public tuning fields for projectile shots into the value table, using their current
 * values as each entry's default. Entries filled later from text or from another component reach
 * the fields again only when SetupGameObject runs. That method reads each key back with the type
 * it was registered with, so changing a type in one method but not the other breaks the cast.
 */
using UnityEngine;

public class ShooterCustomValues : CustomValues
{
	public float projectileForce = 0.0f;

	public int idleLoopCount = 0;

	public int shotSequenceIndex = 0;

	public int shotCount = 0;

	public float angleVariance = 0.0f;

	public float angleOffset = 0.0f;

	public override bool SetupAllValues ()
	{
		if( base.SetupAllValues() == false ) return false;

		allValues.Add( "projectileForce", new ValueDescription< float >( ValueDescriptionTypes.FLOAT, projectileForce ) );

		allValues.Add( "idleLoopCount", new ValueDescription< int >( ValueDescriptionTypes.INT, idleLoopCount ) );

		allValues.Add( "shotSequenceIndex", new ValueDescription< int >( ValueDescriptionTypes.INT, shotSequenceIndex ) );

		allValues.Add( "shotCount", new ValueDescription< int >( ValueDescriptionTypes.INT, shotCount ) );

		allValues.Add( "angleVariance", new ValueDescription< float >( ValueDescriptionTypes.FLOAT, angleVariance ) );

		allValues.Add( "angleOffset", new ValueDescription< float >( ValueDescriptionTypes.FLOAT, angleOffset ) );

		return true;
	}

	/// <summary>
	/// The keys here must match the names registered above exactly, because a missing key throws on
	/// lookup.
	/// </summary>
	public override void SetupGameObject ()
	{
		projectileForce = ( allValues[ "projectileForce" ] as ValueDescription< float > ).value;

		idleLoopCount = ( allValues[ "idleLoopCount" ] as ValueDescription< int > ).value;

		shotSequenceIndex = ( allValues[ "shotSequenceIndex" ] as ValueDescription< int > ).value;

		shotCount = ( allValues[ "shotCount" ] as ValueDescription< int > ).value;

		angleVariance = ( allValues[ "angleVariance" ] as ValueDescription< float > ).value;

		angleOffset = ( allValues[ "angleOffset" ] as ValueDescription< float > ).value;
	}
}
