/*
 * Shows the player's cards as a virtualized grid of head icons, five per row, and opens a detail
 * panel for the one clicked. DoAwake loads the card list from PlayerData, and Rebuild turns its
 * count into a row count for LoopListView2. The list view then calls OnGetItemByIndex for each row
 * it needs. Clicking a head goes through ShowDetail, which stores the card's flat index so the
 * left and right buttons can step through userCardDatas with wrap-around. CloseCharDetail
 * re-fetches the list and refreshes only the selected head instead of rebuilding the grid.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;
using unity.pass.lee;
using DG.Tweening;
using UnityEngine.SceneManagement;
using SuperScrollView;

public class ActorListController : MonoBehaviour
{
    public CharDetailController charDetailController;
    public SuperScrollView.LoopListView2 mLoopListView;
    public RectTransform rectTransform;
    private List<UserCardData> userCardDatas;

    /// <summary>
    /// Row width, used both to split the cards into rows and to map a row and slot back to a flat
    /// card index.
    /// </summary>
    private const int mItemCountPerRow = 5;
    /// <summary>
    /// Number of cards the grid shows, set by Rebuild from the size of userCardDatas.
    /// </summary>
    private int mListItemTotalCount;

    /// <summary>
    /// Flat index into userCardDatas of the card in the detail panel; ShowDetail sets it and the
    /// arrow buttons move it.
    /// </summary>
    private int CurrIndex;

    /// <summary>
    /// Head whose detail is open; CloseCharDetail calls reload on it.
    /// </summary>
    private CharHeadController selectCharHead;

    private void Awake()
    {
        // Starts with zero rows, so no row callback reads userCardDatas before DoAwake loads it
        // and Rebuild sets the real count.
        mLoopListView.InitListView(0, OnGetItemByIndex, null);
    }

    public void DoAwake()
    {
        charDetailController.ResetDetail();
        charDetailController.gameObject.SetActive(false);
        Vector3 pos = rectTransform.localPosition;
        // Puts the rect back at y 0 and keeps its x and z.
        rectTransform.localPosition = new Vector3(pos.x, 0, pos.z);
        userCardDatas = PlayerData.Instance.getUserCardData();
        Rebuild();
    }

    private void ShowDetail(CharHeadController charHead)
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        CurrIndex = charHead.index;
        selectCharHead = charHead;
        GameManager.Instance.ClostRes();
        charDetailController.Show(PlayerData.Instance.getUserCardDataById(charHead.cardId));
    }

    /// <summary>
    /// Builds one row; index is a row number, and slot i shows card index*5+i, so row 2 slot 3
    /// shows card 13. Slots past the total, or holding null data, are hidden, which leaves the last
    /// row partly empty.
    /// </summary>
    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0)
        {
            return null;
        }
        LoopListViewItem2 item = listView.NewListViewItem("CharHeadGroup");
        CharHeadGroup itemScript = item.GetComponent<CharHeadGroup>();
        for (int i = 0; i < mItemCountPerRow; ++i)
        {
            int itemIndex = index * mItemCountPerRow + i;
            if (itemIndex >= mListItemTotalCount)
            {
                itemScript.mItemList[i].gameObject.SetActive(false);
                continue;
            }
            UserCardData data = userCardDatas[itemIndex];
            if (data != null)
            {
                itemScript.mItemList[i].gameObject.SetActive(true);
                // ShowDetail becomes the head's click callback.
                itemScript.mItemList[i].initData(data.cardId, ShowDetail);
                // Stored so ShowDetail can copy it into CurrIndex for the arrow buttons.
                itemScript.mItemList[i].index = itemIndex;
            }
            else
            {
                itemScript.mItemList[i].gameObject.SetActive(false);
            }
        }
        return item;
    }

    public void Rebuild()
    {
        mListItemTotalCount = userCardDatas.Count;
        if (mListItemTotalCount < 0)
        {
            mListItemTotalCount = 0;
        }
        if (mListItemTotalCount > userCardDatas.Count)
        {
            mListItemTotalCount = userCardDatas.Count;
        }
        // Row count is the card count divided by five, rounded up; for 12 cards, 12/5 gives 2 and
        // the remainder 2 adds a third row.
        int rowCount = mListItemTotalCount / mItemCountPerRow;
        if (mListItemTotalCount % mItemCountPerRow > 0)
        {
            rowCount++;
        }
        mLoopListView.SetListItemCount(rowCount, false);
    }

    /// <summary>
    /// Steps to the previous card, wrapping from the first card to the last.
    /// </summary>
    public void OnBtnLeftClick()
    {
        GameManager.Instance.SoundManage.playEffect("Select");
        CurrIndex--;
        if (CurrIndex < 0)
        {
            CurrIndex = userCardDatas.Count - 1;
        }
        charDetailController.Show(PlayerData.Instance.getUserCardDataById(userCardDatas[CurrIndex].cardId));
    }

    /// <summary>
    /// Steps to the next card, wrapping from the last card back to the first.
    /// </summary>
    public void OnBtnRightClick()
    {
        GameManager.Instance.SoundManage.playEffect("Select");
        CurrIndex++;
        if (CurrIndex >= userCardDatas.Count)
        {
            CurrIndex = 0;
        }
        charDetailController.Show(PlayerData.Instance.getUserCardDataById(userCardDatas[CurrIndex].cardId));
    }

    /// <summary>
    /// Re-reads the card list so the arrow buttons use fresh data, and reloads only the head that
    /// was opened.
    /// </summary>
    public void CloseCharDetail()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        userCardDatas.Clear();
        userCardDatas = PlayerData.Instance.getUserCardData();
        selectCharHead.reload();
        charDetailController.gameObject.SetActive(false);
        GameManager.Instance.ShowTopRes(1);
    }
}
