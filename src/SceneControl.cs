/*
 * Runs one climb of a floor-by-floor knife game. It loads saved progress and the chapter's level
 * data, builds the board, spawns the player, and then advances a state machine once per frame in
 * Update. Each climb reloads and rebinds the player's knife, spawns or moves the enemy, and walks
 * the player up one floor. Knife events score hits, and the enemy's knife event kills the player.
 * The army kill on floor armyCount switches to boss mode, where hits drain the boss's blood until
 * the player walks out a door. Reward ads are requested by setting adType and are settled in
 * Update by polling flags on ThirdPartSdkScript.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using DG.Tweening;
using DG.Tweening.Core;

public class SceneControl : MonoBehaviour
{
    /// <summary>
    /// Read every frame by Update and changed here by coroutines and tween callbacks as moves and
    /// hits finish; it is public, so it can also be set from outside this class.
    /// </summary>
    public GameState State;
    public GameObject Enemy;
    public Image OutDoor;
    /// <summary>
    /// One shared effect object per hit kind: each hit moves it to HitPosition, mirrors it and
    /// replays its animation, so a new hit restarts the effect.
    /// </summary>
    public GameObject HitHeadAnimation;
    public GameObject HitBodyAnimation;
    public Image FlashImage;
    public GameObject KillGetCoin;
    public GameObject GoldPanelCoin;
    PlayerScript playerScript;
    EnemyScript enemyScript;
    CanvasBoard canvasBoardScript;
    UIScript uiScript;
    ReliveUIScript reliveUIScript;
    KnifeScript playerKnifeScript;
    KnifeScript enemyKnifeScript;
    GameObject player;
    GameObject enemy;
    /// <summary>
    /// Filled in Start from the board. Each floor's entry holds the jump points read through the
    /// jumpPointIndex fields; the player climbs along the entry at currentFloor and the boss along
    /// the one above it.
    /// </summary>
    List<List<Vector3>> floorPosList = new List<List<Vector3>>();
    /// <summary>
    /// Score of this run; it starts from the saved point only when the last run was won, so
    /// consecutive wins add up.
    /// </summary>
    int point;
    int headShotComboInitalValue;
    /// <summary>
    /// Head-hit streak; it grows on head hits and drops back to headShotComboInitalValue on any
    /// body hit.
    /// </summary>
    int headShotComboNum;
    /// <summary>
    /// Floor the player stands on, raised by one only in playerMoveEnd; its parity picks the side
    /// used for spawning, reliving and the exit door.
    /// </summary>
    int currentFloor;
    int chapterLevel;
    int levelFloorsCount;
    /// <summary>
    /// A relive is offered only once currentFloor passes a third of this count.
    /// </summary>
    int playerCanMoveLevelFloorsCount;
    /// <summary>
    /// Floor on which the army kill switches the run to boss mode; also the divisor of the level
    /// progress bar.
    /// </summary>
    int armyCount;
    int userWeaponDamage;
    int HeadShootMultiple;
    /// <summary>
    /// Remaining boss blood, lowered by hits, while boosStartBloodVolume keeps the full amount for
    /// the bar's ratio; at or below zero the next climb becomes the exit.
    /// </summary>
    float boosBloodVolume;
    float boosStartBloodVolume;
    /// <summary>
    /// Delay before the relive or restart screen is shown.
    /// </summary>
    float playerDeadAnimationTime = 0.1f;
    /// <summary>
    /// How far outside the design width an enemy spawns and a revived player appears.
    /// </summary>
    float enemyBorn_OutScrrenWidth = 134f;
    bool playerIsMoving;
    /// <summary>
    /// Set from outside through SetEnemyIsAttack; while true, Update does not advance from
    /// EnemyDead. Only relivePlayer clears it.
    /// </summary>
    bool enemyIsAttack;
    float screenHalfWidth = CanvasBoard.designWidth / 2f;
    float screenHalfHeight = CanvasBoard.designHeight / 2f;
    FloorColorItem[] currentLevelColor;

    public ChallengeModel challengeModel;

    enum AdType
    {
        None,
        PlayerRelive,
        Gold,
        Gold35,
    }

    /// <summary>
    /// Which reward the next reward-ad result read by Update belongs to; set just before an ad is
    /// requested and cleared when the result is settled.
    /// </summary>
    AdType adType = AdType.None;
    /// <summary>
    /// True once the relive screen has been offered in this scene, so the offer is made at most
    /// once per run.
    /// </summary>
    bool isRelive = false;

    /// <summary>
    /// Where the player died; the revived player re-enters at this height and its relive animation
    /// targets this point.
    /// </summary>
    Vector2 playerDeadPosition;
    /// <summary>
    /// End of the current enemy's walk, taken from the board for the floor above currentFloor; the
    /// boss's entrance walk also ends here.
    /// </summary>
    Vector3 enemyMoveAnimationEndPos;

    /// <summary>
    /// Keeps boosMoveNextFloor from starting a boss walk while one is running.
    /// </summary>
    bool boosIsMoving = false;
    /// <summary>
    /// True until the boss's entrance; it also limits enemy-knife binding in boss mode to that
    /// first boss floor.
    /// </summary>
    bool boosAppearance = true;
    /// <summary>
    /// Indexes into a floor's jump-point list: first, second and final point of a climb.
    /// </summary>
    int jumpPointIndex_One = 0;
    int jumpPointIndex_Two = 1;
    int jumpPointIndex_Three = 2;
    /// <summary>
    /// Where the last hit landed; the hit effects are moved here. This class never sets it.
    /// </summary>
    public Vector2 HitPosition;

    /// <summary>
    /// Sets the two x values gameWinPlayerMoveOutScreen passes to WinMove, one this far beyond the
    /// outer x and one this far short of it.
    /// </summary>
    float playerOutScrrenDistance = 50f;
    /// <summary>
    /// Set when a head hit finishes the boss; getCoin then multiplies the boss coin reward.
    /// </summary>
    bool hitHeadDead = false;
    /// <summary>
    /// While true, Update still settles ads but skips the state machine; set by the enemy's knife
    /// hit and cleared by relivePlayer.
    /// </summary>
    bool playerIsDead = false;

    public int CurrentFloor
    {
        get { return currentFloor; }
    }

    public int ChapterLevel
    {
        get { return chapterLevel; }
    }

    /// <summary>
    /// Ad results are settled before the playerIsDead check, because a relive has to run while the
    /// player is dead.
    /// </summary>
    void Update()
    {
        // When isRewarAdClosed is 1 and ADDidSelectClose is set, the pending reward is paid.
        if (ThirdPartSdkScript.isRewarAdClosed == 1)
        {
            switch (adType)
            {
                case AdType.PlayerRelive:
                    if (ThirdPartSdkScript.ADDidSelectClose)
                    {
                        // adType and both flags are cleared around relivePlayer so later frames do
                        // not revive a second time.
                        adType = AdType.None;
                        ThirdPartSdkScript.ADDidSelectClose = false;
                        relivePlayer();
                        ThirdPartSdkScript.isRewarAdClosed = 0;
                    }
                    break;
                case AdType.Gold:
                    if (ThirdPartSdkScript.ADDidSelectClose)
                    {
                        // showADGetCoin clears adType and both flags itself, so the coins are paid
                        // once; Gold and Gold35 pay the same 35 coins.
                        showADGetCoin();
                    }
                    break;
                case AdType.Gold35:
                    if (ThirdPartSdkScript.ADDidSelectClose)
                    {
                        showADGetCoin();
                    }
                    break;
                // A reward ad shown with no request pending, such as the win roll's gold ad, pays
                // nothing; its flags are cleared so that no later request is paid without an ad.
                case AdType.None:
                    ThirdPartSdkScript.isRewarAdClosed = 0;
                    ThirdPartSdkScript.ADDidSelectClose = false;
                    break;
            }
        }

        // A value of -1 ends the pending request without payment: a relive request falls through
        // to the restart screen, and any other request is dropped.
        if (ThirdPartSdkScript.isRewarAdClosed == -1)
        {
            ThirdPartSdkScript.isRewarAdClosed = 0;
            switch (adType)
            {
                case AdType.PlayerRelive:
                    StartCoroutine(waitSecondShowRestartUI(playerDeadAnimationTime));
                    break;
            }
            adType = AdType.None;
        }

        if (playerIsDead)
            return;

        // GameStart, HitBoos and EnemyDead each start a climb and hand over to MoveToNextFloor,
        // which does nothing, so moveNextFloor runs once per step. EnemyDead also waits for
        // enemyIsAttack to be false. playerMoveEnd later sets Playing again.
        switch (State)
        {
            case GameState.GameWaitStart:
                break;
            case GameState.GameStart:
                State = GameState.MoveToNextFloor;
                moveNextFloor();
                break;
            case GameState.Playing:
                resetEnemyParticle();
                break;
            case GameState.MoveToNextFloor:
                break;
            case GameState.HitBoos:
                moveNextFloor();
                State = GameState.MoveToNextFloor;
                break;
            case GameState.EnemyDead:
                if (enemyIsAttack)
                    return;
                moveNextFloor();
                State = GameState.MoveToNextFloor;
                break;
            case GameState.PlayerDead:
                break;
        }

        // Holding M calls playerMoveToNextFloor every frame; its playerIsMoving guard keeps the
        // moves from overlapping.
        if (Input.GetKey(KeyCode.M))
        {
            playerMoveToNextFloor();
        }
    }

    /// <summary>
    /// Order matters: uiScript is needed by RefreshUI, and GetGameData must load the saved data and
    /// level values before the UI, the score and initBoard read them. The board is built here so
    /// Start can read its floor positions.
    /// </summary>
    void Awake()
    {
        uiScript = UIScript.GetInstance();
        GetGameData();
        RefreshUI();
        initUserGameGetPoint();
        initCamearaSize();
        canvasBoardScript = CanvasBoard.GetInstance();
        initBoard();
        // The player prefab path ends in the saved skin index; relivePlayer and UpdatePlayer
        // repeat this load.
        string playerLoadPath = GameNumericalValue.PlayerPrefabResLoadPath + UserDataManager.Share.GamePlay.PlayerSkinPrefabIndex;
        GameObject playerGo = (GameObject)Resources.Load(playerLoadPath, typeof(GameObject));
        player = Instantiate(playerGo);
        playerScript = PlayerScript.GetInstance();
        createkillgetcoinpool();

        DOTween.Init();
    }

    /// <summary>
    /// Runs after every Awake, so the board and player made there exist. The login count is updated
    /// and saved before play.
    /// </summary>
    void Start()
    {
        LoginDayCheck();
        UserDataManager.Share.WirteToFile(UserDataManager.FileName.UserData);

        Application.targetFrameRate = 60;
        CanvasGroup mainUICanvasGroup = GetComponent<CanvasGroup>();
        // Fades the main canvas group's alpha to 1 over one second.
        DOTween.To(() => mainUICanvasGroup.alpha, x => mainUICanvasGroup.alpha = x, 1, 1);

        floorPosList = canvasBoardScript.GetFloorPosList();
        player.transform.SetParent(canvasBoardScript.transform, false);
        // Negating the x scale mirrors the player, who then stands at the horizontal centre of the
        // design width at the first floor's height.
        player.transform.localScale = new Vector3(-player.transform.localScale.x, player.transform.localScale.y, player.transform.localScale.z);
        player.GetComponent<RectTransform>().anchoredPosition = new Vector2(CanvasBoard.designWidth / 2f, CanvasBoard.FullFloorStartY);

        ThirdPartSdkScript.Instance.Init();
        ThirdPartSdkScript.HideBannerAdAtBottom();
    }

    /// <summary>
    /// Connects the relive screen's three outcomes; each ends in a reward-ad request or the restart
    /// screen.
    /// </summary>
    void bindReliveUIEvent()
    {
        reliveUIScript.GiveUpButtonEvent.AddListener(reliveUIGiveUpButtonEvent);
        reliveUIScript.ContinueButtonEvent.AddListener(reliveUIContinueButtonEvent);
        reliveUIScript.TimeDownEvent.AddListener(reliveUITimeDownEvent);
    }

    void unBindReliveUIEvent()
    {
        reliveUIScript.GiveUpButtonEvent.RemoveListener(reliveUIGiveUpButtonEvent);
        reliveUIScript.ContinueButtonEvent.RemoveListener(reliveUIContinueButtonEvent);
        reliveUIScript.TimeDownEvent.RemoveListener(reliveUITimeDownEvent);
    }

    /// <summary>
    /// Past AchieveLevel 5 an interstitial is shown with probability ad_InsetProbability if one is
    /// ready; the restart screen then follows after the death delay.
    /// </summary>
    void reliveUITimeDownEvent()
    {
        if (UserDataManager.Share.GamePlay.AchieveLevel > 5 && GetRandomJudge(ThirdPartSdkScript.ad_InsetProbability) && ThirdPartSdkScript.IsInterstitialReady)
        {
            ThirdPartSdkScript.ShowInsertAd();
        }
        StartCoroutine(waitSecondShowRestartUI(playerDeadAnimationTime));
        unBindReliveUIEvent();
    }

    /// <summary>
    /// Same interstitial chance and restart screen as the countdown handler.
    /// </summary>
    void reliveUIGiveUpButtonEvent()
    {
        if (UserDataManager.Share.GamePlay.AchieveLevel > 5 && GetRandomJudge(ThirdPartSdkScript.ad_InsetProbability) && ThirdPartSdkScript.IsInterstitialReady)
        {
            ThirdPartSdkScript.ShowInsertAd();
        }
        StartCoroutine(waitSecondShowRestartUI(playerDeadAnimationTime));
    }

    void reliveUIContinueButtonEvent()
    {
        Debug.Log("reliveUIContinueButtonEvent");
        // adType is set even if no reward ad is ready. In that case no ad is shown, the restart
        // screen follows, and adType stays PlayerRelive until an SDK flag changes.
        adType = AdType.PlayerRelive;
        Debug.Log("ThirdPartSdkScript.IsRewardReady " + ThirdPartSdkScript.IsRewardReady);
        if (ThirdPartSdkScript.IsRewardReady)
        {
            ThirdPartSdkScript.ShowReliveAd();
        }
        else
        {
            StartCoroutine(waitSecondShowRestartUI(playerDeadAnimationTime));
        }
        // Removing the listeners means later presses or countdown events on this screen call
        // nothing here.
        unBindReliveUIEvent();
    }

    /// <summary>
    /// Returns the first jump point of the floor above currentFloor; the list must hold an entry at
    /// currentFloor + 1, or the index throws.
    /// </summary>
    public Vector3 GetCurrentLevelTopFloorHeadPos()
    {
        int currLevel = currentFloor + 1;
        List<Vector3> floorPos = floorPosList[currLevel];
        Vector3 playerHeadPos = floorPos[jumpPointIndex_One];
        return playerHeadPos;
    }

    void showReliveUI()
    {
        uiScript.showReliveUI();
        reliveUIScript = ReliveUIScript.GetInstance();
        bindReliveUIEvent();
        reliveUIScript.TimeCountDown();
    }

    /// <summary>
    /// Random.Range with float bounds can return both 0 and 1, so a probability of 0 never passes
    /// and 1 fails only on an exact 1. With 0.3, a draw of 0.25 passes and 0.31 does not.
    /// </summary>
    bool GetRandomJudge(float probability)
    {
        float randomNumber = UnityEngine.Random.Range(0f, 1f);
        return randomNumber < probability;
    }

    /// <summary>
    /// True once the relive offer has been made, whether or not the player took it.
    /// </summary>
    public bool PlayerIsRelive
    {
        get { return isRelive; }
    }

    /// <summary>
    /// Picks the screen after a death. The limit uses integer division: with
    /// playerCanMoveLevelFloorsCount 10 it is 3, so a death on floor 4 or higher offers a relive if
    /// a reward ad is ready and none was offered yet. Earlier deaths get the interstitial chance,
    /// then the restart screen.
    /// </summary>
    void DeadEventChooseReStartReliveUI()
    {
        if (currentFloor > playerCanMoveLevelFloorsCount / 3)
        {
            Debug.Log("ThirdPartSdkScript.IsRewardReady " + ThirdPartSdkScript.IsRewardReady);
            if (ThirdPartSdkScript.IsRewardReady && isRelive == false)
            {
                // Set before the screen appears, so a second death in the same run goes to the
                // restart screen.
                isRelive = true;
                StartCoroutine(waitSecondShowReliveUI(playerDeadAnimationTime));
            }
            else
            {
                StartCoroutine(waitSecondShowRestartUI(playerDeadAnimationTime));
            }
        }
        else
        {
            if (UserDataManager.Share.GamePlay.AchieveLevel > 5 && GetRandomJudge(ThirdPartSdkScript.ad_InsetProbability) && ThirdPartSdkScript.IsInterstitialReady)
            {
                ThirdPartSdkScript.ShowInsertAd();
            }
            StartCoroutine(waitSecondShowRestartUI(playerDeadAnimationTime));
        }
    }

    /// <summary>
    /// Spawns a new player from the skin prefab off the board at the death height, on the same side
    /// and with the same mirroring as an enemy spawned for the floor above: an even currentFloor
    /// starts at designWidth + 134, an odd one at -134. The knife events of both sides are bound
    /// again, since the death unbound the enemy's and the new player has a new knife.
    /// </summary>
    void relivePlayer()
    {
        string playerLoadPath = GameNumericalValue.PlayerPrefabResLoadPath + UserDataManager.Share.GamePlay.PlayerSkinPrefabIndex;
        GameObject playerGo = (GameObject)Resources.Load(playerLoadPath, typeof(GameObject));
        player = Instantiate(playerGo);
        player.transform.SetParent(canvasBoardScript.transform, false);

        bool LevelIsLeft = currentFloor % 2 == 0;
        float deadPositionX = LevelIsLeft ? CanvasBoard.designWidth + enemyBorn_OutScrrenWidth : 0 - enemyBorn_OutScrrenWidth;

        player.transform.localScale = new Vector3(
            LevelIsLeft ? -1 * player.transform.localScale.x : 1 * player.transform.localScale.x, player.transform.localScale.y, player.transform.localScale.z);

        player.GetComponent<RectTransform>().anchoredPosition = new Vector2(deadPositionX, playerDeadPosition.y);
        playerScript = player.GetComponent<PlayerScript>();
        playerScript.ReloadKnifeObject();
        // Lets Update run the state machine again; State stays PlayerDead, which does nothing,
        // until the relive animation sets Playing.
        playerIsDead = false;

        bindPlayerKnifeEvents();
        StartCoroutine(waitSecondToPlayReliveAnimation());

        enemyScript.ReloadKnife();
        bindEnemyKnifeEvents();
        enemyIsAttack = false;
    }

    /// <summary>
    /// After the relive animation the boss dances where it stands, or the army enemy goes back to
    /// waiting to attack; only then does State return to Playing.
    /// </summary>
    IEnumerator waitSecondToPlayReliveAnimation()
    {
        yield return new WaitForSeconds(1);
        playerScript.ReliveAnimation(playerDeadPosition, () =>
        {
            if (challengeModel == ChallengeModel.Boos)
            {
                enemyScript.PlayBossDanceAnimation(enemy.GetComponent<RectTransform>().anchoredPosition);
            }
            if (challengeModel == ChallengeModel.Army)
            {
                enemyScript.ResetHandAnimationState();
                enemyScript.ChangeStateToWaitAttack();
            }
            State = GameState.Playing;
        });
    }

    IEnumerator waitSecondShowRestartUI(float time)
    {
        yield return new WaitForSeconds(time);
        showRestartUI();
    }

    IEnumerator waitSecondShowReliveUI(float time)
    {
        yield return new WaitForSeconds(time);
        showReliveUI();
    }

    void showRestartUI()
    {
        uiScript.showRestartUI();
    }

    /// <summary>
    /// Requests the gold reward, which Update pays later through showADGetCoin. If no reward ad is
    /// ready, no ad is shown and adType stays Gold.
    /// </summary>
    public void RestartUIGetCoin()
    {
        adType = AdType.Gold;
        Debug.Log("ThirdPartSdkScript.IsRewardReady " + ThirdPartSdkScript.IsRewardReady);
        if (ThirdPartSdkScript.IsRewardReady)
        {
            ThirdPartSdkScript.ShowGoldAd();
        }
    }

    /// <summary>
    /// Pays a flat 35 coins, counts them in GetCoinCount too, hides the restart screen's ad button
    /// and saves. The pending flags are cleared first so Update pays only once.
    /// </summary>
    void showADGetCoin()
    {
        adType = AdType.None;
        ThirdPartSdkScript.isRewarAdClosed = 0;
        ThirdPartSdkScript.ADDidSelectClose = false;
        uiScript.ShowGetCoinAnimation();
        UserDataManager.Share.GamePlay.Coin += 35;
        UserDataManager.Share.GamePlay.GetCoinCount += 35;
        RefreshUI();
        uiScript.HideRestartAdButton();
        UserDataManager.Share.WirteToFile(UserDataManager.FileName.UserData);
    }

    void initCamearaSize()
    {
        float windowWith = Camera.main.pixelWidth;
        float windowHeight = Camera.main.pixelHeight;
        float windowAspectRatio = windowWith * 1.0f / windowHeight;
        float cameraHeight = Camera.main.orthographicSize * 2;
        float cameraWith = cameraHeight * windowAspectRatio;
    }

    /// <summary>
    /// Reads the editor Game view's size by reflection on the UnityEditor assembly's GameView type
    /// and its non-public static GetSizeOfMainGameView.
    /// </summary>
    public static Vector2 GetMainGameViewSize()
    {
        System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
        System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        System.Object Res = GetSizeOfMainGameView.Invoke(null, null);
        return (Vector2)Res;
    }

    /// <summary>
    /// Builds levelFloorsCount floors with the chapter's floor skin, starting at index 0, and
    /// colours them; GetGameData must have run first.
    /// </summary>
    void initBoard()
    {
        string skinFileName = GameLevelData.Share.GetFloorSkinName();
        canvasBoardScript.Create(0, levelFloorsCount, skinFileName);
        canvasBoardScript.UpdateFloorsBackGroundColor(currentLevelColor);
    }

    /// <summary>
    /// Places the exit door at the height of currentFloor's final jump point. The x offset is half
    /// the width by which the root RectTransform exceeds the design width: with an excess of 100,
    /// an odd floor puts the door at x 50, and an even floor at -designWidth - 50, mirrored.
    /// </summary>
    void showOutDoor()
    {
        float Y = floorPosList[currentFloor][jumpPointIndex_Three].y;
        Image image = Instantiate(OutDoor, canvasBoardScript.transform, false);
        float x;
        if (currentFloor % 2 == 0)
        {
            x = -CanvasBoard.designWidth - (GetComponent<RectTransform>().sizeDelta.x - CanvasBoard.designWidth) / 2;
            image.GetComponent<RectTransform>().localScale = new Vector3(-OutDoor.GetComponent<RectTransform>().localScale.x, OutDoor.GetComponent<RectTransform>().localScale.y, OutDoor.GetComponent<RectTransform>().localScale.z);
        }
        else
        {
            x = (GetComponent<RectTransform>().sizeDelta.x - CanvasBoard.designWidth) / 2;
        }
        image.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, Y);
        image.gameObject.SetActive(true);
    }

    /// <summary>
    /// Fetches the enemy's hand knife on every call. unBindEnemyKnifeEvents removes the listener
    /// from whatever knife GetHandKnifeScript returns at that moment, so it has to run before that
    /// knife is swapped.
    /// </summary>
    void bindEnemyKnifeEvents()
    {
        enemyKnifeScript = enemyScript.GetHandKnifeScript();
        enemyKnifeScript.KnifeHitPlayerEvent.AddListener(enemyKillplayrDeadEvent);
    }

    void unBindEnemyKnifeEvents()
    {
        enemyKnifeScript = enemyScript.GetHandKnifeScript();
        enemyKnifeScript.KnifeHitPlayerEvent.RemoveListener(enemyKillplayrDeadEvent);
    }

    /// <summary>
    /// The death position is stored for relivePlayer. The body-hit effect takes only the sign of
    /// the player's x scale, so it faces the same way. The enemy knife is unbound, so further
    /// contacts do nothing until a relive binds it again.
    /// </summary>
    public void enemyKillplayrDeadEvent()
    {
        playerIsDead = true;
        playerDeadPosition = player.GetComponent<RectTransform>().anchoredPosition;
        HitBodyAnimation.transform.position = HitPosition;
        float localScale = player.transform.localScale.x < 0 ? -1 : 1;
        Vector3 BodyScale = HitBodyAnimation.transform.localScale;
        HitBodyAnimation.transform.localScale = new Vector3(Mathf.Abs(BodyScale.x) * localScale, BodyScale.y, BodyScale.z);
        HitBodyAnimation.GetComponent<Animator>().Play("HitBody");
        playerScript.DeadAnimation();
        State = GameState.PlayerDead;
        unBindEnemyKnifeEvents();
        DeadEventChooseReStartReliveUI();
    }

    /// <summary>
    /// Spawns the enemy for the floor above currentFloor: the chapter's boss prefab in boss mode,
    /// the Enemy prefab otherwise. An odd target floor spawns mirrored at designWidth + 134 and an
    /// even one at -134; currentFloor 0 gives floor 1 and the designWidth + 134 spawn. The enemy
    /// starts at the height of its walk's end.
    /// </summary>
    void initEnemy()
    {
        if (challengeModel == ChallengeModel.Boos)
        {
            string boosLoadPath = GameNumericalValue.BoosPrefabResLoadPath + GameLevelData.Share.gameLevelEnemyDataItems[chapterLevel].BoosIndex;
            GameObject boosGo = (GameObject)Resources.Load(boosLoadPath, typeof(GameObject));
            enemy = Instantiate(boosGo);
        }
        else
        {
            enemy = Instantiate(Enemy);
        }
        enemy.transform.SetParent(canvasBoardScript.transform, false);
        int Floor = currentFloor + 1;
        enemyMoveAnimationEndPos = canvasBoardScript.GetEnemyMoveEndPos(Floor);
        bool FloorIsLeft = Floor % 2 != 0;
        float bornPositionX = FloorIsLeft ? CanvasBoard.designWidth + enemyBorn_OutScrrenWidth : 0 - enemyBorn_OutScrrenWidth;

        enemy.transform.localScale = new Vector3(
            FloorIsLeft ? -1 * enemy.transform.localScale.x : 1 * enemy.transform.localScale.x, enemy.transform.localScale.y, enemy.transform.localScale.z);

        enemy.GetComponent<RectTransform>().anchoredPosition = new Vector3(bornPositionX, enemyMoveAnimationEndPos.y, enemyMoveAnimationEndPos.z);
        enemyScript = enemy.GetComponent<EnemyScript>();
    }

    /// <summary>
    /// Drops only this class's reference; the enemy object is not destroyed here. On floor
    /// armyCount the run enters boss mode, and EnemyDead is set only after the boss UI animation
    /// ends, which holds the next climb until then.
    /// </summary>
    void enemyDead()
    {
        enemy = null;
        UserDataManager.Share.GamePlay.KillEnemyCount++;

        if (currentFloor == armyCount)
        {
            challengeModel = ChallengeModel.Boos;

            uiScript.UpdateBoosBloodVolume(0, boosBloodVolume);
            uiScript.hideLevelProgress();
            uiScript.BoosModeUiAppearanceAnimation(() =>
            {
                State = GameState.EnemyDead;
            });
        }
        else
        {
            State = GameState.EnemyDead;
        }
    }

    void enemyMove()
    {
        enemyScript.MovePoint(enemyMoveAnimationEndPos, () =>
        {
            resetEnemyParticle();
        });
    }

    void resetEnemyParticle()
    {
    }

    void boosAppearanceMove(TweenCallback moveEndCallback)
    {
        enemyScript.BoosMove(enemyMoveAnimationEndPos, moveEndCallback);
    }

    /// <summary>
    /// The boss follows the path of the floor above currentFloor, staying one floor ahead of the
    /// player, who follows the path at currentFloor.
    /// </summary>
    void boosMoveNextFloor()
    {
        if (boosIsMoving)
            return;
        boosIsMoving = true;
        int Floor = currentFloor + 1;
        List<Vector3> floorPos = floorPosList[Floor];
        Vector3 firstJumpPoint = floorPos[jumpPointIndex_One];
        Vector3 secondJumpPoint = floorPos[jumpPointIndex_Two];
        Vector3 thirdJumpPoint = floorPos[jumpPointIndex_Three];
        int FootStepNums = canvasBoardScript.GetCurrentLevelFootStepNums(Floor);
        enemyScript.MovePoint(firstJumpPoint, secondJumpPoint, CanvasBoard.footStepSize, FootStepNums, thirdJumpPoint, () =>
        {
            boosIsMoving = false;
            resetEnemyParticle();
        });
    }

    /// <summary>
    /// Climbs through currentFloor's three jump points with the board's step count. viewMoveUp is
    /// passed to MovePoint, and playerMoveEnd runs when the climb ends. Until then, repeat calls do
    /// nothing.
    /// </summary>
    void playerMoveToNextFloor()
    {
        if (playerIsMoving)
            return;
        playerIsMoving = true;
        List<Vector3> floorPos = floorPosList[currentFloor];
        Vector3 firstJumpPoint = floorPos[jumpPointIndex_One];
        Vector3 secondJumpPoint = floorPos[jumpPointIndex_Two];
        Vector3 thirdJumpPoint = floorPos[jumpPointIndex_Three];
        int FootStepNums = canvasBoardScript.GetCurrentLevelFootStepNums(currentFloor);
        playerScript.MovePoint(firstJumpPoint, secondJumpPoint, CanvasBoard.footStepSize, FootStepNums, thirdJumpPoint, viewMoveUp, () =>
        {
            playerMoveEnd();
        });
    }

    /// <summary>
    /// Walks the winner off the board after the boss is beaten. The two x values lie
    /// playerOutScrrenDistance either side of the outer x: with an excess width of 100 an even
    /// floor gives -100 and 0, an odd floor designWidth + 100 and designWidth. Height and depth
    /// come from currentFloor's final jump point.
    /// </summary>
    void gameWinPlayerMoveOutScreen()
    {
        if (playerIsMoving)
            return;
        playerIsMoving = true;

        List<Vector3> floorPos = floorPosList[currentFloor];
        Vector3 firstJumpPoint = floorPos[jumpPointIndex_One];
        Vector3 secondJumpPoint = floorPos[jumpPointIndex_Two];
        float initialX, endX;
        if (currentFloor % 2 == 0)
        {
            initialX = 0 - (GetComponent<RectTransform>().sizeDelta.x - CanvasBoard.designWidth) / 2 - playerOutScrrenDistance;
            endX = 0 - (GetComponent<RectTransform>().sizeDelta.x - CanvasBoard.designWidth) / 2 + playerOutScrrenDistance;
        }
        else
        {
            initialX = CanvasBoard.designWidth + (GetComponent<RectTransform>().sizeDelta.x - CanvasBoard.designWidth) / 2 + playerOutScrrenDistance;
            endX = CanvasBoard.designWidth + (GetComponent<RectTransform>().sizeDelta.x - CanvasBoard.designWidth) / 2 - playerOutScrrenDistance;
        }

        Vector3 finalJumpPoint = new Vector3(endX, floorPos[jumpPointIndex_Three].y, floorPos[jumpPointIndex_Three].z);
        Vector3 initialJumpPoint = new Vector3(initialX, floorPos[jumpPointIndex_Three].y, floorPos[jumpPointIndex_Three].z);
        int FootStepNums = canvasBoardScript.GetCurrentLevelFootStepNums(currentFloor);
        playerScript.WinMove(firstJumpPoint, secondJumpPoint, CanvasBoard.footStepSize, FootStepNums, finalJumpPoint, initialJumpPoint, viewMoveUp, () =>
       {
           // Past AchieveLevel 5, Random.Range(0, 3), whose upper bound is exclusive, picks one of
           // three equally likely outcomes: an interstitial, a gold reward ad, or nothing.
           if (UserDataManager.Share.GamePlay.AchieveLevel > 5)
           {
               int randomValue = UnityEngine.Random.Range(0, 3);
               switch (randomValue)
               {
                   case 0:
                       if (ThirdPartSdkScript.IsInterstitialReady)
                       {
                           ThirdPartSdkScript.ShowInsertAd();
                       }
                       break;
                   case 1:
                       if (ThirdPartSdkScript.IsRewardReady)
                       {
                           ThirdPartSdkScript.ShowGoldAd();
                       }
                       break;
                   case 2:
                       break;
               }
           }
           // AchieveLevel is raised before the reload, so the next scene's GetGameData loads the
           // next chapter, and this run's score is kept for the next run.
           updateUserDataGameWin();
           GameReStart();
       });
    }

    /// <summary>
    /// The only place currentFloor grows; Playing is set 0.1 s later through
    /// waitToChangeStateToPlay, not at once.
    /// </summary>
    void playerMoveEnd()
    {
        playerIsMoving = false;
        currentFloor++;
        canvasBoardScript.UpdateFloorSotringLayer(currentFloor);
        StartCoroutine(waitToChangeStateToPlay());
    }

    IEnumerator waitToChangeStateToPlay()
    {
        yield return new WaitForSeconds(0.1f);
        State = GameState.Playing;
    }

    public void PlayerAttack()
    {
        playerScript.SwipeKnife();
    }

    /// <summary>
    /// A miss and a hit with the knife's body both go to playerKnifeNotKillEnemy, so only hits with
    /// the knife's head can score. playerKnifeScript keeps this knife for unBindPlayerKnifeEvents.
    /// </summary>
    void bindPlayerKnifeEvents()
    {
        playerKnifeScript = playerScript.Knife.GetComponent<KnifeScript>();
        playerKnifeScript.KnifeReadyFlyEvent.AddListener(playerKnifeReadyFlyEvent);
        playerKnifeScript.KnifeNotHitEvent.AddListener(playerKnifeNotKillEnemy);
        playerKnifeScript.KnifeBodyHitEnemyEvent.AddListener(playerKnifeNotKillEnemy);
        playerKnifeScript.KnifeHeadHitEnemyHeadEvent.AddListener(playerKnifeHitEnemyHeadEvent);
        playerKnifeScript.KnifeHeadHitEnemyBoadyEvent.AddListener(playerKnifeHitEnemyBodyEvent);
    }

    void unBindPlayerKnifeEvents()
    {
        playerKnifeScript.KnifeReadyFlyEvent.RemoveListener(playerKnifeReadyFlyEvent);
        playerKnifeScript.KnifeNotHitEvent.RemoveListener(playerKnifeNotKillEnemy);
        playerKnifeScript.KnifeBodyHitEnemyEvent.RemoveListener(playerKnifeNotKillEnemy);
        playerKnifeScript.KnifeHeadHitEnemyHeadEvent.RemoveListener(playerKnifeHitEnemyHeadEvent);
        playerKnifeScript.KnifeHeadHitEnemyBoadyEvent.RemoveListener(playerKnifeHitEnemyBodyEvent);
    }

    void playerKnifeReadyFlyEvent()
    {
        playerScript.TurnOffCollider();
    }

    /// <summary>
    /// Ends the throw without a kill. The enemy is put in BeatBack, the knife's events are unbound,
    /// and the saved result becomes a loss with zero point, so unless a win is recorded later the
    /// next scene starts the score at zero.
    /// </summary>
    public void playerKnifeNotKillEnemy()
    {
        enemyScript.state = EnemyScript.EnemyState.BeatBack;
        unBindPlayerKnifeEvents();
        updateUserDataGameLose();
    }

    /// <summary>
    /// The boss block runs before the army block, and only the army block can switch to boss mode,
    /// so each hit is handled by exactly one block. In the other order, the last army kill would
    /// also be scored as a boss hit.
    /// </summary>
    void playerKnifeHitEnemyHeadEvent()
    {
        // On floor armyCount, where an army kill brings in the boss, the combo is not raised.
        if (currentFloor != armyCount)
        {
            updateUiHeadShotCombo(headShotComboNum += 1);
        }

        HitHeadAnimation.transform.position = HitPosition;
        float localScale = enemy.transform.localScale.x < 0 ? -1 : 1;
        Vector3 HeadScale = HitHeadAnimation.transform.localScale;
        HitHeadAnimation.transform.localScale = new Vector3(Mathf.Abs(HeadScale.x) * localScale, HeadScale.y, HeadScale.z);
        HitHeadAnimation.GetComponent<Animator>().Play("HitHead");

        if (challengeModel == ChallengeModel.Boos)
        {
            Debug.Log("this.userWeaponDamage" + userWeaponDamage);
            // Weapon damage times HeadShootMultiple: damage 10 with multiple 2 takes a boss at 50
            // down to 30, and the bar shows 30 / 50 = 0.6.
            boosBloodVolume -= userWeaponDamage * HeadShootMultiple;
            float currentVolume = boosBloodVolume / boosStartBloodVolume;

            uiScript.UpdateBoosBloodVolume(currentVolume, boosBloodVolume);
            enemyScript.stopHandAnimation();

            if (boosBloodVolume <= 0)
            {
                hitHeadDead = true;
                GameObject coin = GetCoin();
                coin.transform.position = enemy.transform.position;
                coin.GetComponent<Rigidbody2D>().AddForce(new Vector2(15, 200));
                StartCoroutine(waitToCoinPanel(coin));

                // Boss head-kill points are chapterLevel × HeadShootMultiple ×
                // KillBoosCoinPointMultiple, for example 3 × 2 × 2 = 12.
                updatePoint(chapterLevel * GameLevelData.Share.HeadShootMultiple * GameLevelData.Share.KillBoosCoinPointMultiple);

                enemyScript.hitState = EnemyScript.BeHitState.Head;
                enemyScript.state = EnemyScript.EnemyState.BeHit;
                unBindPlayerKnifeEvents();
                enemyDead();
            }
            else
            {
                // A surviving boss shakes, then HitBoos makes Update move the boss and the player
                // up one floor.
                enemyScript.BoosBeHitShake(() =>
                {
                    State = GameState.HitBoos;
                });
            }
        }

        if (challengeModel == ChallengeModel.Army)
        {
            Debug.Log("HitEnemyHeadEvent");
            enemyScript.hitState = EnemyScript.BeHitState.Head;
            enemyScript.state = EnemyScript.EnemyState.BeHit;
            unBindPlayerKnifeEvents();
            GameObject coin = GetCoin();
            coin.transform.position = enemy.transform.position;
            coin.GetComponent<Rigidbody2D>().AddForce(new Vector2(15, 200));
            StartCoroutine(waitToCoinPanel(coin));
            updateLevelProgress();
            // Army head kill: chapterLevel × HeadShootMultiple points, such as 4 × 3 = 12, plus a
            // dropped coin worth EnemyCoin.
            updatePoint(chapterLevel * GameLevelData.Share.HeadShootMultiple);
            enemyDead();
        }
    }

    /// <summary>
    /// Handles the knife's head striking the enemy's body: the head-shot streak resets, the boss
    /// loses plain weapon damage, and an army enemy dies without a coin drop.
    /// </summary>
    void playerKnifeHitEnemyBodyEvent()
    {
        headShotComboNum = headShotComboInitalValue;

        HitBodyAnimation.transform.position = HitPosition;
        float localScale = enemy.transform.localScale.x < 0 ? -1 : 1;
        Vector3 BodyScale = HitBodyAnimation.transform.localScale;
        HitBodyAnimation.transform.localScale = new Vector3(Mathf.Abs(BodyScale.x) * localScale, BodyScale.y, BodyScale.z);
        HitBodyAnimation.GetComponent<Animator>().Play("HitBody");

        if (challengeModel == ChallengeModel.Boos)
        {
            boosBloodVolume -= userWeaponDamage;
            float currentVolume = boosBloodVolume / boosStartBloodVolume;

            uiScript.UpdateBoosBloodVolume(currentVolume, boosBloodVolume);

            enemyScript.stopHandAnimation();

            if (boosBloodVolume <= 0)
            {
                GameObject coin = GetCoin();
                coin.transform.position = enemy.transform.position;
                coin.GetComponent<Rigidbody2D>().AddForce(new Vector2(15, 200));
                StartCoroutine(waitToCoinPanel(coin));

                // Boss body-kill points are chapterLevel × KillBoosCoinPointMultiple; hitHeadDead
                // is not set here, so the coin pays the plain BoosCoin.
                updatePoint(chapterLevel * GameLevelData.Share.KillBoosCoinPointMultiple);

                enemyScript.hitState = EnemyScript.BeHitState.Head;
                enemyScript.state = EnemyScript.EnemyState.BeHit;
                enemyDead();
            }
            else
            {
                enemyScript.BoosBeHitShake(() =>
                {
                    State = GameState.HitBoos;
                });
            }
        }

        if (challengeModel == ChallengeModel.Army)
        {
            Debug.Log("HitEnemyBodyEvent");
            enemyScript.hitState = EnemyScript.BeHitState.Body;
            enemyScript.state = EnemyScript.EnemyState.BeHit;
            unBindPlayerKnifeEvents();
            // An army body kill scores chapterLevel points.
            updatePoint(chapterLevel);
            updateLevelProgress();
            enemyDead();
        }
    }

    public bool PlayerIsDead
    {
        get { return playerIsDead; }
    }

    /// <summary>
    /// A loss stores isWin false and point 0, so initUserGameGetPoint in the next scene leaves the
    /// score at zero.
    /// </summary>
    void updateUserDataGameLose()
    {
        UserDataManager.Share.GamePlay.isWin = false;
        UserDataManager.Share.GamePlay.point = 0;
    }

    /// <summary>
    /// A win stores this run's score for the next scene to continue from, and moves on one chapter.
    /// </summary>
    void updateUserDataGameWin()
    {
        UserDataManager.Share.GamePlay.isWin = true;
        UserDataManager.Share.GamePlay.point = point;
        UserDataManager.Share.GamePlay.AchieveLevel++;
    }

    /// <summary>
    /// Credits coins when a dropped coin reaches the panel. The amount depends on the mode when the
    /// coin dropped, so the last army kill, which brings the boss in, still pays the enemy coin.
    /// </summary>
    void getCoin(ChallengeModel model)
    {
        switch (model)
        {
            case ChallengeModel.Army:
                UserDataManager.Share.GamePlay.Coin += GameLevelData.Share.EnemyCoin;
                UserDataManager.Share.GamePlay.GetCoinCount += GameLevelData.Share.EnemyCoin;
                break;
            case ChallengeModel.Boos:
                if (hitHeadDead)
                {
                    UserDataManager.Share.GamePlay.Coin += GameLevelData.Share.BoosCoin * GameLevelData.Share.KillBoosCoinPointMultiple;
                    UserDataManager.Share.GamePlay.GetCoinCount += GameLevelData.Share.BoosCoin * GameLevelData.Share.KillBoosCoinPointMultiple;
                }
                else
                {
                    UserDataManager.Share.GamePlay.Coin += GameLevelData.Share.BoosCoin;
                    UserDataManager.Share.GamePlay.GetCoinCount += GameLevelData.Share.BoosCoin;
                }
                break;
        }
        RefreshUI();
    }

    /// <summary>
    /// currentFloor / armyCount as a float: floor 3 of 10 shows 0.3, and floor armyCount shows 1.
    /// An armyCount of 0 gives Infinity, or NaN on floor 0, by float rules.
    /// </summary>
    void updateLevelProgress()
    {
        float currentProgress = (float)currentFloor / armyCount;
        uiScript.updateLevelProgressAnimation(currentProgress);
    }

    void updateUiHeadShotCombo(int num)
    {
        uiScript.updateHeadShotAnimation(num);
    }

    /// <summary>
    /// Adds to the run score, raises BestScore when beaten, refreshes the labels, then animates the
    /// amount just gained.
    /// </summary>
    void updatePoint(int getPoint)
    {
        point += getPoint;
        savePointToData();
        RefreshUI();
        updateUiPointText(getPoint);
    }

    void updateUiPointText(int getpoint)
    {
        uiScript.updatePoint(point);
        uiScript.updatePointAnimation(getpoint);
    }

    /// <summary>
    /// AchieveLevel is what the UI receives as its max score.
    /// </summary>
    void RefreshUI()
    {
        int coin = UserDataManager.Share.GamePlay.Coin;
        int maxScore = UserDataManager.Share.GamePlay.AchieveLevel;
        int bestScore = UserDataManager.Share.GamePlay.BestScore;
        uiScript.refreshDataToUI(coin, maxScore, bestScore);
    }

    /// <summary>
    /// Like RestartUIGetCoin, but requests the Gold35 ad; showADGetCoin pays the same amount.
    /// </summary>
    public void Get35Coin()
    {
        adType = AdType.Gold35;
        Debug.Log("ThirdPartSdkScript.IsRewardReady " + ThirdPartSdkScript.IsRewardReady);
        if (ThirdPartSdkScript.IsRewardReady)
        {
            ThirdPartSdkScript.ShowGold35Ad();
        }
    }

    void initUserGameGetPoint()
    {
        if (UserDataManager.Share.GamePlay.isWin)
        {
            point = UserDataManager.Share.GamePlay.point;
        }
    }

    /// <summary>
    /// Replaces the damage used for boss hits from now on; army enemies ignore it and die on any
    /// hit with the knife's head.
    /// </summary>
    public void UpdateKnifeDamage(int damage)
    {
        userWeaponDamage = damage;
    }

    void GetDataFormFile()
    {
        UserDataManager.Share.loadFile(UserDataManager.FileName.UserData);
        UserDataManager.Share.loadFile(UserDataManager.FileName.WeaponData);
    }

    /// <summary>
    /// BestScore only rises, and it is compared with the run total, not the points just gained.
    /// </summary>
    void savePointToData()
    {
        if (UserDataManager.Share.GamePlay.BestScore < point)
        {
            UserDataManager.Share.GamePlay.BestScore = point;
        }
    }

    /// <summary>
    /// Loads both save files, then sets CurrentChapterLevel from AchieveLevel before reading the
    /// chapter's CurrentLevel values. A saved KnifeDamage of 0 falls back to KnifeMinDamage.
    /// </summary>
    void GetGameData()
    {
        GetDataFormFile();
        chapterLevel = UserDataManager.Share.GamePlay.AchieveLevel;
        GameLevelData.Share.CurrentChapterLevel = chapterLevel;
        armyCount = GameLevelData.Share.CurrentLevelArmyCount;
        levelFloorsCount = GameLevelData.Share.CurrentLevelFloorsCount;
        playerCanMoveLevelFloorsCount = GameLevelData.Share.PlayerMoveFloorsCount;
        boosBloodVolume = GameLevelData.Share.CurrentLevelBoosBloodVolume;
        boosStartBloodVolume = GameLevelData.Share.CurrentLevelBoosBloodVolume;
        currentLevelColor = GameLevelData.Share.GetLevelColor();
        userWeaponDamage = UserDataManager.Share.GamePlay.KnifeDamage == 0 ? GameLevelData.Share.KnifeMinDamage : UserDataManager.Share.GamePlay.KnifeDamage;
        HeadShootMultiple = GameLevelData.Share.HeadShootMultiple;
        Debug.Log("this.boosBloodVolume" + boosBloodVolume);
    }

    /// <summary>
    /// Scrolls the floors up by the next floor's step count and recolours them. In boss mode it
    /// scrolls only while the boss has more than 3 blood: at 2 the view holds still, at 4 it
    /// scrolls. In army mode it always scrolls.
    /// </summary>
    void viewMoveUp()
    {
        int nextLevelFootStepNums = canvasBoardScript.GetNextLevelFootStepNums(currentFloor);
        int showBoosBloodVolume = 3;
        if (boosBloodVolume > showBoosBloodVolume || challengeModel == ChallengeModel.Army)
        {
            canvasBoardScript.MoveFloorsHeight(nextLevelFootStepNums, () => { });
            canvasBoardScript.UpdateFloorsBackGroundColor(currentLevelColor);
        }
    }

    void TurnOnNextFloorCol()
    {
        canvasBoardScript.TurnOnNextFloor(currentFloor);
    }

    /// <summary>
    /// Starts one climb. A beaten boss sends the player out through the door and counts a boss
    /// kill. Otherwise the knife and the enemy are set up first. On the first boss floor the player
    /// waits for the boss's entrance walk; after that the boss and the player climb together. In
    /// army mode a new enemy walks in while the player climbs.
    /// </summary>
    void moveNextFloor()
    {
        if (challengeModel == ChallengeModel.Boos)
        {
            if (boosBloodVolume <= 0)
            {
                showOutDoor();
                TurnOnNextFloorCol();
                gameWinPlayerMoveOutScreen();
                UserDataManager.Share.GamePlay.KillBoosCount++;
                return;
            }
            turnOnNextFloor();

            if (boosAppearance)
            {
                boosAppearance = false;
                boosAppearanceMove(() =>
                {
                    playerMoveToNextFloor();
                    uiScript.ShowBoosBloodVolumeUI();
                    resetEnemyParticle();
                });
            }
            else
            {
                boosMoveNextFloor();
                playerMoveToNextFloor();
            }
        }

        if (challengeModel == ChallengeModel.Army)
        {
            turnOnNextFloor();
            enemyMove();
            playerMoveToNextFloor();
        }
    }

    /// <summary>
    /// Reloads the player's knife, binds its events, records its Gravity in defaultForceY and
    /// switches on the next floor. A new enemy is made for each army floor and for floor armyCount,
    /// the first boss floor. The enemy knife is bound only for those enemies, since later boss
    /// floors keep the same boss.
    /// </summary>
    void turnOnNextFloor()
    {
        playerScript.ReloadKnifeObject();
        defaultForceY = playerScript.Knife.GetComponent<KnifeScript>().Gravity;
        bindPlayerKnifeEvents();
        TurnOnNextFloorCol();

        if (challengeModel == ChallengeModel.Army || currentFloor == armyCount)
        {
            initEnemy();
        }

        if (boosAppearance || challengeModel == ChallengeModel.Army)
        {
            bindEnemyKnifeEvents();
        }
    }

    public void SetEnemyIsAttack()
    {
        enemyIsAttack = true;
    }

    /// <summary>
    /// Swaps in the prefab for the current skin. The old object is destroyed; the new one is sized
    /// to its sprite if it has an Image, then placed and mirrored as in Start. Its knife events are
    /// bound by turnOnNextFloor on the next climb.
    /// </summary>
    public void UpdatePlayer()
    {
        playerScript = null;
        Destroy(player.gameObject);
        string playerLoadPath = GameNumericalValue.PlayerPrefabResLoadPath + UserDataManager.Share.GamePlay.PlayerSkinPrefabIndex;
        GameObject playerGo = (GameObject)Resources.Load(playerLoadPath, typeof(GameObject));
        player = Instantiate(playerGo);
        if (player.GetComponent<Image>())
        {
            player.GetComponent<Image>().SetNativeSize();
        }
        player.transform.SetParent(canvasBoardScript.transform, false);
        player.transform.localScale = new Vector3(-player.transform.localScale.x, player.transform.localScale.y, player.transform.localScale.z);
        player.GetComponent<RectTransform>().anchoredPosition = new Vector2(CanvasBoard.designWidth / 2f, CanvasBoard.FullFloorStartY);
        playerScript = player.GetComponent<PlayerScript>();
    }

    public void UpdatePlayerKnifeSkin()
    {
        playerScript.SetSkin();
    }

    /// <summary>
    /// Counts distinct days with a login, using the date as an eight-digit year-month-day string; a
    /// null saved date starts the count at 1. A later day adds one however many days were skipped,
    /// and a saved date later than today changes nothing.
    /// </summary>
    void LoginDayCheck()
    {
        string nowDate = DateTime.Now.ToString("yyyy-MM-dd").Replace("-", String.Empty);
        string lastLoginDate = UserDataManager.Share.GamePlay.LastLoginDate;
        if (lastLoginDate == null)
        {
            UserDataManager.Share.GamePlay.LoginDayCount = 1;
            UserDataManager.Share.GamePlay.LastLoginDate = nowDate;
        }
        else
        {
            if (lastLoginDate == nowDate)
            {
                return;
            }
            int nowDateYear = int.Parse(nowDate.Remove(4));
            int nowDateMonth = int.Parse(nowDate.Remove(0, 4).Remove(2));
            int nowDateDate = int.Parse(nowDate.Remove(0, 6));

            int lastLoginDateYear = int.Parse(lastLoginDate.Remove(4));
            int lastLoginDateMonth = int.Parse(lastLoginDate.Remove(0, 4).Remove(2));
            int lastLoginDateDate = int.Parse(lastLoginDate.Remove(0, 6));

            // year × 10000 + month × 100 + day orders dates like the calendar, so a plain integer
            // comparison works.
            if (lastLoginDateYear * 10000 + lastLoginDateMonth * 100 + lastLoginDateDate < nowDateYear * 10000 + nowDateMonth * 100 + nowDateDate)
            {
                UserDataManager.Share.GamePlay.LoginDayCount++;
                UserDataManager.Share.GamePlay.LastLoginDate = nowDate;
            }
        }
    }

    /// <summary>
    /// A pool of three coins for the drop animations; GetCoin makes another only while all three
    /// are in use.
    /// </summary>
    void createkillgetcoinpool()
    {
        killgetcoins = new GameObject[3];
        for (int i = 0; i < killgetcoins.Length; i++)
        {
            killgetcoins[i] = Instantiate(KillGetCoin, transform, false);
            killgetcoins[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the first inactive coin. Only when all three are active is a new coin made, outside
    /// the pool.
    /// </summary>
    GameObject GetCoin()
    {
        GameObject killgetcoin = null;
        foreach (var coin in killgetcoins)
        {
            if (!coin.gameObject.active)
            {
                killgetcoin = coin;
                break;
            }
        }
        if (killgetcoin == null)
        {
            // This extra coin is hidden after its flight like the pooled ones, but it is not in
            // killgetcoins, so later calls never return it.
            killgetcoin = Instantiate(KillGetCoin, transform, false);
        }
        killgetcoin.gameObject.SetActive(true);
        return killgetcoin;
    }

    /// <summary>
    /// Lets the coin fly on its physics force for 1.2 s before it is tweened to the gold panel.
    /// </summary>
    IEnumerator waitToCoinPanel(GameObject coin)
    {
        ChallengeModel model = challengeModel;
        yield return new WaitForSeconds(1.2f);
        CoinToPanel(coin, model);
    }

    /// <summary>
    /// Moves the coin to the gold panel's world position in 0.5 s; the coin is hidden and the coins
    /// credited only when the tween completes.
    /// </summary>
    void CoinToPanel(GameObject coin, ChallengeModel model)
    {
        coin.transform.DOMove(GoldPanelCoin.transform.position, 0.5f).OnComplete(() =>
        {
            coin.gameObject.SetActive(false);
            getCoin(model);
        });
    }

    /// <summary>
    /// Destroys the given knife one second later.
    /// </summary>
    public void waitToDestoryPlayerKnife(GameObject knife)
    {
        StartCoroutine(waitTimeToDestory(knife));
    }

    IEnumerator waitTimeToDestory(GameObject knife)
    {
        yield return new WaitForSeconds(1);
        Destroy(knife);
    }

    public Vector3 GetCurrentPlayerPos()
    {
        return player.transform.localPosition;
    }

    /// <summary>
    /// Unity's != also treats a destroyed player as null here.
    /// </summary>
    public Transform GetCurrentPlayerWorldTransform()
    {
        return player != null ? player.transform.GetChild(0).transform : null;
    }

    /// <summary>
    /// Returns the world position of the player's first grandchild.
    /// </summary>
    public Vector3 GetCurrentPlayerAnchoredPosition()
    {
        return player.transform.GetChild(0).GetChild(0).position;
    }

    public void GameStart()
    {
        State = GameState.GameStart;
    }

    /// <summary>
    /// The win path ends here; OnDestroy then saves both files as the scene unloads.
    /// </summary>
    public void GameReStart()
    {
        SceneManager.LoadSceneAsync("Main");
    }

    /// <summary>
    /// Runs when the scene unloads, including after GameReStart: it posts to the leaderboard and
    /// writes both save files.
    /// </summary>
    void OnDestroy()
    {
        ThirdPartSdkScript.Instance.PostToLeaderboard();
        UserDataManager.Share.WirteToFile(UserDataManager.FileName.UserData);
        UserDataManager.Share.WirteToFile(UserDataManager.FileName.WeaponData);
    }

    /// <summary>
    /// Fades the flash image to 0.25 alpha over 0.1 s with a flash ease and back to 0 over another
    /// 0.1 s. It also shakes the board for 0.1 s and vibrates only when the haptic switch is on.
    /// </summary>
    public void ScreenFlash()
    {
        Color color = FlashImage.GetComponent<Image>().color;
        FlashImage.DOFade(0.25f, 0.1f).SetEase(Ease.Flash, 1f).OnComplete(() =>
        {
            FlashImage.DOFade(0f, 0.1f);
        });

        BoardShake(0.1f, 20, 20);
        if (UserDataManager.Share.GamePlay.HapticSwitchState == GamePlayData.switchState.ON)
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// Shakes the board in all directions (randomness 360), without snapping, and fades the shake
    /// out.
    /// </summary>
    public void BoardShake(float time, float stength, int vibrato)
    {
        canvasBoardScript.transform.DOShakePosition(time, stength, vibrato, 360, false, true);
    }

    /// <summary>
    /// Set by the four switches below, each of which also stores its state in the save data.
    /// </summary>
    public bool IsSoundOn;
    public bool IsHapTicOn;

    public void SoundOn()
    {
        IsSoundOn = true;
        UserDataManager.Share.GamePlay.SoundsSwitchState = GamePlayData.switchState.ON;
    }

    public void SoundOff()
    {
        IsSoundOn = false;
        UserDataManager.Share.GamePlay.SoundsSwitchState = GamePlayData.switchState.OFF;
    }

    public void HapTicOn()
    {
        IsHapTicOn = true;
        UserDataManager.Share.GamePlay.HapticSwitchState = GamePlayData.switchState.ON;
    }

    public void HapTicOff()
    {
        IsHapTicOn = false;
        UserDataManager.Share.GamePlay.HapticSwitchState = GamePlayData.switchState.OFF;
    }

    private static SceneControl instance;

    /// <summary>
    /// Finds the scene's SceneControl on first use and caches it. Unity's bool check treats a
    /// destroyed instance as missing, so the new instance in a reloaded scene is found again. Logs
    /// a message and returns null when none exists.
    /// </summary>
    public static SceneControl GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType(typeof(SceneControl)) as SceneControl;
            if (!instance)
                Debug.Log("场景需要一个可以被使用的对象");
        }
        return instance;
    }

    float defaultForceY;

    GameObject[] killgetcoins;

    /// <summary>
    /// GameWaitStart holds until GameStart is called. After that, Update cycles between
    /// MoveToNextFloor and Playing, going through HitBoos or EnemyDead after hits and stopping at
    /// PlayerDead.
    /// </summary>
    public enum GameState
    {
        GameWaitStart,
        GameStart,
        Playing,
        MoveToNextFloor,
        HitBoos,
        PlayerDead,
        EnemyDead
    }

    public enum ChallengeModel
    {
        Army,
        Boos
    }
}
