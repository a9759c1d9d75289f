/*
 * Drives a player character on a UI canvas: it holds a knife, swings an aiming line back and
 * forth, and on a tap plays an attack animation, then throws the knife after a delay. Movement is
 * built as DOTween sequences. MovePoint handles ordinary moves and ends in moveEnd, which turns
 * the player round and hands it back to physics. WinMove handles the exit path. KnifeInHand gates
 * input, isHideLine stops the line's swing chain, and seq holds the running move, which BeDead
 * kills. At Start, SetSkin picks a Spine skin and swaps the knife slot's image for a texture
 * loaded from Resources.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity.Modules.AttachmentTools;
using Spine.Unity;

public class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// The current knife instance, replaced by loadKnife; its object name is the key for the line
    /// length and speed tables in pointerAnimation.
    /// </summary>
    public GameObject Knife;
    public Transform KnifeBornTransform;
    public Image Hand;
    public GameObject lineBackGround;
    public GameObject line;
    private SceneControl sceneControl;
    /// <summary>
    /// Set by loadKnife and cleared by a tap or by SwipeKnife; Update reads no input while it is
    /// false.
    /// </summary>
    private bool KnifeInHand;
    private bool soundSwitch;
    private bool hapTic;
    /// <summary>
    /// Last z angle of the swinging line, refreshed on every tween step and exposed through
    /// LineAngle.
    /// </summary>
    private float lineAngle;

    /// <summary>
    /// End angle of the swing in degrees; pointerAnimation also turns it into the background fill,
    /// e.g. 85 / 90 ≈ 0.944.
    /// </summary>
    public float lineBackGroundAnge = 85f;

    /// <summary>
    /// Length of one swing leg; pointerAnimation overwrites it from the speed table before each
    /// swing starts.
    /// </summary>
    public float lineMoveDuration = 1.5f;

    public float KnifeReloadRotation = 35f;

    private float winHorizontalMoveDuration = 1f;

    private float winJumpDuration = .1f;

    private float winTopHorizontalMoveDuration = .8f;

    private float winTopHorizontalMoveOutScreenDuration = .1f;

    /// <summary>
    /// Time per hop in MovePoint; the hop phase lasts JumpDuration * numJumps, e.g. 3 hops take
    /// 0.54 s.
    /// </summary>
    private float JumpDuration = 0.18f;

    private float HorizontalMoveDuration = .3f;

    /// <summary>
    /// Checked by each swing leg before it starts, so once it is set the up/down chain stops at the
    /// next leg.
    /// </summary>
    private bool isHideLine;
    /// <summary>
    /// Makes BeDead run its body only once.
    /// </summary>
    private bool beDead;

    public float LineAngle
    {
        get
        {
            return lineAngle;
        }
    }

    /// <summary>
    /// The movement sequence from the last MovePoint or WinMove call; BeDead kills it so a dead
    /// player stops moving.
    /// </summary>
    private Sequence seq;

    private Tween lineTween;

    private void Update()
    {
        // Input is only read while a knife is held; the tap clears the flag and loadKnife sets it
        // again, so one tap throws exactly one knife.
        if (KnifeInHand == false)
        {
            return;
        }

        // Taps outside the Playing state are ignored and the knife stays in hand.
        if (sceneControl.State != SceneControl.GameState.Playing)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            KnifeInHand = false;
            // The line is hidden before the throw so the swing tween is killed and LineAngle stays
            // at the value it had when the tap came.
            hideLineAnimation();
            
            // Clip length looked up by name (0 if absent); the throw is scheduled 0.7 s before the
            // clip ends, e.g. a 1.2 s clip throws at 0.5 s.
            float waitTime = GetAnimationTime("gongji", GetComponent<Animator>());
            GetComponent<Animator>().speed = 1;
            StartCoroutine(waitToAttack(waitTime - .7f));

            Debug.Log("waitTime " + waitTime);
            GetComponent<Animator>().SetTrigger("gongji");
        }
    }

    private void pointerAnimation()
    {

        // The fill is the swing angle as a fraction of 90 degrees.
        lineBackGround.GetComponent<Image>().fillAmount = lineBackGroundAnge / 90;

        float radius = GameNumericalValue.PlayerLineLength[Knife.gameObject.name];
        Vector2 lineBackGroundDelta = lineBackGround.GetComponent<RectTransform>().sizeDelta;
        Vector2 lineDelta = line.GetComponent<RectTransform>().sizeDelta;

        // The background becomes a radius×radius square and the line's width becomes radius, with
        // its height kept, so the line reaches the arc's edge.
        lineBackGround.GetComponent<RectTransform>().sizeDelta = new Vector2(radius, radius);

        line.GetComponent<RectTransform>().sizeDelta = new Vector2(radius, lineDelta.y);

        lineMoveDuration = GameNumericalValue.PlayerLineSpeed[Knife.gameObject.name];

        lineUpAnimation();
    }

    /// <summary>
    /// Tweens the line's z from its current angle up to lineBackGroundAnge, then hands off to
    /// lineDownAnimation.
    /// </summary>
    private void lineUpAnimation()
    {
        // While hidden, only the current angle is recorded and no new leg starts, which ends the
        // chain.
        if (isHideLine)
        {
            this.lineAngle = line.transform.localEulerAngles.z;
            return;
        }
        // This local shadows the field, which is why the callbacks write this.lineAngle; its z is
        // the tween's start value.
        Vector3 lineAngle = line.transform.localEulerAngles;
        // Each leg of the swing calls the other on completion, so the line keeps moving between 0
        // and lineBackGroundAnge until hideLineAnimation kills the running leg.
        lineTween = DOTween.To(() => lineAngle.z, x => line.transform.localEulerAngles = new Vector3(lineAngle.x, lineAngle.y, x), lineBackGroundAnge, lineMoveDuration).OnUpdate(() =>
        {
            this.lineAngle = line.transform.localEulerAngles.z;
        }).OnComplete(() => lineDownAnimation());
    }

    private void lineDownAnimation()
    {
        if (isHideLine)
        {
            this.lineAngle = line.transform.localEulerAngles.z;
            return;
        }
        Vector3 lineAngle = line.transform.localEulerAngles;
        // Same as the up leg but towards 0, then back to lineUpAnimation.
        lineTween = DOTween.To(() => lineAngle.z, x => line.transform.localEulerAngles = new Vector3(lineAngle.x, lineAngle.y, x), 0, lineMoveDuration).OnUpdate(() =>
        {
            this.lineAngle = line.transform.localEulerAngles.z;
        }).OnComplete(() => lineUpAnimation());
    }
    /// <summary>
    /// The flag is set before the kill so that no later leg starts; the line is reset to 0 degrees
    /// and both images are hidden.
    /// </summary>
    private void hideLineAnimation()
    {
        isHideLine = true;
        lineTween.Kill();
        lineBackGround.GetComponent<Image>().fillAmount = 0;
        Vector3 euler = line.transform.localEulerAngles;
        line.transform.localEulerAngles = new Vector3(euler.x, euler.y, 0);
        line.SetActive(false);
        lineBackGround.SetActive(false);
    }

    private void showLineAnimation()
    {
        // Clearing the flag first lets pointerAnimation start a fresh swing, using the table
        // values for the current knife.
        isHideLine = false;
        line.SetActive(true);
        lineBackGround.SetActive(true);
        pointerAnimation();
    }

    /// <summary>
    /// Scans every clip in the controller and returns the length of the last one whose name
    /// matches, or 0 if none does.
    /// </summary>
    public float GetAnimationTime(string name,Animator animator)
    {
        float times = 0f;
        AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;
        foreach (AnimationClip clip in clips)
        {
            if (clip.name == name)
            {
                times = clip.length;
            }
        }
        return times;
    }

    IEnumerator waitToAttack(float time)
    {
        // After the delay the knife is thrown, and the animator speed is set to 1 again.
        yield return new WaitForSeconds(time);
        SwipeKnife();
        GetComponent<Animator>().speed = 1;
    }

    private void Start()
    {
        SetSkin();
    }

    private void Awake()
    {
        sceneControl = SceneControl.GetInstance();
        // A canvas that overrides sorting on the "Hand" layer lets the hand draw in its own order,
        // apart from the parent canvas.
        Hand.GetComponent<Canvas>().overrideSorting = true;
        Hand.GetComponent<Canvas>().sortingLayerName = "Hand";
        soundSwitch = UserDataManager.Share.GamePlay.SoundsSwitchState == GamePlayData.switchState.ON;
        hapTic = UserDataManager.Share.GamePlay.HapticSwitchState == GamePlayData.switchState.ON;
        DOTween.Init();
    }

    public void BeDead()
    {
        if (beDead == false)
        {
            beDead = true;
            seq.Kill();
            playerDeadAnimation();
            // The object is destroyed after 3 s if the scene marks the player as relived,
            // otherwise after 1.5 s.
            float waitTime = sceneControl.PlayerIsRelive == true ? 3f : 1.5f;
            StartCoroutine(waitToDestory(waitTime));
        }
    }
    private void playerDeadAnimation()
    {
        Rigidbody2D rigid = GetComponent<Rigidbody2D>();
        // Kinematic with both colliders off, the body no longer takes part in physics.
        rigid.isKinematic = true;
        GetComponent<BoxCollider2D>().enabled = false;
        GetComponent<PolygonCollider2D>().enabled = false;

    }

    IEnumerator waitToDestory(float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(this.gameObject);
    }

    public void ReloadKnifeObject()
    {
        // Any direct child tagged "Knife" means a knife is already held, so nothing is loaded.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.tag == "Knife")
            {
                return;
            }
        }
        loadKnife();
    }
    private void loadKnife()
    {
        Knife = null;
        // Path is the base path plus the saved prefab index; if Resources.Load finds nothing,
        // Instantiate receives null and throws.
        string KnifePath = GameNumericalValue.KnifePrefabResLoadPath + UserDataManager.Share.GamePlay.PlayerKnifePrefabIndex;
        GameObject prefab = Resources.Load(KnifePath, typeof(GameObject)) as GameObject;
        Knife = Instantiate(prefab);
        // Parented to the spawn point's parent and placed at the spawn point's world position.
        Knife.transform.parent = KnifeBornTransform.parent.transform;
        Knife.transform.position = KnifeBornTransform.position;

        // When the player faces right, the knife's x scale is negated to mirror it.
        if (playerLookOnLeft == false)
        {
            Knife.transform.localScale = new Vector3(-Knife.transform.localScale.x, Knife.transform.localScale.y, Knife.transform.localScale.z);
        }
        KnifeInHand = true;
    }

    public void MovePoint(Vector3 movePoint, Vector3 jumpPoint1, float jumpHeight, int numJumps, Vector3 jumpEndPoint)
    {
        MovePoint(movePoint, jumpPoint1, jumpHeight, numJumps, jumpEndPoint, null, null);
    }
    /// <summary>
    /// Order: walk to movePoint, the optional jump-start callback, hops up to jumpPoint1,
    /// moveEndCallBack, then moveEnd.
    /// </summary>
    public void MovePoint(Vector3 movePoint, Vector3 jumpPoint1, float jumpHeight, int numJumps, Vector3 jumpEndPoint, TweenCallback JumpStartCallBack, TweenCallback moveEndCallBack)
    {
        seq = DOTween.Sequence();
        RectTransform self = GetComponent<RectTransform>();
        seq.Append(self.DOAnchorPos(movePoint, HorizontalMoveDuration).OnStart(() =>
        {
            float waitTime = GetAnimationTime("walk",GetComponent<Animator>());
            Debug.Log("walkTime " + waitTime);

            self.GetComponent<Animator>().SetBool("walk", true);
        }).OnComplete(() =>
        {
            self.GetComponent<Animator>().SetBool("walk", false);
        }));
        if (JumpStartCallBack != null)
        {
            seq.AppendCallback(() => JumpStartCallBack());
        }

        int jumps = 0;

        seq.Append(DotweenExtern.DOJumpAnchorPos_Extern(self,jumpPoint1, CanvasBoard.footStepSize, numJumps, JumpDuration * numJumps, () =>
        {
            self.GetComponent<Animator>().SetTrigger("jump");
            float waitTime = GetAnimationTime("jump", GetComponent<Animator>());
            Debug.Log("jumpTime " + waitTime);
            jumps++;
        }).OnComplete(() =>
        {
            // This last jump is started from OnComplete, not appended, so the sequence's remaining
            // callbacks and moveEnd run while it is in the air; the line reappears only when it
            // lands.
            self.DOJumpAnchorPos(jumpEndPoint, CanvasBoard.footStepSize * 2, 1, 0.15f, true)
            .SetEase(Ease.Linear).OnComplete(
                () =>
                {
                    showLineAnimation();
                }
            );
        }).SetEase(Ease.Linear));

        seq.AppendCallback(moveEndCallBack);
        seq.AppendCallback(() => moveEnd());
    }
    /// <summary>
    /// Exit path: walk, optional callback, hops of height footStepSize - 8, a walk along the top, a
    /// 0.1 s move off screen, then moveEndCallBack if given.
    /// </summary>
    public void WinMove(Vector3 movePoint, Vector3 jumpPoint1, float jumpHeight, int numJumps, Vector3 jumpEndPoint, Vector3 endPoint, TweenCallback JumpStartCallBack, TweenCallback moveEndCallBack)
    {
        seq = DOTween.Sequence();
        RectTransform self = GetComponent<RectTransform>();
        // Kinematic from the start, so physics cannot disturb the scripted path.
        GetComponent<Rigidbody2D>().isKinematic = true;
        seq.Append(self.DOAnchorPos(movePoint, winHorizontalMoveDuration).OnStart(() =>
        {
            self.GetComponent<Animator>().SetBool("walk", true);
        }).OnComplete(() =>
        {
            self.GetComponent<Animator>().SetBool("walk", false);

        }));
        if (JumpStartCallBack != null)
        {
            seq.AppendCallback(() => JumpStartCallBack());
        }

        seq.Append(self.DOJumpAnchorPos(jumpPoint1, CanvasBoard.footStepSize - 8, numJumps, winJumpDuration * numJumps, false));
        seq.Append(self.DOAnchorPos(jumpEndPoint, winTopHorizontalMoveDuration).OnStart(() =>
        {
            self.GetComponent<Animator>().SetBool("walk", true);
        }).OnComplete(() =>
        {
            self.GetComponent<Animator>().SetBool("walk", false);
        }));
        seq.Append(self.DOAnchorPos(endPoint, winTopHorizontalMoveOutScreenDuration).OnStart(() =>
        {
            self.GetComponent<Animator>().SetBool("walk", true);
        }).OnComplete(() =>
        {
            self.GetComponent<Animator>().SetBool("walk", false);
        }));
        if (moveEndCallBack != null)
        {
            seq.AppendCallback(() => moveEndCallBack());
        }
    }

    public void ReliveAnimation(Vector2 point, TweenCallback callback)
    {
        Sequence sq = DOTween.Sequence();
        float jumpHeight = CanvasBoard.footStepSize * 5;
        float jumpDuration = 0.3f;
        float rotationTime = 0.3f;
        // Two full turns in 0.3 s, positive when the player faces left (negative x scale) and
        // negative otherwise.
        float endRotation = this.transform.localScale.x < 0 ? 720 : -720;
        DOTween.To(() => 0, x => this.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, x), endRotation, rotationTime).OnComplete(callback);
        // This jump runs at the same time as the spin; both last 0.3 s, and on landing the knife
        // is re-angled, the line restarts and the device vibrates if haptics are on.
        this.GetComponent<RectTransform>().DOJumpAnchorPos(point, jumpHeight, 1, jumpDuration, false).OnComplete(()=> {
            flipKnife();
            showLineAnimation();
            if (hapTic)
            {
                Handheld.Vibrate();
            }
        });
        
    }
    private void moveEnd()
    {
        flipSelf();
       
        // Plays the particle system on the third child (index 2).
        transform.GetChild(2).GetComponent<ParticleSystem>().Play();
        GetComponent<Rigidbody2D>().isKinematic = false;
        GetComponent<BoxCollider2D>().enabled = false;

        // The box collider, disabled just above, ends up enabled again through TurnOffCollider.
        TurnOffCollider();
    }

    private void handAnimation()
    {
        transform.GetComponent<Animator>().Play("PlayerHandAnimation");

    }
    private void handUpAnimation()
    {
        transform.GetComponent<Animator>().Play("HandUpAnimation");

    }
    /// <summary>
    /// Forces the knife sprite's alpha to 1 before KnifeScript.Swipe takes over.
    /// </summary>
    public void SwipeKnife()
    {
        KnifeInHand = false;
        Color KnifeColor = Knife.GetComponent<SpriteRenderer>().color;
        Knife.GetComponent<SpriteRenderer>().color = new Color(KnifeColor.r, KnifeColor.g, KnifeColor.b, 1);
        Knife.GetComponent<KnifeScript>().Swipe();
    }

    public void DeadAnimation()
    {
        // Repeated calls trigger "baotou" and hide the line again, but BeDead's guard stops a
        // second destroy.
        GetComponent<Animator>().SetTrigger("baotou");
        hideLineAnimation();
        BeDead();
    }

    /// <summary>
    /// Disables then re-enables the box collider in the same call, so it always ends enabled.
    /// </summary>
    public void TurnOffCollider()
    {
        transform.GetComponent<BoxCollider2D>().enabled = false;
        transform.GetComponent<BoxCollider2D>().enabled = true;
    }

    /// <summary>
    /// Negating the x scale mirrors the player and flips playerLookOnLeft.
    /// </summary>
    private void flipSelf()
    {
        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);

        flipKnife();
    }

    /// <summary>
    /// Sets an absolute z of 75 degrees, keeping x and y, so calling it twice gives the same result
    /// as calling it once.
    /// </summary>
    private void flipKnife()
    {
        Vector3 knifeAngle = Knife.transform.localEulerAngles;
        Vector3 angle = new Vector3(knifeAngle.x, knifeAngle.y,75);
        Knife.transform.localEulerAngles = angle;
    }

    private bool playerLookOnLeft
    {
        get
        {
            return transform.localScale.x < 0;
        }
    }

    public void SetSkin()
    {
        // Knife name comes from the saved weapon page and the index within that page.
        string knifeName = GameLevelData.Share.GetWeaponPageData(UserDataManager.Share.GamePlay.KnifeInPageIndex)[UserDataManager.Share.GamePlay.KnifeUIKnifeIndex].KnifeIndex;
        string KnifeTexturePath = GameNumericalValue.KnifePlayerSkinResLoadPath + knifeName;
        Texture2D KnifeTexture = Resources.Load(KnifeTexturePath, typeof(Texture2D)) as Texture2D;
        
        SkeletonAnimator skeletonAni = GetComponent<SkeletonAnimator>();
        // The saved prefab index also names the Spine skin, so skin names and prefab indices must
        // match.
        skeletonAni.Skeleton.SetSkin(UserDataManager.Share.GamePlay.PlayerKnifePrefabIndex);
        CreateRegionAttachmentByTexture(skeletonAni.skeleton.FindSlot("knife"), KnifeTexture, skeletonAni);


    }

    /// <summary>
    /// Returns null and leaves the slot unchanged when the slot is missing, its attachment is not a
    /// region, or the texture failed to load.
    /// </summary>
    private Material CreateRegionAttachmentByTexture(Slot slot, Texture2D texture, SkeletonAnimator Animator)
    {
        if (slot == null)
        {
            return null;
        }
        RegionAttachment oldRegionAttachment = slot.Attachment as Spine.RegionAttachment;
        if (oldRegionAttachment == null || texture == null)
        {
            return null;
        }
        // Copying the old attachment's size, offset and transform draws the new texture in the
        // same place.
        RegionAttachment regionAttachment = new RegionAttachment(oldRegionAttachment.Name);
        regionAttachment.RendererObject = CreateRegion(texture);
        regionAttachment.Width = oldRegionAttachment.Width;
        regionAttachment.Height = oldRegionAttachment.Height;
        regionAttachment.offset = oldRegionAttachment.offset;
        regionAttachment.Path = oldRegionAttachment.Path;
        regionAttachment.X = oldRegionAttachment.X;
        regionAttachment.y = oldRegionAttachment.Y;
        regionAttachment.Rotation = oldRegionAttachment.Rotation;
        regionAttachment.ScaleX = oldRegionAttachment.ScaleX;
        regionAttachment.ScaleY = oldRegionAttachment.ScaleY;
        // UVs span the whole texture, u from 0 to 1 and v from 1 to 0, unrotated.
        regionAttachment.SetUVs(0, 1, 1, 0, false);
        Material m = new Material(Shader.Find("Sprites/Default"));
        m.mainTexture = texture;
        (regionAttachment.RendererObject as AtlasRegion).page.rendererObject = m;
        slot.Attachment = regionAttachment;
        return m;
    }

    /// <summary>
    /// One region covering the whole texture on a single page of the same size, clamped at the
    /// edges.
    /// </summary>
    private Spine.AtlasRegion CreateRegion(Texture2D texture)
    {
        Spine.AtlasRegion region = new Spine.AtlasRegion();
        region.width = texture.width;
        region.height = texture.height;
        region.originalWidth = texture.width;
        region.originalHeight = texture.height;
        region.rotate = false;
        region.page = new Spine.AtlasPage();
        region.page.name = texture.name;
        region.page.width = texture.width;
        region.page.height = texture.height;
        region.page.uWrap = TextureWrap.ClampToEdge;
        region.page.vWrap = TextureWrap.ClampToEdge;

        return region;
    }


    private static PlayerScript instance;

    public static PlayerScript GetInstance()
    {
        // Unity's bool check is false for a destroyed object too, so a destroyed instance is
        // looked up again; FindObjectOfType searches only active objects, and null is returned
        // with a log if none exists.
        if (!instance)
        {
            instance = FindObjectOfType(typeof(PlayerScript)) as PlayerScript;
            if (!instance)
                Debug.Log("需要一个在场景中被激活的物体 Player");
        }

        return instance;
    }


}
