/*
 * Assembles a whole battle from one JSON object: the map item, the player and enemy actor lists, a
 * timeline of battle commands, the user map, the result and the "macgic" number. Each timeline
 * entry is dispatched on its "cmd" letter to the matching BattleData* factory. The parsed objects
 * keep their JSON order in one untyped list, so readers must test each element's type or its cmd
 * field.
 */
using System.Collections.Generic;
using LitJson;

public class BattleData
{
	public MapItemData mapItem;
	public List<BattleActor> player;
	public List<BattleActor> enemys;
	/// <summary>
	/// Mixed list of BattleDataActor, BattleDataBuff, BattleDataDamage, BattleDataRound and
	/// BattleDataSpell objects, in timeline order.
	/// </summary>
	public List<object> battleDataList;
	public BattleResult battleResult;
	public UserMap userMap;
	public int macgic;

	public BattleData ()
	{
	}

	static internal BattleData createByJson(JsonData jsonData)
	{
		BattleData battleData = new BattleData ();
		// The "itemData" object is handed whole to MapItemData, which reads its keys from inside
		// it.
		JsonData itemData = jsonData["itemData"];
		battleData.mapItem = MapItemData.createByJson (itemData);
		JsonData playerData = jsonData["player"];
		battleData.player = new List<BattleActor> ();
		// An empty "player" array has Count 0 and yields an empty, non-null list. The enemy loop
		// below behaves the same way.
		for (int i = 0; i < playerData.Count; i++) {
			BattleActor battleActor = BattleActor.createByJson (playerData [i]);
			battleData.player.Add (battleActor);
		}
		JsonData enemysData = jsonData["enemys"];
		battleData.enemys = new List<BattleActor> ();
		for (int i = 0; i < enemysData.Count; i++) {
			BattleActor battleActor = BattleActor.createByJson (enemysData [i]);
			battleData.enemys.Add (battleActor);
		}
		JsonData battleDataJsonData = jsonData["battleData"];
		battleData.battleDataList = new List<object> ();
		for (int i = 0; i < battleDataJsonData.Count; i++) {
			// An entry whose cmd is not A, B, D, R or S is skipped silently. In that case the list
			// ends up shorter than the JSON array.
			switch ((string)battleDataJsonData[i]["cmd"]) {
			case "A":
				BattleDataActor battleDataActor = BattleDataActor.createByJson (battleDataJsonData [i]);
				battleData.battleDataList.Add (battleDataActor);
				break;
			case "B":
				BattleDataBuff battleDataBuff = BattleDataBuff.createByJson (battleDataJsonData [i]);
				battleData.battleDataList.Add (battleDataBuff);
				break;
			case "D":
				BattleDataDamage battleDataDamage = BattleDataDamage.createByJson (battleDataJsonData [i]);
				battleData.battleDataList.Add (battleDataDamage);
				break;
			case "R":
				BattleDataRound battleDataRound = BattleDataRound.createByJson (battleDataJsonData [i]);
				battleData.battleDataList.Add (battleDataRound);
				break;
			case "S":
				BattleDataSpell battleDataSpell = BattleDataSpell.createByJson (battleDataJsonData [i]);
				battleData.battleDataList.Add (battleDataSpell);
				break;
			}
		}
		JsonData userMapData = jsonData["userMap"];
		battleData.userMap = UserMap.getUserMapByJson (userMapData);
		battleData.battleResult = BattleResult.createByJson (jsonData["battleResult"]);
		battleData.macgic = int.Parse((string)jsonData["macgic"]);
		return battleData;
	}
}
