/*
 * Parses a card's base record: id, name, race number and race name, and the integer combat stats.
 * Each stat is parsed from a JSON string value with int.Parse. GameData stores these records keyed
 * by cardid.
 */
using LitJson;

public class CardBaseData
{
	public string cardid;
	public string cardname;
	public int race;
	public string racename;
	public int atk_mel;
	public int atk_rang;
	public int hp;
	public int def;
	public int hitrate;
	public int avoid;
	public int lucky;
	public int block;
	public int crit;

	public CardBaseData ()
	{
	}

	static internal CardBaseData createByJson(JsonData jsonData)
	{
		CardBaseData data = new CardBaseData ();
		data.cardid = (string)jsonData["cardid"];
		data.cardname = (string)jsonData["cardname"];
		// race is parsed as an integer, while racename is kept as separate text. Nothing here
		// checks that the two agree.
		data.race = int.Parse((string)jsonData["race"]);
		data.racename = (string)jsonData["racename"];
		data.atk_mel = int.Parse((string)jsonData["atk_mel"]);
		data.atk_rang = int.Parse((string)jsonData["atk_rang"]);
		data.def = int.Parse((string)jsonData["def"]);
		data.hitrate = int.Parse((string)jsonData["hitrate"]);
		data.avoid = int.Parse((string)jsonData["avoid"]);
		data.lucky = int.Parse((string)jsonData["lucky"]);
		data.hp = int.Parse((string)jsonData["hp"]);
		data.block = int.Parse((string)jsonData["block"]);
		data.crit = int.Parse((string)jsonData["crit"]);
		return data;
	}
}
