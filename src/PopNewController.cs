/*
 * Shows the news popup. OpenView requests the news and shows the panel. The callback clears the
 * text and scroll; on success it records newsid in PlayerPrefs and PlayerData, which the home
 * screen compares for its badge, and shows the content.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopNewController : MonoBehaviour
{
    public Text TextValue;
    public RectTransform RectContent;
    
    public void OpenView()
    {
        NewsCommand.Instance.Execute(NewsCallBack);
        this.gameObject.SetActive(true);
    }

    private void NewsCallBack(string code, object[] objects)
    {
        // Cleared first, so a failed reply leaves the panel empty.
        TextValue.text = string.Empty;
        RectContent.anchoredPosition = Vector2.zero;
        if (code == "1")
        {
            News news = (News)objects[0];
            PlayerPrefs.SetString("newsid", news.newsid);
            PlayerData.Instance.newsid = news.newsid;
            TextValue.text = news.newscontent;

        }
        GameManager.Instance.WaitPopwinController.CloseView();
    }

    public void CloseView()
    {
        this.gameObject.SetActive(false);
    }
}
