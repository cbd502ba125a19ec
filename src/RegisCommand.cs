/*
 * Registers a new account on logi/register with a user name, password, game name and email. On
 * code "1" the callback receives the key string from the reply; otherwise it receives the reply's
 * message.
 */
using UnityEngine;

public class RegisCommand :NetCallBack ,NetCallBackUpdateData{
    private static volatile RegisCommand instance;

    public static RegisCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new RegisCommand();
            }
            return instance;
        }
    }

    public void Execute(string username, string password, string gamename, string email, NetCallBackAction action) {
        GameManager.Instance.ResetIP();
        this.Action = action;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        solsavik.AddField("u", username);
        // The password is posted as given here. The login commands instead send a SHA-1 of it.
        solsavik.AddField("key", password); 
        solsavik.AddField("n", gamename);
        solsavik.AddField("e", email);
        RenriNix.NetFunc.Instance().link("logi/register", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
            string  keyStr = (string)jsondata["key"];
            Action(code , keyStr);
        }
        else
        {
            string message = (string)jsondata["message"];
            Action(code, message);

        }
        

    }
}
