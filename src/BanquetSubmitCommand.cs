/*
 * Submits a banquet request that carries no fields of its own. On code "1" it applies the returned
 * settlement and banquet data to PlayerData. The callback then receives the Settlement on success,
 * or null on any other code.
 */
using UnityEngine;

public class BanquetSubmitCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile BanquetSubmitCommand instance;

    public static BanquetSubmitCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BanquetSubmitCommand();
            }
            return BanquetSubmitCommand.instance;
        }
    }

    public void Execute( NetCallBackAction action)
    {
        this.Action = action;

        // Only the session and subkey that NetFunc.link appends are sent for this route.
        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
 
        RenriNix.NetFunc.Instance().link("banquet/submit", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            LitJson.JsonData settlementJson = jsondata["settlement"];
            LitJson.JsonData userbanquetJson = jsondata["userbanquet"];

            // The settlement is applied to PlayerData before the callback runs, so the callback
            // already sees the updated player state.
            Settlement set = Settlement.createtByJson(settlementJson);
            PlayerData.Instance.updateSettlement(set);

            PlayerData.Instance.UserBanquet.updateDataByJson(userbanquetJson);

            this.Action(code, set);

        }
        else
        {
            this.Action(code, null);
        }
    }
}
