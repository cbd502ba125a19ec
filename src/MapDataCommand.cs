/*
 * Requests map data for a group entering a map at a chosen difficulty. Execute sends the group
 * data, group id, map id and difficulty. On code "1", updateData builds a UserGroup from the
 * reply, makes it the current group in PlayerData and passes it to the callback; other codes give
 * null.
 */
using UnityEngine;

public class MapDataCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile MapDataCommand instance;
    private UserGroup userGroup;
    private UserMap userMap;

    public static MapDataCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MapDataCommand();
            }
            return MapDataCommand.instance;
        }
    }

    public void Execute(UserGroup userGroup, UserMap userMap,int difficulty, NetCallBackAction action)
    {
        this.Action = action;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        this.userGroup = userGroup;
        this.userMap = userMap;
        solsavik.AddField("data", userGroup.GetData());
        solsavik.AddField("mapid", userMap.mapid);
        solsavik.AddField("groupid", userGroup.groupid.ToString());
        solsavik.AddField("difficulty", difficulty.ToString());
        RenriNix.NetFunc.Instance().link("map/mapdata", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            LitJson.JsonData userGroupDataJson = jsondata["usergroup"];
           

            // This local group hides the stored field. The server's copy, not the group that was
            // sent, becomes current.
            UserGroup userGroup = UserGroup.getUserGroup(userGroupDataJson);
           

            PlayerData.Instance.CurrUserGroup = userGroup;
            PlayerData.Instance.updataUserGroup(userGroup);


            this.Action(code,userGroup);

        }
        else
        {
            this.Action(code, null);
        }
    }
}
