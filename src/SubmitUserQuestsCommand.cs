/*
 * Submits one quest by id to quests/submitQuests. On code "1" the reply's settlement is applied to
 * PlayerData and passed to the callback; otherwise the callback gets null.
 */
using LitJson;
using UnityEngine;

public class SubmitUserQuestsCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile SubmitUserQuestsCommand instance;

    public static SubmitUserQuestsCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SubmitUserQuestsCommand();
            }
            return instance;
        }
    }

    public void Execute(UserQuests userQuests, NetCallBackAction action)
    {
        this.Action = action;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        // Only the quest id is sent. The quest object itself is neither stored nor changed here,
        // unlike in the accept and cancel commands.
        solsavik.AddField("questsid", userQuests.questsid);
        RenriNix.NetFunc.Instance().link("quests/submitQuests", solsavik, this);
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
