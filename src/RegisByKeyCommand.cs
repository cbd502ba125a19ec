/*
 * Registers through logi/registerByKey using a single key. On code "1" the callback receives null;
 * on any other code it receives the reply's message text.
 */
using UnityEngine;

public class RegisByKeyCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile RegisByKeyCommand instance;

    public static RegisByKeyCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new RegisByKeyCommand();
            }
            return instance;
        }
    }

    public void Execute(string key, NetCallBackAction action)
    {
        // Runs before link, which reads START_IP when it builds the request URL.
        GameManager.Instance.ResetIP();
        this.Action = action;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        solsavik.AddField("key", key);
        RenriNix.NetFunc.Instance().link("logi/registerByKey", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {
   
            Action(code, null);
        }
        else
        {
            string message = (string)jsondata["message"];
            Action(code, message);

        }


    }
}
