/*
 * Asks the server to cancel one quest and, on reply code "1", marks the caller's quest as not
 * accepted. Execute stores the callback and the quest, then posts the quest id to
 * quests/cancelQuests through NetFunc.
 */
using LitJson;
using UnityEngine;

public class CancelUserQuestsCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile CancelUserQuestsCommand instance;
    /// <summary>
    /// Stored by Execute so that updateData can clear the flag on the same object.
    /// </summary>
    private UserQuests userQuests;

    public static CancelUserQuestsCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CancelUserQuestsCommand();
            }
            return instance;
        }
    }

    public void Execute(UserQuests userQuests, NetCallBackAction action)
    {
        this.Action = action;
        this.userQuests = userQuests;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        solsavik.AddField("questsid", userQuests.questsid);


        RenriNix.NetFunc.Instance().link("quests/cancelQuests", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            // On success the callback gets the caller's quest with acceptflag 0. Any other code
            // passes null.
            userQuests.acceptflag = 0;
            this.Action(code, userQuests);

        }
        else
        {
            this.Action(code, null);
        }
    }
}
