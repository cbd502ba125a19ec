using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 属性页：shows the card's computed stats and its feat points. Points are spent one at a time on the
/// stats that the server takes (melee, ranged, hp, def, hitrate, avoid, crit, lucky); they stay
/// pending here until sent with UserCardDataChangeCommand.
/// </summary>
public class CharDetailSxController : MonoBehaviour
{
    public Text TextAtkMel;
    public Text TextAtkRang;
    public Text TextHp;
    public Text TextDef;
    public Text TextHitrate;
    public Text TextAvoid;
    public Text TextCrit;
    public Text TextSpeed;
    public Text TextLucky;
    public Text TextRange;
    public Text TextFeat;

    private UserCardData userCardData;
    /// <summary>
    /// Pending points in OnBtnAddClick's order: atk_mel, atk_rang, hp, def, hitrate, avoid, crit,
    /// lucky.
    /// </summary>
    private int[] addPoints = new int[8];
    private int usedFeat;

    /// <summary>
    /// Shows the card as stored and drops any pending points.
    /// </summary>
    public void updateData(UserCardData userCardData)
    {
        this.userCardData = userCardData;
        addPoints = new int[8];
        usedFeat = 0;
        Refresh();
    }

    private void Refresh()
    {
        TextAtkMel.text = (userCardData.c_atk_mel() + addPoints[0]).ToString();
        TextAtkRang.text = (userCardData.c_atk_rang() + addPoints[1]).ToString();
        TextHp.text = (userCardData.c_hp() + addPoints[2]).ToString();
        TextDef.text = (userCardData.c_def() + addPoints[3]).ToString();
        TextHitrate.text = (userCardData.c_hitrate() + addPoints[4]).ToString();
        TextAvoid.text = (userCardData.c_avoid() + addPoints[5]).ToString();
        TextCrit.text = (userCardData.c_crit() + addPoints[6]).ToString();
        TextLucky.text = (userCardData.c_lucky() + addPoints[7]).ToString();
        TextSpeed.text = userCardData.c_speed().ToString();
        TextRange.text = userCardData.c_range().ToString();
        TextFeat.text = (userCardData.feat - usedFeat).ToString();
    }

    /// <summary>
    /// Spends one feat point on one stat: 0 melee, 1 ranged, 2 hp, 3 def, 4 hitrate, 5 avoid,
    /// 6 crit, 7 lucky. Does nothing with no point left.
    /// </summary>
    public void OnBtnAddClick(int type)
    {
        if (userCardData.feat - usedFeat <= 0)
        {
            return;
        }
        GameManager.Instance.SoundManage.playEffect("Select");
        addPoints[type]++;
        usedFeat++;
        Refresh();
    }

    /// <summary>
    /// Sends the base stats with the pending points added and the feat left; the stored card only
    /// changes with the reply.
    /// </summary>
    public void OnBtnSubmitClick()
    {
        if (usedFeat == 0)
        {
            return;
        }
        GameManager.Instance.SoundManage.playEffect("Menu");
        UserCardData change = new UserCardData
        {
            cardId = userCardData.cardId,
            atk_mel = userCardData.atk_mel + addPoints[0],
            atk_rang = userCardData.atk_rang + addPoints[1],
            hp = userCardData.hp + addPoints[2],
            def = userCardData.def + addPoints[3],
            hitrate = userCardData.hitrate + addPoints[4],
            avoid = userCardData.avoid + addPoints[5],
            crit = userCardData.crit + addPoints[6],
            lucky = userCardData.lucky + addPoints[7],
            feat = userCardData.feat - usedFeat,
        };
        UserCardDataChangeCommand.Instance.Execute(change, ChangeCallBack);
    }

    private void ChangeCallBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        // On "1" objects[0] is the card from the reply, already stored in PlayerData; on any other
        // code the pending points stay, so they can be sent again.
        if (code == "1")
        {
            updateData((UserCardData)objects[0]);
        }
        else
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.shop_code_4);
        }
    }
}
