/*
 * Plays back a battle whose outcome is already worked out in PlayerData's BattleData, then hands
 * off to the settlement screen. DoAwake resets the HUD and builds one BattleActorItem per fighter,
 * keyed by tag. It then starts the JumpToPoint intro coroutine, which sets index to 0 once any
 * pre-battle dialog has finished. While index is not -1, FixedUpdate drives doBattle. doBattle
 * applies one entry of battleDataList each time the wait timer runs out. After the last entry it
 * copies HP back, may show a post-battle dialog, shows the settlement button and sets index back
 * to -1. The speed buttons change Time.timeScale, which makes both the fixed steps and the waits
 * run faster or slower.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleController : MonoBehaviour
{
    public Transform Actors;
    public BattleActorItem BattleActorItem;

    public SpriteRenderer BgSpriteB;
    public SpriteRenderer BgSpriteT;
    public SpriteRenderer BgSpriteE;
    public EfficManager EfficManager;

    [Header("Round")]
    public Image N1;
    public Image N2;

    [Header("Point")]
    public Text P1;
    public Text P2;

    [Header("RunSpeed")]
    public Button RunSeepdButton;
    public GameObject RunSpeed;
    public Button MinButton;
    public Button AddButton;
    public Image SpeedImage;

    public Button SettlementButton;
    private BattleSettlementItem BattleSettlementItem;

    private int gameSpeed;

    private BattleData BattleData;

    /// <summary>
    /// Battle items keyed by actor tag. Player and enemy tags share this dictionary, so a tag used
    /// twice makes Add throw. Every id in the battle entries must match a tag here, or the lookup
    /// throws.
    /// </summary>
    private Dictionary<int, BattleActorItem> actors;

    /// <summary>
    /// Position of the next entry in battleDataList. -1 means playback is stopped.
    /// </summary>
    private int index = -1;

    /// <summary>
    /// Seconds left before the next entry is applied, counted down in fixed-step time. It only
    /// starts counting once index leaves -1, so the 1.4 set in DoAwake becomes a pause after the
    /// intro.
    /// </summary>
    private float waitTime;
    // Use this for initialization
    void Awake()
    {
        // The settlement panel is the component on the settlement button itself, so showing the
        // button also shows the result panel.
        BattleSettlementItem = SettlementButton.GetComponent<BattleSettlementItem>();
        SettlementButton.onClick.AddListener(settlementButtonClick);

        MinButton.onClick.AddListener(minSpeed);
        AddButton.onClick.AddListener(addSpeed);
        RunSeepdButton.onClick.AddListener(showSpeed);
        actors = new Dictionary<int, BattleActorItem>();
    }

    public void DoAwake()
    {
        N1.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleSprite, "battle_n_0");
        N2.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleSprite, "battle_n_0");

        P1.text = "00";
        P2.text = "00";
        BattleSettlementItem.gameObject.SetActive(false);

        // Puts the turn marker far off-screen until the first actor entry moves it.
        EfficManager.moveCircle(new Vector3(-10, -10, -10));
        // Destroys the items from any earlier battle, so DoAwake can be called again on the same
        // scene object.
        foreach (KeyValuePair<int, BattleActorItem> item in actors)
        {
            Destroy(item.Value.gameObject);
        }
        actors.Clear();

        BattleData = PlayerData.Instance.BattleData;

        List<BattleActor> player = BattleData.player;
        foreach (BattleActor actor in player)
        {
            BattleActorItem b = Instantiate(BattleActorItem, Actors);
            b.gameObject.SetActive(true);
            b.init(actor, true);
            actors.Add(actor.tag, b);
        }

        List<BattleActor> enemys = BattleData.enemys;
        foreach (BattleActor actor in enemys)
        {
            BattleActorItem b = Instantiate(BattleActorItem, Actors);
            b.gameObject.SetActive(true);
            b.init(actor, false);
            actors.Add(actor.tag, b);
        }

        MapItemData mapItem = BattleData.mapItem;
        BgSpriteB.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleBg, mapItem.battle_b);
        BgSpriteT.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleBg, mapItem.battle_t);
        BgSpriteE.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleBg, mapItem.battle_e);

        // The button is kept from responding until playback ends. doBattle, or the post-battle
        // dialog callback, turns it back on.
        SettlementButton.enabled = false;
        BattleSettlementItem.init(BattleData.battleResult);

        // A saved speed of 0 is raised to 1, so a battle never opens paused. The value picks the
        // speed icon, for example "battle_kszd_s2".
        gameSpeed = PlayerPrefs.GetInt("gameSpeed", 1) < 1 ? 1 : PlayerPrefs.GetInt("gameSpeed", 1);
        Time.timeScale = gameSpeed;
        SpeedImage.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleSprite, "battle_kszd_s" + gameSpeed);
        GameManager.Instance.SoundManage.stopMusic();
        StartCoroutine(JumpToPoint());
        waitTime = 1.4f;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void FixedUpdate()
    {
        if (index != -1)
        {
            doBattle();
        }
    }

    private void doBattle()
    {
        List<object> battleDataList = BattleData.battleDataList;
        // FixedUpdate uses fixedDeltaTime, so at higher timeScale more fixed steps run each real
        // second. At timeScale 0 no fixed steps run, so playback pauses.
        waitTime -= Time.fixedDeltaTime;
        if (waitTime > 0)
        {
            return;
        }
        // The return at the bottom of the loop body means at most one entry is applied per call.
        // The loop only runs to the end once index has passed the last entry.
        while (index < battleDataList.Count)
        {
            foreach (KeyValuePair<int, BattleActorItem> item in actors)
            {
                item.Value.resetDelay();
            }
            // An entry type that sets no points leaves this empty. updatePoints ignores it, so the
            // score shown stays the same.
            string points = string.Empty;
            if (battleDataList[index] is BattleDataActor)
            {
                BattleDataActor battleDataActor = (BattleDataActor)battleDataList[index];

                BattleActorItem battleActorItem = actors[battleDataActor.actorid];

                EfficManager.moveCircle(battleActorItem.transform.position);

                // Each entry type sets its own pause before the next entry: 0.2 s after an actor
                // turn and 1 s after damage or a spell. Buff and round entries leave the timer at
                // or below zero, so the next entry follows on the next fixed step.
                waitTime = 0.2f;

                points = battleDataActor.points;
            }

            if (battleDataList[index] is BattleDataBuff)
            {
                BattleDataBuff battleDataBuff = (BattleDataBuff)battleDataList[index];
                List<BattleDataBuffUnattack> BattleDataBuffUnattacks = battleDataBuff.BattleDataBuffUnattacks;
                foreach (BattleDataBuffUnattack battleDataBuffUnattack in BattleDataBuffUnattacks)
                {
                    BattleActorItem unattackItem = actors[battleDataBuffUnattack.targetid];
                    unattackItem.addBuff(battleDataBuffUnattack);
                }

                points = battleDataBuff.points;
            }

            if (battleDataList[index] is BattleDataDamage)
            {
                BattleDataDamage battleDataDamage = (BattleDataDamage)battleDataList[index];

                BattleActorItem attackItem = actors[battleDataDamage.attackid];

                List<BattleDataDamageUnattack> BattleDataDamageUnattacks = battleDataDamage.BattleDataDamageUnattacks;
                foreach (BattleDataDamageUnattack battleDataDamageUnattack in BattleDataDamageUnattacks)
                {
                    BattleActorItem unattackItem = actors[battleDataDamageUnattack.unattackid];
                    attackItem.attack(unattackItem, battleDataDamageUnattack);
                }

                waitTime = 1;

                points = battleDataDamage.points;
            }

            if (battleDataList[index] is BattleDataSpell)
            {
                BattleDataSpell battleDataSpell = (BattleDataSpell)battleDataList[index];

                BattleActorItem battleActorItem = actors[battleDataSpell.attackid];
                battleActorItem.spell(battleDataSpell.spellname);
                waitTime = 1;
                points = battleDataSpell.points;
            }

            if (battleDataList[index] is BattleDataRound)
            {
                BattleDataRound battleDataRound = (BattleDataRound)battleDataList[index];
                updateRound(battleDataRound);
                points = battleDataRound.points;
            }

            // index advances even when no type check matched, so an entry of an unknown type is
            // skipped.
            index++;

            updatePoints(points);
            return;
        }

        // Only the first player actor's HP is written back, into the first actor of the current
        // group.
        PlayerData.Instance.CurrUserGroup.actorList[0].hp = BattleData.player[0].hp;

        bool dialogFlag = false;
        //检查是否是对话
        if (BattleData.battleResult.result == BattleResult.RESULT_WIN)
        {
            List<UserQuests> userQuests = PlayerData.Instance.getAcceptMainUserQuestList();
            foreach (UserQuests userQuest in userQuests)
            {
                // The post-battle dialog id ends in "_1". The intro uses "_0". For example, quest
                // "1001" on map item "5" gives "1001_0_5_1". The first accepted quest with a
                // matching dialog wins.
                string dialogId = userQuest.questsid + "_0_" + BattleData.mapItem.mapitemid + "_1";
                Debug.Log(dialogId);
                DialogGroup dialogGroup = GameData.Instance.getDialogGroup(dialogId);
                if (dialogGroup != null)
                {
                    // On this path the settlement button and win jingle wait until the dialog
                    // closes.
                    GameManager.Instance.ShowDialog(dialogId, () =>
                    {
                        SettlementButton.gameObject.SetActive(true);
                        SettlementButton.enabled = true;
                        GameManager.Instance.SoundManage.playEffect("WinTheme");
                    });
                    RunSpeed.SetActive(false);
                    GameManager.Instance.SoundManage.stopMusic();
                    dialogFlag = true;
                    break;
                }
            }
        }

        if (!dialogFlag)
        {
            SettlementButton.gameObject.SetActive(true);
            SettlementButton.enabled = true;
            GameManager.Instance.SoundManage.stopMusic();

            if (BattleData.battleResult.result == BattleResult.RESULT_WIN)
            {
                GameManager.Instance.SoundManage.playEffect("WinTheme");
            }
            else
            {
                GameManager.Instance.SoundManage.playEffect("LoseTheme");
            }
        }
        // Stops FixedUpdate from calling doBattle again.
        index = -1;
    }

    /// <summary>
    /// Battle intro. The player's items jump one after another, 0.1 s apart, then every item shows
    /// its HUD, then the pre-battle dialog is checked. WaitForSeconds uses scaled time, so the game
    /// speed also shortens these pauses.
    /// </summary>
    IEnumerator JumpToPoint()
    {
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, BattleActorItem> item in actors)
        {
            BattleActorItem battleActorItem = item.Value;
            if (battleActorItem.pcActor)
            {
                battleActorItem.Jump();
                yield return new WaitForSeconds(0.1f);
            }
        }
        yield return new WaitForSeconds(0.1f);
        foreach (KeyValuePair<int, BattleActorItem> item in actors)
        {
            BattleActorItem battleActorItem = item.Value;
            battleActorItem.ShowHud();
        }
        yield return new WaitForSeconds(0.3f);
        bool dialogFlag = false;
        //检查是否是对话
        List<UserQuests> userQuests = PlayerData.Instance.getAcceptMainUserQuestList();
        foreach (UserQuests userQuest in userQuests)
        {
            string dialogId = userQuest.questsid + "_0_" + BattleData.mapItem.mapitemid + "_0";
            Debug.Log(dialogId);
            DialogGroup dialogGroup = GameData.Instance.getDialogGroup(dialogId);
            if (dialogGroup != null)
            {
                // When a pre-battle dialog exists, playback and battle music only start from its
                // close callback.
                GameManager.Instance.ShowDialog(dialogId, () =>
                {
                    index = 0;
                    GameManager.Instance.SoundManage.playMusic(BattleData.mapItem.battle_bgm, true);
                });
                dialogFlag = true;
                break;
            }
        }

        if (!dialogFlag)
        {
            index = 0;
            GameManager.Instance.SoundManage.playMusic(BattleData.mapItem.battle_bgm, true);
        }
    }

    private void updateRound(BattleDataRound battleDataRound)
    {
        // Splits the round number into two digit sprites. For example, round 7 shows "battle_n_0"
        // and "battle_n_7", and round 12 shows 1 and 2.
        N1.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleSprite, "battle_n_" + battleDataRound.rounds / 10);
        N2.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleSprite, "battle_n_" + battleDataRound.rounds % 10);
    }

    private void updatePoints(string points)
    {
        // Expects two 2-character scores packed together, such as "0312", which shows "03" and
        // "12". Any other length leaves both scores unchanged.
        if (points.Length == 4)
        {
            P1.text = points.Substring(0, 2);
            P2.text = points.Substring(2, 2);
        }
    }

    private void showSpeed()
    {
        if (RunSpeed.activeSelf)
        {
            RunSpeed.SetActive(false);
        }
        else
        {
            RunSpeed.SetActive(true);
        }
    }

    private void minSpeed()
    {
        gameSpeed--;
        // Speed 0 is allowed here and sets timeScale to 0, which pauses the battle. It is saved as
        // well, but DoAwake raises a saved 0 to 1.
        if (gameSpeed < 0)
        {
            gameSpeed = 0;
        }
        SpeedImage.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleSprite, "battle_kszd_s" + gameSpeed);
        PlayerPrefs.SetInt("gameSpeed", gameSpeed);
        Time.timeScale = gameSpeed;
    }

    private void addSpeed()
    {
        gameSpeed++;
        // Speed is capped at 3.
        if (gameSpeed > 3)
        {
            gameSpeed = 3;
        }
        SpeedImage.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleSprite, "battle_kszd_s" + gameSpeed);
        PlayerPrefs.SetInt("gameSpeed", gameSpeed);
        Time.timeScale = gameSpeed;
    }

    private void settlementButtonClick()
    {
        if (BattleData.battleResult.result == BattleResult.RESULT_WIN)
        {
            // A win with nextFlag above zero moves the current map on by one item and goes to team
            // setup. Any other result returns to map selection. timeScale is set back to 1 first,
            // so the next scene does not run at battle speed.
            if (BattleData.battleResult.nextFlag > 0)
            {
                PlayerData.Instance.CurrQQMap.itemcountnow++;
                Time.timeScale = 1;
                GameManager.Instance.LoadScene("SetTeamScene");
            }
            else
            {
                Time.timeScale = 1;
                GameManager.Instance.LoadScene("MapSelectScene");
            }
        }
        else
        {
            Time.timeScale = 1;
            GameManager.Instance.LoadScene("MapSelectScene");
        }

    }
}
