/*
 * Registration screen. Regis checks the nickname, account, password match and email locally, then
 * calls RegisCommand. On code 1 the returned string goes to RegisByKeyCommand, whose reply codes
 * map to messages, and success returns to login once confirmed. Any other first-step code shows
 * objects[0] as text, and Start shows a registration dialog.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class RegisMainController : MonoBehaviour
{
    public InputField GameName;
    public InputField UserName;
    public InputField Password;
    public InputField PasswordT;
    public InputField Email;

    public void Regis()
    {
        string username = UserName.text;
        string password = Password.text;
        string passwordt = PasswordT.text;
        string gamename = GameName.text;
        string email = Email.text;
        // A nickname passes as 2 to 6 characters, all in the CJK range 一 to 龥, or else as 4 to 12
        // ASCII letters. "ab" fails both, "abcd" passes the second, and mixed scripts fail.
        if (!Regex.IsMatch(gamename, "^[一-龥]+$") || gamename.Length >= 7 || gamename.Length <= 1)
        {
            if (!Regex.IsMatch(gamename, "^[a-zA-Z]+$") || gamename.Length >= 13 || gamename.Length <= 3)
            {
                GameManager.Instance.SureOptionPopwinController.OpenView("昵称必须为2-6个中文 或者 4~12个英文字母");
                return;
            }
        }
        // 6 to 12 characters inclusive, the same rule the login screen uses.
        if (username.Length < 6 || username.Length > 12)
        {
            GameManager.Instance.SureOptionPopwinController.OpenView("出入证号必须在6~12位之间");
            return;
        }
        if (password.Length < 6 || password.Length > 12)
        {
            GameManager.Instance.SureOptionPopwinController.OpenView("出入口令必须在6~12位之间");
            return;
        }
        if (!password.Equals(passwordt))
        {
            GameManager.Instance.SureOptionPopwinController.OpenView("出入口令不一致");
            return;
        }
        if (!Regex.IsMatch(email, @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$"))
        {
            GameManager.Instance.SureOptionPopwinController.OpenView("电子邮箱格式不正确");
            return;
        }
        RegisCommand.Instance.Execute(username,password,gamename,email, RegisCallBack);
    }

    private void RegisCallBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        if (code == "1")
        {
            // The second request is keyed by the string the first reply returns in objects[0].
            RegisByKeyCommand.Instance.Execute((string)objects[0], RegisByKeyCallBack);
        }
        else
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(objects[0].ToString());
        }
    }

    private void RegisByKeyCallBack(string code, object[] objects)
    {
        // Only the first matching code runs; an unlisted code shows objects[0] as text.
        if (code == "200")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.regis_over);
        }
        else if(code == "211")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.regis_gamename_tips);
        }
        else if (code == "221")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.regis_username_tips);
        }
        else if (code == "231")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.regis_password_tips);
        }
        else if (code == "212")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.regis_gamename_repeat);
        }
        else if (code == "222")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.regis_username_repeat);
        }
        else if(code == "1"){
            GameManager.Instance.SureOptionPopwinController.OpenView("注册成功！", ()=>{
                GameManager.Instance.LoadScene("LoginScene");
            });
        }else{
             GameManager.Instance.SureOptionPopwinController.OpenView(objects[0].ToString());
        }
    }

    public void Exit()
    {
        GameManager.Instance.LoadScene("LoginScene");
    }

    void Start()
    {
        GameManager.Instance.ShowDialog("regis", null);
    }

    void Update(){
      }
}
