/*
 * Shows a paged picker of the player's cards and reports either the chosen card or a "move" choice
 * through callbacks given to show. show loads the card list, works out the page count and calls
 * updatePage. updatePage rebuilds the head icons for the current page from a prefab. With a move
 * callback, the move button takes the first slot of page 1, so that page holds 9 cards and every
 * later page holds 10. Picking a card or the move button hides the panel before running its
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActorListMiniController : MonoBehaviour
{
    public Button MoveButton;
    public Image ImageBG;
    private List<UserCardData> userCardDatas;

    private Action<UserCardData> clickAction;
    private Action moveAction;
    private List<GameObject> gameObjects;

    /// <summary>
    /// Current 1-based page. It keeps its value between show calls, so the list reopens on the last
    /// page viewed unless ResetPage is called first.
    /// </summary>
    private int page;//如果moveAction != null，第一页显示移动按钮和9个位置，其余每页10个位置
    private int maxpage;

    private void Awake()
    {
        MoveButton.onClick.AddListener(selectMove);
        gameObjects = new List<GameObject>();
        // Starts hidden. show is what makes the panel visible.
        gameObject.SetActive(false);
    }

    public void show(Action<UserCardData> clickAction, Action moveAction)
    {
        this.clickAction = clickAction;
        this.moveAction = moveAction;

        userCardDatas = PlayerData.Instance.getUserCardData();

        // A page of 0 means show has never run, so the list begins on page 1.
        if (page == 0)
        {
            page = 1;
        }
        //如果moveAction == null，那么maxpage根据10来除
        if (moveAction == null)
        {
            // Subtracting one before dividing keeps an exact multiple on its own pages: 10 cards
            // give (9/10)+1 = 1 page, 11 give 2. With 0 cards, -1/10 truncates to 0, which still
            // gives 1 page.
            maxpage = (userCardDatas.Count - 1) / 10 + 1;
        }
        else
        {
            // The move button fills one slot, so there are Count+1 slots. For example, 19 cards
            // need 2 pages, while 20 cards need 3, and page 3 shows only the last card.
            maxpage = userCardDatas.Count / 10 + 1;
        }
        updatePage();
        gameObject.SetActive(true);
    }

    public void ResetPage()
    {
        this.page = 1;
    }

    private void updatePage()
    {
        // Clears the heads from the previous page before the new ones are built.
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i]);
        }
        gameObjects.Clear();

        //页码
        int index = 0;
        int endIndex = 0;
        if (page == 1)
        {
            if (moveAction != null)
            {
                // The move button is moved into ImageBG ahead of the heads added below, so it sits
                // in the first slot of the grid. On other pages it is moved back out under this
                // object.
                MoveButton.transform.SetParent(ImageBG.transform, false);
                MoveButton.gameObject.SetActive(true);
                endIndex = 9;
            }
            else
            {
                MoveButton.transform.SetParent(transform, false);
                MoveButton.gameObject.SetActive(false);
                endIndex = 10;
            }
        }
        else
        {
            MoveButton.transform.SetParent(transform, false);
            MoveButton.gameObject.SetActive(false);
            if (moveAction != null)
            {
                // Page 1 used only 9 cards, so later pages start one index earlier. For page 2
                // that gives index 9 and endIndex 19, which shows cards 9 to 18.
                index = (page - 1) * 10 - 1;
                endIndex = (page - 1) * 10 + 9;
            }
            else
            {
                index = (page - 1) * 10;
                endIndex = (page) * 10;
            }
        }

        var prefab = Resources.Load("Prefabs/CharHeadMini") as GameObject;
        // The Count check stops the last page early when it is not full.
        for (int i = index; i < userCardDatas.Count && i < endIndex; i++)
        {
            UserCardData userCardData = userCardDatas[i];

            GameObject head = GameObject.Instantiate(prefab);
            CharHeadMiniController charHead = head.GetComponent<CharHeadMiniController>();
            charHead.initData(userCardData, selectCard);
            head.transform.SetParent(ImageBG.transform, false);
            gameObjects.Add(head);
        }
    }

    private void selectMove()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        this.gameObject.SetActive(false);
        // The panel is hidden first, so the callback can open other UI on top of it.
        moveAction();
    }

    private void selectCard(UserCardData userCardData)
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        this.gameObject.SetActive(false);
        clickAction(userCardData);
    }

    public void closed()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        this.gameObject.SetActive(false);
    }

    public void LeftClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        if (page == 1)
        {
            // The page buttons wrap around: Left on page 1 goes to the last page, and Right on the
            // last page goes back to page 1.
            page = maxpage;
        }
        else
        {
            page--;
        }
        updatePage();
    }

    public void RightClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        if (page == maxpage)
        {
            page = 1;
        }
        else
        {
            page++;
        }
        updatePage();
    }
}
