/*
 * Runs the login screen. Awake wires the buttons and keeps GameManager's main-server flag, and
 * DoAwake fills in remembered credentials when remembering was saved as on. OnBtnLoginClick checks
 * field lengths, saves credentials when remembering, chooses the test or main server from a toggle
 * and calls LoginCommand. LoginCallBack maps reply codes to messages and loads the home scene on
 * "1". DebugClick shows a debug object after a set order of presses.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginMainController : MonoBehaviour
{
    public Button BtnLogin;
    public Button BtnReg;
    public Button BtnExit;
    public Toggle BtnCheck;
    public InputField Username;
    public InputField Password;
    public Text VersoinText;
    public GameObject DebugObject;
    public Toggle TestServerCheck;
    /// <summary>
    /// 1 means remember credentials and 0 means don't; it mirrors the "savepassword" PlayerPrefs
    /// key.
    /// </summary>
    int savePassword;
    /// <summary>
    /// Kept from Awake so that clearing the test-server toggle restores the value that was set
    /// before this screen changed it.
    /// </summary>
    bool mainServer;

    void Awake() {
        mainServer = GameManager.Instance.MainServer;
        this.VersoinText.text = GameManager.Instance.GAME_VERSION;
        BtnLogin.onClick.AddListener(OnBtnLoginClick);
        BtnReg.onClick.AddListener(OnBtnRegClick);
        BtnExit.onClick.AddListener(OnBtnExitClick);
        BtnCheck.onValueChanged.AddListener(OnBtnCheckClick);
    }

    public void DoAwake()
    {
        savePassword = PlayerPrefs.GetInt("savepassword",0);
        if(savePassword == 1)
        {
            BtnCheck.isOn = true;
            Username.text = PlayerPrefs.GetString("username",string.Empty);
            Password.text = PlayerPrefs.GetString("password",string.Empty);
        }

        GameManager.Instance.SoundManage.playMusic("Login", true);
    }

    private void OnBtnLoginClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        string username = Username.text;
        string password = Password.text;
        // Both fields need 6 to 12 characters inclusive; 5 is rejected and 12 is accepted, the
        // same rule the registration screen uses.
        if(username.Length <6 || username.Length > 12)
        {
            GameManager.Instance.SureOptionPopwinController.OpenView("出入证号必须在6~12位之间");
            return;
        }
        if(password.Length < 6 || password.Length > 12)
        {
            GameManager.Instance.SureOptionPopwinController.OpenView("出入口令必须在6~12位之间");
            return;
        }
        // Credentials are saved before the server replies, so they are remembered even when the
        // login fails.
        if(savePassword == 1)
        {
            PlayerPrefs.SetString("username",Username.text);
            PlayerPrefs.SetString("password", Password.text);
        }
        // The test server turns the main server off, and clearing the toggle restores the value
        // kept in Awake.
        if(TestServerCheck.isOn)
        {
            GameManager.Instance.TestServer = true;
            GameManager.Instance.MainServer = false;
        }
        else
        {
            GameManager.Instance.TestServer = false;
            GameManager.Instance.MainServer = mainServer;
        }
        Debug.Log(TestServerCheck.isOn);
        LoginCommand.Instance.Execute(username, password, LoginCallBack);
    }

    private void LoginCallBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        // The checks are independent ifs; a code not listed only closes the wait popup.
        if (code == "100")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.login_version);
        }
        if (code == "200")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.login_u_error);
        }
        if (code == "201")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.login_state);
        }
        if (code == "211")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.login_state2);
        }
        if (code == "202")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.login_p_error);
        }
        if (code == "1")
        {
            GameManager.Instance.LoadScene("HomeScene");
        }
    }

    private void OnBtnRegClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        GameManager.Instance.LoadScene("RegisScene");
    }

    private void OnBtnExitClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        Application.Quit();
    }

    private void OnBtnCheckClick(bool isclick)
    {
        savePassword = isclick ? 1 : 0;
        PlayerPrefs.SetInt("savepassword", savePassword);
    }
    /// <summary>
    /// Progress through a press order: 0, then 1, then 2 shows DebugObject. A 0 resets it and an
    /// out-of-order press is ignored. For example, 0, 2, 1, 2 ignores the first 2 and shows the
    /// object on the last press.
    /// </summary>
    int index = 0;
    public void DebugClick(int i){
        if(i == 0)
        {
            index = 0;
        }
        if(i == 1 && index == 0)
        {
            index = 1;
        }
        if(i == 2 && index == 1)
        {
            index = 2;
            DebugObject.SetActive(true);
        }
    }
}
