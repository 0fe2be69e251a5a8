using UnityEngine;

/// <summary>
/// One named amount of the money table; serializable so Unity shows it in the Inspector.
/// </summary>
[System.Serializable]
public class MoneySetup {
	
	public string name;
	public int value;
	
	public MoneySetup(string _name , int _value){
		
		name = _name;
		value = _value;
		
	}
	
}
