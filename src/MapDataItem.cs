/*
 * Shows one map entry with its name, a background sprite keyed by map id and a row of stars for
 * its level; a disabled entry turns the name gray and disables the button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapDataItem : MonoBehaviour {
    public Button BtnClick;
    public Image ImageBg;
    public Transform TrfGroup;
    public GameObject GoStar;
    public Text TextName;
    public MapData data;

    /// <summary>
    /// Star clones made by SetUI, destroyed at the start of the next call so repeated calls don't
    /// pile up stars.
    /// </summary>
    List<GameObject> StarList = new List<GameObject>();

    public void SetUI(MapData data,bool enabled)
    {
        for (int i = 0; i < StarList.Count; i++)
        {
            Destroy(StarList[i]);
        }
        StarList.Clear();
        this.data = data;
        this.TextName.text = data.mapname;
        if (!enabled)
        {
            TextName.color = Color.gray;
        }
        ImageBg.sprite = ResourcesManager.Instance.getSprite(SpriteType.MapSelectBg, data.mapid + "_name_bg");
        if (BtnClick != null)
        {
            BtnClick.enabled = enabled;
        }
        // The GoStar template stays visible and counts as the first star; level 3 adds 2 clones
        // for 3 stars, and a level of 1 or less shows only the template.
        GoStar.SetActive(true);
        for (int k = 0; k < data.level-1; k++)
        {
            GameObject go = GameObject.Instantiate(GoStar, TrfGroup,false);
            StarList.Add(go);
        }
    }
}
