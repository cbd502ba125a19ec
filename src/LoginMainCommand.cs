/*
 * Second step of login, sent to whichever server LoginCommand set in START_IP. It posts the same
 * user name, hashed password and version as the first step, to logi/login.
 */
using UnityEngine;

public class LoginMainCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile LoginMainCommand instance;

    public static LoginMainCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LoginMainCommand();
            }
            return instance;
        }
    }

    public void Execute(string username,string password,  NetCallBackAction action)
    {
        this.Action = action;

        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();
        solsavik.AddField("u", username);

        solsavik.AddField("key", DES.Sha1("konakona" + password));

        solsavik.AddField("v", GameManager.Instance.GAME_VERSION);

        RenriNix.NetFunc.Instance().link("logi/login", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {

            // On success all player data is loaded from the reply. The server's session string
            // then replaces the current one, and NetFunc.link sends it with every later request.
            PlayerData.Instance.initData(jsondata);
            RenriNix.NetFunc.Session = (string)jsondata["session"];
        }



        // The wait popup closes whatever the code is. The callback always receives null, so the
        // caller must judge success from the code alone.
        GameManager.Instance.WaitPopwinController.CloseView();

        Action(code, null);
    }
}
