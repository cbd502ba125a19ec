/*
 * Asks the server to accept one quest and, when the reply code is "1", marks the caller's quest as
 * accepted. Execute stores the callback and the quest, then posts the quest id to
 * quests/acceptQuests through NetFunc. NetFunc later calls updateData with the reply code and
 * JSON.
 */
using LitJson;
using UnityEngine;

public class AcceptUserQuestsCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile AcceptUserQuestsCommand instance;
    /// <summary>
    /// Stored by Execute so that updateData flags the same object the caller passed in.
    /// </summary>
    private UserQuests userQuests;

    public static AcceptUserQuestsCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AcceptUserQuestsCommand();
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


        RenriNix.NetFunc.Instance().link("quests/acceptQuests", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            // On success the callback gets back the caller's own quest, now with acceptflag 1. Any
            // other code passes null.
            userQuests.acceptflag = 1;
            this.Action(code, userQuests);

        }
        else
        {
            this.Action(code, null);
        }
    }
}
