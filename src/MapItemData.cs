/*
 * Parses the map item section of a battle: item and map ids, a flowids number, four battle_
 * strings and a battle_bgm string.
 */
using LitJson;

public class MapItemData
{
	public string mapitemid;
	public string mapid;
	public int difficulty;
	public int flowids;
	public string battle_e;
	public string battle_t;
	public string battle_b;
	public string battle_o;
	public string battle_bgm;

	public MapItemData ()
	{
	}

	static internal MapItemData createByJson(JsonData jsonData)
	{
		// BattleData.createByJson passes its "itemData" object here, so the keys below are looked
		// up inside that object.
		MapItemData mapItemData = new MapItemData ();
		mapItemData.mapitemid = (string)jsonData["mapitemid"];
		mapItemData.mapid = (string)jsonData["mapid"];
		// flowids is the only numeric field read, and int.Parse throws if its text is not an
		// integer.
		mapItemData.flowids = int.Parse((string)jsonData["flowids"]);
		mapItemData.battle_e = (string)jsonData["battle_e"];
		mapItemData.battle_t = (string)jsonData["battle_t"];
		mapItemData.battle_b = (string)jsonData["battle_b"];
		mapItemData.battle_o = (string)jsonData["battle_o"];
		mapItemData.battle_bgm = (string)jsonData["battle_bgm"];
		return mapItemData;
	}
}
