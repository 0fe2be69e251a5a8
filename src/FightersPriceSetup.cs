/*
 * Serializable pair of a name and its whole-number price.
 */
using System;

[Serializable]
public class FightersPriceSetup
{
	public string name;
	public int price;
	
	public FightersPriceSetup(string _name, int _price)
	{
		this.name = _name;
		this.price = _price;
	}
}
