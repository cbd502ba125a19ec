/*
 * Shows a map's difficulty picker, with easy, normal, hard and lunatic in image slots 0 to 3.
 * OpenView stores the MapData, paints each slot from three sprite sets, restores the difficulty
 * saved for this map, and fills the description and the map header. Each choice handler returns at
 * once on a locked difficulty and otherwise calls OnDifficultyImageChange, which records and saves
 * currDif. OnBtnGoClick builds a team from MapSelectController's character ids and sends it with
 * currDif, and its callback copies the choice into PlayerData and loads the team scene. OpenView
 * must run before any handler, because they all read data.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyChoicePop : MonoBehaviour
{
    /// <summary>
    /// Indexed like ImageNdArray: Normal means unlocked but not selected, On means selected, Off
    /// means locked; OnDifficultyImageChange tells a locked slot by its sprite's name.
    /// </summary>
    public Sprite[] SpriteNormalArray;
    public Sprite[] SpriteOnArray;

    public Sprite[] SpriteOffArray;
    public Image[] ImageNdArray;
    public MapDataItem MapDataItem;
    public Text TextDes;
    public Text TextCount;


    /// <summary>
    /// Set by OpenView; currDif holds the 1-based difficulty, 1 to 4.
    /// </summary>
    MapData data;
    int currDif;

    public void OpenView(MapData data)
    {
        this.data = data;
        this.gameObject.SetActive(true);
        // With no saved progress for this map the count shows 99; otherwise it shows the player's
        // bootyn for the map.
        TextCount.text = string.Format("战利品:{0}/99",PlayerData.Instance.getMapData(data.mapid)==null?99:PlayerData.Instance.getMapData(data.mapid).bootyn);
        // Easy alone starts with the selected sprite, because currDif defaults to 1 below; the
        // others start plain or locked.
        if (data.easy == 1)
        {
            ImageNdArray[0].sprite = SpriteOnArray[0];
        }
        else
        {
            ImageNdArray[0].sprite = SpriteOffArray[0];
        }
        if (data.normal == 1)
        {
            ImageNdArray[1].sprite = SpriteNormalArray[1];
        }
        else
        {
            ImageNdArray[1].sprite = SpriteOffArray[1];
        }
        if (data.hard == 1)
        {
            ImageNdArray[2].sprite = SpriteNormalArray[2];
        }
        else
        {
            ImageNdArray[2].sprite = SpriteOffArray[2];
        }
        if (data.lunatic == 1)
        {
            ImageNdArray[3].sprite = SpriteNormalArray[3];
        }
        else
        {
            ImageNdArray[3].sprite = SpriteOffArray[3];
        }

        // A saved 2, 3 or 4 replays the matching handler; those handlers return on a locked
        // difficulty, so currDif then stays 1.
        currDif = 1;
        // The key is the map id followed by "currDif", so each map keeps its own choice;
        // OnDifficultyImageChange writes the same key.
        int savedDif = PlayerPrefs.GetInt(data.mapid + "currDif", 1);
        if (savedDif == 2)
        {
            OnDifficultyNormalChoice();
        }
        else if (savedDif == 3)
        {
            OnDifficultyHardChoice();
        }
        else if (savedDif == 4)
        {
            OnDifficultyLumaticChoice();
        }
        TextDes.text = data.content;
        this.MapDataItem.SetUI(data, true);
    }
    
    /// <summary>
    /// 简单难度切换
    /// </summary>
    public void OnDifficultyEasyChoice()
    {
        if (data.easy != 1)
            return;
        OnDifficultyImageChange(1);
    }

    /// <summary>
    /// 普通难度切换
    /// </summary>
    public void OnDifficultyNormalChoice()
    {
        if (data.normal != 1)
            return;
        OnDifficultyImageChange(2);
    }

    /// <summary>
    /// 困难难度切换
    /// </summary>
    public void OnDifficultyHardChoice()
    {
        if(data.hard != 1)
            return;
        OnDifficultyImageChange(3);
    }

    /// <summary>
    /// 炼狱难度切换
    /// </summary>
    public void OnDifficultyLumaticChoice()
    {
        if(data.lunatic != 1)
            return;
        OnDifficultyImageChange(4);
    }

    /// <summary>
    /// index is the 1-based difficulty, so slot i matches index i + 1. For example, index 3 gives
    /// slot 2 the On sprite and slots 0, 1 and 3 the Normal sprite, except slots whose sprite name
    /// contains "off", which stay locked.
    /// </summary>
    private void OnDifficultyImageChange(int index)
    {
        currDif = index;
        for (int i = 0; i < ImageNdArray.Length; i++)
        {
            if (ImageNdArray[i].sprite.name.Contains("off"))
                continue;
            if (i == index - 1)
            {
                ImageNdArray[i].sprite = SpriteOnArray[i];
            }
            else
            {
                ImageNdArray[i].sprite = SpriteNormalArray[i];
            }
        }
        PlayerPrefs.SetInt(data.mapid + "currDif", index);
    }

    public void OnBtnGoClick()
    {
        // An empty team shows a message and sends no request.
        if (MapSelectController.Instance.MapCharIdList.Count <= 0)
        {
            GameManager.Instance.ShowSystemPoin(GobleMessage.juesebugou);
            return;
        }
        UserGroup userGroup = new UserGroup();
        userGroup.groupid = MapSelectController.Instance.CurrTeamIndx;
        userGroup.actorList = new System.Collections.Generic.List<UserActor>();
        for (int i = 0; i < MapSelectController.Instance.MapCharIdList.Count; i++)
        {
            UserActor userActor = new UserActor();
            userActor.userCardData = PlayerData.Instance.getUserCardDataById(MapSelectController.Instance.MapCharIdList[i]);
            // notcardids is a comma-separated list of card ids, and an empty list skips the check.
            // With "12,15", a card with id "15" aborts the whole request and shows notcardnames.
            if (data.notcardids.Length > 0 && System.Array.IndexOf(data.notcardids.Split(','), userActor.userCardData.cardId) != -1)
            {
                GameManager.Instance.ShowSystemPoin(GobleMessage.jueseditujinzhi + data.notcardnames);
                return;
            }
            userGroup.actorList.Add(userActor);
            
        }
        // The callback reads currDif and data again, so the values held when the reply arrives are
        // the ones stored.
        MapDataCommand.Instance.Execute(userGroup, new UserMap() { mapid = data.mapid }, currDif, MapDataCallBack);
    }

    private void MapDataCallBack(string code, object[] objects)
    {
        // The wait popup closes on every reply; only code "1" goes on.
        GameManager.Instance.WaitPopwinController.CloseView();
        if (code == "1")
        {
            PlayerData.Instance.CurrDiff = currDif;
            PlayerData.Instance.CurrQQMap = data;
            PlayerData.Instance.CurrQQMap.itemcountnow = 1;
            // objects[0] is expected to be the UserGroup the server returns.
            PlayerData.Instance.CurrUserGroup = (UserGroup)objects[0];
            GameManager.Instance.LoadScene("SetTeamScene");
        }
    }

    public void CloseView()
    {
        this.gameObject.SetActive(false);
    }
}
