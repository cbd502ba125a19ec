/*
 * Calls the actor/fengna route with no fields of its own. On code "1" it applies the returned
 * settlement to PlayerData and passes it to the callback; any other code passes null.
 */
using LitJson;
using UnityEngine;

public class FengnaCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile FengnaCommand instance;

    public static FengnaCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FengnaCommand();
            }
            return instance;
        }
    }


    public void Execute(NetCallBackAction action)
    {
        this.Action = action;

        // The form starts empty here. NetFunc.link adds the session and subkey before sending.
        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();

        RenriNix.NetFunc.Instance().link("actor/fengna", solsavik, this);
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
