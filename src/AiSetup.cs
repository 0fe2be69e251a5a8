/*
 * Holds six AI behaviour chances, each meant to be 0 to 100. They exist as a serializable plain
 * class for tables and as an AiSetup component. GetSetup turns a table entry into a component by
 * creating a GameObject named after the entry and copying every chance across.
 */
using UnityEngine;

[System.Serializable]
public class AiTableSetup {
	public string name;
	public int toRepeatStance;
	public int toAttackAfterRepeatStance;
	public int toStanceResponseAfterAttack;
	public int toChangeStanceBeforeAttack;
	public int toDodgeInsteadOfBlock;
	public int toHeavyAttack;
	
	/// <summary>
	/// Each call creates a new GameObject in the scene, which the caller then owns. Range applies
	/// only in the inspector, so copied values outside 0 to 100 are kept as they are.
	/// </summary>
	public AiSetup GetSetup () {
		var o = new GameObject(name, typeof(AiSetup));
		var s = o.GetComponent<AiSetup>();
		s.toRepeatStance = toRepeatStance;
		s.toAttackAfterRepeatStance = toAttackAfterRepeatStance;
		s.toStanceResponseAfterAttack = toStanceResponseAfterAttack;
		s.toChangeStanceBeforeAttack = toChangeStanceBeforeAttack;
		s.toDodgeInsteadOfBlock = toDodgeInsteadOfBlock;
		s.toHeavyAttack = toHeavyAttack;
		return s;
	}
}

public class AiSetup : MonoBehaviour {
	[Header ("Stance Response")]
	[Range(0, 100)]
	[Tooltip ("Шанс встать в ту же стойку, что игрок")]
	public int toRepeatStance;
	[Range(0, 100)]
	[Tooltip ("Шанс атаковать после повтора стойки игрока")]
	public int toAttackAfterRepeatStance;
	
	[Header ("After Attack")]
	[Range(0, 100)]
	[Tooltip ("Шанс перейти к ответу на стойку игрока")]
	public int toStanceResponseAfterAttack;
	[Range(0, 100)]
	[Tooltip ("Шанс сменить стойку перед атакой, если не перешли к ответу на стойку игрока")]
	public int toChangeStanceBeforeAttack;
	
	[Header ("Special Chances")]
	[Range(0, 100)]
	[Tooltip ("Вероятность отскока вместо блока")]
	public int toDodgeInsteadOfBlock;
	[Range(0, 100)]
	[Tooltip ("Вероятность суперудара вместо обычного")]
	public int toHeavyAttack;
}
