using UnityEngine;

/// <summary>
/// One row of the character list (the "CharHeadGroup" item of the list view); ActorListController
/// fills or hides each head.
/// </summary>
public class CharHeadGroup : MonoBehaviour
{
    /// <summary>
    /// The row's heads, 5 of them, left to right.
    /// </summary>
    public CharHeadController[] mItemList;
}
