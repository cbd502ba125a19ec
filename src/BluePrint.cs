/*
 * Parses a blueprint record, including its required-equipment list. That list arrives as one
 * string of "|"-separated "equipmentid,count" pairs and is split into NeedEquipment objects.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One required equipment id and the count needed of it.
/// </summary>
public class NeedEquipment
{
	public string equipmentid;
	public int count;
	public NeedEquipment ()
	{
	}
}

public class BluePrint
{
	public string blueprintid;
	public string name;
	public int type;
	public int typelevel;
	public string type_name;
	public int developtype;
	public int gold;
	public List<NeedEquipment> needequipments;

	public BluePrint ()
	{
	}

	static internal BluePrint createByJson(JsonData jsonData)
	{
		BluePrint bluePrint = new BluePrint ();
		bluePrint.blueprintid = (string)jsonData["blueprintid"];
		bluePrint.name = (string)jsonData["name"];
		bluePrint.type = int.Parse((string)jsonData["type"]);
		// The JSON key is "typename", while the field is named type_name.
		bluePrint.type_name = (string)jsonData["typename"];
		bluePrint.typelevel = int.Parse((string)jsonData["typelevel"]);
		bluePrint.gold = int.Parse((string)jsonData["gold"]);
		bluePrint.developtype = int.Parse((string)jsonData["developtype"]);

		// Example: "E1,2|E5,1" gives two entries, (E1, 2) and (E5, 1). RemoveEmptyEntries drops
		// blank segments, such as the one left by a trailing "|".
		string needEquipmentsStr = (string)jsonData["needequipments"];
		bluePrint.needequipments = new List<NeedEquipment> ();
		// Every segment must contain a comma followed by an integer. An empty string needs nothing.
		string[] needEquipments = needEquipmentsStr.Split (new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < needEquipments.Length; i++) {
			NeedEquipment needEquipment = new NeedEquipment ();
			string[] equipments = needEquipments [i].Split (',');
			needEquipment.equipmentid = equipments [0];
			// Only the first two comma parts are used; anything after a second comma is ignored.
			needEquipment.count = int.Parse (equipments [1]);
			bluePrint.needequipments.Add (needEquipment);
		}
		return bluePrint;
	}
}
