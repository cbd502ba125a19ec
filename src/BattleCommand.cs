/*
 * Requests a battle for a group, with an optional equipment item, and applies the result to local
 * player state. Execute stores the group and the item so that updateData can charge the group's
 * cost and use up one item after the reply. On code "1" the callback receives the parsed
 * BattleData; on any other code it receives null.
 */
using LitJson;
using UnityEngine;

public class BattleCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile BattleCommand instance;
    private UserGroup userGroup;
    private UserEquipment userEquipment;
    /// <summary>
    /// Sent to the server as "1" for true and "0" for false.
    /// </summary>
    private bool iskszd;

    public static BattleCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BattleCommand();
            }
            return BattleCommand.instance;
        }
    }

    public void Execute(UserGroup userGroup, UserEquipment userEquipment , int orderid, bool iskszd, NetCallBackAction action) {
        this.Action = action;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        this.userGroup = userGroup;
        this.userEquipment = userEquipment;
        this.iskszd = iskszd;
        solsavik.AddField("data", userGroup.GetData());
        solsavik.AddField("or", orderid.ToString());
        // The equipmentid field is left out when no item is chosen. updateData checks the same
        // null before using up an item.
        if (userEquipment != null)
        {
            solsavik.AddField("equipmentid", userEquipment.equipmentid);
        }
        solsavik.AddField("iskszd", iskszd?"1":"0");
        RenriNix.NetFunc.Instance().link("battle/battledata", solsavik, this);
    }
   

    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            LitJson.JsonData battleJson= jsondata["battledata"];

            BattleData battleData = BattleData.createByJson(battleJson);
            PlayerData.Instance.BattleData = battleData;
            PlayerData.Instance.updateSettlement(battleData.battleResult.settlement);
            PlayerData.Instance.updataUserCardData(battleData.battleResult.userCardDatas);

            PlayerData.Instance.CurrUserGroup = userGroup;
            PlayerData.Instance.updataUserGroup(userGroup);
            PlayerData.Instance.updateUserMap(battleData.userMap);

            // Both costs are negated so AddResources subtracts them. Index 1 goes to the second
            // argument and index 0 to the third. For example, expend {30, 50} gives
            // AddResources(0, -50, -30).
            int[] expend = userGroup.GetExpend();

            PlayerData.Instance.UserResources.AddResources(0, -expend[1],-expend[0]);

            if (userEquipment != null)
            {
                // After a successful battle, one use of the chosen item is taken off the local
                // count.
                userEquipment.countnumber -= 1;
            }

            this.Action(code, battleData);
        }
        else
        {
            this.Action(code, null);
        }
    }
}
