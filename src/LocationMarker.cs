/*
 * Marker loaded from CSV values that builds a list of cinematic events from parallel
 * comma-separated columns and sorts by identifier, then marker index. SetupAllValues registers the
 * expected keys and their defaults in the inherited allValues dictionary, and SetupGameObject
 * reads them back through GetValue. Each column is split so that entry i of every list forms event
 * i.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocationMarker : CustomValues, IComparable 
{
	[SerializeField]
	private int identifier;
	public int Identifier { get { return identifier; } }

	[SerializeField]
	private int markerIndex;
	public int MarkerIndex { get { return markerIndex; } }

	private List<CinematicEvent> events = null;
	public List<CinematicEvent> Events { get { return events; } }
	
	/// <summary>
	/// Setup the HashTable
	/// </summary>
	/// <returns></returns>
	public override bool SetupAllValues()
	{
		// If the base setup fails, false is returned before the table is replaced.
		if(!base.SetupAllValues()) return false;
		
		// setup the hashtable
		allValues = new Dictionary<string, ValueDescriptionBase>();
		
		allValues.Add("markerIndex", new ValueDescription<int>(ValueDescriptionTypes.INT, 0));
		allValues.Add("eventID", new ValueDescription<string>(ValueDescriptionTypes.STRING, string.Empty));
		// The per-event columns are stored as strings so each can hold a comma-separated list, one
		// entry per event.
		allValues.Add("intValue", new ValueDescription<string>(ValueDescriptionTypes.STRING, string.Empty));
		allValues.Add("floatValue", new ValueDescription<string>(ValueDescriptionTypes.STRING, string.Empty));
		allValues.Add("stringValue", new ValueDescription<string>(ValueDescriptionTypes.STRING, string.Empty));
		allValues.Add("boolValue", new ValueDescription<string>(ValueDescriptionTypes.STRING, string.Empty));
		
		return true;
	}
	
	
	/// <summary>
	/// Setup the GameObject
	/// </summary>
	public override void SetupGameObject()
	{
		// get values from csv
		markerIndex = GetValue<int>("markerIndex");
		string ID = GetValue<string>("eventID");
		string intValues = GetValue<string>("intValue");
		string floatValues = GetValue<string>("floatValue");
		string stringValues = GetValue<string>("stringValue");
		string boolValues = GetValue<string>("boolValue");

		// A null eventID builds no list, so Events stays null unless it was set earlier.
		if(ID != null)
		{
			events = new List<CinematicEvent>();
			string[] IDs = ID.Split(',');
			string[] intVs = intValues.Split(',');
			string[] floatVs = floatValues.Split(',');
			string[] stringVs = stringValues.Split(',');
			string[] boolVs = boolValues.Split(',');
			// The ID list sets the event count, and a short column or empty entry falls back to 0,
			// null or false. For example, eventID "a,b" with intValue "5" gives a with 5 and b
			// with 0.
			for(int i = 0; i < IDs.Length; ++i)
			{
				events.Add(new CinematicEvent(IDs[i].Trim(),
				i >= intVs.Length || string.IsNullOrEmpty(intVs[i]) ? 0 : int.Parse(intVs[i].Trim()),
				i >= floatVs.Length || string.IsNullOrEmpty(floatVs[i]) ? 0 : float.Parse(floatVs[i].Trim()),
				i >= stringVs.Length || string.IsNullOrEmpty(stringVs[i]) ? null : stringVs[i].Trim(),
				i >= boolVs.Length || string.IsNullOrEmpty(boolVs[i]) ? false : bool.Parse(boolVs[i].Trim())));
			}
		}
	}

	/// <summary>
	/// Equal identifiers are ordered by marker index. Any other object, including null, throws.
	/// </summary>
	public int CompareTo(object aObject)
	{
		if(aObject is LocationMarker)
		{
			var marker = aObject as LocationMarker;
			if(identifier != marker.Identifier) return identifier.CompareTo(marker.Identifier);
			else return markerIndex.CompareTo(marker.MarkerIndex);
		}
		else throw new System.ArgumentException("Object is not a LocationMarker");
	}
}
