using UnityEngine;
using System.Linq;
using BraroLia;

public class Fighter : MonoBehaviour
{
	public int id;
	public string myName;
	public string myDescription;
	public bool isFemale;

	public Stats myStats;
	public int price;

	public int GetSumOfStats(){
		// Each stat is 0–10 after +, so the sum is 0–80.
		return ((int[])myStats).Sum ();
	}

	void Start () {

	}
	
	void Update () {

	}

	/// <summary>
	/// Eight 4-bit stats packed into one int, endurance in the lowest bits. For example, 0x21 gives
	/// endurance 1 and health 2. Every value must stay within 0–15 or it spills into the next
	/// field.
	/// </summary>
	[System.Serializable]
	public struct Stats
	{
		public int endurance ;		// max AP
		public int health;			// max HP
		public int regeneration;	// HP Regen per sec
		public int bleed ;			// initial bleed (biggest damage when get stunlooped)
		public int armor;			// defense rate
		public int weapon;			// damage rate
		public int crit;			// critical rate
		public int breaker;			// chance block breakers

		// Braking Down Convertor to Bit (implicit = implied/compiler decide, can chosed explicit)
		public static implicit operator Stats (int coded) => new Stats {
			endurance = coded & 0xF,			// 15
			health = (coded >> 4) & 0xF,		// 240
			regeneration = (coded >> 8) & 0xF, // 3840
			bleed = (coded >> 12) & 0xF,		// 61440
			armor = (coded >> 16) & 0xF,		// 983040
			weapon = (coded >> 20) & 0xF,		// 15728640
			crit = (coded >> 24) & 0xF,		// 251658240
			breaker = (coded >> 28) & 0xF			// at the 29th bit
		};

		//the getter versions, for easier codes in Main CS
		//example var array = (int[]) myStats;
		public static implicit operator int[] (Stats original) => 
		new int[] {original.endurance, original.health, original.regeneration, original.bleed, original.armor, original.weapon, original.crit, original.breaker};
		/// <summary>
		/// Keys 0–7 follow the int[] order. The getter builds a new array on every read and throws
		/// outside that range; the setter ignores such keys.
		/// </summary>
		public int this[int key] { //my getter and setters instead of arrays
			get { return ((int[])this) [key]; } //begin checking from the getter codes first
			set {  
				switch (key) {
				case 0: endurance = value; break;
				case 1: health = value; break;
				case 2: regeneration = value; break;
				case 3: bleed = value; break;
				case 4: armor = value; break;
				case 5: weapon = value; break;
				case 6: crit = value; break;
				case 7: breaker = value; break;
				default: break; //should not be out of this range
				}
			}
		}

		/// <summary>
		/// Every stat is raised by the same amount and capped at 10, which keeps each one within
		/// its 4 bits.
		/// </summary>
		public static Stats operator + (Stats original, int increment) =>
		new Stats { 
				endurance = Mathf.Min (10, original.endurance + increment),
				health = Mathf.Min (10, original.health + increment),
				regeneration = Mathf.Min (10, original.regeneration + increment),
				bleed = Mathf.Min (10, original.bleed + increment),
				armor = Mathf.Min (10, original.armor + increment),
				weapon = Mathf.Min (10, original.weapon + increment),
				crit = Mathf.Min (10, original.crit + increment),
				breaker = Mathf.Min (10, original.breaker + increment)
			};

		/// <summary>
		/// A breaker of 8 or more sets the sign bit, so the packed int goes negative. Decoding
		/// still masks it back correctly.
		/// </summary>
		public static explicit operator int (Stats original) => 
			original.breaker << 28
			| original.crit << 24
			| original.weapon << 20
			| original.armor << 16
			| original.bleed << 12
			| original.regeneration << 8
			| original.health << 4
			| original.endurance;
	}
}



//Not nested in order to be Serializable fully
[System.Serializable]
public class StatsPriceSetup {

	public string name;
	public int start_price;
	public int per_level;


	public StatsPriceSetup(string _name, int _start_price, int _per_level) {
		name = _name;
		start_price = _start_price;
		per_level = _per_level;
	}
}
