/*
 * Gives a number of one equipment item to a card. Execute stores the item, the card and the count.
 * On code "1", updateData replaces the card with the server's copy and applies any card-equipment
 * data in the reply. It then takes the given count off the local item and calls back with the new
 * card and its loyalty change.
 */
using LitJson;
using UnityEngine;

public class GiftCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile GiftCommand instance;
    private UserEquipment userEquipment;
    private UserCardData userCardData;
    private int count;

    public static GiftCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GiftCommand();
            }
            return instance;
        }
    }
    
    public void Execute(UserEquipment userEquipment, UserCardData userCardData, int count, NetCallBackAction action) {
        this.Action = action;
        this.userEquipment = userEquipment;
        this.userCardData = userCardData;
        this.count = count;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        solsavik.AddField("equipmentid", userEquipment.equipmentid);
        solsavik.AddField("cardid", userCardData.cardId);
        solsavik.AddField("count", count.ToString());
        RenriNix.NetFunc.Instance().link("equipment/gift", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {

        if (code.Equals("1"))
        {
            LitJson.JsonData userCardDataJson = jsondata["usercarddata"];
            // This local variable hides the field of the same name. The field still holds the card
            // as it was before the gift.
            UserCardData userCardData = UserCardData.getUserCardByJson(userCardDataJson);


            // Loyalty gained from the gift is the new value minus the old. For example, 40 before
            // and 55 after gives 15.
            int change = userCardData.loyalty - this.userCardData.loyalty;

            
            PlayerData.Instance.updataUserCardData(userCardData);
            // The usercardequipment key may be absent from the reply, so it is checked before
            // being read.
            if (RenriNix.NetFunc.JsonDataContainsKey(jsondata, "usercardequipment"))
            {
                LitJson.JsonData userCardEquipmentJson = jsondata["usercardequipment"];
                UserCardEquipment userCardEquipmentData = UserCardEquipment.getUserEquipmentByJson(userCardEquipmentJson);
                PlayerData.Instance.updataUserCardEquipmentData(userCardEquipmentData);
            }

            // The whole gifted count is deducted. For example, gifting 3 lowers countnumber by 3.
            this.userEquipment.countnumber -= this.count;
            this.Action(code, userCardData, change);

        }
        else
        {
            this.Action(code, null);
        }
    }
}
