/*
 * Builds a query-style string of key=value pairs for a request. It then wraps that string,
 * DES-encrypted, as the single data field of a WWWForm that NetFunc posts. Keys and values are
 * appended exactly as given.
 */
using UnityEngine;
using UnityEngine.Networking;
using LitJson;

namespace RenriNix {
    class SolsavikForm
    {
        private string formstr;



        public static SolsavikForm NewSolsavikForm()
        {
            SolsavikForm solsavik = new SolsavikForm();
            solsavik.formstr = string.Empty;
        
            return solsavik;
        }



        public void AddField(string key,string value)
        {
            // The first pair has no leading "&". For example, adding a=1 then b=2 gives a=1&b=2.
            if (formstr == string.Empty)
            {
                formstr += key + "=" + value;
            }
            else {
                formstr += "&" + key + "=" + value;
            }
        }

        public string GetEncodeFormStr()
        {
            
            return formstr;

        }

        public WWWForm GetEncodeForm() {
            WWWForm form = new WWWForm();
            // The whole string is encrypted and logged, so the server receives only the data
            // field.
            string str = DES.strEncryptDES(formstr, "YOUR_DES_KEY");
            form.AddField("data", str);
            Debug.Log(str);
            return form;
        }

    }
}
