/*
 * Holds the icon and count text of one material entry, which DevelopItem fills in.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevelopNeedItem : MonoBehaviour
{
    public Text TextCount;
    public Image ImageIcon;
}
