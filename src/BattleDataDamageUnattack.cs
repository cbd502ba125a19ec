/*
 * Holds one struck target of a damage command: its id, attack and damage types, the damage amount,
 * and the vhp and rdamage numbers.
 */
using LitJson;

public class BattleDataDamageUnattack
{
	public int unattackid;
	public int attacktype;
	public int damage;
	public int damagetype;
	public int vhp;
	public int rdamage;

	public BattleDataDamageUnattack ()
	{
	}

	static internal BattleDataDamageUnattack createByJson(JsonData jsonData)
	{
		BattleDataDamageUnattack battleDataDamageUnattack = new BattleDataDamageUnattack ();
		// All six fields go through int.Parse. A non-integer value in any one entry throws and
		// aborts the surrounding BattleData parse.
		battleDataDamageUnattack.unattackid = int.Parse((string)jsonData["unattackid"]);
		battleDataDamageUnattack.attacktype = int.Parse((string)jsonData["attacktype"]);
		battleDataDamageUnattack.damage = int.Parse((string)jsonData["damage"]);
		battleDataDamageUnattack.damagetype = int.Parse((string)jsonData["damagetype"]);
		battleDataDamageUnattack.vhp = int.Parse((string)jsonData["vhp"]);
		battleDataDamageUnattack.rdamage = int.Parse((string)jsonData["rdamage"]);
		return battleDataDamageUnattack;
	}
}
