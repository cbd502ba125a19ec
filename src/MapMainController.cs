/*
 * Builds the world map from GameData's map groups. OpenView destroys earlier items, clones
 * MapItemPre under TrfRoot for each group, marks a group active when any of its maps is unlocked,
 * and wires its click. Clicking an active group stores it in PlayerData and loads map select;
 * clicking an inactive one does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapMainController : MonoBehaviour
{
    public MapItem MapItemPre;
    List<MapItem> TempMapItemList;
    public Transform TrfRoot;

    void Awake(){
        // Created here because OpenView needs the list, so DoAwake must run after Awake.
        TempMapItemList = new List<MapItem>();
    }

    public void DoAwake()
    {
        OpenView();
        GameManager.Instance.SoundManage.playMusic("Map", true);
    }

    public void OpenView()
    {
        for (int i = 0; i < TempMapItemList.Count; i++)
        {
            Destroy(TempMapItemList[i].gameObject);
        }
        TempMapItemList.Clear();
        List<MapGroupData> dataList = GameData.Instance.getMapGroupDataList();
        for (int i = 0; i < dataList.Count; i++)
        {
            List<MapData> mapDataList = dataList[i].mapDatas;
            bool active = false;
            for (int j = 0; j < mapDataList.Count; j++)
            {
                // A map is unlocked if needmapid is empty or the player has cleared that map. For
                // example, a group whose maps need "" and an uncleared "m2" is active because of
                // the first map.
                if ((mapDataList[j].needmapid.Equals(string.Empty) || (PlayerData.Instance.getMapData(mapDataList[j].needmapid) != null && PlayerData.Instance.getMapData(mapDataList[j].needmapid).isClear())))
                {
                    
                    active = true;
                }
            }
            GameObject go = Instantiate(MapItemPre.gameObject,TrfRoot,false);
            go.SetActive(true);
            MapItem item = go.GetComponent<MapItem>();
            // item is declared inside the loop, so each listener captures its own item.
            item.BtnClick.onClick.AddListener(() => { OnBtnMapItemClick(item); });
            item.SetUI(dataList[i], active);
            TempMapItemList.Add(item);
        }
    }

    private void OnBtnMapItemClick(MapItem item)
    {
        if (item.active)
        {
            PlayerData.Instance.CurrMapData = item.data;
            GameManager.Instance.LoadScene("MapSelectScene");
        }
    }

    public void CloseView()
    {
        GameManager.Instance.LoadScene("HomeScene");
    }
}
