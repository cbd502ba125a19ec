/*
 * Parses a battle's outcome: the result, a next flag, a Settlement built by its own factory, and
 * one UserCardData per entry of "userCardDatas".
 */
using System.Collections.Generic;
using LitJson;

public class BattleResult
{
	/// <summary>
	/// The constants name 0 as lose and 1 as win. The parse itself does not check that result is
	/// one of them.
	/// </summary>
	public const int RESULT_LOSE = 0;
	public const int RESULT_WIN = 1;
	public int result;
	public int nextFlag;
	public List<UserCardData> userCardDatas;
	public Settlement settlement;

	public BattleResult ()
	{
	}

	static internal BattleResult createByJson(JsonData jsonData)
	{
		BattleResult battleResult = new BattleResult ();
		battleResult.result = int.Parse((string)jsonData["result"]);
		battleResult.nextFlag = int.Parse((string)jsonData["nextFlag"]);
		battleResult.settlement = Settlement.createtByJson (jsonData["settlement"]);
		JsonData userCardDatasJson = jsonData["userCardDatas"];
		// Built before the loop, so an empty array leaves an empty list rather than null.
		battleResult.userCardDatas = new List<UserCardData> ();
		for (int i = 0; i < userCardDatasJson.Count; i++) {
			battleResult.userCardDatas.Add (UserCardData.getUserCardByJson (userCardDatasJson [i]));
		}
		return battleResult;
	}
}
