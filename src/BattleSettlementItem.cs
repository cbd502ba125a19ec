/*
 * Fills the battle result panel: a win or lose banner, one row per card showing the EXP it gained,
 * and one icon per equipment reward. Actor and Item are hidden templates. Their image and text are
 * set first and then cloned, so each clone copies the values current at that moment. init destroys
 * the clones from the previous call, so the panel can be refilled for each battle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleSettlementItem : MonoBehaviour
{
    public Image Win;
    public Image Lose;
    public Transform ActorList;
    public Transform ItemList;
    public GameObject Actor;
    public Image ActorHead;
    public Text Name;
    public Text Exp;

    public Image Item;
    public Text Number;

    private BattleResult battleResult;

    private List<GameObject> Actors;
    private List<Image> Items;

    public void init(BattleResult battleResult)
    {
        // The lists are created on the first init call rather than in a Unity callback, so init
        // does not depend on when Awake runs.
        if (Actors == null)
        {
            Actors = new List<GameObject>();
            Items = new List<Image>();
        }

        for (int i = 0; i < Actors.Count; i++)
        {
            Destroy(Actors[i]);
        }
        Actors.Clear();

        for (int i = 0; i < Items.Count; i++)
        {
            Destroy(Items[i].gameObject);
        }
        Items.Clear();

        this.battleResult = battleResult;

        // Only RESULT_WIN shows the win banner. Every other result value shows the lose banner.
        switch (battleResult.result)
        {
            case BattleResult.RESULT_WIN:
                Win.gameObject.SetActive(true);
                Lose.gameObject.SetActive(false);
                break;
            default:
                Win.gameObject.SetActive(false);
                Lose.gameObject.SetActive(true);
                break;
        }

        List<UserCardData> userCardDatas = battleResult.userCardDatas;
        foreach (UserCardData userCardData in userCardDatas)
        {
            // These three lines set the template itself. The Instantiate call below copies it, so
            // the order must stay set-then-clone.
            ActorHead.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharHead, userCardData.skinid);
            Name.text = userCardData.baseData.cardname;
            Exp.text = "+" + userCardData.addexp;
            // The clone goes under ActorList at the template's world position and rotation.
            GameObject actor = Instantiate(this.Actor, this.Actor.transform.position, this.Actor.transform.rotation, ActorList);
            actor.SetActive(true);
            Actors.Add(actor);
        }

        List<UserEquipment> userEquipments = battleResult.settlement.userEquipments;
        foreach (UserEquipment userEquipment in userEquipments)
        {
            // Same set-then-clone pattern as the actor rows, with the count written as "x" plus
            // the amount, such as "x3".
            this.Item.sprite = ResourcesManager.Instance.getSprite(SpriteType.EquipmentImg, userEquipment.equipmentid);
            Number.text = "x" + userEquipment.addnumber;
            Image item = Instantiate(this.Item, this.Item.transform.position, this.Item.transform.rotation, ItemList);
            item.gameObject.SetActive(true);
            Items.Add(item);
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
