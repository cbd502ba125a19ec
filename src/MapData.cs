/*
 * Parses one map record: ids, order, a required map id, level, content text, item counts, group
 * id, four difficulty numbers, and the notcardids and notcardnames strings. GameData indexes each
 * map by mapid and appends it to the MapGroupData for its groupid.
 */
using LitJson;

public class MapData
{
	public string mapid;
	public string mapname;
	/// <summary>
	/// orderid is parsed, but within a group GameData keeps maps in file order, not sorted by this
	/// value.
	/// </summary>
	public int orderid;
	public string needmapid;
	public int level;
	public string content;
	public int itemcount;
	public int itemcountnow;
	public string groupid;
	public int easy;
	public int normal;
	public int hard;
	public int lunatic;
	public string notcardids;
	public string notcardnames;

	public MapData ()
	{
	}

	static internal MapData createByJson(JsonData jsonData)
	{
		MapData mapData = new MapData ();
		mapData.mapid = (string)jsonData["mapid"];
		mapData.mapname = (string)jsonData["mapname"];
		mapData.orderid = int.Parse((string)jsonData["orderid"]);
		mapData.needmapid = (string)jsonData["needmapid"];
		mapData.level = int.Parse((string)jsonData["level"]);
		mapData.content = (string)jsonData["content"];
		mapData.itemcount = int.Parse((string)jsonData["itemcount"]);
		mapData.groupid = (string)jsonData["groupid"];
		// itemcountnow is not read from JSON. Each newly parsed map starts it at 0.
		mapData.itemcountnow = 0;
		// These two strings are kept raw and are not split into lists here.
		mapData.notcardids = (string)jsonData["notcardids"];
		mapData.notcardnames = (string)jsonData["notcardnames"];
		mapData.easy = int.Parse((string)jsonData["easy"]);
		mapData.normal = int.Parse((string)jsonData["normal"]);
		mapData.hard = int.Parse((string)jsonData["hard"]);
		mapData.lunatic = int.Parse((string)jsonData["lunatic"]);
		return mapData;
	}
}
