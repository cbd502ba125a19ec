/*
 * Holds the player's state parsed from LitJson replies, plus the network commands that refresh it.
 * PlayerData is a lazily created singleton whose initData clears and refills sorted dictionaries
 * of quests, maps, equipment, card equipment, cards and groups. The load order matters: card
 * parsing looks up card equipment through PlayerData.Instance, and group parsing looks up cards
 * the same way. Static factory methods turn JSON objects into plain data classes, reading most
 * numbers from strings with int.Parse. Commands send a form through NetFunc, and their updateData
 * patches PlayerData in place before calling the stored NetCallBackAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using RenriNix;

/// <summary>
/// Plain record of one news entry, filled by createByJson.
/// </summary>
public class News
{
    public String newsid;
    public String newsname;
    public String newscontent;
    public String actorname;

    /// <summary>
    /// Each key must be present and hold a string value, since the explicit casts on JsonData read
    /// it as a string.
    /// </summary>
    internal static News createByJson(JsonData jsonData)
    {
        return new News
        {
            newsid = (String)jsonData["newsid"],
            newsname = (String)jsonData["newsname"],
            newscontent = (String)jsonData["newscontent"],
            actorname = (String)jsonData["actorname"],
        };
    }
}

/// <summary>
/// Record of one quest definition, with its reward amounts in food, faith, gold and exp.
/// </summary>
public class Quests
{
    public String questsid;
    public String name;
    public String content;
    public String true_content;
    public String lm_message;
    public String cardid;
    public String cardname;
    public int type;
    public String cyclename;
    public int cycle;
    public int food;
    public int faith;
    public int gold;
    public int exp;
    public String skinid;
    public String others;

    /// <summary>
    /// Numeric fields arrive as JSON strings and go through int.Parse, so "12" becomes 12, while an
    /// empty or non-numeric string throws FormatException.
    /// </summary>
    internal static Quests createByJson(JsonData jsonData)
    {
        return new Quests
        {
            questsid = (String)jsonData["questsid"],
            name = (String)jsonData["name"],
            content = (String)jsonData["content"],
            true_content = (String)jsonData["true_content"],
            lm_message = (String)jsonData["lm_message"],
            skinid = (String)jsonData["skinid"],
            others = (String)jsonData["others"],
            cardid = (String)jsonData["cardid"],
            cardname = (String)jsonData["cardname"],
            type = int.Parse((String)jsonData["type"]),
            cyclename = (String)jsonData["cyclename"],
            cycle = int.Parse((String)jsonData["cycle"]),
            exp = int.Parse((String)jsonData["exp"]),
            food = int.Parse((String)jsonData["food"]),
            faith = int.Parse((String)jsonData["faith"]),
            gold = int.Parse((String)jsonData["gold"]),

        };
    }

}


/// <summary>
/// Record of one spell definition, built from JSON by createByJson.
/// </summary>
public class SpellCard
{
    public String spellid;
    public String name;
    public int stage;
    public int type;
    public int need_level;
    public String spell_point;
    public float spell_rate;
    public String content;
    /// <summary>
    /// need_level and type are read with int.Parse and spell_rate with float.Parse, so each must
    /// arrive as a numeric string.
    /// </summary>
    internal static SpellCard createByJson(JsonData jsonData)
    {
        return new SpellCard
        {
            spellid = (String)jsonData["spellid"],
            name = (String)jsonData["name"],
            need_level = int.Parse((String)jsonData["need_level"]),
            spell_point = (String)jsonData["spell_point"],
            spell_rate = float.Parse((String)jsonData["spell_rate"]),
            content = (String)jsonData["content"],
            type = int.Parse((String)jsonData["type"]),

        };
    }
}
/*************************UserData*********************************/
/*
 * 玩家数据
 */
public class PlayerData
{
    /// <summary>
    /// Backing field for Instance, created on the first read of that property.
    /// </summary>
    private static volatile PlayerData instance;
    /// <summary>
    /// SortedDictionary keeps keys unique and throws on Add of an existing key, so the update
    /// methods below check ContainsKey or Remove the key first.
    /// </summary>
    private SortedDictionary<int, UserGroup> UserGroupDictionary = new SortedDictionary<int, UserGroup>();
    private SortedDictionary<string, UserCardData> UserCardDataDictionary = new SortedDictionary<string, UserCardData>();
    private SortedDictionary<string, UserQuests> UserQuestsDictionary = new SortedDictionary<string, UserQuests>();
    private SortedDictionary<string, UserEquipment> UserEquipmentDictionary = new SortedDictionary<string, UserEquipment>();
    /// <summary>
    /// The key is cardid followed directly by equipmentid, so card "c1" with item "e2" is stored as
    /// "c1e2". getUserCardEquipmentById and updataUserCardEquipmentData build the same key.
    /// </summary>
    private SortedDictionary<string, UserCardEquipment> UserCardEquipmentDictionary = new SortedDictionary<string, UserCardEquipment>();
    private SortedDictionary<string, UserMap> UserMapDictionary = new SortedDictionary<string, UserMap>();
    private UserResources userResources;
    private UserBanquet userBanquet;
    private BattleData battleData;
    public MapGroupData CurrMapData;
    public UserGroup CurrUserGroup;
    public MapData CurrQQMap;
    public int CurrDiff;
    /// <summary>
    /// Starts empty and is replaced by the reply's newsid in initData.
    /// </summary>
    public String newsid = String.Empty;
    public PlayerData()
    {

    }

