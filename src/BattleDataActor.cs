/*
 * Parses an "A" battle command. Only the actor id and the raw points string are read; cmd is fixed
 * by its initializer, not taken from JSON.
 */
using System.Collections.Generic;
using LitJson;

public class BattleDataActor
{
	public string cmd = "A";
	public int actorid;
	public string points;
	public List<BattleDataBuffUnattack> BattleDataBuffUnattacks;

	public BattleDataActor ()
	{
	}

	static internal BattleDataActor createByJson(JsonData jsonData)
	{
		BattleDataActor battleDataActor = new BattleDataActor ();
		battleDataActor.actorid = int.Parse((string)jsonData["actorid"]);
		battleDataActor.points = (string)jsonData["points"];
		return battleDataActor;
	}
}
