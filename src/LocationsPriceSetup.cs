/*
 * Pairs a name with an integer price, serializable for Unity.
 */
using System;

[Serializable]
public class LocationsPriceSetup
{
	public string name;
	public int price;
	
	public LocationsPriceSetup(string _name, int _price)
	{
		this.name = _name;
		this.price = _price;
	}
}
