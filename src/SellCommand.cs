/*
 * Sells a count of one equipment item. Execute stores the item and the count. On code "1",
 * updateData applies the settlement from the reply, removes the same count of that item from
 * PlayerData and passes the settlement to the callback; other codes pass null.
 */
using LitJson;
using UnityEngine;

public class SellCommand : NetCallBack ,NetCallBackUpdateData{
    private static volatile SellCommand instance;
    private UserEquipment userEquipment;
    private int count;

    public static SellCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SellCommand();
            }
            return instance;
        }
    }


    public void Execute(UserEquipment userEquipment, int count,  NetCallBackAction action) {
        this.Action = action;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        this.userEquipment = userEquipment;
        this.count = count;
        solsavik.AddField("equipmentid", userEquipment.equipmentid);
        solsavik.AddField("count", count.ToString());
        RenriNix.NetFunc.Instance().link("equipment/sell", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            LitJson.JsonData settlementJson = jsondata["settlement"];
            Settlement set = Settlement.createtByJson(settlementJson);
            PlayerData.Instance.updateSettlement(set);
            // Removal goes through PlayerData by item id. For example, selling 5 calls
            // AddEquipment(id, -5).
            PlayerData.Instance.AddEquipment(userEquipment.equipmentid, -count);


            this.Action(code,set);

        }
        else
        {
            this.Action(code, null);
        }
    }
}
