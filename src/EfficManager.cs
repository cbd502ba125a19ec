/*
 * Spawns one-shot combat visuals as children of this object and keeps a selection ring spinning
 * under the current actor. Block, strike and hit effects are cloned at a position, mirrored when
 * the actor is not pcActor, and started on a named animator state. doFire uses DOTween to move a
 * projectile clone from the start point to the end point. When the projectile arrives, the
 * caller's callback runs, the hit effect appears and the projectile is destroyed.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

public class EfficManager : MonoBehaviour
{
    /// <summary>
    /// Templates cloned by the do* methods; each clone is activated explicitly, so the templates
    /// themselves can stay inactive.
    /// </summary>
    public GameObject Fire, Block, Da, Zhan, Servitor, Circle;

    void Awake()
    {
        // Spins the ring toward (55, 0, 180) over one second with linear easing, and SetLoops(-1)
        // repeats this indefinitely.
        Circle.transform.
        DORotate(new Vector3(55, 0, 180), 1, RotateMode.Fast).
        SetEase(Ease.Linear).
        SetLoops(-1);
    }

    public void moveCircle(Vector3 actorVector)
    {
        Vector3 position = Circle.transform.position;
        position.x = actorVector.x;
        // The ring follows the actor in x and sits 0.9 units below it, keeping its own z.
        position.y = actorVector.y - 0.9f;
        Circle.transform.position = position;
    }

    public void doBlock(Vector3 position, bool pcActor)
    {
        GameObject BlockInst = GameObject.Instantiate(Block, transform);
        BlockInst.SetActive(true);
        BlockInst.transform.position = position + new Vector3(0, -0.2F, -0.2F);
        // Clones for the non-pc side are mirrored horizontally so the effect faces the other way.
        if (!pcActor)
        {
            SpriteRenderer sr = BlockInst.GetComponent<SpriteRenderer>();
            sr.flipX = true;
        }

        Animator animator = BlockInst.GetComponent<Animator>();
        animator.Play("Block");
    }

    public void doZhan(Vector3 position, bool pcActor)
    {
        GameObject ZhanInst = GameObject.Instantiate(Zhan, transform);
        ZhanInst.SetActive(true);
        ZhanInst.transform.position = position + new Vector3(0, -0.2F, -0.1F);
        if (!pcActor)
        {
            SpriteRenderer sr = ZhanInst.GetComponent<SpriteRenderer>();
            sr.flipX = true;
        }

        Animator animator = ZhanInst.GetComponent<Animator>();
        animator.Play("Zhan");
    }

    public void doDa(Vector3 position, bool pcActor)
    {
        GameObject DaInst = GameObject.Instantiate(Da, transform);
        DaInst.SetActive(true);
        DaInst.transform.position = position + new Vector3(0, -0.2F, -0.1F);
        if (!pcActor)
        {
            SpriteRenderer sr = DaInst.GetComponent<SpriteRenderer>();
            sr.flipX = true;
        }

        Animator animator = DaInst.GetComponent<Animator>();
        animator.Play("Da");
    }

    public void doFire(Vector3 beginvector, Vector3 endvector, TweenCallback tweenCallback)
    {
        // Both points are moved onto this object's z plane so the tween and the computed angle
        // stay in that plane.
        beginvector.z = transform.position.z;
        endvector.z = transform.position.z;
        Vector3 rotate = GetRotation(beginvector, endvector);
        GameObject ServitorInst = GameObject.Instantiate(Servitor);
        ServitorInst.SetActive(true);
        // Assigning parent after Instantiate keeps the world position, and the position is set
        // explicitly right after anyway.
        ServitorInst.transform.parent = transform;
        ServitorInst.transform.position = beginvector;
        ServitorInst.transform.eulerAngles = rotate;
        GameObject FireInst = GameObject.Instantiate(Fire);
        FireInst.transform.parent = transform;
        FireInst.transform.position = endvector;
        Animator FireAnimator = FireInst.GetComponent<Animator>();
        // The hit clone stays inactive with its animator off until the projectile arrives.
        FireAnimator.enabled = false;

        // The move takes 0.5 s linearly; tweenCallback is invoked without a null check, so callers
        // must pass one, and it runs before the hit effect is shown.
        ServitorInst.transform.
        DOMove(endvector, 0.5F).
        SetEase(Ease.Linear).
        onComplete = () =>
        {
            tweenCallback();
            FireInst.SetActive(true);
            FireAnimator.enabled = true;
            Destroy(ServitorInst);
            FireAnimator.Play("Fire");
        };

    }

    /// <summary>
    /// Returns a z rotation in degrees from 0 to 360 that points the +x axis from vecA toward vecB.
    /// </summary>
    private Vector3 GetRotation(Vector3 vecA, Vector3 vecB)
    {
        Vector3 sourceVec = vecB - vecA;
        float angle = Vector3.Angle(sourceVec, Vector3.right);
        sourceVec = Vector3.Normalize(sourceVec);
        float dot = Vector3.Dot(sourceVec, Vector3.up);
        // Vector3.Angle is unsigned (0 to 180), so a direction below the horizontal is mirrored;
        // for example, (0, -1) gives 90 here and then 270.
        if (dot < 0)
        {
            angle = 360.0F - angle;
        }

        return new Vector3(0, 0, angle);
    }

    internal void doBuff(Transform transform, string type, int value)
    {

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