    /// <summary>
    /// Creates the shared PlayerData on first access. Every caller in this file goes through this
    /// property.
    /// </summary>
    public static PlayerData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerData();
            }
            return instance;
        }
    }

    /// <summary>
    /// Null until initData runs. initData replaces it with a new object, while updateDataByJson
    /// calls from the commands change the existing object in place.
    /// </summary>
    public UserResources UserResources
    {
        get
        {
            return userResources;
        }
    }


    public UserBanquet UserBanquet
    {
        get
        {
            return userBanquet;
        }
    }

    /// <summary>
    /// Stored and returned as given; PlayerData's own methods neither fill nor read it.
    /// </summary>
    public BattleData BattleData
    {
        set
        {
            battleData = value;
        }
        get
        {
            return battleData;
        }
    }

    /// <summary>
    /// Rebuilds all player state from one reply object holding the keys read below, replacing what
    /// an earlier call loaded.
    /// </summary>
    public void initData(JsonData data)
    {

        // Clearing first lets initData run again without Add throwing on keys left over from the
        // previous load.
        UserQuestsDictionary.Clear();
        UserEquipmentDictionary.Clear();
        UserCardEquipmentDictionary.Clear();
        UserCardDataDictionary.Clear();
        UserGroupDictionary.Clear();
        UserMapDictionary.Clear();

        /*读取整体*/
        JsonData userUserGroupLists = data["usergrouplist"];
        JsonData userUserCardDatas = data["usercarddatas"];
        JsonData userEquipments = data["userequipments"];
        JsonData userCardEquipments = data["usercardequipments"];
        JsonData userUserResources = data["userresources"];
        JsonData userUserQuests = data["userquests"];
        JsonData userUserBanquet = data["userbanquet"];
        JsonData userUserMaps = data["usermaps"];
        this.newsid = (String)data["newsid"];
        // Resources and the banquet become new objects on each call, so references taken earlier
        // from UserResources or UserBanquet keep the old values.
        this.userResources = UserResources.GetUserResources(userUserResources);
        updateUserQuests(userUserQuests);
        this.userBanquet = UserBanquet.getUserBanquetByJson(userUserBanquet);
        updateUserMap(userUserMaps);
        // Equipment ids must be unique in the reply. A repeated equipmentid makes Add throw
        // ArgumentException partway through, leaving the collections loaded after it empty.
        for (int i = 0; i < userEquipments.Count; i++)
        {
            UserEquipment userEquipment = UserEquipment.getUserEquipmentByJson(userEquipments[i]);
            UserEquipmentDictionary.Add(userEquipment.equipmentid, userEquipment);
        }

        // Card equipment is loaded before cards because UserCardData.getUserCardByJson resolves
        // its wq and fj slots through PlayerData.Instance.getUserCardEquipmentById. When initData
        // runs on Instance, those slots would otherwise resolve to null.
        for (int i = 0; i < userCardEquipments.Count; i++)
        {
            UserCardEquipment userCardEquipment = UserCardEquipment.getUserEquipmentByJson(userCardEquipments[i]);
            UserCardEquipmentDictionary.Add(userCardEquipment.cardid + userCardEquipment.equipmentid, userCardEquipment);
        }

        // Cards are loaded before groups because UserGroup.getUserGroup builds UserActor objects
        // that look up each card by id on PlayerData.Instance and call c_hp on it.
        for (int i = 0; i < userUserCardDatas.Count; i++)
        {
            UserCardData userCardData = UserCardData.getUserCardByJson(userUserCardDatas[i]);
            UserCardDataDictionary.Add(userCardData.cardId, userCardData);
        }

        for (int i = 0; i < userUserGroupLists.Count; i++)
        {
            UserGroup userGroup = UserGroup.getUserGroup(userUserGroupLists[i]);
            UserGroupDictionary.Add(userGroup.groupid,userGroup);
        }

    }

    //更新全部地图列中字段
    public void updateUserMap(JsonData data)
    {
        // Replaces the whole map set. A repeated mapid in data makes Add throw after the earlier
        // entries are already stored.
        this.UserMapDictionary.Clear();

        for (int i = 0; i < data.Count; i++)
        {
            UserMap userMap = UserMap.getUserMapByJson(data[i]);
            this.UserMapDictionary.Add(userMap.mapid, userMap);
        }
    }

    //更新某条地图数据
    public void updateUserMap(UserMap data)
    {
        // Inserts or overwrites by mapid, leaving other maps untouched.
        if (this.UserMapDictionary.ContainsKey(data.mapid))
        {
            this.UserMapDictionary[data.mapid] = data;
        } else
        {
            this.UserMapDictionary.Add(data.mapid, data);
        }
    }

    public UserMap getMapData(string mapid){

        // Returns null for an unknown mapid instead of throwing.
        if (UserMapDictionary.ContainsKey(mapid))
        {
            return UserMapDictionary[mapid];
        }
        return null;
    }


    public void updataUserCardData(List<UserCardData> userCardDatas)
    {
        // Applies each card in list order through the single-card overload, so with a duplicate
        // cardId the later entry wins.
        foreach (UserCardData userCardData in userCardDatas)
        {
            updataUserCardData(userCardData);
        }
    }

    public void updataUserCardData(UserCardData userCardData)
    {
        // Inserts the card or overwrites the entry with the same cardId.
        if (this.UserCardDataDictionary.ContainsKey(userCardData.cardId))
        {
            this.UserCardDataDictionary[userCardData.cardId] = userCardData;
        }
        else
        {
            this.UserCardDataDictionary.Add(userCardData.cardId, userCardData);
        }
    }

    public UserCardData getUserCardDataById(String cardId)
    {
        // Returns null when absent. UserActor dereferences the result at once, so the card ids it
        // uses must already be loaded.
        if (UserCardDataDictionary.ContainsKey(cardId))
        {
            return UserCardDataDictionary[cardId];
        }
        return null;
    }

    public List<UserCardData> getUserCardData()
    {
        // Returns a new list in cardId key order. Changing the list leaves the dictionary as it
        // is, though the UserCardData objects themselves are shared.
        return this.UserCardDataDictionary.Values.ToList();
    }

    public List<UserQuests> getUserQuestList()
    {
        // Returns a new list in questsid key order of the SortedDictionary.
        return this.UserQuestsDictionary.Values.ToList();
    }
    public List<UserQuests> getAcceptMainUserQuestList()
    {

        // Keeps quests whose acceptflag is 1 and whose definition type is 1 or 5; an accepted
        // quest of type 3 is left out. Each entry's quests field must be non-null, since its type
        // is read.
        List<UserQuests> mainQuests = new List<UserQuests>();
        foreach (UserQuests uq in UserQuestsDictionary.Values.ToList())
        {
            if (uq.acceptflag == 1)
            {
                if (uq.quests.type == 1
                    || uq.quests.type == 5)
                {
                    mainQuests.Add(uq);
                }
            }
        }

        return mainQuests;
    }


    public UserQuests getUserQuest(String questsid)
    {
        // Returns null for an unknown questsid.
        if (UserQuestsDictionary.ContainsKey(questsid))
        {
            return UserQuestsDictionary[questsid];
        }
        return null;
    }

    public List<UserMap> getMapList()
    {
        return this.UserMapDictionary.Values.ToList();
    }
    public void updataUserEquipment(List<UserEquipment> userEquipments)
    {
        // Each item goes through the single overload, so zero-count items in the list remove their
        // entries.
        foreach (UserEquipment userEquipment in userEquipments)
        {
            updataUserEquipment(userEquipment);
        }
    }
    public void updataUserEquipment(UserEquipment userEquipment)
    {

        // Replaces the stored item, or drops it when countnumber is 0. An item arriving with
        // countnumber 0 is removed and not added back, while one with 3 replaces the old entry.
        if (this.UserEquipmentDictionary.ContainsKey(userEquipment.equipmentid))
        {
            UserEquipmentDictionary.Remove(userEquipment.equipmentid);
        }
        if (userEquipment.countnumber != 0)
        {
            this.UserEquipmentDictionary.Add(userEquipment.equipmentid, userEquipment);
        }

    }

    public void updateSettlement(Settlement settlement)
    {

        // Applies a Settlement only once. The update flag, false after createtByJson, is set
        // before anything changes, so a second call with the same object returns at once.
        if(settlement.update)
            return;
        settlement.update = true;
        // Adds gold, food, faith and exp to the totals, and AddResources then calls
        // GameManager.Instance.UpdateTopRes.
        userResources.AddResources(settlement.gold, settlement.food, settlement.faith, settlement.exp);
        List<UserCardData> userCardDatas = settlement.userCardDatas;
        List<UserEquipment> userEquipments = settlement.userEquipments;
        // Zero-count items are removed, and cards are inserted or replaced by cardId.
        this.updataUserEquipment(userEquipments);
        this.updataUserCardData(userCardDatas);

    }

    public List<UserEquipment> getUserEquipmentByType (int type)
    {

        // Scans a snapshot of the keys and returns items whose equipmentData.type equals type, in
        // equipmentid key order. Each item needs non-null equipmentData.
        List<UserEquipment> list = new List<UserEquipment>();
        List<string> keys = UserEquipmentDictionary.Keys.ToList();
        for (int i = 0; i < keys.Count; i++)
        {
            if (UserEquipmentDictionary[keys[i]].equipmentData.type == type)
            {
                list.Add(UserEquipmentDictionary[keys[i]]);
            }
        }
        return list;
    }

    public List<UserEquipment> getUserEquipmentCanUse()
    {

        // Same scan as getUserEquipmentByType, keeping items whose equipmentData.useflag is 1.
        List<UserEquipment> list = new List<UserEquipment>();
        List<string> keys = UserEquipmentDictionary.Keys.ToList();
        for (int i = 0; i < keys.Count; i++)
        {
            if (UserEquipmentDictionary[keys[i]].equipmentData.useflag == 1)
            {
                list.Add(UserEquipmentDictionary[keys[i]]);
            }
        }
        return list;
    }


    internal void updataUserGroup(UserGroup userGroup){
        // Replaces any group with the same groupid. Remove then Add gives the same result as
        // overwriting the entry.
        if (this.UserGroupDictionary.ContainsKey(userGroup.groupid))
        {
            UserGroupDictionary.Remove(userGroup.groupid);
        }
        this.UserGroupDictionary.Add(userGroup.groupid, userGroup);
    }

    public UserGroup getUserGroupById(int groupid)
    {

        // Returns null for an unknown groupid.
        if (UserGroupDictionary.ContainsKey(groupid))
        {
            return UserGroupDictionary[groupid];
        }

        return null;
    }

    public UserEquipment getUserEquipmentById(string equipmentId)
    {
        // Returns null for an item the player does not hold.
        if (UserEquipmentDictionary.ContainsKey(equipmentId))
        {
            return UserEquipmentDictionary[equipmentId];
        }

        return null;
    }

    public List<UserCardEquipment> getUserCardEquipmentListById(string cardid, int equipType)
    {
        // Scans every card-item pair and keeps those of this card whose equipmentData.type
        // matches, for example type 1 for items that ChangeUserEquipment puts in the wq slot.
        List<UserCardEquipment> list = new List<UserCardEquipment>();
        List<string> keys = this.UserCardEquipmentDictionary.Keys.ToList();
        for (int i = 0; i < keys.Count; i++)
        {
            UserCardEquipment userCardEquipment = UserCardEquipmentDictionary[keys[i]];
            if (userCardEquipment.cardid.Equals(cardid) && userCardEquipment.equipmentData.type == equipType)
            {
                list.Add(UserCardEquipmentDictionary[keys[i]]);
            }
        }
        return list;
    }

    public UserCardEquipment getUserCardEquipmentById(string cardid, string equipmentid)
    {
        // Builds the same concatenated key as initData, so card "c1" and item "e2" look up "c1e2".
        // Returns null when absent, and getUserCardByJson stores that null in the slot.
        string key = cardid + equipmentid;
        if (UserCardEquipmentDictionary.ContainsKey(key))
        {
            return UserCardEquipmentDictionary[key];
        }

        return null;
    }

    public void AddEquipment(string equipmentid, int count)
    {

        // Changes the count in place, and only for items already held; an unknown id is ignored.
        // Unlike updataUserEquipment, the entry stays even when the count reaches 0.
        UserEquipment userEquipment = this.getUserEquipmentById(equipmentid);
        if (userEquipment != null)
        {
            userEquipment.countnumber += count;
        }

    }

    public void updataUserCardEquipmentData(UserCardEquipment userCardEquipment)
    {
        // Replaces any entry with the same cardid+equipmentid key.
        string key = userCardEquipment.cardid + userCardEquipment.equipmentid;
        if (UserCardEquipmentDictionary.ContainsKey(key))
        {
            UserCardEquipmentDictionary.Remove(key);
        }
        UserCardEquipmentDictionary.Add(key, userCardEquipment);
    }

    /// <summary>
    /// Quests are added in three passes: completed ones, then accepted but not completed ones, then
    /// the other ones not completed. Add throws if one quest id is added twice.
    /// </summary>
    public void updateUserQuests(JsonData userUserQuests)
    {
        // Clearing first lets this method replace the quest set after initData has filled it.
        this.UserQuestsDictionary.Clear();
        List<UserQuests> list = new List<UserQuests>();
        // Every entry is parsed before any is stored, so a parse failure leaves the dictionary
        // empty rather than half filled.
        for (int i = 0; i < userUserQuests.Count; i++)
        {
            UserQuests uq = UserQuests.getUserQuestsByJson(userUserQuests[i]);
            list.Add(uq);
        }
        // The three conditions do not overlap: complete; accepted and not complete; neither. So
        // each parsed quest is added exactly once.
        foreach (UserQuests uq in list)
        {
            if (uq.complete)
            {
                this.UserQuestsDictionary.Add(uq.questsid, uq);
            }
        }
        foreach (UserQuests uq in list)
        {
            if (uq.acceptflag == 1 && !uq.complete)
            {
                this.UserQuestsDictionary.Add(uq.questsid, uq);
            }
        }
        foreach (UserQuests uq in list)
        {
            if (uq.acceptflag != 1 && !uq.complete)
            {
                this.UserQuestsDictionary.Add(uq.questsid, uq);
            }
        }
    }
}

