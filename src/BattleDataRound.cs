/*
 * Parses an "R" battle command, holding a round number taken from "rounds" and the raw points
 * string.
 */
using LitJson;

public class BattleDataRound
{
	public string cmd = "R";
	public int rounds;
	public string points;

	public BattleDataRound ()
	{
	}

	static internal BattleDataRound createByJson(JsonData jsonData)
	{
		BattleDataRound battleDataRound = new BattleDataRound ();
		battleDataRound.rounds = int.Parse((string)jsonData["rounds"]);
		battleDataRound.points = (string)jsonData["points"];
		return battleDataRound;
	}
}
