/*
 * Turns one JSON record into a BattleActor: a tag, two skin ids, hit points and a map position.
 * Every numeric field is read as a JSON string and parsed with int.Parse.
 */
using LitJson;

public class BattleActor
{
	public int tag;
	public string skinid;
	public string cskinid;
	public int atktype;
	public int summon;
	public int hp;
	public int hpmax;
	public int mappointx;
	public int mappointy;

	public BattleActor ()
	{
	}

	static internal BattleActor createByJson(JsonData jsonData)
	{
		BattleActor battleActor = new BattleActor ();
		// int.Parse throws FormatException for text that is not an integer. Because no caller
		// shown catches it, the whole BattleData parse stops.
		battleActor.tag = int.Parse((string)jsonData["tag"]);
		battleActor.skinid = (string)jsonData["skinid"];
		battleActor.cskinid = (string)jsonData["cskinid"];
		battleActor.atktype = int.Parse((string)jsonData["atktype"]);
		battleActor.summon = int.Parse((string)jsonData["summon"]);
		battleActor.hp = int.Parse((string)jsonData["hp"]);
		battleActor.hpmax = int.Parse((string)jsonData["hpmax"]);
		battleActor.mappointx = int.Parse((string)jsonData["mappointx"]);
		battleActor.mappointy = int.Parse((string)jsonData["mappointy"]);
		return battleActor;
	}
}