/// <summary>
/// Rewards and changed cards and items from one reply, applied to PlayerData by updateSettlement.
/// </summary>
public class Settlement{
    public int exp;
    public int gold;
    public int food;
    public int faith;
    public int wood;
    public int stone;
    public int steel;
    public int leather;
    public int blueprint;
    /// <summary>
    /// Set by updateSettlement so that the same object is applied only once.
    /// </summary>
    public bool update;
    public List<UserCardData> userCardDatas;
    public List<UserEquipment> userEquipments;
    /// <summary>
    /// Reads exp, food, faith and gold from numeric strings. Each card's equipment slots are looked
    /// up in PlayerData.Instance, not among this settlement's items.
    /// </summary>
    internal static Settlement createtByJson(JsonData jsonData)
    {
        Settlement settlement = new Settlement();
        settlement.userCardDatas = new List<UserCardData>();
        settlement.userEquipments = new List<UserEquipment>();
        settlement.update = false;
        settlement.exp = int.Parse((String)jsonData["exp"]);
        settlement.food = int.Parse((String)jsonData["food"]);
        settlement.faith = int.Parse((String)jsonData["faith"]);
        settlement.gold = int.Parse((String)jsonData["gold"]);
        JsonData userCardDatas = jsonData["userCardDatas"];
        JsonData userEquipments = jsonData["userEquipments"];

        for (int i = 0; i < userEquipments.Count; i++)
        {
            UserEquipment userEquipment = UserEquipment.getUserEquipmentByJson(userEquipments[i]);
            settlement.userEquipments.Add(userEquipment);
        }
        for (int i = 0; i < userCardDatas.Count; i++)
        {
            UserCardData userCardData = UserCardData.getUserCardByJson (userCardDatas[i]);
            settlement.userCardDatas.Add(userCardData);
        }

        return settlement;
    }
}


