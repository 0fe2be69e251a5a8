/*
 * Holds a fighter's stat values and bleed state as plain fields that can be edited in the
 * inspector, with no logic of its own.
 */
using UnityEngine;

public class FighterResource : MonoBehaviour {
	[Header("Plain Values")]
	public float health;
	public float stamina;
	public float healthRegenFactor;
	public float bleedChance;
	public float bleedDamage;
	public float armorModifier;
	public float weaponModifier;
	public float critChance;
	public float breakerModifier;
	[Header("Possible Effects")]
	public bool isBleeding;
	public float bleedTimer;

}
