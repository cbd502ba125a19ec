/*
 * Posts a fixed key and the type EnemyData to system/updateGD. Its updateData body is empty, so
 * the reply is ignored and the callback stored by Execute is never called.
 */
using UnityEngine;

public class SystemCommand :NetCallBack ,NetCallBackUpdateData{
    private static volatile SystemCommand instance;

    public static SystemCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SystemCommand();
            }
            return instance;
        }
    }

    public void Execute(NetCallBackAction action) {
        this.Action = action;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        solsavik.AddField("key", "YOUR_SYSTEM_KEY");
        solsavik.AddField("type", "EnemyData");
        RenriNix.NetFunc.Instance().link("system/updateGD", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    { 
     

    }
}