/// <summary>
/// A numbered group of actors, each one a card placed at map coordinates.
/// </summary>
public class UserGroup
{
    public int groupid;
    public List<UserActor> actorList;

    /// <summary>
    /// Parses actorData as semicolon-separated cardid,x,y entries: "c1,0,2;c2,1,3" gives two actors
    /// with tags 0 and 1. An empty actorData still yields one entry, and its missing fields make
    /// the indexing throw.
    /// </summary>
    internal static UserGroup getUserGroup(JsonData jsonData)
    {
        UserGroup userGroup = new UserGroup();
        userGroup.groupid = int.Parse((String)jsonData["groupid"]);
        String ActorData = (String)jsonData["actorData"];
        String[] actorlist = ActorData.Split(';');
        userGroup.actorList = new List<UserActor>();
        for (int i = 0; i < actorlist.Length; i++)
        {
            String[] actorDatastr = actorlist[i].Split(',');

            UserActor userActor = new UserActor();
            // The entry's position becomes the tag. setData fetches the card from
            // PlayerData.Instance, so the cards must be loaded first.
            userActor.setData(i, actorDatastr[0], int.Parse(actorDatastr[1]), int.Parse(actorDatastr[2]));
            userGroup.actorList.Add(userActor);
        }
        return userGroup;

    }


