/*
 * Puts one equipment item on a card or takes it off. Execute sends the item id, the card id and
 * the flag as the text "true" or "false", and stores all three. On code "1", updateData repeats
 * the same change locally through ChangeUserEquipment and hands the updated card to the callback.
 * Nothing in the reply JSON is read.
 */
using UnityEngine;

public class ChangeUserEquipmentCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile ChangeUserEquipmentCommand instance;
    private UserCardEquipment userCardEquipment;
    private UserCardData userCardData;
    /// <summary>
    /// Must hold the same value that was sent, because updateData applies the change locally with
    /// it.
    /// </summary>
    private bool isuse;

    public static ChangeUserEquipmentCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ChangeUserEquipmentCommand();
            }
            return instance;
        }
    }

    public void Execute(UserCardEquipment userCardEquipment, UserCardData userCardData, bool isuse, NetCallBackAction action)
    {
        this.Action = action;
        this.isuse = isuse;
        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        this.userCardEquipment = userCardEquipment;
        this.userCardData = userCardData;
        solsavik.AddField("equipmentid", userCardEquipment.equipmentid);
        solsavik.AddField("cardid", userCardData.cardId);
        solsavik.AddField("isuse", isuse? "true" : "false");
        RenriNix.NetFunc.Instance().link("actor/changeEquipment", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            // The local change is made only after the server accepts it, so the card is left as it
            // was on failure.
            userCardData.ChangeUserEquipment(userCardEquipment, isuse);
            this.Action(code, userCardData);

        }
        else
        {
            this.Action(code, null);
        }
    }
}
