/*
 * One target entry of a buff command. It holds a target id and keeps the buff type and value as
 * unparsed strings.
 */
using LitJson;

public class BattleDataBuffUnattack
{
	public int targetid;
	public string type;
	public string value;

	public BattleDataBuffUnattack ()
	{
	}

	static internal BattleDataBuffUnattack createByJson(JsonData jsonData)
	{
		BattleDataBuffUnattack battleDataBuffUnattack = new BattleDataBuffUnattack ();
		// The JSON key here is "target", while the field is named targetid.
		battleDataBuffUnattack.targetid = int.Parse((string)jsonData["target"]);
		battleDataBuffUnattack.type = (string)jsonData["type"];
		battleDataBuffUnattack.value = (string)jsonData["value"];
		return battleDataBuffUnattack;
	}
}