    /// <summary>
    /// Sums the skin costs over all actors, with faith at index 0 and food at index 1. Skins
    /// costing faith 2 and food 5, and faith 1 and food 3, give [3, 8].
    /// </summary>
    internal int[] GetExpend()
    {
        int[] expend = new int[2];
        for (int i = 0; i < actorList.Count; i++)
        {
            UserCardData userCardData = actorList[i].userCardData;
            expend[0] += userCardData.skin.use_faith;
            expend[1] += userCardData.skin.use_food;
        }

        return expend;
    }


    /// <summary>
    /// Writes the group back in the format getUserGroup reads, using each actor's current position.
    /// Two actors give "c1,0,2;c2,1,3" once the trailing semicolon is cut, and an empty group gives
    /// an empty string.
    /// </summary>
    internal string GetData(){
        String data = String.Empty;
        foreach (UserActor userActor in actorList)
		{
            int x = userActor.mappointx;
            int y = userActor.mappointy;
            data += userActor.userCardData.cardId + "," + x + "," + y + ";";
		}
        if (data.Length > 0)
        {
            data = data.Substring(0, data.Length - 1);
        }
        return data;
    }
}

/// <summary>
/// One card on the map, holding its position, a tag and the hp captured when the actor was set up.
/// </summary>
public class UserActor
{
    public int mappointx;
    public int mappointy;
    public int hp;
    public UserCardData userCardData;
    public int tag;
    /// <summary>
    /// hp is copied from c_hp at this moment, so later equipment or skin changes do not alter it.
    /// The card must be in PlayerData.Instance, or the c_hp call fails on null.
    /// </summary>
    public void setData(int tag, String cardid, int mappointx, int mappointy)
    {
        this.tag = tag;
        this.userCardData = PlayerData.Instance.getUserCardDataById(cardid);
        this.hp = this.userCardData.c_hp();
        this.mappointx = mappointx;
        this.mappointy = mappointy;
    }

    /// <summary>
    /// Same setup as setData, but reads the tag and position from separate JSON keys.
    /// </summary>
    internal static UserActor getUserActorByJson(JsonData jsonData)
    {
        UserActor ua = new UserActor();
        ua.mappointx = int.Parse((String)jsonData["mappointx"]);
        ua.mappointy = int.Parse((String)jsonData["mappointy"]);
        ua.tag = int.Parse((String)jsonData["tag"]);
        String cardid = (String)jsonData["cardid"];
        ua.userCardData = PlayerData.Instance.getUserCardDataById(cardid);
        ua.hp = ua.userCardData.c_hp();

        return ua;
    }
}

//用户宴会数据
public class UserBanquet
{
    public String banquet_cardid;
    public int banquet_state;
    public int banquet_type;
    public double banquet_updatetime;
    public int banquet_readytime;


    /// <summary>
    /// Builds the object through updateDataByJson, so creation and later updates read the same
    /// keys.
    /// </summary>
    internal static UserBanquet getUserBanquetByJson(JsonData jsonData)
    {
        UserBanquet banquet = new UserBanquet();
        banquet.updateDataByJson(jsonData);
        return banquet;
    }

    /// <summary>
    /// Reads cardid, readyendsecond, state and type, then stores DateUtils.GetTimeStamp(true),
    /// taken at the moment these values are read, in banquet_updatetime.
    /// </summary>
    public void updateDataByJson(JsonData jsonData)
    {
        banquet_cardid = (String)jsonData["cardid"];
          
        banquet_readytime = int.Parse((String)jsonData["readyendsecond"]);
        banquet_state = int.Parse((String)jsonData["state"]);
        banquet_type = int.Parse((String)jsonData["type"]);
        banquet_updatetime = DateUtils.GetTimeStamp(true);
    }
}

/// <summary>
/// A player's card: raw stats, skins, two equipment slots named wq and fj, and c_ methods that add
/// the skin and equipment bonuses to the raw stats.
/// </summary>
public class UserCardData
{
    public String cardId;
    public String skinid;
    public CardSkin skin;
    public String[] haveskinids;
    public String addskinid;
    public CardSkin addskin;
    public CardBaseData baseData;
    public int state;
    public String equipment_id_wq;
    public UserCardEquipment equipment_wq;
    public String equipment_id_fj;
    public UserCardEquipment equipment_fj;
    public int loyalty;
    public int exp;
    public int upexp;
    public int addexp;
    public int level;
    public int manual;
    public int intel;
    public int feat;
    public int atk_mel;
    public int atk_rang;
    public int hp;
    public int def;
    public int hitrate;
    public int avoid;
    public int lucky;
    public int block;
    public int crit;
    public int speed;


