/*
 * Serializable pairing of a name with a float value, set through the constructor.
 */
using UnityEngine;

[System.Serializable]
public class ResourceSetup {
	
	public string name;
	public float value;
	
	public ResourceSetup(string _name , float _value){
		
		name = _name;
		value = _value;
		
	}
	
}
