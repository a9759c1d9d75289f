/*
 * Drives one thrown knife. Swipe releases it from the holding player along the aim line, the first
 * contact decides the outcome, and the outcome is reported through UnityEvents and SceneControl.
 * Because of hasHit, only the first contact counts. A blade hit on an enemy sticks the knife to
 * that enemy, a handle hit only raises the body event, and a collision with anything not tagged
 * Head or Body is a miss. Hits on the player arrive as trigger contacts once
 * turnOnKnifeColisTrigger has been called.
 */
using UnityEngine;
using UnityEngine.Events;

public class KnifeScript : MonoBehaviour
{
    public Collider2D HeadCollider;
    public Collider2D BodyCollider;
    public float Gravity = 1f;

    public UnityEvent KnifeReadyFlyEvent = new UnityEvent();
    public UnityEvent KnifeNotHitEvent = new UnityEvent();
    public UnityEvent KnifeBodyHitEnemyEvent = new UnityEvent();
    public UnityEvent KnifeHeadHitEnemyHeadEvent = new UnityEvent();
    public UnityEvent KnifeHeadHitEnemyBoadyEvent = new UnityEvent();
    public UnityEvent KnifeHitPlayerEvent = new UnityEvent();

    /// <summary>
    /// Launch speed: the velocity is the unit aim direction multiplied by this value.
    /// </summary>
    private float flySpeed = 20f;
    private bool hasHit;

    public void Swipe()
    {
        // The player holding the knife gives the aim angle and, by its facing, the side.
        Transform player = transform.parent;
        // Swipe must be called while the knife sits somewhere under a PlayerScript.
        while (!player.GetComponent<PlayerScript>())
        {
            player = player.parent;
        }
        float angle = player.GetComponent<PlayerScript>().LineAngle * Mathf.Deg2Rad;
        // A negative x scale means the player faces left, so the horizontal component is mirrored.
        // With LineAngle 30 facing right, the velocity is about (17.3, 10).
        float side = player.localScale.x < 0 ? -1f : 1f;
        // Moving the knife to the player's parent while keeping its world position lets it fly
        // free of the player's transform.
        transform.SetParent(player.parent, true);
        Rigidbody2D rigid = GetComponent<Rigidbody2D>();
        rigid.isKinematic = false;
        rigid.gravityScale = Gravity;
        rigid.velocity = new Vector2(side * Mathf.Cos(angle), Mathf.Sin(angle)) * flySpeed;
        turnOnKinfeCol();
        KnifeReadyFlyEvent.Invoke();
    }

    private void OnCollisionEnter2D(Collision2D c)
    {
        if (hasHit)
        {
            return;
        }
        // The flag is set before any branch, so every later collision or trigger is ignored.
        hasHit = true;
        string tag = c.collider.tag;
        if (tag != "Head" && tag != "Body")
        {
            KnifeNotHitEvent.Invoke();
            SceneControl.GetInstance().waitToDestoryPlayerKnife(gameObject);
            return;
        }
        HeadCollider.enabled = false;
        BodyCollider.enabled = false;
        // otherCollider is this knife's own collider, so HitPosition records where the knife
        // itself touched.
        SceneControl.GetInstance().HitPosition = c.otherCollider.transform.position;
        // On a handle hit the colliders are already off, and the knife is neither parented nor
        // frozen.
        if (c.otherCollider != HeadCollider)
        {
            KnifeBodyHitEnemyEvent.Invoke();
            return;
        }
        // The blade sticks: the knife becomes a child of the enemy that holds the hit collider.
        Transform enemy = c.collider.transform;
        // Walks up from the hit collider to the object carrying EnemyScript.
        while (!enemy.GetComponent<EnemyScript>())
        {
            enemy = enemy.parent;
        }
        transform.SetParent(enemy, true);
        Rigidbody2D rigid = GetComponent<Rigidbody2D>();
        // Making the body kinematic with zero velocity stops it, so it now moves only with the
        // enemy it is parented to.
        rigid.isKinematic = true;
        rigid.velocity = new Vector2(0, 0);
        if (tag == "Head")
        {
            KnifeHeadHitEnemyHeadEvent.Invoke();
        }
        else
        {
            KnifeHeadHitEnemyBoadyEvent.Invoke();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // A trigger from anything not tagged Player leaves hasHit unset, so a later contact can
        // still count.
        if (hasHit || other.tag != "Player")
        {
            return;
        }
        hasHit = true;
        SceneControl.GetInstance().HitPosition = HeadCollider.transform.position;
        KnifeHitPlayerEvent.Invoke();
        SceneControl.GetInstance().ScreenFlash();
    }

    public void turnOnKnifeColisTrigger()
    {
        // As triggers, both colliders pass through instead of colliding, and contacts come through
        // OnTriggerEnter2D.
        HeadCollider.isTrigger = true;
        BodyCollider.isTrigger = true;
    }

    public void turnOnKinfeCol()
    {
        HeadCollider.enabled = true;
        BodyCollider.enabled = true;
    }

    public void FlySound()
    {
        // Plays only while the saved sound switch is ON.
        if (UserDataManager.Share.GamePlay.SoundsSwitchState == GamePlayData.switchState.ON)
        {
            GetComponent<AudioSource>().Play();
        }
    }
}
