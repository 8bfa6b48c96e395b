/*
 * Registers column and row identifiers as string entries of the value table and copies them back
 * into the hidden public fields during SetupGameObject.
 */
using UnityEngine;

public class ScorcherNodeCustomValues : CustomValues
{
	[ HideInInspector ]
	public string columnID;

	[ HideInInspector ]
	public string rowID;

	public override bool SetupAllValues ()
	{
		if( base.SetupAllValues() == false ) return false;

		allValues.Add( "columnID", new ValueDescription< string >( ValueDescriptionTypes.STRING, columnID ) );

		allValues.Add( "rowID", new ValueDescription< string >( ValueDescriptionTypes.STRING, rowID ) );

		return true;
	}

	public override void SetupGameObject ()
	{
		columnID = ( allValues[ "columnID" ] as ValueDescription< string > ).value;

		rowID = ( allValues[ "rowID" ] as ValueDescription< string > ).value;
	}
}
