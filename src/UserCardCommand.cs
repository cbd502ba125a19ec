/*
 * Implements both callback interfaces with empty Execute and updateData bodies, so using it sends
 * no request.
 */
using UnityEngine;

public class UserCardCommand :NetCallBack ,NetCallBackUpdateData{




    public void Execute(string username, string password, NetCallBackAction action) {
        
    }




    public void updateData(string code, LitJson.JsonData jsondata)
    {

    }
}