    /// <summary>
    /// Resolves baseData, skin and addskin through GameData.Instance and the two slots through
    /// PlayerData.Instance, so card equipment must be loaded before a card is parsed. haveskinids
    /// splits a comma list, so "s1,s2" gives two ids.
    /// </summary>
    internal static UserCardData getUserCardByJson(JsonData jsonData)
    {
        UserCardData userCard = new UserCardData();
        userCard.cardId = (String)jsonData["cardid"];
        userCard.baseData = GameData.Instance.getCardData(userCard.cardId);

        userCard.skinid = (String)jsonData["skinid"];
        userCard.skin = GameData.Instance.getSkinData(userCard.skinid);
        userCard.haveskinids = ((String)jsonData["haveskinids"]).Split(',');
        userCard.addskinid = (String)jsonData["addskinid"];
        userCard.addskin = GameData.Instance.getSkinData(userCard.addskinid);
        userCard.state = int.Parse((String)jsonData["state"]);
        userCard.level = int.Parse((String)jsonData["level"]);
        userCard.exp = int.Parse((String)jsonData["exp"]);
        userCard.upexp = int.Parse((String)jsonData["upexp"]);
        userCard.addexp = int.Parse((String)jsonData["addexp"]);
        userCard.feat = int.Parse((String)jsonData["feat"]);
        userCard.manual = int.Parse((String)jsonData["manual"]);
        userCard.loyalty = int.Parse((String)jsonData["loyalty"]);
        userCard.atk_mel = int.Parse((String)jsonData["atk_mel"]);
        userCard.atk_rang = int.Parse((String)jsonData["atk_rang"]);
        userCard.def = int.Parse((String)jsonData["def"]);
        userCard.hp = int.Parse((String)jsonData["hp"]);
        userCard.hitrate = int.Parse((String)jsonData["hitrate"]);
        userCard.avoid = int.Parse((String)jsonData["avoid"]);
        userCard.lucky = int.Parse((String)jsonData["lucky"]);
        userCard.block = int.Parse((String)jsonData["block"]);
        userCard.crit = int.Parse((String)jsonData["crit"]);
        userCard.speed = int.Parse((String)jsonData["speed"]);
        userCard.intel = int.Parse((String)jsonData["intel"]);
        userCard.equipment_id_wq = (String)jsonData["equipment_id_wq"];
        userCard.equipment_wq = PlayerData.Instance.getUserCardEquipmentById(userCard.cardId, userCard.equipment_id_wq);
        userCard.equipment_id_fj = (String)jsonData["equipment_id_fj"];
        userCard.equipment_fj = PlayerData.Instance.getUserCardEquipmentById(userCard.cardId, userCard.equipment_id_fj);


        return userCard;
    }


    /// <summary>
    /// Sums the base value, each filled slot and the skin: atk_mel 10, a wq item with 5, an empty
    /// fj slot and a skin with 2 give 17. A slot counts as filled whenever its id is not
    /// String.Empty, and its equipment object is then read.
    /// </summary>
    public int c_atk_mel()
    {
        int c_atk_mel = atk_mel;
        if (equipment_id_wq != String.Empty)
        {
            c_atk_mel += equipment_wq.equipmentData.atk_mel;
        }
        if (equipment_id_fj != String.Empty)
        {
            c_atk_mel += equipment_fj.equipmentData.atk_mel;
        }
        c_atk_mel += skin.atk_mel;
        return c_atk_mel;
    }

    /// <summary>
    /// Type 1 items go in the wq slot and type 2 items in fj; other types change nothing. Removing
    /// an item sets the id to String.Empty, which the c_ methods test to skip the slot. Only this
    /// card's fields change here, not the dictionaries in PlayerData.
    /// </summary>
    public void ChangeUserEquipment(UserCardEquipment userCardEquipment, bool isuse)
    {

        if (isuse)
        {
            if (userCardEquipment.equipmentData.type == 1)
            {
                this.equipment_wq = userCardEquipment;
                this.equipment_id_wq = userCardEquipment.equipmentid;

            }
            else if (userCardEquipment.equipmentData.type == 2)
            {
                this.equipment_fj = userCardEquipment;
                this.equipment_id_fj = userCardEquipment.equipmentid;
            }
        }
        else
        {
            if (userCardEquipment.equipmentData.type == 1)
            {
                this.equipment_wq = null;
                this.equipment_id_wq = String.Empty;

            }
            else if (userCardEquipment.equipmentData.type == 2)
            {
                this.equipment_fj = null;
                this.equipment_id_fj = String.Empty;
            }
        }




    }

    /// <summary>
    /// Same sum as c_atk_mel, over the atk_rang fields.
    /// </summary>
    public int c_atk_rang()
    {
        int c_atk_rang = atk_rang;
        if (equipment_id_wq != String.Empty)
        {
            c_atk_rang += equipment_wq.equipmentData.atk_rang;
        }
        if (equipment_id_fj != String.Empty)
        {
            c_atk_rang += equipment_fj.equipmentData.atk_rang;
        }
        c_atk_rang += skin.atk_rang;

        return c_atk_rang;
    }

    /// <summary>
    /// Gives UserActor its starting hp, using the same base, slot and skin sum.
    /// </summary>
    public int c_hp()
    {

        int c_hp = hp;
        if (equipment_id_wq != String.Empty)
        {
            c_hp += equipment_wq.equipmentData.hp;
        }
        if (equipment_id_fj != String.Empty)
        {
            c_hp += equipment_fj.equipmentData.hp;
        }
        c_hp += skin.hp;
        return c_hp;
    }
    /// <summary>
    /// c_def through c_lucky each follow the same base, slot and skin sum for their own field.
    /// </summary>
    public int c_def()
    {
        int c_def = def;
        if (equipment_id_wq != String.Empty)
        {
            c_def += equipment_wq.equipmentData.def;
        }
        if (equipment_id_fj != String.Empty)
        {
            c_def += equipment_fj.equipmentData.def;
        }
        c_def += skin.def;
        return c_def;
    }
    public int c_hitrate()
    {
        int c_hitrate = hitrate;
        if (equipment_id_wq != String.Empty)
        {
            c_hitrate += equipment_wq.equipmentData.hitrate;
        }
        if (equipment_id_fj != String.Empty)
        {
            c_hitrate += equipment_fj.equipmentData.hitrate;
        }
        c_hitrate += skin.hitrate;
        return c_hitrate;
    }
    public int c_avoid()
    {
        int c_avoid = avoid;
        if (equipment_id_wq != String.Empty)
        {
            c_avoid += equipment_wq.equipmentData.avoid;
        }
        if (equipment_id_fj != String.Empty)
        {
            c_avoid += equipment_fj.equipmentData.avoid;
        }
        c_avoid += skin.avoid;
        return c_avoid;
    }
    public int c_crit()
    {
        int c_crit = crit;
        if (equipment_id_wq != String.Empty)
        {
            c_crit += equipment_wq.equipmentData.crit;
        }
        if (equipment_id_fj != String.Empty)
        {
            c_crit += equipment_fj.equipmentData.crit;
        }
        c_crit += skin.crit;
        return c_crit;
    }

