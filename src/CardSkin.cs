/*
 * Parses a card skin record: stats, food and faith costs, author and description text, and four
 * dialog lines. It also reads three spell-card ids and resolves each at once through the GameData
 * singleton. Because those lookups read the spell dictionary, spell cards must be loaded before
 * skins are parsed; GameData.initGameData loads Spell first and Skin later. An id not found there
 * leaves the matching SpellCard field null instead of failing.
 */
using System;
using LitJson;

public class CardSkin
{
	public String skinid;
	public String cardid;
	public String skinname;
	public int atk_mel;
	public int atktype;
	public int atk_rang;
	public int range;
	public int def;
	public int deftype;
	public int hitrate;
	public int avoid;
	public int lucky;
	public int hp;
	public int block;
	public int crit;
	public int intel;
	public int speed;
	public int use_food;
	public int use_faith;
	public int jobid;
	public string jobname;
	public string spell_card_id_def;
	/// <summary>
	/// Resolved from spell_card_id_def during parsing. It is null when that id is not in GameData's
	/// spell dictionary.
	/// </summary>
	public SpellCard spellCardDef;
	public string spell_card_id_atk;
	public SpellCard spellCardAtk;
	public string spell_card_id_aid;
	public SpellCard spellCardAid;

	/// <summary>
	/// Text fields are copied as given, with no trimming or checks.
	/// </summary>
	public String author;
	public String description1;
	public String description2;

	public String dialog1;
	public String dialog2;
	public String dialog3;
	public String dialog4;

	public CardSkin ()
	{
	}

	static internal CardSkin createByJson(JsonData jsonData)
	{
		CardSkin cardSkin = new CardSkin ();
		cardSkin.skinid = (string)jsonData["skinid"];
		cardSkin.cardid = (string)jsonData["cardid"];
		cardSkin.skinname = (string)jsonData["skinname"];
		cardSkin.atk_mel = int.Parse((string)jsonData["atk_mel"]);
		cardSkin.atktype = int.Parse((string)jsonData["atktype"]);
		cardSkin.atk_rang = int.Parse((string)jsonData["atk_rang"]);
		cardSkin.range = int.Parse((string)jsonData["range"]);
		cardSkin.def = int.Parse((string)jsonData["def"]);
		cardSkin.hitrate = int.Parse((string)jsonData["hitrate"]);
		cardSkin.avoid = int.Parse((string)jsonData["avoid"]);
		cardSkin.lucky = int.Parse((string)jsonData["lucky"]);
		cardSkin.hp = int.Parse((string)jsonData["hp"]);
		cardSkin.block = int.Parse((string)jsonData["block"]);
		cardSkin.crit = int.Parse((string)jsonData["crit"]);
		cardSkin.intel = int.Parse((string)jsonData["intel"]);
		cardSkin.speed = int.Parse((string)jsonData["speed"]);
		cardSkin.use_food = int.Parse((string)jsonData["use_food"]);
		cardSkin.use_faith = int.Parse((string)jsonData["use_faith"]);
		cardSkin.author = (string)jsonData["author"];
		cardSkin.description1 = (string)jsonData["description1"];
		cardSkin.description2 = (string)jsonData["description2"];
		cardSkin.dialog1 = (string)jsonData["dialog1"];
		cardSkin.dialog2 = (string)jsonData["dialog2"];
		cardSkin.dialog3 = (string)jsonData["dialog3"];
		cardSkin.dialog4 = (string)jsonData["dialog4"];
		cardSkin.spell_card_id_atk = (string)jsonData["spell_card_id_atk"];
		// The lookup happens once, here. A spell card added to GameData later is not picked up by
		// a skin that is already parsed.
		cardSkin.spellCardAtk = GameData.Instance.getSpellCard (cardSkin.spell_card_id_atk);
		cardSkin.spell_card_id_def = (string)jsonData["spell_card_id_def"];
		cardSkin.spellCardDef = GameData.Instance.getSpellCard (cardSkin.spell_card_id_def);
		cardSkin.spell_card_id_aid = (string)jsonData["spell_card_id_aid"];
		cardSkin.spellCardAid = GameData.Instance.getSpellCard (cardSkin.spell_card_id_aid);
		return cardSkin;
	}
}
