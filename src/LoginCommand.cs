/*
 * Logs in in two steps. Execute resets the server address, then posts three fields to
 * logi/loginmain: the user name, a SHA-1 of the password with a fixed prefix, and the game
 * version. On code "1" the reply's ip becomes the new START_IP. LoginMainCommand then sends the
 * same credentials to that server, carrying the original callback.
 */
using UnityEngine;

public class LoginCommand :NetCallBack ,NetCallBackUpdateData{
    private static volatile LoginCommand instance;
    /// <summary>
    /// Both credentials are stored so the second step can send them again.
    /// </summary>
    private string username;
    private string password;

    public static LoginCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LoginCommand();
            }
            return instance;
        }
    }

    public void Execute(string username, string password, NetCallBackAction action) {
        GameManager.Instance.ResetIP();
        this.Action = action;
        this.username = username;
        this.password = password;
     

     RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        solsavik.AddField("u", username);

        solsavik.AddField("key", DES.Sha1("konakona" + password));

        solsavik.AddField("v", GameManager.Instance.GAME_VERSION);

        RenriNix.NetFunc.Instance().link("logi/loginmain", solsavik, this);
    }

 


    public void updateData(string code, LitJson.JsonData jsondata)
    {
       
        if (code.Equals("1"))
        {
           string ip = (string)jsondata["ip"];

           
            GameManager.Instance.START_IP = ip + "TouHouServer/";
            Debug.Log(GameManager.Instance.START_IP);
           // The caller's callback is handed on, so on success it fires from the second step and
           // not here.
           LoginMainCommand.Instance.Execute(username, password, Action);
        }
        else
        {
            Action(code, null);

        }


    }
}
