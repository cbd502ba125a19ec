/*
 * Asks the server to change the skin of one card, identified by its card id. On code "1" it
 * replaces the local card data with the copy the server returns. The callback receives that new
 * UserCardData rather than the object passed to Execute; other codes give null.
 */
using UnityEngine;

public class ChangeSkinCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile ChangeSkinCommand instance;

    public static ChangeSkinCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ChangeSkinCommand();
            }
            return instance;
        }
    }

    public void Execute(UserCardData userCardData, NetCallBackAction action)
    {
        this.Action = action;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        solsavik.AddField("cardid", userCardData.cardId);
    
        RenriNix.NetFunc.Instance().link("actor/changeSkin", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            LitJson.JsonData userCardDataJson = jsondata["usercarddata"];

            UserCardData userCardData = UserCardData.getUserCardByJson(userCardDataJson);
            // PlayerData is updated before the callback, so code inside the callback that reads
            // PlayerData sees the new card.
            PlayerData.Instance.updataUserCardData(userCardData);
            this.Action(code, userCardData);

        }
        else
        {
            this.Action(code, null);
        }
    }
}
