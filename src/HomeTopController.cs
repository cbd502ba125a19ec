/*
 * Top bar of the home screen. UpdateData copies the player's level, name, gold, faith and food
 * into the text fields and fills the experience bar. SetType picks the button's sprite and role: 0
 * makes the button open the settings popup, and any other value makes it load "HomeScene".
 * OnBtnClick acts on the last type that SetType stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeTopController : MonoBehaviour
{

    public PopSettingController PopSettingController;

    //---UI
    public Text GameName;
    public Text Level;
    public Text ExpText;
    public Image ExpImage;
    public Text Gold;
    public Text Faith;
    public Text Food;

    //按钮
    public Image ImageBtn;
    /// <summary>
    /// Index 0 is the settings sprite and index 1 the return sprite, so the array needs at least
    /// two entries.
    /// </summary>
    public Sprite[] SprintArray;

    /// <summary>
    /// Stays 0 until SetType is called, so the button opens settings by default.
    /// </summary>
    private int type;


    public void UpdateData()
    {
        this.Level.text = PlayerData.Instance.UserResources.level.ToString();
        this.GameName.text = PlayerData.Instance.UserResources.name.ToString();
        this.Gold.text = PlayerData.Instance.UserResources.gold.ToString();
        this.Faith.text = PlayerData.Instance.UserResources.faith.ToString();
        this.Food.text = PlayerData.Instance.UserResources.food.ToString();

        ExpText.text = PlayerData.Instance.UserResources.exp.ToString() + "/" + PlayerData.Instance.UserResources.upexp.ToString();
        // Fill is the ratio of exp to upexp. For example, exp 30 and upexp 120 fill a quarter of
        // the bar. The float cast keeps integer division from rounding it down to 0.
        this.ExpImage.fillAmount = PlayerData.Instance.UserResources.exp / (float)PlayerData.Instance.UserResources.upexp;
    }

    /// <summary>
    /// 0按钮 1返回
    /// </summary>
    /// <param name="type"></param>
	public void SetType(int type)
    {
        if (type == 0)
        {
            this.ImageBtn.sprite = SprintArray[0];
        }
        else
        {
            // Any type other than 0 is treated as the return button.
            this.ImageBtn.sprite = SprintArray[1];
        }
        this.type = type;
    }

	public void OnBtnClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        if (type == 0)
        {
            this.PopSettingController.OpenView();
        }else
        {
            GameManager.Instance.LoadScene("HomeScene");
        }
    }
}
