/*
 * Develops equipment from a blueprint. On code "1", updateData takes the blueprint's gold cost and
 * each required equipment count out of local PlayerData. It then applies the server's settlement
 * and passes it to the callback; other codes give null.
 */
using LitJson;
using UnityEngine;

public class DevelopCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile DevelopCommand instance;
    /// <summary>
    /// Stored by Execute so the costs can still be read when the reply arrives.
    /// </summary>
    private BluePrint bluePrint;

    public static DevelopCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new DevelopCommand();
            }
            return instance;
        }
    }



    public void Execute(BluePrint bluePrint, NetCallBackAction action) {
        this.Action = action;
        this.bluePrint = bluePrint;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        solsavik.AddField("blueprintid", bluePrint.blueprintid);
        RenriNix.NetFunc.Instance().link("equipment/develop", solsavik, this);
    }

    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            // The gold cost is passed negated as the first resource argument. For example, gold
            // 200 becomes AddResources(-200, 0, 0).
            PlayerData.Instance.UserResources.AddResources(-bluePrint.gold, 0, 0);

            // Each required entry is removed by its own count. A blueprint with no entries deducts
            // only gold.
            for (int i = 0; i < bluePrint.needequipments.Count; i++)
            {

                PlayerData.Instance.AddEquipment(bluePrint.needequipments[i].equipmentid, -bluePrint.needequipments[i].count);
            }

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
