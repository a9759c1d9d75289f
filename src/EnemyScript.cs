/*
 * Controls one enemy on a 2D canvas. It creates the enemy's knife, moves the enemy with DOTween,
 * throws the knife at the player, and plays a physics death when other code sets the state to
 * BeHit. Update is a small state machine over the public `state` and `hitState` fields: BeHit goes
 * to headBruise or boadyBruise, which stop the move tween, launch the Rigidbody2D and schedule
 * destruction. An attack starts in handAnimation, whose coroutine calls beatBack, which waits for
 * Stand before attackPlayer tweens the knife to the player. Boss enemies arrive through MovePoint
 * with jump points or BoosMove, then loop boosRandomJumpAnimation between x positions from
 * getRandomJumpPosX until the hop limit is reached or stopHandAnimation sets the break flag.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class EnemyScript : MonoBehaviour
{
    /// <summary>
    /// Which part of the enemy was hit. Update reads it only in the BeHit state and then resets it
    /// to None.
    /// </summary>
    public enum BeHitState
    {
        None = 0,
        Head = 1,
        Body = 2
    }

    /// <summary>
    /// Update acts only on BeHit and BeatBack. Move and Stand are written by the move and attack
    /// callbacks and read by beatBack and waitStandToAttack.
    /// </summary>
    public enum EnemyState
    {
        None = 0,
        Born = 1,
        Move = 2,
        Stand = 3,
        BeHit = 4,
        BeatBack = 5,
        Dead = 6
    }

    /// <summary>
    /// Order of the boss hop targets. getRandomJumpPosX maps each mode plus a hop count from 0 to 3
    /// to a slot, and BoosMove picks a mode with Random.Range(0, 4), which covers all four values.
    /// </summary>
    protected enum RandomJumpMode
    {
        L = 0,
        R = 1,
        RM = 2,
        LM = 3
    }

    /// <summary>
    /// Public and written from outside: setting BeHit is how a hit reaches this enemy. Every
    /// callback here sets Stand only when the state is not BeHit, so a pending hit is never
    /// overwritten.
    /// </summary>
    public EnemyState state;

    public BeHitState hitState;

    /// <summary>
    /// The knife is created from KnifePrefab under the parent of KnifeInitPointPrefab and placed at
    /// its position. Hand must carry a Canvas, because Awake reads one from it.
    /// </summary>
    public GameObject KnifePrefab, KnifeInitPointPrefab, Hand;

    /// <summary>
    /// Hit colliders. They are switched off while the knife flies and on death, and switched back
    /// on when the throw tween completes.
    /// </summary>
    public Collider2D[] HeadBodyCols;

    private SceneControl sceneControl;

    private GameObject knife;

    private bool soundSwitch;

    private bool hapTic;

    /// <summary>
    /// Guards the death sequence so that a second BeHit does nothing, and stops attackPlayer and
    /// handAnimation once the enemy is dying.
    /// </summary>
    private bool isBeDead;

    /// <summary>
    /// Stops Update and makes Dead run once. ResetHandAnimationState clears it, but it does not
    /// clear isBeDead.
    /// </summary>
    private bool isDead;

    /// <summary>
    /// Set when an attack starts. Only ResetHandAnimationState and PlayBossDanceAnimation clear it,
    /// so the enemy throws once between those calls.
    /// </summary>
    private bool isPlayHandAnimation;

    /// <summary>
    /// Set by stopHandAnimation. Every stage of the hop loop checks it and stops, and beatBack
    /// ignores attacks while it is set.
    /// </summary>
    private bool BoosHandAnimationBreak;

    /// <summary>
    /// Only the two-argument MovePoint stores its sequence here, and KillCurrentPlayAnimation kills
    /// it when the enemy dies.
    /// </summary>
    private Sequence enemyMoveSeq;

    /// <summary>
    /// Set by rotateTimeCountDown. The wobble keeps swinging until this is true and then eases to
    /// zero. Nothing here sets it back to false, so later moves only ease to zero.
    /// </summary>
    private bool isMoveEnd;

    private RandomJumpMode randomJumpMode;

    /// <summary>
    /// Counts the boss's big hops in the current loop. It indexes the slot pattern, and reaching
    /// BoosRandomJumpNumsLimit ends the loop and resets it to 0.
    /// </summary>
    private int boosRandomJumpCount;

    /// <summary>
    /// Multiplies the knife prefab's scale after it is created. GetKnife and ReloadKnife choose the
    /// sign of x from the enemy's facing.
    /// </summary>
    private float KnifeLoadScaleMuliptle = 165.5f;

    /// <summary>
    /// Added to the rigidbody's centre of mass y on a boss death, which moves the point the body
    /// spins around.
    /// </summary>
    private float rigiBodyCenterOfMassOffsetY = 0.3f;

    /// <summary>
    /// Body-hit death force: x is ±15 and y is 38 × 8 = 304 after enemyDeadAddForceMultiple is
    /// applied.
    /// </summary>
    private float hitBodyDeadAddForceX = 15.0f;

    private float hitBodyDeadAddForceY = 38f;

    /// <summary>
    /// Head-hit death force: x is ±100 and y is 50 × 8 = 400, a harder sideways throw than a body
    /// hit.
    /// </summary>
    private float hitHeadDeadAddForceX = 100f;

    private float hitHeadDeadAddForceY = 50f;

    private float enemyDeadAddForceMultiple = 8f;

    /// <summary>
    /// Both deaths apply a torque of direction × 38 × 10, which is ±380.
    /// </summary>
    private float enemyDeadAddTorque = 38f;

    private float enemyDeadAddTorqueMultiple = 10f;

    /// <summary>
    /// Seconds between Dead and the destruction of the enemy object.
    /// </summary>
    private float timeToDestoryGameObject = 1.5f;

    /// <summary>
    /// Delay that ChangeStateToWaitAttack waits before calling handAnimation. It applies only above
    /// level 5.
    /// </summary>
    public float waitHandAnimationDuration = 4.45f;

    /// <summary>
    /// Base timing for normal moves: the slow walk takes the whole duration and the fast walk half
    /// of it. A tenth of it (0.31 s by default) is each swing of the wobble.
    /// </summary>
    public float enemyMoveDuration = 3.1f;

    /// <summary>
    /// Number of hops at which the boss loop stops and, above level 5, attacks.
    /// </summary>
    public int BoosRandomJumpNumsLimit = 3;

    private string boosJumpHandAnimation = "BoosJumpHandAnimation";

    /// <summary>
    /// At or below this level the boss hops follow fixed slot patterns. Above it they pick a random
    /// x.
    /// </summary>
    public int BoosRandomJumpLevelLimit = 50;

    private float BoosJumpWaitTime_Min = 0.1f;

    /// <summary>
    /// Pause between big hops in waitSecondToJump.
    /// </summary>
    private float BoosJumpWaitTime_Max = 0.5f;

    public float RigiBodyCenterOfMassOffsetY
    {
        get
        {
            return rigiBodyCenterOfMassOffsetY;
        }
        set
        {
            rigiBodyCenterOfMassOffsetY = value;
        }
    }

    /// <summary>
    /// Child index that BoosBeHitShake treats as the knife stuck in the boss. A child with a
    /// Rigidbody2D must exist at that index.
    /// </summary>
    private int playerHitKnifeIndex = 1;

    /// <summary>
    /// Runs every frame until isDead is set. In BeHit it sets Dead before calling the bruise
    /// method, so a hit is handled on one frame only. It then clears hitState. If hitState was
    /// None, the state still becomes Dead but no death plays.
    /// </summary>
    private void Update()
    {
        if (isDead)
        {
            return;
        }

        switch (state)
        {
            case EnemyState.None:
                break;
            case EnemyState.Born:
                break;
            case EnemyState.Move:
                break;
            case EnemyState.Stand:
                break;
            case EnemyState.BeHit:
                Debug.Log("EnemyState.BeHit");
                state = EnemyState.Dead;
                if (hitState == BeHitState.Head)
                {
                    headBruise();
                }
                if (hitState == BeHitState.Body)
                {
                    boadyBruise();
                }
                hitState = BeHitState.None;
                break;
            // On the first BeatBack frame the state changes to Stand, so handAnimation is called
            // once for each time BeatBack is set.
            case EnemyState.BeatBack:
                if (state != EnemyState.BeHit)
                {
                    state = EnemyState.Stand;
                }
                handAnimation();
                break;
            case EnemyState.Dead:
                break;
        }
    }

    /// <summary>
    /// Init runs first so the knife exists before anything uses it. The sound and haptic switches
    /// are read only once, so changing them later does not affect an enemy that already exists.
    /// </summary>
    private void Awake()
    {
        state = EnemyState.Born;
        Init();
        Hand.GetComponent<Canvas>().overrideSorting = true;
        Hand.GetComponent<Canvas>().sortingLayerName = "Hand";
        soundSwitch = UserDataManager.Share.GamePlay.SoundsSwitchState == GamePlayData.switchState.ON;
        hapTic = UserDataManager.Share.GamePlay.HapticSwitchState == GamePlayData.switchState.ON;
        DOTween.Init();
    }

    private void Init()
    {
        GetSceneScirpt();
        GetKnife();
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the prefab's local values, and then the world
    /// position is moved onto the init point. After this the knife field refers to the new object,
    /// and DestoryKnife removes only that one.
    /// </summary>
    private void initKnife()
    {
        knife = Instantiate(KnifePrefab);
        knife.transform.SetParent(KnifeInitPointPrefab.transform.parent, false);
        knife.transform.position = KnifeInitPointPrefab.transform.position;
        knife.GetComponent<KnifeScript>().turnOnKnifeColisTrigger();
    }

    /// <summary>
    /// An enemy facing left (negative x scale) keeps the prefab's x sign; one facing right flips
    /// it. For example, a prefab scale of (1,1,1) on a right-facing enemy becomes (-165.5, 165.5,
    /// 165.5).
    /// </summary>
    private void GetKnife()
    {
        initKnife();
        if (transform.localScale.x < 0)
        {
            knife.transform.localScale = knife.transform.localScale * KnifeLoadScaleMuliptle;
        }
        else
        {
            knife.transform.localScale = new Vector3(-knife.transform.localScale.x * KnifeLoadScaleMuliptle, knife.transform.localScale.y * KnifeLoadScaleMuliptle, knife.transform.localScale.z * KnifeLoadScaleMuliptle);
        }
    }

    /// <summary>
    /// The sign test is the reverse of GetKnife's: here the left-facing enemy gets the flipped x
    /// and the right-facing one keeps the prefab's sign.
    /// </summary>
    public void ReloadKnife()
    {
        initKnife();
        if (transform.localScale.x > 0)
        {
            knife.transform.localScale = knife.transform.localScale * KnifeLoadScaleMuliptle;
        }
        else
        {
            knife.transform.localScale = new Vector3(-knife.transform.localScale.x * KnifeLoadScaleMuliptle, knife.transform.localScale.y * KnifeLoadScaleMuliptle, knife.transform.localScale.z * KnifeLoadScaleMuliptle);
        }
    }

    private void GetSceneScirpt()
    {
        sceneControl = SceneControl.GetInstance();
    }

    /// <summary>
    /// Kills the move tween so it stops writing the anchored position, removes the knife's
    /// Rigidbody2D, triggers the head-hit animation, launches the body, turns off the colliders,
    /// and lets Dead schedule destruction. It shares isBeDead with boadyBruise, so only the first
    /// hit plays.
    /// </summary>
    private void headBruise()
    {
        if (!isBeDead)
        {
            Debug.Log("headBruise");
            isBeDead = true;
            KillCurrentPlayAnimation();
            Destroy(knife.GetComponent<Rigidbody2D>());
            GetComponent<Animator>().SetTrigger("baotou");
            hitHeadDeadAnimation();
            DisableSelfCompoment();
            Dead();
        }
    }

    /// <summary>
    /// Same order as headBruise. Only the animator trigger and the launch force are different.
    /// </summary>
    private void boadyBruise()
    {
        if (!isBeDead)
        {
            Debug.Log("boadyBruise");
            isBeDead = true;
            KillCurrentPlayAnimation();
            Destroy(knife.GetComponent<Rigidbody2D>());
            GetComponent<Animator>().SetTrigger("shouji");
            hitBodyDeadAnimation();
            DisableSelfCompoment();
            Dead();
        }
    }

    private void KillCurrentPlayAnimation()
    {
        enemyMoveSeq.Kill();
    }

    /// <summary>
    /// Both a BoxCollider2D and a PolygonCollider2D must be on the object, because the results are
    /// used without a null check.
    /// </summary>
    private void DisableSelfCompoment()
    {
        GetComponent<BoxCollider2D>().enabled = false;
        GetComponent<PolygonCollider2D>().enabled = false;
    }

    /// <summary>
    /// direction is +1 when x scale is negative and -1 otherwise, so the push and the spin go the
    /// same way. In boss mode, ~FreezeAll clears every freeze bit and the centre of mass is raised
    /// so the body can tumble. Setting isKinematic false lets the force act.
    /// </summary>
    private void hitHeadDeadAnimation()
    {
        TurnOffCol();
        GetComponent<Canvas>().overrideSorting = false;
        GetComponent<Canvas>().overrideSorting = true;
        GetComponent<Canvas>().sortingLayerName = "Human";
        int direction = transform.localScale.x < 0 ? 1 : -1;
        Rigidbody2D rigid = GetComponent<Rigidbody2D>();
        if (sceneControl.challengeModel == SceneControl.ChallengeModel.Boos)
        {
            rigid.constraints = ~RigidbodyConstraints2D.FreezeAll;
            rigid.centerOfMass = new Vector2(rigid.centerOfMass.x, rigid.centerOfMass.y + rigiBodyCenterOfMassOffsetY);
        }
        rigid.isKinematic = false;
        rigid.AddForce(new Vector2(direction * hitHeadDeadAddForceX, hitHeadDeadAddForceY * enemyDeadAddForceMultiple));
        rigid.AddTorque(direction * enemyDeadAddTorque * enemyDeadAddTorqueMultiple);
        // The mass becomes 4 only after 0.1 s, so the launch force is applied with the earlier
        // mass.
        StartCoroutine(waitSetRigiBodyMass(rigid));
    }

    private IEnumerator waitSetRigiBodyMass(Rigidbody2D RG2D)
    {
        yield return new WaitForSeconds(0.1f);
        RG2D.mass = 4f;
    }

    /// <summary>
    /// Same as hitHeadDeadAnimation with the smaller body-hit force: ±15 sideways and 304 up.
    /// </summary>
    private void hitBodyDeadAnimation()
    {
        TurnOffCol();
        GetComponent<Canvas>().overrideSorting = false;
        GetComponent<Canvas>().overrideSorting = true;
        GetComponent<Canvas>().sortingLayerName = "Human";
        int direction = transform.localScale.x < 0 ? 1 : -1;
        Rigidbody2D rigid = GetComponent<Rigidbody2D>();
        if (sceneControl.challengeModel == SceneControl.ChallengeModel.Boos)
        {
            rigid.constraints = ~RigidbodyConstraints2D.FreezeAll;
            rigid.centerOfMass = new Vector2(rigid.centerOfMass.x, rigid.centerOfMass.y + rigiBodyCenterOfMassOffsetY);
        }
        rigid.isKinematic = false;
        rigid.AddForce(new Vector2(direction * hitBodyDeadAddForceX, hitBodyDeadAddForceY * enemyDeadAddForceMultiple));
        rigid.AddTorque(direction * enemyDeadAddTorque * enemyDeadAddTorqueMultiple);
        StartCoroutine(waitSetRigiBodyMass(rigid));
    }

    /// <summary>
    /// Runs once. It removes the KnifeScript component but not the knife object; a knife that
    /// attackPlayer made a child of the enemy is destroyed along with the enemy.
    /// </summary>
    private void Dead()
    {
        if (!isDead)
        {
            isDead = true;
            deadDestoryKnifeWaitTo();
        }
    }

    private void deadDestoryKnifeWaitTo()
    {
        Destroy(knife.GetComponent<KnifeScript>());
        StartCoroutine(waitScenondDestorySelf());
    }

    /// <summary>
    /// Public. knife must still refer to an existing object.
    /// </summary>
    public void DestoryKnife()
    {
        Destroy(knife.gameObject);
    }

    private IEnumerator waitScenondDestorySelf()
    {
        yield return new WaitForSeconds(timeToDestoryGameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// Each collider in HeadBodyCols must be non-null, because each one is switched with no check.
    /// </summary>
    private void TurnOffCol()
    {
        foreach (Collider2D collider2D in HeadBodyCols)
        {
            collider2D.enabled = false;
        }
    }

    private void TurnOnCol()
    {
        foreach (Collider2D collider2D in HeadBodyCols)
        {
            collider2D.enabled = true;
        }
    }

    /// <summary>
    /// A kinematic body ignores forces and gravity, so tweens can move it. This is set before every
    /// move and throw.
    /// </summary>
    private void TurnOnRigiBoadyKinematic()
    {
        GetComponent<Rigidbody2D>().isKinematic = true;
    }

    private void TurnOffRigiBodyKinematic()
    {
        GetComponent<Rigidbody2D>().isKinematic = false;
    }

    /// <summary>
    /// speedUp comes from the level: at level 40 it is 40 / 10 × 0.005 = 0.02, so the animator runs
    /// at 1.02. With a 2 s "gongji" clip, beatBack fires after 2 × 0.98 − 0.6 = 1.36 s. The method
    /// does nothing when the enemy is already attacking, the player is dead, or the enemy is dying.
    /// </summary>
    private void handAnimation()
    {
        if (!isPlayHandAnimation && !sceneControl.PlayerIsDead && !isBeDead)
        {
            // Clears a leftover "behit" trigger so it cannot cut into the new attack animation.
            GetComponent<Animator>().ResetTrigger("behit");
            float speedUp = UserDataManager.Share.GamePlay.AchieveLevel / 10 * 0.005f;
            GetComponent<Animator>().speed = 1f + speedUp;
            float animationTime = GetAnimationTime("gongji", GetComponent<Animator>());
            StartCoroutine(waitToAttack(animationTime * (1f - speedUp) - 0.6f));
            GetComponent<Animator>().SetTrigger("gongji");
            isPlayHandAnimation = true;
        }
    }

    private IEnumerator waitHandAnimation()
    {
        yield return new WaitForSeconds(waitHandAnimationDuration);
        handAnimation();
    }

    private IEnumerator waitToAttack(float time)
    {
        yield return new WaitForSeconds(time);
        beatBack();
    }

    /// <summary>
    /// Scans every clip of the controller; when several have the same name the last one wins.
    /// Returns 0 when no clip has that name.
    /// </summary>
    public float GetAnimationTime(string name, Animator animator)
    {
        float result = 0f;
        AnimationClip[] animationClips = animator.runtimeAnimatorController.animationClips;
        foreach (AnimationClip animationClip in animationClips)
        {
            if (animationClip.name == name)
            {
                result = animationClip.length;
            }
        }
        return result;
    }

    /// <summary>
    /// Stops the boss hop loop at its next check and blocks beatBack until PlayBossDanceAnimation
    /// clears the flag. It also plays the hit animation.
    /// </summary>
    public void stopHandAnimation()
    {
        BoosHandAnimationBreak = true;
        boosRandomJumpCount = 0;
        GetComponent<Animator>().SetTrigger("behit");
    }

    /// <summary>
    /// Does nothing while the boss break flag is set. While the enemy is moving, the attack waits
    /// in waitStandToAttack for Stand.
    /// </summary>
    public void beatBack()
    {
        if (!BoosHandAnimationBreak)
        {
            if (state == EnemyState.Move)
            {
                StartCoroutine(waitStandToAttack());
                return;
            }
            attackPlayer();
        }
    }

    /// <summary>
    /// Checks once per frame. If the state goes to BeHit or Dead instead of Stand, it keeps
    /// checking until the object is destroyed.
    /// </summary>
    private IEnumerator waitStandToAttack()
    {
        while (state != EnemyState.Stand)
        {
            yield return null;
        }
        attackPlayer();
    }

    /// <summary>
    /// Makes the body kinematic and turns the hit colliders off for the throw, then sends the knife
    /// to 0.1 beside the player. For example, with the player at x 2 and a negative x scale, the
    /// target is 2.1; otherwise it is 1.9. The tween takes 0.2 s, or 0.1 s in boss mode.
    /// </summary>
    private void attackPlayer()
    {
        if (isBeDead)
        {
            return;
        }
        TurnOnRigiBoadyKinematic();
        TurnOffCol();
        knife.GetComponent<KnifeScript>().turnOnKinfeCol();
        Transform currentPlayerWorldTransform = sceneControl.GetCurrentPlayerWorldTransform();
        Vector3 position = currentPlayerWorldTransform.position;
        float x = currentPlayerWorldTransform.localScale.x < 0 ? position.x + 0.1f : position.x - 0.1f;
        Vector3 endValue = new Vector3(x, position.y, position.z);
        // SetParent keeps the world position by default, so the tween starts from where the knife
        // already is.
        knife.transform.SetParent(transform);
        knife.transform.localRotation = Quaternion.identity;
        Color color = knife.GetComponent<SpriteRenderer>().color;
        // Makes the knife fully opaque while keeping its colour.
        knife.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 1f);
        DOTween.To(() => knife.transform.position, (Vector3 pos) =>
        {
            knife.transform.position = pos;
        }, endValue, (sceneControl.challengeModel != SceneControl.ChallengeModel.Boos) ? 0.2f : 0.1f).OnComplete(attackPlayAnimationCompelete);
        sceneControl.SetEnemyIsAttack();
        knife.GetComponent<KnifeScript>().FlySound();
    }

    /// <summary>
    /// Called when the knife tween completes. It returns the enemy to Stand and switches the hit
    /// colliders back on for the next attack.
    /// </summary>
    private void attackPlayAnimationCompelete()
    {
        if (state != EnemyState.BeHit)
        {
            state = EnemyState.Stand;
        }
        TurnOnCol();
    }

    /// <summary>
    /// Passes a null callback; the six-argument overload appends a callback only when it is not
    /// null.
    /// </summary>
    public void MovePoint(Vector3 movePoint, Vector3 jumpToFloorTopPoint, float jumpHeight, int numJumps, Vector3 jumpEndPoint)
    {
        MovePoint(movePoint, jumpToFloorTopPoint, jumpHeight, numJumps, jumpEndPoint, null);
    }

    /// <summary>
    /// Int Random.Range excludes its upper bound, so the jump, the fast walk and the slow walk are
    /// equally likely. The caller's callback runs after the movement, and then the enemy is made
    /// kinematic and waits to attack.
    /// </summary>
    public void MovePoint(Vector3 movePoint, TweenCallback callback)
    {
        state = EnemyState.Move;
        enemyMoveSeq = DOTween.Sequence();
        GetComponent<Rigidbody2D>().isKinematic = true;
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                jumpAnimation(movePoint);
                break;
            case 1:
                fastMoveAnimation(movePoint);
                break;
            case 2:
                slowMoveAnimation(movePoint);
                break;
        }
        enemyMoveSeq.AppendCallback(callback);
        enemyMoveSeq.AppendCallback(delegate
        {
            TurnOnRigiBoadyKinematic();
            ChangeStateToWaitAttack();
        });
    }

    /// <summary>
    /// Above level 5, an attack follows after waitHandAnimationDuration. At level 5 or below this
    /// path never starts one.
    /// </summary>
    public void ChangeStateToWaitAttack()
    {
        if (state != EnemyState.BeHit)
        {
            state = EnemyState.Stand;
        }
        if (UserDataManager.Share.GamePlay.AchieveLevel > 5)
        {
            StartCoroutine(waitHandAnimation());
        }
    }

    /// <summary>
    /// Lets handAnimation start a new attack and lets Update run again. isBeDead is left unchanged.
    /// </summary>
    public void ResetHandAnimationState()
    {
        isPlayHandAnimation = false;
        isDead = false;
    }

    /// <summary>
    /// One hop of height footStepSize lasting 0.5 s. The wobble stops after enemyMoveDuration minus
    /// 0.7 to 0.8 s, which is about 2.3 to 2.4 s at the default, after the hop is already over.
    /// </summary>
    private void jumpAnimation(Vector3 point)
    {
        enemyMoveSeq.Append(GetComponent<RectTransform>().DOJumpAnchorPos(point, CanvasBoard.footStepSize, 1, 0.5f));
        EnemyRotateRight();
        StartCoroutine(rotateTimeCountDown(enemyMoveDuration - UnityEngine.Random.Range(0.7f, 0.8f)));
    }

    /// <summary>
    /// Walks in enemyMoveDuration / 2, which is 1.55 s at the default, with the walk animation at
    /// double speed; the start and completion callbacks turn it on and off. The wobble stops at
    /// 1.35 s.
    /// </summary>
    private void fastMoveAnimation(Vector3 point)
    {
        enemyMoveSeq.Append(GetComponent<RectTransform>().DOAnchorPos(point, enemyMoveDuration / 2f).OnStart(delegate
        {
            GetComponent<Animator>().SetBool("walk", true);
            GetComponent<Animator>().speed = 2f;
        })
            .OnComplete(delegate
            {
                GetComponent<Animator>().SetBool("walk", false);
                GetComponent<Animator>().speed = 1f;
            })
            .SetEase(Ease.Flash));
        EnemyRotateRight();
        StartCoroutine(rotateTimeCountDown(enemyMoveDuration / 2f - 0.2f));
    }

    /// <summary>
    /// Walks for the whole enemyMoveDuration, 3.1 s at the default. The wobble stops at 2.5 s.
    /// </summary>
    private void slowMoveAnimation(Vector3 point)
    {
        enemyMoveSeq.Append(GetComponent<RectTransform>().DOAnchorPos(point, enemyMoveDuration).OnStart(delegate
        {
            GetComponent<Animator>().SetBool("walk", true);
        })
            .OnComplete(delegate
            {
                GetComponent<Animator>().SetBool("walk", false);
            })
            .SetEase(Ease.Flash));
        EnemyRotateRight();
        StartCoroutine(rotateTimeCountDown(enemyMoveDuration - 0.6f));
    }

    private IEnumerator rotateTimeCountDown(float time)
    {
        yield return new WaitForSeconds(time);
        isMoveEnd = true;
    }

    /// <summary>
    /// Tweens the rotation's quaternion z to 0.05 in enemyMoveDuration / 10, then calls
    /// EnemyRotateLeft to swing to -0.05, alternating until isMoveEnd is true. After that it eases
    /// z to 0 in 0.1 s. x, y and w are taken from the rotation when each swing starts.
    /// </summary>
    private void EnemyRotateRight()
    {
        if (!isMoveEnd)
        {
            Quaternion localRotation = GetComponent<RectTransform>().rotation;
            DOTween.To(() => localRotation.z, delegate (float x)
            {
                GetComponent<RectTransform>().rotation = new Quaternion(localRotation.x, localRotation.y, x, localRotation.w);
            }, 0.05f, (enemyMoveDuration / 10f)).OnComplete(delegate
            {
            EnemyRotateLeft();
        });
        }
        else
        {
            Quaternion rotation = GetComponent<RectTransform>().rotation;
            DOTween.To(() => rotation.z, delegate (float x)
            {
                GetComponent<RectTransform>().rotation = new Quaternion(rotation.x, rotation.y, x, rotation.w);
            }, 0f, 0.1f);
        }
    }

    /// <summary>
    /// Mirror of EnemyRotateRight: it swings to -0.05 and hands back to EnemyRotateRight, or eases
    /// to 0 once isMoveEnd is set.
    /// </summary>
    private void EnemyRotateLeft()
    {
        if (!isMoveEnd)
        {
            Quaternion localRotation = GetComponent<RectTransform>().rotation;
            DOTween.To(() => localRotation.z, delegate (float x)
            {
                GetComponent<RectTransform>().rotation = new Quaternion(localRotation.x, localRotation.y, x, localRotation.w);
            }, -0.05f, (enemyMoveDuration / 10f)).OnComplete(delegate
            {
            EnemyRotateRight();
        });
        }
        else
        {
            Quaternion rotation = GetComponent<RectTransform>().rotation;
            DOTween.To(() => rotation.z, delegate (float x)
            {
                GetComponent<RectTransform>().rotation = new Quaternion(rotation.x, rotation.y, x, rotation.w);
            }, 0f, 0.1f);
        }
    }

    /// <summary>
    /// Walks for 0.8 s, makes numJumps hops to jumpPoint1 at 0.2 s each, then slides to
    /// jumpEndPoint in 0.2 s. With numJumps 3 that is 1.6 s. Afterwards it flips the enemy's
    /// facing, sets Stand and starts the boss dance from jumpPoint1.
    /// </summary>
    public void MovePoint(Vector3 movePoint, Vector3 jumpPoint1, float jumpHeight, int numJumps, Vector3 jumpEndPoint, TweenCallback callback)
    {
        Sequence sequence = DOTween.Sequence();
        RectTransform self = GetComponent<RectTransform>();
        GetComponent<Rigidbody2D>().isKinematic = true;
        sequence.Append(self.DOAnchorPos(movePoint, 0.8f).OnStart(delegate
        {
            GetComponent<Animator>().SetBool("walk", true);
        })
            .OnComplete(delegate
            {
                GetComponent<Animator>().SetBool("walk", false);
            }));
        sequence.Append(self.DOJumpAnchorPos(jumpPoint1, CanvasBoard.footStepSize, numJumps, 0.2f * numJumps));
        sequence.Append(self.DOAnchorPos(jumpEndPoint, 0.2f));
        sequence.AppendCallback(delegate
        {
            TurnOnRigiBoadyKinematic();
            flipSelfLocalScale();
            if (state != EnemyState.BeHit)
            {
                state = EnemyState.Stand;
            }
            PlayBossDanceAnimation(jumpPoint1);
        });
        if (callback != null)
        {
            sequence.AppendCallback(callback);
        }
    }

    /// <summary>
    /// Spins 720 degrees over 0.8 s while jumping five footsteps high for 1 s. On landing it picks
    /// a random hop mode and starts the hop loop directly, without resetting the count or the break
    /// flag as PlayBossDanceAnimation does. Then moveEndCallback runs.
    /// </summary>
    public void BoosMove(Vector3 point, TweenCallback moveEndCallback)
    {
        Sequence sequence = DOTween.Sequence();
        float jumpHeight = CanvasBoard.footStepSize * 5f;
        float spinDuration = 0.8f;
        float jumpDuration = 1f;
        float endValue = 720f;
        DOTween.To(() => 0f, delegate (float x)
        {
            GetComponent<RectTransform>().localEulerAngles = new Vector3(0f, 0f, x);
        }, endValue, spinDuration);
        GetComponent<RectTransform>().DOJumpAnchorPos(point, jumpHeight, 1, jumpDuration).OnComplete(delegate
        {
            TurnOnRigiBoadyKinematic();
            if (state != EnemyState.BeHit)
            {
                state = EnemyState.Stand;
            }
            randomJumpMode = (RandomJumpMode)UnityEngine.Random.Range(0, 4);
            boosRandomJumpAnimation(point);
            if (hapTic)
            {
                Handheld.Vibrate();
            }
        })
            .AppendCallback(moveEndCallback);
    }

    /// <summary>
    /// Resets the count, the attack flag and the break flag before the loop, so a boss stopped by
    /// stopHandAnimation can dance and attack again.
    /// </summary>
    public void PlayBossDanceAnimation(Vector3 point)
    {
        boosRandomJumpCount = 0;
        isPlayHandAnimation = false;
        BoosHandAnimationBreak = false;
        boosRandomJumpAnimation(point);
    }

    /// <summary>
    /// Does three quick hops in place (height 10, 0.1 s each), then one big hop to
    /// getRandomJumpPosX's x, three footsteps high over 0.4 s. Every stage checks the break flag.
    /// The count is raised only after the next loop has started, so with a limit of 3 the big hops
    /// use counts 0, 1, 2 and 3: four big hops, and the loop ends after the last one.
    /// </summary>
    public void boosRandomJumpAnimation(Vector3 floorStepAnchorPos)
    {
        if (BoosHandAnimationBreak)
        {
            boosRandomJumpCount = 0;
            return;
        }
        Vector3 anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
        DotweenExtern.DOJumpAnchorPos_Extern(transform.GetComponent<RectTransform>(), anchoredPosition, 10f, 1, 0.1f).SetEase(Ease.Unset).OnComplete(delegate
        {
            if (BoosHandAnimationBreak)
            {
                boosRandomJumpCount = 0;
                return;
            }
            DotweenExtern.DOJumpAnchorPos_Extern(transform.GetComponent<RectTransform>(), anchoredPosition, 10f, 1, 0.1f).SetEase(Ease.Unset).OnComplete(delegate
            {
                if (BoosHandAnimationBreak)
                {
                    boosRandomJumpCount = 0;
                    return;
                }
                DotweenExtern.DOJumpAnchorPos_Extern(transform.GetComponent<RectTransform>(), anchoredPosition, 10f, 1, 0.1f).SetEase(Ease.Unset).OnComplete(delegate
                {
                    if (BoosHandAnimationBreak)
                    {
                        boosRandomJumpCount = 0;
                        return;
                    }
                    // Runs after three 0.1 s hops, by which time waitSecondToJump has raised the
                    // count. The slot therefore follows the count.
                    float randomJumpPosX = getRandomJumpPosX();
                    Vector3 nextFloorStepAnchorPos = new Vector3(randomJumpPosX, anchoredPosition.y, anchoredPosition.z);
                    float jumpHight = 3f;
                    float duration = 0.4f;
                    int jumpNum = 1;
                    DotweenExtern.DOJumpAnchorPos_Extern(transform.GetComponent<RectTransform>(), nextFloorStepAnchorPos, CanvasBoard.footStepSize * jumpHight, jumpNum, duration).SetEase(Ease.InOutSine).OnComplete(delegate
                    {
                        if (BoosHandAnimationBreak)
                        {
                            boosRandomJumpCount = 0;
                        }
                        else if (boosRandomJumpCount == BoosRandomJumpNumsLimit)
                        {
                            boosRandomJumpCount = 0;
                        }
                        else
                        {
                            StartCoroutine(waitSecondToJump(floorStepAnchorPos));
                        }
                    });
                    // Checked when the last big hop starts, so the attack begins while the boss is
                    // still in the air.
                    if (boosRandomJumpCount == BoosRandomJumpNumsLimit && UserDataManager.Share.GamePlay.AchieveLevel > 5)
                    {
                        handAnimation();
                    }
                });
            });
        });
    }

    /// <summary>
    /// At or below the level limit, the slot comes from the mode and the count. In mode R a count
    /// above 3 matches no slot case, so x stays 0. Above the limit, x is random between the
    /// top-floor head x and the edge on the side the enemy faces, and is drawn again when it equals
    /// the current x.
    /// </summary>
    private float getRandomJumpPosX()
    {
        float jumpPosX = 0f;
        Vector3 anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
        if (UserDataManager.Share.GamePlay.AchieveLevel <= BoosRandomJumpLevelLimit)
        {
            int slot = 0;
            switch (randomJumpMode)
            {
                case RandomJumpMode.L:
                    if (boosRandomJumpCount == 0)
                    {
                        slot = 3;
                    }
                    if (boosRandomJumpCount == 1)
                    {
                        slot = 2;
                    }
                    if (boosRandomJumpCount == 2)
                    {
                        slot = 1;
                    }
                    if (boosRandomJumpCount == 3)
                    {
                        slot = 0;
                    }
                    break;
                case RandomJumpMode.R:
                    slot = boosRandomJumpCount;
                    break;
                case RandomJumpMode.RM:
                    if (boosRandomJumpCount == 0)
                    {
                        slot = 0;
                    }
                    if (boosRandomJumpCount == 1)
                    {
                        slot = 2;
                    }
                    if (boosRandomJumpCount == 2)
                    {
                        slot = 3;
                    }
                    if (boosRandomJumpCount == 3)
                    {
                        slot = 1;
                    }
                    break;
                case RandomJumpMode.LM:
                    if (boosRandomJumpCount == 0)
                    {
                        slot = 1;
                    }
                    if (boosRandomJumpCount == 1)
                    {
                        slot = 2;
                    }
                    if (boosRandomJumpCount == 2)
                    {
                        slot = 3;
                    }
                    if (boosRandomJumpCount == 3)
                    {
                        slot = 0;
                    }
                    break;
            }
            // Facing left (negative x scale), slots run from the outer edge toward the top-floor
            // head x. For example, with designWidth 720 and head x 360, slot 0 is 650, slot 1 is
            // 600, slot 2 is 480 and slot 3 is 360. Facing right gives slot 1 at 240, slot 2 at
            // 120, and slots 0 and 3 at 70. On a screen narrower than 0.47 width to height, the
            // outer slots are 35 from the edge instead of 70.
            switch (slot)
            {
                case 0:
                    if (transform.localScale.x < 0)
                    {
                        if ((float)Camera.main.pixelWidth / Camera.main.pixelHeight > 0.47f)
                        {
                            jumpPosX = CanvasBoard.designWidth - 70f;
                            break;
                        }
                        jumpPosX = CanvasBoard.designWidth - 35f;
                    }
                    else if ((float)Camera.main.pixelWidth / Camera.main.pixelHeight > 0.47f)
                    {
                        jumpPosX = 70f;
                    }
                    else
                    {
                        jumpPosX = 35f;
                    }
                    break;
                case 1:
                    if (transform.localScale.x < 0)
                    {
                        if ((float)Camera.main.pixelWidth / Camera.main.pixelHeight > 0.47f)
                        {
                            jumpPosX = sceneControl.GetCurrentLevelTopFloorHeadPos().x + (CanvasBoard.designWidth - sceneControl.GetCurrentLevelTopFloorHeadPos().x) * (2f / 3f);
                            break;
                        }
                        jumpPosX = sceneControl.GetCurrentLevelTopFloorHeadPos().x + (CanvasBoard.designWidth - sceneControl.GetCurrentLevelTopFloorHeadPos().x) * (2f / 3f);
                    }
                    else if ((float)Camera.main.pixelWidth / Camera.main.pixelHeight > 0.47f)
                    {
                        jumpPosX = sceneControl.GetCurrentLevelTopFloorHeadPos().x * (2f / 3f);
                    }
                    else
                    {
                        jumpPosX = sceneControl.GetCurrentLevelTopFloorHeadPos().x * (2f / 3f);
                    }
                    break;
                case 2:
                    if (transform.localScale.x < 0)
                    {
                        if ((float)Camera.main.pixelWidth / Camera.main.pixelHeight > 0.47f)
                        {
                            jumpPosX = sceneControl.GetCurrentLevelTopFloorHeadPos().x + (CanvasBoard.designWidth - sceneControl.GetCurrentLevelTopFloorHeadPos().x) * (1f / 3f);
                            break;
                        }
                        jumpPosX = sceneControl.GetCurrentLevelTopFloorHeadPos().x + (CanvasBoard.designWidth - sceneControl.GetCurrentLevelTopFloorHeadPos().x) * (1f / 3f);
                    }
                    else if ((float)Camera.main.pixelWidth / Camera.main.pixelHeight > 0.47f)
                    {
                        jumpPosX = sceneControl.GetCurrentLevelTopFloorHeadPos().x * (1f / 3f);
                    }
                    else
                    {
                        jumpPosX = sceneControl.GetCurrentLevelTopFloorHeadPos().x * (1f / 3f);
                    }
                    break;
                case 3:
                    if (transform.localScale.x < 0)
                    {
                        if ((float)Camera.main.pixelWidth / Camera.main.pixelHeight > 0.47f)
                        {
                            jumpPosX = sceneControl.GetCurrentLevelTopFloorHeadPos().x;
                            break;
                        }
                        jumpPosX = sceneControl.GetCurrentLevelTopFloorHeadPos().x;
                    }
                    else if ((float)Camera.main.pixelWidth / Camera.main.pixelHeight > 0.47f)
                    {
                        jumpPosX = 70f;
                    }
                    else
                    {
                        jumpPosX = 35f;
                    }
                    break;
            }
        }
        else
        {
            float minX = 0f;
            float maxX = 0f;
            if (transform.localScale.x < 0)
            {
                minX = sceneControl.GetCurrentLevelTopFloorHeadPos().x;
                maxX = CanvasBoard.designWidth;
            }
            else
            {
                minX = 0f;
                maxX = sceneControl.GetCurrentLevelTopFloorHeadPos().x;
            }
            jumpPosX = UnityEngine.Random.Range(minX, maxX);
            while (jumpPosX == anchoredPosition.x)
            {
                jumpPosX = UnityEngine.Random.Range(minX, maxX);
            }
        }
        return jumpPosX;
    }

    /// <summary>
    /// Waits BoosJumpWaitTime_Max, then starts the next loop and raises the count, unless
    /// stopHandAnimation has set the break flag meanwhile.
    /// </summary>
    private IEnumerator waitSecondToJump(Vector3 floorStepAnchorPos)
    {
        yield return new WaitForSeconds(BoosJumpWaitTime_Max);
        if (!BoosHandAnimationBreak)
        {
            boosRandomJumpAnimation(floorStepAnchorPos);
            boosRandomJumpCount++;
        }
    }

    /// <summary>
    /// Shakes the rotation for 0.5 s. Then the child at playerHitKnifeIndex is moved to the enemy's
    /// parent and made dynamic with a small downward push so it falls off. Its Rigidbody2D is read
    /// before it is moved, while the index still points to it. The callback runs after that.
    /// </summary>
    public void BoosBeHitShake(TweenCallback callback)
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Append(GetComponent<RectTransform>().DOShakeRotation(0.5f, 15f, 35, 90f, true).OnComplete(delegate
        {
            Rigidbody2D knifeRigid = transform.GetChild(playerHitKnifeIndex).GetComponent<Rigidbody2D>();
            transform.GetChild(playerHitKnifeIndex).SetParent(transform.parent);
            knifeRigid.isKinematic = false;
            knifeRigid.AddForce(new Vector2(0f, -1f));
        }));
        sequence.AppendCallback(callback);
    }

    /// <summary>
    /// Mirrors the facing by negating x scale. The knife scale and the hop sides read this sign.
    /// </summary>
    private void flipSelfLocalScale()
    {
        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
    }

    /// <summary>
    /// Returns the KnifeScript of the current knife. After Dead has removed that component, this
    /// returns null.
    /// </summary>
    public KnifeScript GetHandKnifeScript()
    {
        return knife.GetComponent<KnifeScript>();
    }
}
