/*
 * Parses a "B" battle command: the attacker id, the raw points string, and one
 * BattleDataBuffUnattack per entry of the "targets" array, kept in array order.
 */
using System.Collections.Generic;
using LitJson;

public class BattleDataBuff
{
	public string cmd = "B";
	public int attackid;
	public string points;
	public List<BattleDataBuffUnattack> BattleDataBuffUnattacks;

	public BattleDataBuff ()
	{
	}

	static internal BattleDataBuff createByJson(JsonData jsonData)
	{
		BattleDataBuff battleDataBuff = new BattleDataBuff ();
		battleDataBuff.attackid = int.Parse((string)jsonData["attackid"]);
		battleDataBuff.points = (string)jsonData["points"];
		// The list is created before the loop, so an empty "targets" array still gives an empty,
		// non-null list.
		battleDataBuff.BattleDataBuffUnattacks = new List<BattleDataBuffUnattack> ();
		JsonData targetsData = jsonData["targets"];
		for (int i = 0; i < targetsData.Count; i++) {
			battleDataBuff.BattleDataBuffUnattacks.Add (BattleDataBuffUnattack.createByJson (targetsData [i]));
		}
		return battleDataBuff;
	}
}
