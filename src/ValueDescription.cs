/*
 * Pairs a type tag with a typed value, so entries of different types share one dictionary and can
 * be cast back by their tag.
 */
using UnityEngine;

public class ValueDescriptionBase
{
	public ValueDescriptionTypes valueType;

	public ValueDescriptionBase( ValueDescriptionTypes aType )
	{
		valueType = aType;
	}
}

public class ValueDescription< T > : ValueDescriptionBase
{
	public T value;

	public ValueDescription ( ValueDescriptionTypes aType , T aValue ) : base( aType )
	{
		value = aValue;
	}
}
