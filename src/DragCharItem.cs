/*
 * Lets the player drag a team member between formation slots. OnBeginDrag shows the shared
 * TempCharItem ghost, OnDrag moves it under the pointer, and OnEndDrag hides it and moves this
 * item to a slot or swaps it with another item. MoveTo plays a jump tween, reparents the item when
 * the tween ends and records the slot's coordinate in mappoint, which SetTeamController reads on
 * submit. While SetTeamController.moveing is true every drag handler returns at once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragCharItem : MonoBehaviour
{

    public SetTeamController SetTeamController;
    public RectTransform TempCharItem;
    public CanvasGroup CGRoot;
    public Transform TrfTeam;
    public Image ImageChar;
    public RectTransform Body;
    public Image ImageMask;
    public RectTransform CanvasRectangle;

    public UserCardData userCardData;
    [HideInInspector]
    private Transform TrfOldParent;

    private bool dragging;
    private Vector2 targetPosition;

    public Vector2 mappoint;

    void Awake()
    {

    }

    public void OnBeginDrag(BaseEventData baseEventData)
    {
        if (SetTeamController.moveing)
        {
            return;
        }

        // TempCharItem is one ghost shared by all items, so while it is visible another drag is
        // under way and this one is ignored.
        if (TempCharItem.gameObject.activeInHierarchy)
        {
            return;
        }
        TrfOldParent = transform.parent;

        dragging = true;
        TempCharItem.GetComponent<Image>().sprite = ImageChar.sprite;
        TempCharItem.transform.position = transform.position;
        TempCharItem.gameObject.SetActive(true);
        // Last sibling draws the ghost above the slots.
        TempCharItem.SetAsLastSibling();

    }

    public void OnDrag(BaseEventData baseEventData)
    {
        if (SetTeamController.moveing)
        {
            return;
        }

        if (dragging)
        {
            PointerEventData eventData = baseEventData as PointerEventData;

            // Converts the pointer's screen position into CanvasRectangle's local space and uses
            // it as the ghost's anchored position.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                CanvasRectangle,
                eventData.position,
                eventData.pressEventCamera,
                out targetPosition
                );

            TempCharItem.anchoredPosition = targetPosition;
        }
    }

    public void OnEndDrag(BaseEventData baseEventData)
    {
        if (SetTeamController.moveing)
        {
            return;
        }

        if (dragging)
        {
            TempCharItem.gameObject.SetActive(false);

            PointerEventData eventData = baseEventData as PointerEventData;

            if (eventData.pointerCurrentRaycast.gameObject!=null)
            { 

                // A hit whose name contains "Point" is a slot; an item already in it goes to this
                // item's old slot, giving a swap.
                if (eventData.pointerCurrentRaycast.gameObject.name.Contains("Point"))
                {
                    StartCoroutine(SetTeamController.Moveing());
                    MoveTo(eventData.pointerCurrentRaycast.gameObject.transform);

                    DragCharItem otherCharItem = eventData.pointerCurrentRaycast.gameObject.GetComponentInChildren<DragCharItem>();
                    if (otherCharItem != null && otherCharItem != this)
                    {
                        otherCharItem.MoveTo(TrfOldParent);
                    }
                }
                else if (eventData.pointerCurrentRaycast.gameObject.name.Contains("DragCharItem"))
                {
                    // Dropping on another item takes its slot and sends it to the old slot;
                    // dropping on itself changes nothing.
                    DragCharItem otherCharItem = eventData.pointerCurrentRaycast.gameObject.GetComponent<DragCharItem>();
                    if (otherCharItem != this)
                    {
                        StartCoroutine(SetTeamController.Moveing());
                        MoveTo(eventData.pointerCurrentRaycast.gameObject.transform.parent);
                        otherCharItem.MoveTo(TrfOldParent);
                    }
                }
             
            }
            else
            {
                // Nothing under the pointer: the item stays in its old slot with its body offset
                // cleared.
                transform.parent = TrfOldParent;
                Body.anchoredPosition = Vector2.zero;
            }

            CGRoot.blocksRaycasts = true;
            dragging = false;
        }
    }


    private void MoveTo(Transform trfTarget)
    {
        // During the 0.3 s jump toward the slot's anchored position the item sits under TrfTeam;
        // it joins the slot with a zero offset only when the tween completes.
        transform.parent = TrfTeam;
        Body.DOJumpAnchorPos(trfTarget.GetComponent<RectTransform>().anchoredPosition, 150, 1, 0.3f, true).OnComplete(() =>
        {
            transform.parent = trfTarget;
            Body.anchoredPosition = Vector2.zero;
        });

        // mappoint changes at once, before the jump ends; a name outside these six leaves it as it
        // was, e.g. "DEF2Point" gives (2, 1).
        if (trfTarget.name.Equals("ATK1Point"))
        {
            mappoint = new Vector2(1, 4);
        }
        else if (trfTarget.name.Equals("ATK2Point"))
        {
            mappoint = new Vector2(1, 0);
        }
        else if (trfTarget.name.Equals("DEF1Point"))
        {
            mappoint = new Vector2(2, 3);
        }
        else if (trfTarget.name.Equals("DEF2Point"))
        {
            mappoint = new Vector2(2, 1);
        }
        else if (trfTarget.name.Equals("ZY1Point"))
        {
            mappoint = new Vector2(0, 3);
        }
        else if (trfTarget.name.Equals("ZY2Point"))
        {
            mappoint = new Vector2(0, 1);
        } 
    }

}
