/*
 * Sends the code typed into the shop popup to ShopCommand. Reply 1 opens a settlement popup whose
 * callback closes the shop; replies 2 to 4 show messages and leave the shop open.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopShopController : MonoBehaviour
{
    public InputField InputFiled;

    public void OpenView()
    {
        // Cleared on every open, so an earlier code isn't sent again.
        InputFiled.text = string.Empty;
        this.gameObject.SetActive(true);
    }

    public void CloseView()
    {
        this.gameObject.SetActive(false);
    }

    public void OnBtnShopComClick()
    {
        ShopCommand.Instance.Execute(InputFiled.text, CallBack);
    }
    
    private void CallBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        if (code == "1")
        {
            Settlement settlement = (Settlement)objects[0];
            GameManager.Instance.SettlementPopwinController.OpenView(settlement, SettlementCallBack);
        }
        if (code == "2")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.shop_code_2);
        }
        if (code == "3")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.shop_code_3);
        }
        if (code == "4")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.shop_code_4);
        }
    }

    private void SettlementCallBack()
    {
        CloseView();
    }
}
