/*
 * Parses one equipment record: id, name, type, stat values, level, rarity, food and faith values,
 * sale gold, three flags, and text fields. Every numeric field comes from a JSON string through
 * int.Parse. A non-integer value therefore throws, and since GameData.initGameData has no handler,
 * loading of all later data files stops.
 */
using LitJson;

public class EquipmentData
{
	public string equipmentid;
	public string equipmentname;
	public int type;
	public int atk_mel;
	public int atk_rang;
	public int hp;
	public int def;
	public int hitrate;
	public int avoid;
	public int crit;
	public int speed;
	public int lucky;
	public int block;
	public int level;
	public int rarity;
	public int food;
	public int faith;
	public int sellgold;
	/// <summary>
	/// useflag, giftflag and sellflag are plain ints. This class does not restrict them to 0 or 1.
	/// </summary>
	public int useflag;
	public int giftflag;
	public int sellflag;
	public string description;
	public string property;
	/// <summary>
	/// cardids and cardnames are kept as raw strings and are not split here. Any splitting is left
	/// to the code that reads them.
	/// </summary>
	public string cardids;
	public string cardnames;

	public EquipmentData ()
	{
	}

	static internal EquipmentData createByJson(JsonData jsonData)
	{
		EquipmentData data = new EquipmentData ();
		data.equipmentid = (string)jsonData["equipmentid"];
		data.equipmentname = (string)jsonData["equipmentname"];
		data.type = int.Parse((string)jsonData["type"]);
		data.atk_mel = int.Parse((string)jsonData["atk_mel"]);
		data.atk_rang = int.Parse((string)jsonData["atk_rang"]);
		data.def = int.Parse((string)jsonData["def"]);
		data.hitrate = int.Parse((string)jsonData["hitrate"]);
		data.avoid = int.Parse((string)jsonData["avoid"]);
		data.lucky = int.Parse((string)jsonData["lucky"]);
		data.hp = int.Parse((string)jsonData["hp"]);
		data.block = int.Parse((string)jsonData["block"]);
		data.crit = int.Parse((string)jsonData["crit"]);
		data.speed = int.Parse((string)jsonData["speed"]);
		data.useflag = int.Parse((string)jsonData["useflag"]);
		data.giftflag = int.Parse((string)jsonData["giftflag"]);
		data.sellflag = int.Parse((string)jsonData["sellflag"]);
		data.level = int.Parse((string)jsonData["level"]);
		data.rarity = int.Parse((string)jsonData["rarity"]);
		data.food = int.Parse((string)jsonData["food"]);
		data.faith = int.Parse((string)jsonData["faith"]);
		data.sellgold = int.Parse((string)jsonData["sellgold"]);
		data.description = (string)jsonData["description"];
		data.property = (string)jsonData["property"];
		data.cardids = (string)jsonData["cardids"];
		// Keys are read in a different order than the fields are declared. The read order has no
		// effect, because each assignment is independent.
		data.cardnames = (string)jsonData["cardnames"];
		return data;
	}
}
