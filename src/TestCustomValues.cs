/*
 * Registers one entry of each supported value type under the keys ValueA to ValueF and copies them
 * into the matching public test fields. The defaults are zero, false or empty rather than the
 * fields' current values, so SetupGameObject on an untouched table overwrites whatever the fields
 * held.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestCustomValues : CustomValues
{
	public int TestValueA;
	public float TestValueB;
	public bool TestValueC;
	public Vector2 TestValueD;
	public Vector3 TestValueE;
	public string TestValueF;


	public override bool SetupAllValues ()
	{
		if( base.SetupAllValues() == false ) return false;

		// As in InstructionalDialogue, the table built by the base call is swapped for a new empty
		// one before the entries are added.
		allValues = new Dictionary<string, ValueDescriptionBase>();

		allValues.Add( "ValueA", new ValueDescription< int >( ValueDescriptionTypes.INT, 0 ) );

		allValues.Add( "ValueB", new ValueDescription< float >( ValueDescriptionTypes.FLOAT, 0 ) );

		allValues.Add( "ValueC", new ValueDescription< bool >( ValueDescriptionTypes.BOOL, false ) );

		allValues.Add( "ValueD", new ValueDescription< Vector2 >( ValueDescriptionTypes.VECTOR2, Vector2.zero ) );

		allValues.Add( "ValueE", new ValueDescription< Vector3 >( ValueDescriptionTypes.VECTOR3, Vector3.zero ) );

		allValues.Add( "ValueF", new ValueDescription< string >( ValueDescriptionTypes.STRING, string.Empty ) );

		return true;
	}
			
	public override void SetupGameObject ()
	{
		TestValueA = ( allValues[ "ValueA" ] as ValueDescription< int > ).value;

		TestValueB = ( allValues[ "ValueB" ] as ValueDescription< float > ).value;

		TestValueC = ( allValues[ "ValueC" ] as ValueDescription< bool > ).value;

		TestValueD = ( allValues[ "ValueD" ] as ValueDescription< Vector2 > ).value;

		TestValueE = ( allValues[ "ValueE" ] as ValueDescription< Vector3 > ).value;

		TestValueF = ( allValues[ "ValueF" ] as ValueDescription< string > ).value;
	}
}
