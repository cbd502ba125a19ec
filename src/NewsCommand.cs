/*
 * Fetches news from actor/newsdata. On code "1" it hands a News object built from the reply's news
 * entry to the callback, without changing PlayerData. Other codes pass null.
 */
using LitJson;
using UnityEngine;

public class NewsCommand : NetCallBack, NetCallBackUpdateData
{
    private static volatile NewsCommand instance;

    public static NewsCommand Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new NewsCommand();
            }
            return instance;
        }
    }


    public void Execute(NetCallBackAction action)
    {
        this.Action = action;

        // No fields of its own are sent; NetFunc.link adds the session and subkey.
        RenriNix.SolsavikForm solsavik = RenriNix.SolsavikForm.NewSolsavikForm();

        RenriNix.NetFunc.Instance().link("actor/newsdata", solsavik, this);
    }


    public void updateData(string code, LitJson.JsonData jsondata)
    {
        if (code.Equals("1"))
        {

            LitJson.JsonData newsDataJson = jsondata["news"];

            News news = News.createByJson(newsDataJson);

            this.Action(code, news);

        }
        else
        {
            this.Action(code, null);
        }
    }
}
