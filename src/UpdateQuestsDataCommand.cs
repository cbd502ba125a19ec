/*
 * Fetches the player's quest list from quests/questsData. On code "1" it hands the reply's
 * userquests entry to PlayerData.updateUserQuests and calls back with the code alone. Other codes
 * call back with the code and null.
 */
using LitJson;
using UnityEngine;

public class UpdateQuestsDataCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile UpdateQuestsDataCommand instance;

    public static UpdateQuestsDataCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UpdateQuestsDataCommand();
            }
            return instance;
        }
    }

    public void Execute(NetCallBackAction action)
    {
        this.Action = action;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
 
        RenriNix.NetFunc.Instance().link("quests/questsData", solsavik, this);
    }

 


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            LitJson.JsonData questsDataJson = jsondata["userquests"];

            // Quest data is parsed inside PlayerData, so the callback gets no quest object and
            // must read PlayerData.
            PlayerData.Instance.updateUserQuests(questsDataJson);


            this.Action(code);

        }
        else
        {
            this.Action(code, null);
        }
    }
}
