/*
 * Lazily created singleton that loads the static game tables from JSON files under Unity's
 * persistent data path and serves lookups by id. initGameData must run before any getter can find
 * data, and it reads the files in a fixed order. Spell comes before Skin because
 * CardSkin.createByJson resolves spell cards through this same instance. Tables keyed by a single
 * id throw on a repeated id, while blueprints, map groups and dialogs collect several records per
 * key.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Linq;

public class GameData
{
	/// <summary>
	/// Set on the first read of Instance and reused after that.
	/// </summary>
	private static volatile GameData instance;
	private SortedDictionary<string, Banquet> BanquetDictionary = new SortedDictionary<string, Banquet>();
	/// <summary>
	/// Blueprints grouped by integer type, each list in file order.
	/// </summary>
	private SortedDictionary<int, List<BluePrint>> BluePrintDictionary = new SortedDictionary<int, List<BluePrint>>();
	private SortedDictionary<string, CardBaseData> CardBaseDataDictionary = new SortedDictionary<string, CardBaseData>();
	private SortedDictionary<string, EquipmentData> EquipmentDataDictionary = new SortedDictionary<string, EquipmentData>();
	/// <summary>
	/// One MapGroupData per groupid. The map groups are also listed, ordered by key, through
	/// getMapGroupDataList.
	/// </summary>
	private SortedDictionary<string, MapGroupData> MapGroupDataDictionary = new SortedDictionary<string, MapGroupData>();
	private SortedDictionary<string, MapData> MapDataDictionary = new SortedDictionary<string, MapData>();
	private SortedDictionary<string, Quests> QuestsDictionary = new SortedDictionary<string, Quests>();
	private SortedDictionary<string, CardSkin> CardSkinDictionary = new SortedDictionary<string, CardSkin>();
	private SortedDictionary<string, SpellCard> SpellCardDictionary = new SortedDictionary<string, SpellCard>();
	/// <summary>
	/// Keyed by dialogid; each group holds that id's lines in file order.
	/// </summary>
	private SortedDictionary<string, DialogGroup> DialogGroupDictionary = new SortedDictionary<string, DialogGroup>();

	public static GameData Instance
	{
		get
		{
			// Only the object is created here. Its tables stay empty until initGameData is called.
			if (instance == null)
			{
				instance = new GameData();
			}
			return instance;
		}
	}

	public void initGameData()
	{
		// The files are opened by name with no extension, directly under this path.
		string gameSavePath = Application.persistentDataPath + "/";
		// The Spell table must load first, because CardSkin.createByJson, run for the Skin file
		// below, looks spell ids up in SpellCardDictionary.
		string spellStr = FileTool.ReadStringFromFile(gameSavePath + "Spell");
		JsonData spellJson = JsonMapper.ToObject(spellStr);
		for (int i = 0; i < spellJson.Count; i++)
		{
			SpellCard spellCard = SpellCard.createByJson(spellJson[i]);
			// Add throws ArgumentException on a repeated spellid, which stops initGameData. The
			// other single-id tables below behave the same way.
			SpellCardDictionary.Add(spellCard.spellid, spellCard);
		}
		string banquetStr = FileTool.ReadStringFromFile(gameSavePath + "Banquet");
		JsonData banquetJson = JsonMapper.ToObject(banquetStr);
		for (int i = 0; i < banquetJson.Count; i++)
		{
			Banquet banquet = Banquet.createByJson(banquetJson[i]);
			BanquetDictionary.Add(banquet.type, banquet);
		}

		string bluePrintStr = FileTool.ReadStringFromFile(gameSavePath + "Blueprint");
		JsonData bluePrintJson = JsonMapper.ToObject(bluePrintStr);
		for (int i = 0; i < bluePrintJson.Count; i++)
		{
			BluePrint bluePrint = BluePrint.createByJson(bluePrintJson[i]);
			// The first blueprint of a type creates the list and later ones append to it, so each
			// list keeps file order.
			if (BluePrintDictionary.ContainsKey(bluePrint.type))
			{
				BluePrintDictionary[bluePrint.type].Add(bluePrint);
			}
			else
			{
				BluePrintDictionary.Add(bluePrint.type, new List<BluePrint>());
				BluePrintDictionary[bluePrint.type].Add(bluePrint);
			}
		}

		string cardDataStr = FileTool.ReadStringFromFile(gameSavePath + "Card");
		JsonData cardDataJson = JsonMapper.ToObject(cardDataStr);
		for (int i = 0; i < cardDataJson.Count; i++)
		{
			CardBaseData cardBaseData = CardBaseData.createByJson(cardDataJson[i]);
			CardBaseDataDictionary.Add(cardBaseData.cardid, cardBaseData);
		}
		string equipmentStr = FileTool.ReadStringFromFile(gameSavePath + "Equipment");
		JsonData equipmentJson = JsonMapper.ToObject(equipmentStr);
		for (int i = 0; i < equipmentJson.Count; i++)
		{
			EquipmentData data = EquipmentData.createByJson(equipmentJson[i]);
			EquipmentDataDictionary.Add(data.equipmentid, data);
		}
		string mapStr = FileTool.ReadStringFromFile(gameSavePath + "Map");
		JsonData mapJson = JsonMapper.ToObject(mapStr);
		for (int i = 0; i < mapJson.Count; i++)
		{
			MapData mapData = MapData.createByJson(mapJson[i]);
			if (MapGroupDataDictionary.ContainsKey(mapData.groupid))
			{
				MapGroupData mapGroup = MapGroupDataDictionary[mapData.groupid];
				mapGroup.addMapData(mapData);
			}
			else
			{
				// The group is built from this same map record. As a result, a group's name and
				// point come from the first map seen with its groupid, and later maps' group
				// fields are ignored.
				MapGroupData mapGroup = MapGroupData.createByJson(mapJson[i]);
				mapGroup.addMapData(mapData);
				MapGroupDataDictionary.Add(mapGroup.groupid, mapGroup);
			}
			// A repeated mapid throws here, after the map has already been appended to its group.
			MapDataDictionary.Add(mapData.mapid, mapData);
		}

		string questsStr = FileTool.ReadStringFromFile(gameSavePath + "Quests");
		JsonData questsJson = JsonMapper.ToObject(questsStr);
		for (int i = 0; i < questsJson.Count; i++)
		{
			Quests quests = Quests.createByJson(questsJson[i]);
			QuestsDictionary.Add(quests.questsid, quests);
		}

		string skinStr = FileTool.ReadStringFromFile(gameSavePath + "Skin");
		JsonData skinJson = JsonMapper.ToObject(skinStr);
		for (int i = 0; i < skinJson.Count; i++)
		{
			CardSkin cardSkin = CardSkin.createByJson(skinJson[i]);
			CardSkinDictionary.Add(cardSkin.skinid, cardSkin);
		}
		string dialogStr = FileTool.ReadStringFromFile(gameSavePath + "Dialog");
		JsonData dialogJson = JsonMapper.ToObject(dialogStr);
		for (int i = 0; i < dialogJson.Count; i++)
		{
			Dialog dialog = Dialog.createByJson(dialogJson[i]);
			// Dialog lines are grouped the same way as maps. The first line with a dialogid
			// creates the group, and later lines append to it.
			if (DialogGroupDictionary.ContainsKey(dialog.dialogid))
			{
				DialogGroup dialogGroup = DialogGroupDictionary[dialog.dialogid];
				dialogGroup.addDialog(dialog);
			}
			else
			{
				DialogGroup dialogGroup = new DialogGroup(dialog.dialogid);
				dialogGroup.addDialog(dialog);
				DialogGroupDictionary.Add(dialogGroup.dialogid, dialogGroup);
			}
		}
		// Reached only when every file loaded without an exception.
		Debug.Log("数据加载完成！");
	}

	/// <summary>
	/// Like the other getters, this returns null for an unknown id. A null id makes
	/// SortedDictionary.ContainsKey throw ArgumentNullException.
	/// </summary>
	internal Quests getQuestsData(string questsid)
	{
		if (QuestsDictionary.ContainsKey(questsid))
		{
			return QuestsDictionary[questsid];
		}
		return null;
	}

	internal Banquet getBanquet(string type)
	{
		if (BanquetDictionary.ContainsKey(type))
		{
			return BanquetDictionary[type];
		}
		return null;
	}

	internal CardBaseData getCardData(string cardId)
	{
		if (CardBaseDataDictionary.ContainsKey(cardId))
		{
			return CardBaseDataDictionary[cardId];
		}
		return null;
	}

	internal DialogGroup getDialogGroup(string dialogid)
	{
		if (DialogGroupDictionary.ContainsKey(dialogid))
		{
			return DialogGroupDictionary[dialogid];
		}
		return null;
	}

	internal CardSkin getSkinData(string skinid)
	{
		if (CardSkinDictionary.ContainsKey(skinid))
		{
			return CardSkinDictionary[skinid];
		}
		return null;
	}

	internal EquipmentData getEquipmentData(string equipmentid)
	{
		if (EquipmentDataDictionary.ContainsKey(equipmentid))
		{
			return EquipmentDataDictionary[equipmentid];
		}
		return null;
	}

	internal SpellCard getSpellCard(string spellid)
	{
		if (SpellCardDictionary.ContainsKey(spellid))
		{
			return SpellCardDictionary[spellid];
		}
		return null;
	}

	internal MapData getMapData(string mapid)
	{
		if (MapDataDictionary.ContainsKey(mapid))
		{
			return MapDataDictionary[mapid];
		}
		return null;
	}

	internal MapGroupData getMapGroupData()
	{
		return null;
	}

	/// <summary>
	/// Copies the groups into a new list ordered by groupid under the default string comparer.
	/// Changing the list leaves the dictionary unchanged, but the group objects are shared.
	/// </summary>
	internal List<MapGroupData> getMapGroupDataList()
	{

		return MapGroupDataDictionary.Values.ToList();
	}

	/// <summary>
	/// Returns the stored list itself, so a caller that adds to or removes from it changes the
	/// table.
	/// </summary>
	internal List<BluePrint> getBluePrint(int type)
	{
		if (BluePrintDictionary.ContainsKey(type))
		{
			return BluePrintDictionary[type];
		}
		return null;
	}
}
