/*
 * Sends a card's full set of stats to actor/changeUserCardData. On code "1" it replaces the local
 * card with the server's copy and hands that copy to the callback; other codes give null.
 */
using UnityEngine;

public class UserCardDataChangeCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile UserCardDataChangeCommand instance;

    public static UserCardDataChangeCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UserCardDataChangeCommand();
            }
            return instance;
        }
    }

    public void Execute(UserCardData userCardData, NetCallBackAction action)
    {
        this.Action = action;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        // The card is identified by cardId, and each stat follows as its ToString text.
        solsavik.AddField("cardid", userCardData.cardId);
        solsavik.AddField("atk_mel", userCardData.atk_mel.ToString());
        solsavik.AddField("atk_rang", userCardData.atk_rang.ToString());
        solsavik.AddField("hp", userCardData.hp.ToString());
        solsavik.AddField("def", userCardData.def.ToString());
        solsavik.AddField("hitrate", userCardData.hitrate.ToString());
        solsavik.AddField("avoid", userCardData.avoid.ToString());
        solsavik.AddField("crit", userCardData.crit.ToString());
        solsavik.AddField("lucky", userCardData.lucky.ToString());
        solsavik.AddField("feat", userCardData.feat.ToString());
        RenriNix.NetFunc.Instance().link("actor/changeUserCardData", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            LitJson.JsonData userCardDataJson = jsondata["usercarddata"];

            // What ends up in PlayerData is the server's reply, not the values that were sent.
            UserCardData userCardData = UserCardData.getUserCardByJson(userCardDataJson);
            PlayerData.Instance.updataUserCardData(userCardData);
            // The callback receives the newly parsed card, not the object passed to Execute.
            this.Action(code, userCardData);

        }
        else
        {
            this.Action(code, null);
        }
    }
}
