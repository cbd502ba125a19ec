/*
 * Refreshes the player's resources and latest news id from actor/playerdata, writing both into
 * PlayerData on code "1".
 */
using UnityEngine;

public class PlayerCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile PlayerCommand instance;

    public static PlayerCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerCommand();
            }
            return instance;
        }
    }

    public void Execute(NetCallBackAction action)
    {
        this.Action = action;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
  
        RenriNix.NetFunc.Instance().link("actor/playerdata", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            LitJson.JsonData userResourcesJson = jsondata["userresources"];
            
            PlayerData.Instance.UserResources.updateDataByJson(userResourcesJson);
            PlayerData.Instance.newsid = (string)jsondata["newsid"];




            // The callback receives the code alone and runs only on code "1". Any other code
            // produces no callback.
            Action(code);

        }
    }
}
