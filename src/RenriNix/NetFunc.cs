/*
 * Sends every command's request through one shared instance. link stores the request, adds the
 * session and a per-request subkey, and starts a coroutine on the MonoBehaviour given to Inst. The
 * coroutine posts the encrypted form to START_IP plus the route and keeps any returned cookie. It
 * then either shows an error popup or parses the JSON and calls the command's updateData with the
 * reply's code. Inst must run before any request, or the coroutine logs an error and stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;

namespace RenriNix {


    class NetFunc
    {

        private MonoBehaviour NetHolder;

        /// <summary>
        /// Holds the last Set-Cookie value, which is sent back as a Cookie header on later
        /// requests. It stays empty until the server sets one.
        /// </summary>
        private string cookie ;

        /// <summary>
        /// Sent as the session field on every request. It is "UNLOGIN" until LoginMainCommand
        /// stores the server's session, and goes back to that value when the server answers
        /// "UNLOGIN".
        /// </summary>
        public static string Session = "UNLOGIN";


        /// <summary>
        /// A reply body equal to this text, or to "error", is treated as a server failure and shown
        /// as a popup.
        /// </summary>
        public const string NetError = "500";

        private bool IsInit = false;

        /// <summary>
        /// The number sent as subkey with each request, drawn between 10000 and 99998.
        /// </summary>
        private int subkey;

        private static NetFunc _instance;


        /// <summary>
        /// The last request's route, form and callback, kept so that relink can send the request
        /// again.
        /// </summary>
        private SolsavikForm formTemp;
        private string urlTemp;
        private NetCallBackUpdateData netCallBackTemp;

        public NetFunc()
        {
            cookie = string.Empty;
        }

        public static NetFunc Instance()
        {
            if (_instance == null)
            {
                _instance = new NetFunc();
            }
            return _instance;
        }


        public void Inst(MonoBehaviour netHolder)
        {
            SetNetHolder(netHolder);
            IsInit = true;
        }

        public void SetNetHolder(MonoBehaviour mb)
        {
            NetHolder = mb;
        }

        public static bool JsonDataContainsKey(JsonData data, string key)
        {
            // JsonData implements IDictionary, so Contains checks the object's keys.
            if (((IDictionary)data).Contains(key))
            {
                return true;
            }
            else { 
                return false;
            }
        }

        IEnumerator NetWorkFunc(string URL ,WWWForm postForm, NetCallBackUpdateData callback, string[] objs)
        {
            if (!IsInit)
            {
                Debug.LogError("网络组件未初始化！");
                yield break;
            }
            Debug.Log(URL);
            UnityWebRequest www = UnityWebRequest.Post(URL, postForm);

            if (cookie.Length > 0) {
                www.SetRequestHeader("Cookie", cookie);
            }
            yield return www.Send();

            Dictionary<string, string> rh = www.GetResponseHeaders();

            if (rh != null && rh.ContainsKey("SET-COOKIE"))
                cookie = rh["SET-COOKIE"];

            if (www.responseCode != 200)
            {
                Debug.Log("错误：" + www.error);
                GameManager.Instance.SureOptionPopwinController.OpenView(www.error);
                
            }
            else
            {

                string res = www.downloadHandler.text;
                Debug.Log("数据：" + res);
                // A plain "UNLOGIN" body means the session is no longer valid. The stored session
                // is reset, and the login scene loads once the popup is confirmed.
                if (res.Equals("UNLOGIN"))
                {
                    Session = "UNLOGIN";
                    GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.login_unlogin,()=> {
                        GameManager.Instance.LoadScene("LoginScene");
                    });


                }
                else if (res.Equals(NetError) || res.Equals("error"))
                {
                    GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.shop_code_4);
                }
                else
                {
                    // Any other body must be a JSON object with a string code. The code and the
                    // whole object are passed to the callback.
                    JsonData jsondata = JsonMapper.ToObject(res);
                    string code = (string)jsondata["code"];
                    callback.updateData(code, jsondata);
                }
            }
        }

        

        /// <summary>
        /// Resends the stored request without adding fields, so the form keeps the session and
        /// subkey from its first send. No wait popup is opened here.
        /// </summary>
        public void relink() {
            NetHolder.StartCoroutine(NetWorkFunc(GameManager.Instance.START_IP+urlTemp, formTemp.GetEncodeForm(), netCallBackTemp, null));
        }

        /// <param name="url">目标Url</param>
        /// <param name="form">提交的Form</param>
        /// <param name="callback">返回的接口</param>
        public void link(string url, SolsavikForm form, NetCallBackUpdateData callback)
        {
            urlTemp = url;
            formTemp = form;
            netCallBackTemp = callback;

           

            System.Random r = new System.Random();


            // If the new draw equals the previous subkey, the previous value plus one is used
            // instead. For example, drawing 12345 twice gives 12346.
            int newSubkey = r.Next(10000, 99999);

            if (subkey == newSubkey)
            {   
                subkey++;
            }
            else
            {
                subkey = newSubkey;
            }

            // The session and subkey are appended after the command's own fields, inside the same
            // encrypted string.
            form.AddField("session", Session);

            
            form.AddField("subkey", subkey.ToString());

            // START_IP is read at send time, so LoginCommand's change to it applies to every later
            // request.
            NetHolder.StartCoroutine(NetWorkFunc(GameManager.Instance.START_IP + url, form.GetEncodeForm(), callback,null));

        

        


            // The coroutine runs up to its first yield before this line, so the popup opens after
            // the request has started.
            GameManager.Instance.WaitPopwinController.OpenView();
        }






    }
}