    public int c_speed()
    {
        int c_speed = speed;
        if (equipment_id_wq != String.Empty)
        {
            c_speed += equipment_wq.equipmentData.speed;
        }
        if (equipment_id_fj != String.Empty)
        {
            c_speed += equipment_fj.equipmentData.speed;
        }
        c_speed += skin.speed;
        return c_speed;
    }

    public int c_lucky()
    {
        int c_lucky = lucky;
        if (equipment_id_wq != String.Empty)
        {
            c_lucky += equipment_wq.equipmentData.lucky;
        }
        if (equipment_id_fj != String.Empty)
        {
            c_lucky += equipment_fj.equipmentData.lucky;
        }
        c_lucky += skin.lucky;
        return c_lucky;
    }

    /// <summary>
    /// Range comes from the skin alone; base stats and equipment add nothing to it.
    /// </summary>
    public int c_range()
    {

        return skin.range;
    }

}

/// <summary>
/// An item tied to one card, stored in PlayerData under the key cardid+equipmentid.
/// </summary>
public class UserCardEquipment
{
    public String cardid;
    public String equipmentid;
    public EquipmentData equipmentData;
    public int state;
    public int countnumber;
    /// <summary>
    /// Reads countnumber and state from numeric strings and resolves equipmentData from
    /// GameData.Instance by equipmentid.
    /// </summary>
    internal static UserCardEquipment getUserEquipmentByJson(JsonData jsonData)
    {
        String equipmentid = (String)jsonData["equipmentid"];
        String cardid = (String)jsonData["cardid"];
        int countnumber = int.Parse((String)jsonData["countnumber"]);
        int state = int.Parse((String)jsonData["state"]);
        UserCardEquipment uce = new UserCardEquipment
        {
            equipmentid = equipmentid,
            cardid = cardid,
            countnumber = countnumber,
            state = state,
            equipmentData = GameData.Instance.getEquipmentData(equipmentid),
        };
        return uce;
    }


}

/// <summary>
/// An item in the player's stock. updataUserEquipment drops it when countnumber is 0.
/// </summary>
public class UserEquipment
{
    public string equipmentid;
    public EquipmentData equipmentData;
    public int countnumber;
    public int addnumber;

    public static UserEquipment getUserEquipmentByJson(JsonData jsonData)
    {
        
        String equipmentid = (String)jsonData["equipmentid"];
        int countnumber = int.Parse((String)jsonData["countnumber"]);
        int addnumber = int.Parse((String)jsonData["addnumber"]);

        UserEquipment ue = new UserEquipment
        {
            equipmentid = equipmentid,
            countnumber = countnumber,
            addnumber = addnumber,
            equipmentData = GameData.Instance.getEquipmentData(equipmentid),
        };


        return ue;
    }

    
}

//用户已完成地图数据列表
public class UserMap
{
    //玩家id
    public String userid;
    //地图唯一id
    public string mapid;
    /// <summary>
    /// Shown out of 99 by getBootynStr.
    /// </summary>
    public int bootyn;
    /// <summary>
    /// en, nn, hn and ln are per-map counters that isClear adds together.
    /// </summary>
    public int en;
    public int nn;
    public int hn;
    public int ln;
    internal static UserMap getUserMapByJson(JsonData jsonData)
    {
        
        return new UserMap
        {
            userid = (String)jsonData["userid"],
            mapid = (String)jsonData["mapid"],
            bootyn = int.Parse((String)jsonData["bootyn"]),
            en = int.Parse((String)jsonData["en"]),
            nn = int.Parse((String)jsonData["nn"]),
            hn = int.Parse((String)jsonData["hn"]),
            ln = int.Parse((String)jsonData["ln"]),
        };

    }

    /// <summary>
    /// True once the four counters sum above zero: 0+0+1+0 gives true, and all zero gives false.
    /// </summary>
    public bool isClear()
    {
        return en + nn + hn + ln > 0;
    }

    public String getBootynStr()
    {
        // bootyn 5 gives "5/99". The 99 is fixed text, and bootyn is not capped by it.
        return bootyn + "/99";
    }

}



//用户任务列表
public class UserQuests
{
    public String questsid;
    public Quests quests;
    public bool accept;
    /// <summary>
    /// Every check in this file treats 1 as accepted.
    /// </summary>
    public Int32 acceptflag;
    public bool complete;

    /// <summary>
    /// Prefixes the id by state, so in ordinal string order completed (X), accepted (Y) and other
    /// (Z) quests come in that order, then by id; "X7" sorts before "Y3".
    /// </summary>
    public string orderid(){
        if (complete)
        {
            return "X" + questsid;
        }
        if (acceptflag == 1)
        {
            return "Y" + questsid;
        }
        return "Z" + questsid;    
    }
    internal static UserQuests getUserQuestsByJson(JsonData jsonData)
    {
        // acceptflag comes as a numeric string, while accept and complete must be JSON booleans
        // for their casts to succeed. quests is resolved through GameData.Instance.
        UserQuests uq = new UserQuests();
        uq.acceptflag = int.Parse((String)jsonData["acceptflag"]);
        uq.accept = (bool)jsonData["accept"];
        uq.complete = (bool)jsonData["complete"];
        uq.questsid = (String)jsonData["questsid"];
        uq.quests = GameData.Instance.getQuestsData(uq.questsid);
        return uq;
    }

}

/// <summary>
/// Player totals and level. AddResources and updateDataByJson both call
/// GameManager.Instance.UpdateTopRes after changing the values.
/// </summary>
public class UserResources {
	public string  name;
    public int gold;
    public int food;
    public int faith;
    public int exp;
    public int upexp;
    public int level;
    public int fengna_second;
    public int fengna_updatetime;

    public void AddResources(int gold,int food,int faith){
        // Shortcut that adds no exp.
        AddResources(gold, food, faith, 0);
    }


