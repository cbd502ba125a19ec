// Stand-in for the list view library (SuperScrollView): plain rows, no recycling; written from the calls in src/.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SuperScrollView
{
    /// <summary>One item prefab of a list, found by its object's name.</summary>
    [Serializable]
    public class ItemPrefabConfData
    {
        public GameObject mItemPrefab;
    }

    /// <summary>The component on every row of a list.</summary>
    public class LoopListViewItem2 : MonoBehaviour
    {
        public int ItemIndex;
    }

    /// <summary>
    /// A list that builds all its rows at once: SetListItemCount drops the old rows and asks
    /// onGetItemByIndex for each index; rows go under the content (the child named "Content", else the list itself).
    /// </summary>
    public class LoopListView2 : MonoBehaviour
    {
        public List<ItemPrefabConfData> ItemPrefabDataList = new List<ItemPrefabConfData>();
        public Transform ContainerTrans;
        private Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex;
        private readonly List<LoopListViewItem2> items = new List<LoopListViewItem2>();

        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex, object initParam = null)
        {
            this.onGetItemByIndex = onGetItemByIndex;
            SetListItemCount(itemTotalCount, true);
        }

        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            foreach (LoopListViewItem2 item in items)
            {
                if (item != null)
                {
                    // Hidden at once, so the rest of the frame (and `show`) sees only the new rows.
                    item.gameObject.SetActive(false);
                    Destroy(item.gameObject);
                }
            }
            items.Clear();
            for (int i = 0; i < itemCount; i++)
            {
                LoopListViewItem2 item = onGetItemByIndex(this, i);
                if (item == null)
                {
                    break;
                }
                item.ItemIndex = i;
                items.Add(item);
            }
        }

        /// <summary>A new row: a copy of the item prefab of that name, placed last under the content.</summary>
        public LoopListViewItem2 NewListViewItem(string itemPrefabName)
        {
            ItemPrefabConfData conf = ItemPrefabDataList.Find(d => d.mItemPrefab != null && d.mItemPrefab.name == itemPrefabName);
            if (conf == null)
            {
                Debug.LogError("LoopListView2: no item prefab named " + itemPrefabName);
                return null;
            }
            GameObject go = Instantiate(conf.mItemPrefab, Content());
            go.SetActive(true);
            return go.GetComponent<LoopListViewItem2>();
        }

        private Transform Content()
        {
            if (ContainerTrans == null)
            {
                ContainerTrans = transform.Find("Content") ?? transform;
            }
            return ContainerTrans;
        }
    }
}

namespace unity.pass.lee
{
    // Only named in `using` lines of src/; nothing of it is called.
    internal class Unused
    {
    }
}
