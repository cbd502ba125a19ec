/*
 * Places one map-group button on the world map at the group's point and labels it with a sprite
 * named from the group id.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapItem : MonoBehaviour
{
    public Button BtnClick;
    public Image ImageTxt;
    public RectTransform RectTrf;

    /// <summary>
    /// Read by MapMainController when the item is clicked.
    /// </summary>
    public bool active;
    public MapGroupData data;

    public void SetUI(MapGroupData data, bool active = false)
    {
        this.data = data;
        this.active = active;

        RectTrf.anchoredPosition = new Vector2(data.pointx, data.pointy);

        // An active group uses the plain sprite name and an inactive one adds "_on"; the inactive
        // name is logged when no sprite is found.
        if (active)
        {
            ImageTxt.sprite = ResourcesManager.Instance.getSprite(SpriteType.MapItemTxt, "mapselect_" + data.groupid);
        }
        else
        {
            string ImageTxtName = "mapselect_" + data.groupid + "_on";
            ImageTxt.sprite = ResourcesManager.Instance.getSprite(SpriteType.MapItemTxt, ImageTxtName);

            if (ImageTxt.sprite == null)
                Debug.Log(ImageTxtName);
        }
        // Resizes the image to the new sprite.
        ImageTxt.SetNativeSize();
    }
}
