/*
 * Treats a drop on this element as a click on the pressed button, but only when the content has
 * barely moved. Update records the x or y local position at each left-button press. OnDrop
 * compares the current position with it and, if the distance is within canMoveValue, invokes the
 * onClick of the Button on the object last pressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ContentTool : MonoBehaviour, IDropHandler
{
    //移动参考
    public bool moveX;
    //移动
    public int canMoveValue;

    /// <summary>
    /// Cached in Awake; OnDrop and Update both read its local position on the axis chosen by moveX.
    /// </summary>
    RectTransform rectTranform;
    private void Awake()
    {
        rectTranform = GetComponent<RectTransform>();
    }
    private float startPos;
    public void OnDrop(PointerEventData eventData)
    {
        if (moveX)
        {
            // A larger move counts as a scroll, not a click. With startPos 100, position 130 and
            // canMoveValue 20, the distance 30 exceeds 20, so nothing is invoked.
            if (Mathf.Abs(startPos - rectTranform.localPosition.x) > canMoveValue)
            {
                return;
            }
            Button btn = null;
            try
            {
                // If getting the Button throws, for instance when no object was pressed, the
                // exception is swallowed and btn stays null, so no click fires.
                btn = eventData.lastPress.GetComponent<Button>();
            }
            catch (System.Exception)
            {

            }
            if (btn != null)
            {
                btn.onClick.Invoke();
            }
        }
        else
        {
            if(Mathf.Abs(startPos - rectTranform.localPosition.y) > canMoveValue)
            {
                return;
            }
            Button btn = null;
            try
            {
                btn = eventData.lastPress.GetComponent<Button>();
            }
            catch (System.Exception e)
            {
                Debug.Log(e);
            }
            if (btn != null)
            {
                btn.onClick.Invoke();
            }
        }

    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))//左键按下
        {
            if (moveX)
            {
                startPos = rectTranform.localPosition.x;
            }
            else
            {
                startPos = rectTranform.localPosition.y;
            }
        }
    }
}
