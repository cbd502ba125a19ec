/*
 * Parses a "D" battle command into the attacker id, the raw points string, and one
 * BattleDataDamageUnattack per element of the "unattack" array.
 */
using System.Collections.Generic;
using LitJson;

public class BattleDataDamage
{
	public string cmd = "D";
	public int attackid;
	public string points;
	public List<BattleDataDamageUnattack> BattleDataDamageUnattacks;

	public BattleDataDamage ()
	{
	}

	static internal BattleDataDamage createByJson(JsonData jsonData)
	{
		BattleDataDamage battleDataDamage = new BattleDataDamage ();
		battleDataDamage.attackid = int.Parse((string)jsonData["attackid"]);
		battleDataDamage.points = (string)jsonData["points"];
		// Created before the loop, so an empty "unattack" array gives an empty list rather than
		// null.
		battleDataDamage.BattleDataDamageUnattacks = new List<BattleDataDamageUnattack> ();
		JsonData unattacksData = jsonData["unattack"];
		for (int i = 0; i < unattacksData.Count; i++) {
			battleDataDamage.BattleDataDamageUnattacks.Add (BattleDataDamageUnattack.createByJson (unattacksData [i]));
		}
		return battleDataDamage;
	}
}
