/*
 * Builds a Banquet from one JSON record whose numeric fields arrive as strings. Each number is
 * parsed with int.Parse, and a clock-style preparation time is derived from the seconds value.
 */
using LitJson;

public class Banquet
{
	public string type;
	public int level;
	public string name;
	public int food;
	public int gold;
	public int faith;
	public int redaytime;
	public int sumcount;
	public string readytime;

	public Banquet ()
	{
	}

	static internal Banquet createByJson(JsonData jsonData)
	{
		Banquet banquet = new Banquet ();
		banquet.type = (string)jsonData["type"];
		banquet.name = (string)jsonData["name"];
		banquet.level = int.Parse((string)jsonData["level"]);
		banquet.gold = int.Parse((string)jsonData["gold"]);
		banquet.food = int.Parse((string)jsonData["food"]);
		banquet.faith = int.Parse((string)jsonData["faith"]);
		banquet.redaytime = int.Parse((string)jsonData["redaytime"]);
		// Splits redaytime seconds into hh:mm:ss. For example, 3725 gives 01:02:05. Hours are not
		// wrapped at 24, so 90000 gives 25:00:00.
		banquet.readytime = string.Format ("{0:D2}:{1:D2}:{2:D2}", banquet.redaytime / 3600, banquet.redaytime % 3600 / 60, banquet.redaytime % 60);
		return banquet;
	}
}
