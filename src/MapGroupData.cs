/*
 * A named group of maps with an integer point position. Its own fields come from a map JSON
 * record, and maps are attached later with addMapData.
 */
using System.Collections.Generic;
using LitJson;
public class MapGroupData
{
	public string groupid;
	public string groupname;
	public int pointx;
	public int pointy;
	public List<MapData> mapDatas;

	public MapGroupData ()
	{
		// The list is created in the constructor. That way addMapData works on groups built by
		// createByJson, which never touches mapDatas.
		mapDatas = new List<MapData> ();
	}

	public void addMapData(MapData mapData){
		mapDatas.Add (mapData);
	}

	static internal MapGroupData createByJson(JsonData jsonData)
	{
		MapGroupData mapGroup = new MapGroupData ();
		mapGroup.groupid = (string)jsonData["groupid"];
		mapGroup.groupname = (string)jsonData["groupname"];
		mapGroup.pointx = int.Parse((string)jsonData["pointx"]);
		mapGroup.pointy = int.Parse((string)jsonData["pointy"]);
		return mapGroup;
	}
}
