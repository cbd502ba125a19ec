/*
 * Shows one card's detail panel with three tabs, SX, ZB and FK. Each tab handler makes its own
 * sub-panel the only visible one and disables its button. Show fills the header from a
 * UserCardData, passes the same data to all three tab controllers and then activates the panel.
 * Switching to SX re-reads the card from PlayerData, and the SX and FK handlers close the ZB tab's
 * FK list view. A skin change goes through ChangeSkinCommand, whose callback redraws the panel
 * from PlayerData.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using unity.pass.lee;
using LitJson;

public class CharDetailController : MonoBehaviour {

    public Image CharImage;
    public Image CharExpImage;
    public Text CharName;
    public Text CharSkinName;
    public Text CharRaceName;
    public Text CharAuthor;
    public Text CharExp;
    public Text CharLevel;
    public Text CharLoyalty;

    public Button SXButton;
    public Button ZBButton;
    public Button FKButton;
    public Button ChangeSkinButton;


    public CharDetailSxController charDetailSxController;
    public CharDetailZbController charDetailZbController;
    public CharDetailFKController charDetailFKController;
    public CharDetailFKListController charDetailFKListController;

    private UserCardData userCardData;

	void Awake () {
        SXButton.onClick.AddListener(OnSXButtonClick);
        ZBButton.onClick.AddListener(OnZBButtonClick);
        FKButton.onClick.AddListener(OnFKButtonClick);
	}
	
    /// <summary>
    /// Restores the default SX tab; DoAwake calls this before hiding the panel, so the next card
    /// opens on SX.
    /// </summary>
    public void ResetDetail() {
        SXButton.interactable = false;
        ZBButton.interactable = true;
        FKButton.interactable = true;
        charDetailSxController.gameObject.SetActive(true);
        charDetailZbController.gameObject.SetActive(false);
        charDetailFKController.gameObject.SetActive(false);
    }

    public void Show(UserCardData userCardData) {
        // Hides the FK list panel, so each card opens without it.
        charDetailFKListController.gameObject.SetActive(false);
        this.userCardData = userCardData;
        CharImage.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharImg, userCardData.skinid);
        // Resizes the image to the sprite's own pixel size, since each skin id can give a
        // different sprite.
        CharImage.SetNativeSize();
        CharExp.text = userCardData.exp.ToString() + "/" + userCardData.upexp.ToString();
        // The cast makes this a float division; for example, exp 30 and upexp 120 fill the bar to
        // 0.25.
        CharExpImage.fillAmount = (float)userCardData.exp / userCardData.upexp;
        CharLevel.text = userCardData.level.ToString();
        CharLoyalty.text = userCardData.loyalty.ToString();
        CharName.text = userCardData.baseData.cardname;
        CharRaceName.text = userCardData.baseData.racename;
        CharSkinName.text = userCardData.skin.skinname;
        CharAuthor.text = "author:" + userCardData.skin.author;
        charDetailSxController.updateData(userCardData);
        charDetailFKController.updataData(userCardData);
        charDetailZbController.updataData(userCardData);

        // Changing skin is disabled when the card owns only one skin.
        if (userCardData.haveskinids.Length == 1) {
            ChangeSkinButton.interactable = false;
        } else {
            ChangeSkinButton.interactable = true;
        }
        this.gameObject.SetActive(true);
    }

    private void OnSXButtonClick() {
        GameManager.Instance.SoundManage.playEffect("Select");
        SXButton.interactable = false;
        ZBButton.interactable = true;
        FKButton.interactable = true;
        charDetailSxController.gameObject.SetActive(true);
        // Reads the card again by cardId instead of using the cached userCardData, so SX shows the
        // latest values in PlayerData.
        charDetailSxController.updateData(PlayerData.Instance.getUserCardDataById(userCardData.cardId));
        charDetailZbController.gameObject.SetActive(false);
        charDetailZbController.CharDetailFKListController.CloseView();
        charDetailFKController.gameObject.SetActive(false);
    }

    private void OnZBButtonClick() {
        GameManager.Instance.SoundManage.playEffect("Select");
        SXButton.interactable = true;
        ZBButton.interactable = false;
        FKButton.interactable = true;
        charDetailSxController.gameObject.SetActive(false);
        charDetailZbController.gameObject.SetActive(true);
        charDetailFKController.gameObject.SetActive(false);
    }

    private void OnFKButtonClick() {
        GameManager.Instance.SoundManage.playEffect("Select");
        SXButton.interactable = true;
        ZBButton.interactable = true;
        FKButton.interactable = false;
        charDetailSxController.gameObject.SetActive(false);
        charDetailZbController.gameObject.SetActive(false);
        charDetailZbController.CharDetailFKListController.CloseView();
        charDetailFKController.gameObject.SetActive(true);
    }

    public void OnBtnChangeSkinClick() {
        GameManager.Instance.SoundManage.playEffect("Menu");
        ChangeSkinCommand.Instance.Execute(userCardData, ChangeSkinCallBack);
    }

    /// <summary>
    /// Only code "1" redraws the panel from fresh PlayerData; the wait popup is closed whatever the
    /// code.
    /// </summary>
    private void ChangeSkinCallBack(string code, object[] objects) {
        if (code == "1") {
            Show(PlayerData.Instance.getUserCardDataById(userCardData.cardId));
        }
        GameManager.Instance.WaitPopwinController.CloseView();
    }
}
