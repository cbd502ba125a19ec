/*
 * Implements NetCallBack and NetCallBackUpdateData, but both of its method bodies do nothing.
 */
using UnityEngine;

public class QuestCommand : NetCallBack, NetCallBackUpdateData{




    public void Execute(string username, string password, NetCallBackAction action) {
        
    }




    public void updateData(string code, LitJson.JsonData jsondata)
    {

    }
}