    internal void AddResources(int gold, int food, int faith,int exp)
    {
        // Adds the deltas as given, so negative values subtract: gold -50 takes away 50.
        this.gold += gold;
        this.food += food;
        this.faith += faith;
        this.exp += exp;
        GameManager.Instance.UpdateTopRes();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public static UserResources GetUserResources(JsonData jsonData) {
      // Builds a fresh object without calling UpdateTopRes, taking the player's name from the
      // gamename key.
      return new UserResources
        {
            name = (String)jsonData["gamename"],
            gold = int.Parse((String)jsonData["gold"]),
            food = int.Parse((String)jsonData["food"]),
            faith = int.Parse((String)jsonData["faith"]),
            exp = int.Parse((String)jsonData["exp"]),
            upexp = int.Parse((String)jsonData["upexp"]),
            level = int.Parse((String)jsonData["level"]),
            fengna_second = int.Parse((String)jsonData["fengnasecond"]),
        };
    }

    public void updateDataByJson(JsonData jsonData)
    {
        // Overwrites the totals with the reply's values instead of adding to them, and leaves name
        // untouched.
        gold = int.Parse((String)jsonData["gold"]);
		food = int.Parse((String)jsonData["food"]);
		faith = int.Parse((String)jsonData["faith"]);
		exp = int.Parse((String)jsonData["exp"]);
		upexp = int.Parse((String)jsonData["upexp"]);
		level = int.Parse((String)jsonData["level"]);
		fengna_second = int.Parse((String)jsonData["fengnasecond"]);
        GameManager.Instance.UpdateTopRes();
    }
}
/*************************UserData*********************************/



/**************************NetCallBack***********************************/
/*
 * 一些接口协议
 */
public abstract class NetCallBack
{
    /// <summary>
    /// The callback that updateData will call. Each command stores it in Execute before sending.
    /// </summary>
    NetCallBackAction action;
    protected NetCallBack()
    {

    }


    public NetCallBackAction Action
    {
        get
        {
            return action;
        }
        set
        {
            action = value;
        }
    }
}

/// <summary>
/// Called by a command's updateData with the reply code and the results it read.
/// </summary>
public delegate void NetCallBackAction(string code, params object[] objects);

/// <summary>
/// Every command implements it; NetFunc.link hands it the reply.
/// </summary>
public interface NetCallBackUpdateData
{
    void updateData(string code, JsonData jsondata);
}
 

//宴会
public class BanquetCommand : NetCallBack, NetCallBackUpdateData
{

    public BanquetCommand()
    {

    }

    public void Execute()
    {


    }


    public void updateData(string code, JsonData jsondata)
    {

    }
}

//宴会进行中的开启操作 
public class BanquetReadyCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile BanquetReadyCommand instance;

    public BanquetReadyCommand()
    {

    }

    /// <summary>
    /// Lazily created shared instance. Action lives on the instance, so the action from the latest
    /// Execute is the one the reply calls.
    /// </summary>
    public static BanquetReadyCommand Instance
    {


        get
        {
            if (instance == null)
            {
                instance = new BanquetReadyCommand();
            }
            return instance;
        }
    }

    public void Execute(UserCardData userCardData, Banquet banquet, NetCallBackAction action)
    {
        // Sends the card id and the banquet's type to "banquet/reday" through NetFunc, registering
        // this object as the receiver of the reply.
        this.Action = action;
        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        solsavik.AddField("cardid", userCardData.cardId);
        solsavik.AddField("type", banquet.type);
        NetFunc.Instance().link("banquet/reday", solsavik, this);
    }

    public void updateData(string code, JsonData jsondata)
    {

        // Code "1" is success. The banquet and resources are updated in place on
        // PlayerData.Instance before the action runs, so the callback sees the new values.
        if (code.Equals("1"))
        {
            JsonData userbanquet = jsondata["userbanquet"];
            JsonData userresources = jsondata["userresources"];

            PlayerData.Instance.UserBanquet.updateDataByJson(userbanquet);
            PlayerData.Instance.UserResources.updateDataByJson(userresources);

            Action(code, PlayerData.Instance.UserBanquet);
        }
        else
        {
            // A lone null passed to the params array makes objects itself null, not an array
            // holding null, so callbacks must check objects before indexing it.
            Action(code, null);
        }
    }

}


//宴会当天开启快进
public class BanquetFastCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile BanquetFastCommand instance;
    public BanquetFastCommand()
    {

    }

    /// <summary>
    /// Lazily created shared instance; like BanquetReadyCommand, it keeps only the latest action.
    /// </summary>
    public static BanquetFastCommand Instance
    {


        get
        {
            if (instance == null)
            {
                instance = new BanquetFastCommand();
            }
            return instance;
        }
    }

    public void Execute(NetCallBackAction action)
    {
        // Sends an empty form to "banquet/fastreday". The success reply carries the banquet and
        // one changed equipment item.
        this.Action = action;
        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        NetFunc.Instance().link("banquet/fastreday", solsavik, this);
    }

    public void updateData(string code, JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            JsonData userbanquet =  jsondata["userbanquet"];
            JsonData userequipmentJson = jsondata["userequipment"];
            // The item goes through updataUserEquipment, so a countnumber of 0 removes it from the
            // player's stock.
            UserEquipment userEquipment = UserEquipment.getUserEquipmentByJson(userequipmentJson);
            PlayerData.Instance.updataUserEquipment(userEquipment);
            PlayerData.Instance.UserBanquet.updateDataByJson(userbanquet);
            // Same callback shape as BanquetReadyCommand: the updated UserBanquet on success, null
            // otherwise.
            Action(code, PlayerData.Instance.UserBanquet);
        }
        else
        {
            Action(code, null);
        }
    }

}
/**************************NetCallBack***********************************/
