/*
 * Serializable pair of a name and its description, set in the inspector or through the
 * constructor.
 */
using UnityEngine;
using System;

[Serializable]
public class FightersDescriptionSetup
{
	public string name;
	public string description;
	
	public FightersDescriptionSetup(string _name, string _description)
	{
		this.name = _name;
		this.description = _description;
	}
}
