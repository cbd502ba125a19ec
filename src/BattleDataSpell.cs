/*
 * Parses an "S" battle command: attacker id, raw points string, the spell id and name as text, and
 * an integer spell type. The spell id is kept as a string and is not resolved here.
 */
using LitJson;

public class BattleDataSpell
{
	public string cmd = "S";
	public int attackid;
	public string points;
	public string spellid;
	public string spellname;
	public int spelltype;

	public BattleDataSpell ()
	{
	}

	static internal BattleDataSpell createByJson(JsonData jsonData)
	{
		BattleDataSpell battleDataSpell = new BattleDataSpell ();
		battleDataSpell.attackid = int.Parse((string)jsonData["attackid"]);
		battleDataSpell.points = (string)jsonData["points"];
		battleDataSpell.spellid = (string)jsonData["spellid"];
		battleDataSpell.spellname = (string)jsonData["spellname"];
		battleDataSpell.spelltype = int.Parse((string)jsonData["spelltype"]);
		return battleDataSpell;
	}
}
