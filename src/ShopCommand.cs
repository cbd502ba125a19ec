/*
 * Posts a key to shop/shopByKey. On code "1" it applies the returned settlement to PlayerData and
 * gives it to the callback; other codes give null.
 */
using LitJson;
using UnityEngine;

public class ShopCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile ShopCommand instance;

    public static ShopCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ShopCommand();
            }
            return instance;
        }
    }

    public void Execute(string key, NetCallBackAction action)
    {
        this.Action = action;
        // Only the key is sent, besides the session and subkey that link adds.
        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        solsavik.AddField("key", key);
        RenriNix.NetFunc.Instance().link("shop/shopByKey", solsavik, this);
    }




    public void updateData(string code, LitJson.JsonData jsondata)
    {
       
        if (code.Equals("1"))
        {
            LitJson.JsonData settlementJson = jsondata["settlement"];

            Settlement set = Settlement.createtByJson(settlementJson);
            PlayerData.Instance.updateSettlement(set);

           

            this.Action(code, set);

        }
        else
        {
            this.Action(code, null);
        }
    }
}
