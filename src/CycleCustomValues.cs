/*
 * Registers loop count, loop length and sequence index as the three entries of the value table,
 * using the current inspector field values as defaults. After the table is filled from text or
 * from another component, SetupGameObject copies the entries back into the fields that the
 * read-only properties return.
 */
using UnityEngine;

public class CycleCustomValues : CustomValues
{
	[ Tooltip( "Base number of (animation) loops the object will go through" ) ]
	[ SerializeField ]
	private int loopCount = 0;

	[ Tooltip( "Time in seconds the loop will last" ) ]
	[ SerializeField ]
	private float loopLength = 0.0f;

	[ Tooltip( "An offset from loop count to create patterns" ) ]
	[ SerializeField ]
	private int sequenceIndex = 0;

	public int LoopCount {get{return loopCount;}}

	public float LoopLength {get{return loopLength;}}

	public int SequenceIndex {get{return sequenceIndex;}}

	public override bool SetupAllValues ()
	{
		if( base.SetupAllValues() == false ) return false;

		allValues.Add( "loopCount", new ValueDescription< int >( ValueDescriptionTypes.INT, loopCount ) );

		allValues.Add( "loopLength", new ValueDescription< float >( ValueDescriptionTypes.FLOAT, loopLength ) );

		allValues.Add( "sequenceIndex", new ValueDescription< int >( ValueDescriptionTypes.INT, sequenceIndex ) );

		return true;
	}

	public override void SetupGameObject ()
	{
		loopCount = ( allValues[ "loopCount" ] as ValueDescription< int > ).value;

		loopLength = ( allValues[ "loopLength" ] as ValueDescription< float > ).value;

		sequenceIndex = ( allValues[ "sequenceIndex" ] as ValueDescription< int > ).value;
	}
}
