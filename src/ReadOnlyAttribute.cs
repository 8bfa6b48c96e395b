/*
 * Empty PropertyAttribute used as a marker on serialized fields, as in PlayerDescription.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
	
}
