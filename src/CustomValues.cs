/*
 * Holds a component's tunable values as a string-keyed table of typed entries and moves them
 * between that table, a serialized text form and the component's own fields. A subclass's
 * SetupAllValues registers its keys and defaults. InitializeAllValues or CopyValues then
 * overwrites entries, and SetupGameObject copies the entries back into fields. Most methods need
 * the protected table built first; ClearAllValues drops it so that setup can run again.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CustomValues : MonoBehaviour
{
	/// <summary>
	/// Null until SetupAllValues runs. Each entry carries a type tag, and the parsing and copy
	/// switches choose their cast by that tag.
	/// </summary>
	protected Dictionary< string, ValueDescriptionBase > allValues = null;

	/// <summary>
	/// Returns false without touching the table if it already exists, so overrides add their keys
	/// only on the first successful call.
	/// </summary>
	public virtual bool SetupAllValues()
	{
		if( allValues != null )
			return false;

		allValues = new Dictionary< string, ValueDescriptionBase >();

		return true;
	}

	public virtual void LoadDefaultValues(){}

	/// <summary>
	/// Setting the field to null is what lets a later SetupAllValues call rebuild the table.
	/// </summary>
	public void ClearAllValues()
	{
		allValues.Clear();
		allValues = null;
	}

	public abstract void SetupGameObject();

	/// <summary>
	/// Parses text such as "loopCount:3/loopLength:1.5", one entry per '/'-separated segment. Each
	/// non-empty segment needs a colon, and a segment whose key was never registered is ignored.
	/// </summary>
	public void InitializeAllValues( string aValueString )
	{
		string[] valueStrings = aValueString.Split( '/' );

		for( int i = 0; i < valueStrings.Length; i++ )
		{
			if ( string.IsNullOrEmpty( valueStrings[i] ) ) continue;

			string keyString = valueStrings[i].Substring( 0, valueStrings[i].IndexOf( ":" ) );

			// Everything after the first colon is the value, so a string value may contain colons
			// but not '/'.
			string valueString = valueStrings[i].Substring( valueStrings[i].IndexOf( ":" ) + 1 );

			ValueDescriptionBase valueDescription = null;

			allValues.TryGetValue( keyString, out valueDescription );
		
			if ( valueDescription == null ) continue;

			switch( valueDescription.valueType )
			{
				case ValueDescriptionTypes.INT:
					( allValues[ keyString ] as ValueDescription< int> ).value = int.Parse( valueString );
					break;
				case ValueDescriptionTypes.FLOAT:
					( allValues[ keyString ] as ValueDescription< float> ).value = float.Parse( valueString );
					break;
				case ValueDescriptionTypes.BOOL:
					( allValues[ keyString ] as ValueDescription< bool> ).value = bool.Parse( valueString );
					break;
				case ValueDescriptionTypes.VECTOR2:

					Vector2 vector2 = Vector2.zero;

					// Expects one wrapping character at each end. For "(1.5,2)" indexC is 4, so x
					// reads Substring(1,3) = "1.5" and y reads Substring(5,1) = "2".
					int indexC = valueString.IndexOf(",");

					string vector2stringA = valueString.Substring( 1 , indexC - 1 );

					string vector2stringB = valueString.Substring( indexC + 1 , valueString.Length - indexC - 2 );

					vector2.x = float.Parse( vector2stringA );
					vector2.y = float.Parse( vector2stringB );

					( allValues[ keyString ] as ValueDescription< Vector2> ).value = vector2;
					break;
				case ValueDescriptionTypes.VECTOR3:

					Vector3 vector3 = Vector3.zero;

					int indexA = valueString.IndexOf(",");

					// For "(1,2,3)" indexA is 2 and indexB is 4, which yields "1", "2" and "3";
					// the first and last commas bound the middle number.
					int indexB = valueString.LastIndexOf(",");

					string vector3stringA = valueString.Substring( 1 , indexA - 1 );

					string vector3stringB = valueString.Substring( indexA + 1 , indexB - indexA - 1 );

					string vector3stringC = valueString.Substring( indexB + 1 , valueString.Length - 2 - indexB );

					vector3.x = float.Parse( vector3stringA );
					vector3.y = float.Parse( vector3stringB );
					vector3.z = float.Parse( vector3stringC );

					( allValues[ keyString ] as ValueDescription< Vector3> ).value = vector3;
					break;
				case ValueDescriptionTypes.STRING:
					( allValues[ keyString ] as ValueDescription< string> ).value = valueString;
					break;
			}
		}
	}

	/// <summary>
	/// Returns false rather than touching a null table when setup has not run.
	/// </summary>
	public bool HasValues(){return allValues != null && allValues.Keys.Count != 0;}

	public int GetValuesCount(){return allValues.Count;}

	/// <summary>
	/// Walks the source's entries by index and writes each one into this object under the same key.
	/// This table must already hold every source key with the same type, or the lookup or the cast
	/// fails.
	/// </summary>
	public void CopyValues( CustomValues aOtherCustomValues )
	{
		for( int i = 0; i < aOtherCustomValues.GetValuesCount(); i ++ )
		{
			string key = aOtherCustomValues.GetValueName ( i );

			ValueDescriptionTypes type = aOtherCustomValues.GetValueType( key );

			switch ( type )
			{
				case ValueDescriptionTypes.INT: SetValue<int>( key, aOtherCustomValues.GetValue<int>( key ) ); break;
				case ValueDescriptionTypes.FLOAT: SetValue<float>( key, aOtherCustomValues.GetValue<float>( key ) ); break;
				case ValueDescriptionTypes.BOOL: SetValue<bool>( key, aOtherCustomValues.GetValue<bool>( key ) ); break;
				case ValueDescriptionTypes.VECTOR2: SetValue<Vector2>( key, aOtherCustomValues.GetValue<Vector2>( key ) ); break;
				case ValueDescriptionTypes.VECTOR3: SetValue<Vector3>( key, aOtherCustomValues.GetValue<Vector3>( key ) ); break;
				case ValueDescriptionTypes.STRING: SetValue<string>( key, aOtherCustomValues.GetValue<string>( key ) ); break;
			}
		}
	}

	/// <summary>
	/// Reports NONE for an unregistered key instead of throwing.
	/// </summary>
	public ValueDescriptionTypes GetValueType( string aKey )
	{
		ValueDescriptionBase valueDescritpion = null;

		allValues.TryGetValue( aKey, out valueDescritpion );
		
		return valueDescritpion == null ? ValueDescriptionTypes.NONE : valueDescritpion.valueType;
	}

	/// <summary>
	/// The key must exist and T must match the entry's registered type, otherwise the as-cast
	/// yields null.
	/// </summary>
	public T GetValue<T>( string aKey )
	{
		return ( allValues[ aKey ] as ValueDescription<T> ).value;
	}

	public void SetValue<T>( string aKey , T aValue )
	{
		( allValues[ aKey ] as ValueDescription<T> ).value = aValue;
	}

	/// <summary>
	/// Copies the keys into a new list on every call, so the index follows the dictionary's
	/// enumeration order and looping over all indices costs quadratic time.
	/// </summary>
	public string GetValueName( int aIndex )
	{
		List<string> keys = new List<string>( allValues.Keys );

		return keys.ToArray()[aIndex];
	}
}
