/*
 * Loading screen. Start fades the screen in, starts the resource update with progress and
 * completion callbacks, and shows 0%. When the update completes, LoadFile initialises the game
 * data and sets a flag. Update then loads "LoginScene" once the flag is set and at least 3 seconds
 * have passed since Start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PreLoadingController : MonoBehaviour {
    public Text ProgressText;
    public CanvasGroup canvasGroup;
    private float startTime;
    private bool loadOver = false;

    // Use this for initialization
    void Start() {
        loadOver = false;
        startTime = Time.time;

        canvasGroup.DOFade(1, 2.5f);

        Solsavik_ResUpdater.Instance().StartUpdate(GameManager.Instance.RES_LIST_URL,UpdataProgress,LoadFile);

        UpdataProgress(0);

    }

    void Update() {
        // Waits for both conditions. If loading ends after 1 second, the switch waits until second
        // 3.
        if (loadOver && Time.time - startTime > 3) {
            GameManager.Instance.LoadScene("LoginScene");

            // Cleared so LoadScene is requested only once.
            loadOver = false;
        }
    }

    void LoadFile() {

        // Game data is initialised before the flag is set, so the scene change happens after it.
        GameData.Instance.initGameData();

        UpdataProgress(1);
        loadOver = true;
    }

    void UpdataProgress(float progress) {
        // progress is 0 to 1 and is truncated to a percent, for example 0.456 shows as 45.
        ProgressText.text = "少女祈祷中……" +(int)(progress * 100) + " %";
    }
}
