/*
 * Drives the on-screen side of one battle combatant: its world sprite, HP bar, floating numbers,
 * buff icons and attack or spell animations, all played with DOTween. init must run first because
 * it stores the BattleActor, the resting world position and the canvas-space screenPos that every
 * later animation reads. attack lunges toward the target after a queued delay, plays an
 * EfficManager effect, and then attackAfter calls underAttack on the target and, for drain or
 * recoil, on itself. All HP changes go through addHp, which clamps the value, refreshes the bar
 * and triggers die at zero.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BattleActorItem : MonoBehaviour
{
    public EfficManager EfficManager;

    //战斗者基础数据
    public SpriteRenderer ActorSprite;
    public SpriteRenderer ActorYzSprite;

    public Image ActorImage;
    public Text SpellName;
    public Image BuffName;
    public Canvas canvas;
    public RectTransform HUD;
    public Image HpImg;
    public Text HpText;
    [Header("Font")] public Text None;
    public Text Miss;
    public Text Recover;
    public Text Decover;
    public Text Crit;
    BattleActor BattleActor;
    public bool pcActor;
    /// <summary>
    /// Canvas-space anchor for floating numbers and buff icons, computed once in init from the
    /// resting position; it is not updated when the actor moves.
    /// </summary>
    Vector3 screenPos;
    /// <summary>
    /// Resting world position for this actor, which lunges and recoils tween back to.
    /// </summary>
    Vector3 position;
    /// <summary>
    /// Cut-in portrait shown by spell; it stays null when the actor has no cskinid.
    /// </summary>
    Sprite sprite;
    /// <summary>
    /// Running stagger total handed out by getDelay and cleared by resetDelay.
    /// </summary>
    float effictDelay = 0;
    /// <summary>
    /// Last item passed to getDelay; the delay only accumulates while the same item is passed
    /// repeatedly.
    /// </summary>
    BattleActorItem battleActorItem;

    /// <summary>
    /// Positions the actor from its grid cell and side, loads its sprites, syncs the HP bar and
    /// hides the canvas until ShowHud or summon fades it in.
    /// </summary>
    public void init(BattleActor battleActor, bool pcActor)
    {
        BattleActor = battleActor;
        this.pcActor = pcActor;

        position = Vector3.zero;
        ActorSprite.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharCute, battleActor.skinid);
        if (pcActor)
        {
            // Player-side actors rest at this position but are placed 8 units further left, so
            // Jump can later carry them in. For example, mappointx 2 and mappointy 1 gives a
            // resting point of (-1.3, -0.6, 13.1) and a start x of -9.3.
            position = new Vector3((battleActor.mappointx - 3) * 1.3f,(battleActor.mappointy - 2) * 0.9f + 0.3f, 13 + battleActor.mappointy*0.1f);
            transform.position =
                new Vector3((battleActor.mappointx - 3) * 1.3f - 8 , (battleActor.mappointy - 2) * 0.9f + 0.3f, 13+battleActor.mappointy*0.1f);
            // The HUD stays visible for column 2 and for column 1 only in row 2; other column 0
            // and 1 cells hide it.
            if (battleActor.mappointx == 0)
            {
                HUD.gameObject.SetActive(false);
            }

            if (battleActor.mappointx == 1 && battleActor.mappointy != 2)
            {
                HUD.gameObject.SetActive(false);
            }

            if (battleActor.mappointx == 2)
            {
                HpImg.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleSprite, "battle_actorbox_dp");
            }
        }
        else
        {
            // Enemies start at their resting position, so they need no entry move; their x grows
            // with the column, mirroring the player side.
            position = new Vector3((battleActor.mappointx + 1) * 1.3f ,(battleActor.mappointy - 2) * 0.9f + 0.3f, 13 +battleActor.mappointy*0.1f);
            transform.position =
                new Vector3((battleActor.mappointx + 1) * 1.3f,(battleActor.mappointy - 2) * 0.9f + 0.3f, 13 +battleActor.mappointy*0.1f);
            // Enemies face the other way, the same flip that spell applies to the portrait with a
            // negative scale.
            ActorSprite.flipX = true;
        }

        if (battleActor.cskinid != string.Empty)
        {
            sprite = ResourcesManager.Instance.getSprite(SpriteType.CharImg, battleActor.cskinid);
        }

        // Adding zero only refreshes the HP text and bar, but if hp is already 0 it also runs die.
        addHp(0);
        Vector3 screenPoint =Camera.main.WorldToScreenPoint(position);
        Debug.Log("orthographicSize"+Camera.main.orthographicSize);
        Debug.Log("position" + position);
        Debug.Log("wtsp" + screenPoint);
        RectTransform canvasRect = canvas.GetComponent<RectTransform>();
        // This scales screen pixels into canvas units and truncates them to whole numbers. For
        // example, screenPoint.x 960 on a 1920 px screen with a 1024-wide canvas gives 512. The floating
        // numbers and buff icons reuse screenPos.
        screenPos = new Vector3((int)(screenPoint.x * canvasRect.rect.width / Screen.width),(int)(screenPoint.y * canvasRect.rect.height / Screen.height),screenPoint.z);
        Debug.Log("screenPos" + screenPos);
        // The HUD sits 100 canvas units below the actor's anchor point.
        Vector3 hudPos = new Vector3(screenPos.x, screenPos.y - 100, screenPoint.z);
        HUD.anchoredPosition3D = hudPos;
       
        // Summons start with both sprites disabled and appear only when summon is called.
        if (battleActor.summon == 1)
        {
            ActorSprite.enabled = false;
            ActorYzSprite.enabled = false;
        }

        CanvasGroup canvasGroup = canvas.GetComponent<CanvasGroup>();
        // The canvas is hidden here, so HP and floating numbers stay invisible until ShowHud,
        // summon or reborn fades it in.
        canvasGroup.alpha = 0;
    }

    /// <summary>
    /// Call this between rounds of actions so that staggering restarts from zero.
    /// </summary>
    public void resetDelay()
    {
        effictDelay = 0;
        battleActorItem = null;
    }

    /// <summary>
    /// Gives the start delay for the next animation. The first call after a reset records the item
    /// and returns 0. Each further call with the same item adds time and returns the new total. A
    /// call with a different item switches to it and returns the current total unchanged. For
    /// example, with time 0.3 and items A, A, A, B, the calls return 0, 0.3, 0.6 and 0.6.
    /// </summary>
    public float getDelay(float time, BattleActorItem battleActorItem)
    {
        if (this.battleActorItem == null)
        {
            this.battleActorItem = battleActorItem;
            return 0;
        }

        if (this.battleActorItem == battleActorItem)
        {
            effictDelay += time;
            return effictDelay;
        }
        else
        {
            this.battleActorItem = battleActorItem;
            return effictDelay;
        }
    }

    public void Jump()
    {
        // The target uses the player-side x formula and the row-based depth set in init.
        Vector3 target =new Vector3((this.BattleActor.mappointx - 3) * 1.3f,(this.BattleActor.mappointy - 2) * 0.9f + 0.3f,13 + this.BattleActor.mappointy*0.1f);
        // Jumps with a height of 1.5, a single bounce and a duration of 0.5 s.
        transform.DOJump(target , 1.5f, 1, .5f);
    }

    public void ShowHud()
    {
        // Summoned actors keep their HUD hidden here; summon() fades it in instead.
        if (BattleActor.summon != 1)
        {
            CanvasGroup canvasGroup = canvas.GetComponent<CanvasGroup>();
            canvasGroup.DOFade(1, 0.3f);
        }
    }

    /// <summary>
    /// Plays a cut-in portrait that slides and fades in over 0.8 s and then fades out in 0.2 s,
    /// plus the spell name sliding at y 500. DOComplete first snaps any running tweens to their
    /// end, so a fast repeat starts from a settled state.
    /// </summary>
    public void spell(String spellName)
    {
        SpellName.DOComplete();
        ActorImage.DOComplete();
        
        SpellName.text = spellName;
        ActorImage.sprite = sprite;
        ActorImage.SetNativeSize();
       
        
        if (pcActor)
        {
            ActorImage.transform.localScale = new Vector3(1, 1, 1);
            RectTransform rectTransform = (RectTransform) ActorImage.transform;
            // The portrait starts half its width left of the anchor and 100 units down, then moves
            // 200 right and up to y 0.
            rectTransform.anchoredPosition3D = new Vector3(-rectTransform.rect.width / 2, -100, 0);
            rectTransform.DOAnchorPos3D(new Vector3(-rectTransform.rect.width / 2+200, 0,0), 0.8f);
            DOTween.To(() => ActorImage.color, value => ActorImage.color = value,new Color(1,1,1,1) , 0.8f).onComplete = () =>
            {
                DOTween.To(() => ActorImage.color, value => ActorImage.color = value,new Color(1,1,1,0) , 0.2f);
            };
            
           
            
        
            RectTransform spellNameRect = (RectTransform) SpellName.transform;
            spellNameRect.anchoredPosition3D = new Vector3(512, 500, 0);
            SpellName.DOFade(1, 0.2F);
            spellNameRect.DOAnchorPos3D(new Vector3(0, 500, 0), 0.8f).onComplete = () =>
            {
                SpellName.DOFade(0, 0.2F);
            };
        }
        else
        {
            // A negative x scale mirrors the portrait for enemies; it then starts past x 1024 and
            // moves 200 left.
            ActorImage.transform.localScale = new Vector3(-1, 1, 1);
            RectTransform rectTransform = (RectTransform) ActorImage.transform;
            rectTransform.anchoredPosition3D = new Vector3(1024 + rectTransform.rect.width / 2, -100, 0);
            rectTransform.DOAnchorPos3D(new Vector3(1024 + rectTransform.rect.width / 2-200, 0 , 0), 0.8f);
            DOTween.To(() => ActorImage.color, value => ActorImage.color = value,new Color(1,1,1,1) , 0.8f).onComplete = () =>
            {
                DOTween.To(() => ActorImage.color, value => ActorImage.color = value,new Color(1,1,1,0) , 0.2f);
            };
            
           
            
        
            RectTransform spellNameRect = (RectTransform) SpellName.transform;
            
            // Enemy spell names are right-aligned and drift 72 units right from x 512, while
            // player-side names slide left from 512 to 0.
            SpellName.alignment = TextAnchor.MiddleRight;

            spellNameRect.anchoredPosition3D = new Vector3(512, 500, 0);
            SpellName.DOFade(1, 0.2F);
            spellNameRect.DOAnchorPos3D(new Vector3(512+72, 500, 0), 0.8f).onComplete = () =>
            {
                SpellName.DOFade(0, 0.2F);
            };
        }
    }

    /// <summary>
    /// Reverses die by fading the sprites and canvas back in and then adding hp, which must be
    /// positive to leave 0 or addHp will call die again.
    /// </summary>
    public void reborn(int hp)
    {
        ActorSprite.DOFade(1, 0.5f);
        ActorYzSprite.DOFade(1, 0.5f);
        CanvasGroup canvasGroup = canvas.GetComponent<CanvasGroup>();
        canvasGroup.DOFade(1, 0.5f);
        addHp(hp);
    }

    /// <summary>
    /// Re-enables the sprites that init disabled for summons and shows the canvas.
    /// </summary>
    public void summon()
    {
        ActorSprite.enabled = true;
        ActorYzSprite.enabled = true;
        CanvasGroup canvasGroup = canvas.GetComponent<CanvasGroup>();
        canvasGroup.DOFade(1, 0.5f);
    }

    /// <summary>
    /// Only fades the actor out; hp and the BattleActor data are left as they are.
    /// </summary>
    public void die()
    {
        ActorSprite.DOFade(0, 0.5f);
        ActorYzSprite.DOFade(0, 0.5f);
        CanvasGroup canvasGroup = canvas.GetComponent<CanvasGroup>();
        canvasGroup.DOFade(0, 0.5f);
        
        // The death sound plays only for the player-side actor in row 2.
        if (pcActor&&BattleActor.mappointy==2)
        {
            GameManager.Instance.SoundManage.playEffect("Die_p");
        }
    }

    /// <summary>
    /// Shows a buff or debuff icon, or applies an immediate effect, depending on the type string.
    /// value is parsed as an int for most types, so a non-numeric value throws a FormatException.
    /// </summary>
    public void addBuff(BattleDataBuffUnattack battleDataBuffUnattack)
    {
        
        // Passing this item means consecutive buffs on the same actor stagger by 0.1 s each, with
        // the first starting at once.
        float delay = getDelay(0.1f, this);

        string type = battleDataBuffUnattack.type;
        bool increase = true;
        // These types have no visual and are ignored.
        if (type.Equals("point_recover") || type.Equals("atk_type") || type.Equals("target_count"))
        {
            return;
        }

        // For HP changes the number shown is the signed value. A value of 0 creates no text, but
        // addHp still runs and refreshes the bar.
        if (type.Equals("hp_recover"))
        {
           
            int hp = int.Parse(battleDataBuffUnattack.value);
            Text text = null;
            if (hp > 0)
            {
                text = Instantiate(Recover, Recover.transform.parent);
            }

            if (hp < 0)
            {
                text = Instantiate(Decover, Decover.transform.parent);
            }

            if (text != null)
            {
                text.text = hp.ToString();
                RectTransform textRect = (RectTransform) text.transform;
                text.gameObject.SetActive(true);
                Vector3 pos = new Vector3(screenPos.x, screenPos.y - 50, screenPos.z);
                textRect.anchoredPosition3D = pos;
                // This text is removed when its rise finishes, unlike underAttack texts, which are
                // removed after a fixed second.
                text.transform.DOLocalMoveY(screenPos.y, 0.5f).onComplete = () =>
                {
                    Destroy(text.gameObject);
                }; 
            }
            addHp(hp);

            return;
        }
        
        if (type == "change_skin")
        {
            ActorSprite.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharCute, battleDataBuffUnattack.value);
            return;
        }

        if (type == "summon")
        {
            summon();
            return;
        }
        if (type == "reborn")
        {
            int hp =int.Parse(battleDataBuffUnattack.value);
            reborn(hp);
            return;
        }
        // These types always count as debuffs and their value is never parsed.
        if (type == "target_target_type" || type == "poisoning" || type == "firing" || type == "freezing")
        {
            increase = false;
        }
        else
        {
            // For other types the sign of the value decides the icon, and a zero value shows
            // nothing.
            int amount = int.Parse(battleDataBuffUnattack.value);
            if (amount == 0)
            {
                return;
            }

            if (amount < 0)
            {
                increase = false;
            }
        }

        // Positive spell_count changes show no icon; negative ones still get the decrease icon.
        if (increase && type == "spell_count")
        {
            return;
        }

        Image image = Instantiate(BuffName, BuffName.transform.position, BuffName.transform.rotation, BuffName.transform.parent);

        if (increase)
        {
            // The icon sprite key is the type with a state_a_ prefix for increases or state_m_ for
            // decreases, so every displayed type needs both sprites.
            image.sprite = ResourcesManager.Instance.getSprite(SpriteType.BuffName, "state_a_" + type);
        }
        else
        {
            image.sprite = ResourcesManager.Instance.getSprite(SpriteType.BuffName, "state_m_" + type);
        }
  
        if (image != null)
        {
            image.DOColor(new Color(1, 1, 1, 1), 0.2F);
            
            RectTransform imageRect = (RectTransform) image.transform;
           

            // Increase icons rise 50 units into place, and decrease icons sink 50 units from the
            // anchor, each after the stagger delay.
            if (increase)
            {
                Vector3 pos = new Vector3(screenPos.x, screenPos.y - 50, screenPos.z);
                imageRect.anchoredPosition3D = pos;
                image.transform.DOLocalMoveY(screenPos.y, 0.5f).SetDelay(delay); 
            }
            else
            {
                Vector3 pos = new Vector3(screenPos.x, screenPos.y, screenPos.z);
                imageRect.anchoredPosition3D = pos;
                image.transform.DOLocalMoveY(screenPos.y - 50, 0.5f).SetDelay(delay); 
            }

            // The icon is destroyed after 1 s whether or not its tweens have finished.
            DestroyObject(image.gameObject, 1);
        }
    }

    /// <summary>
    /// Animates this actor hitting unactor and applies the result once the hit lands. Attack types
    /// other than 1001, 1002 and 3001 neither animate nor apply any damage.
    /// </summary>
    public void attack(BattleActorItem unactor, BattleDataDamageUnattack battleDataDamageUnattack)
    {
        // The stagger is keyed on the target, so repeated hits on the same target queue 0.3 s
        // apart.
        float delay = getDelay(0.3f, unactor);

        float offset = 0;
        // The lunge goes toward the opponents: right for the player side and left for enemies.
        if (pcActor)
        {
            offset = 0.5f;
        }
        else
        {
            offset = -0.5f;
        }

        if (battleDataDamageUnattack.attacktype == 1001)
        {
            transform.DOMoveX(transform.position.x + offset, 0.2f).SetDelay(delay).onComplete = () =>
            {
                EfficManager.doZhan(unactor.transform.position, pcActor);
                // The return tween targets the stored resting x, not the pre-lunge x, so an actor
                // that was off its resting spot snaps back to it.
                transform.DOMoveX(position.x, 0.2f);
                attackAfter(unactor, battleDataDamageUnattack);
            };
        }
        else if (battleDataDamageUnattack.attacktype == 1002)
        {
            transform.DOMoveX(transform.position.x + offset, 0.2f).SetDelay(delay).onComplete = () =>
            {
                EfficManager.doDa(unactor.transform.position, pcActor);
                transform.DOMoveX(position.x, 0.2f);
                attackAfter(unactor, battleDataDamageUnattack);
            };
        }
        else if (battleDataDamageUnattack.attacktype == 3001)
        {
            // A zero-length move is used only to wait out the delay before launching the
            // projectile, and damage is applied in doFire's completion callback.
            transform.DOMoveX(transform.position.x, 0).SetDelay(delay).onComplete = () =>
            {
                EfficManager.doFire(transform.position, unactor.transform.position, () =>
                {
                    attackAfter(unactor, battleDataDamageUnattack);
                });
            };
        }
    }

    /// <summary>
    /// Damage goes to the target first. Positive vhp then heals this actor via the pseudo attack
    /// type 13, and positive rdamage hurts it via type 12; these codes skip the damageType branch
    /// in underAttack.
    /// </summary>
    void attackAfter(BattleActorItem unactor, BattleDataDamageUnattack battleDataDamageUnattack)
    {
        unactor.underAttack(battleDataDamageUnattack.damage, battleDataDamageUnattack.damagetype,
            battleDataDamageUnattack.attacktype);
        if (battleDataDamageUnattack.vhp > 0)
        {
            underAttack(battleDataDamageUnattack.vhp, 13, 13);
        }

        if (battleDataDamageUnattack.rdamage > 0)
        {
            underAttack(battleDataDamageUnattack.rdamage, 12, 12);
        }
    }

    /// <summary>
    /// damageType selects the result for real attacks: 0 is a miss with a recoil and no HP change,
    /// 1 a normal hit, 2 a hit with a block effect, and 3 uses the Crit text. Any other damageType
    /// shows nothing and leaves HP unchanged.
    /// </summary>
    public void underAttack(int damage, int damageType, int attackType)
    {
        Text text = null;
        if (attackType == 1001 || attackType == 1002 || attackType == 3001)
        {
            if (damageType == 0)
            {
                text = Instantiate(Miss, Miss.transform.parent);

                float offset = 0;
                if (pcActor)
                {
                    offset = 0.5f;
                }
                else
                {
                    offset = -0.5f;
                }

                // On a miss the defender dodges away from the attacker by half a unit, the
                // opposite sign of the attacker's lunge, and then returns to rest.
                transform.DOMoveX(transform.position.x - offset, 0.2f).onComplete = () =>
                {
                    transform.DOMoveX(position.x, 0.2f);
                };
                if (attackType == 1001)
                {
                    GameManager.Instance.SoundManage.playEffect("SwordSwing");
                }

                if (attackType == 1002)
                {
                    GameManager.Instance.SoundManage.playEffect("StaffSwing");
                }

                if (attackType == 3001)
                {
                    GameManager.Instance.SoundManage.playEffect("FireballHit");
                }
            }

            if (damageType == 1)
            {
                text = Instantiate(None, None.transform.parent);
                text.text = damage.ToString();

                addHp(-damage);
                if (attackType == 1001)
                {
                    GameManager.Instance.SoundManage.playEffect("SwordHit");
                }

                if (attackType == 1002)
                {
                    GameManager.Instance.SoundManage.playEffect("StaffHit");
                }

                if (attackType == 3001)
                {
                    GameManager.Instance.SoundManage.playEffect("FireballHit");
                }
            }

            if (damageType == 2)
            {
                text = Instantiate(None, None.transform.parent);
                text.text = damage.ToString();
                EfficManager.doBlock(transform.position, pcActor);

                addHp(-damage);

                if (attackType == 1001)
                {
                    GameManager.Instance.SoundManage.playEffect("SwordBlock");
                }

                if (attackType == 1002)
                {
                    GameManager.Instance.SoundManage.playEffect("StaffBlock");
                }

                if (attackType == 3001)
                {
                    GameManager.Instance.SoundManage.playEffect("FireballHit");
                }
            }

            if (damageType == 3)
            {
                text = Instantiate(Crit, Crit.transform.parent);
                text.text = damage.ToString();
                addHp(-damage);
                if (attackType == 1001)
                {
                    GameManager.Instance.SoundManage.playEffect("SwordHit");
                }

                if (attackType == 1002)
                {
                    GameManager.Instance.SoundManage.playEffect("StaffHit");
                }

                if (attackType == 3001)
                {
                    GameManager.Instance.SoundManage.playEffect("FireballHit");
                }
            }
        }

        if (attackType == 13)
        {
            text = Instantiate(Recover, Recover.transform.parent);
            text.text = damage.ToString();
            addHp(damage);
        }

        if (attackType == 12)
        {
            text = Instantiate(Decover, Decover.transform.parent);
            text.text = damage.ToString();
            addHp(-damage);
        }

        // Every number floats up 50 units over 0.5 s and is destroyed after 1 s.
        if (text != null)
        {
            RectTransform textRect = (RectTransform) text.transform;
            text.gameObject.SetActive(true);
            Vector3 pos = new Vector3(screenPos.x, screenPos.y - 50, screenPos.z);
            textRect.anchoredPosition3D = pos;
            text.transform.DOLocalMoveY(screenPos.y, 0.5f);
            Destroy(text.gameObject, 1);
        }
    }

    /// <summary>
    /// Keeps hp within 0 to hpmax and updates the bar. For example, with hp 30, hpmax 100 and a
    /// change of -45, the total reaches -15, is clamped to 0, die runs, and the bar shows 0/100.
    /// The float cast keeps the fill ratio from becoming integer division, so 30 of 100 fills 0.3.
    /// </summary>
    public void addHp(int hp)
    {
        BattleActor.hp += hp;
        if (BattleActor.hp <= 0)
        {
            BattleActor.hp = 0;
            die();
        }
        else if (BattleActor.hp > BattleActor.hpmax)
        {
            BattleActor.hp = BattleActor.hpmax;
        }

        HpText.text = BattleActor.hp + "/" + BattleActor.hpmax;
        HpImg.DOFillAmount((float) BattleActor.hp / BattleActor.hpmax, 0.5f);
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
