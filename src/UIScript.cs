/*
 * Drives the game's screen-level UI through DOTween animations: a looping fade on the start
 * button, the switch from the main menu into play, the end-of-round restart panel, score and
 * headshot pop-ups, level progress, and the boss intro and health bar. Values come in through
 * public methods such as refreshDataToUI, updatePoint and UpdateBoosBloodVolume, and button
 * handlers pass player taps on to SceneControl. Awake caches SceneControl and splits the pointer
 * object's children into start, end and middle spots. Start then reads the camera size and begins
 * the start-button pulse. The startBtnIsTap flag is shared by the pulse and the start handler:
 * once it is set, the pulse stops and later taps are ignored.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class UIScript : MonoBehaviour
{
    [Header("主界面UI")]
    public GameObject MainUI;
    public Button TapToStartButton;
    public Text MainViewBestText;

    public Image Mask;
    public Text CoinText;
    public Text LevelText;
    public Slider LevelProgress;

    public Image pointPanel;
    public Text PointText;
    public Text PointAnimateText;
    public Text HeadShotAnimateText;
    public Text WindText;
    public Text BoosBloodText;

    [Header("结束UI")]
    public GameObject RestartUI;
    public Button ReStartButton;
    public Text RestartBestScoreText;
    public Text RestartLevelText;
    public GameObject ADButton;

    public GameObject PointerPrefab;
    public GameObject ReliveUI;
    public GameObject DalnobexAD;
    /// <summary>
    /// Filled by initPointer with every child of PointerPrefab except the first and last, in child
    /// order.
    /// </summary>
    private GameObject[] PointerSpots;
    private GameObject startPointer, endPointer;
    private SceneControl SceneControl;

    public float screenWidth;
    public float screenHeight;

    /// <summary>
    /// Left at the default 0, so alphaZero and alphaOne are the fixed ends of the start-button
    /// pulse.
    /// </summary>
    private float alphaZero;
    private float alphaOne = 1f;
    private float startBrnFadeTime = 0.8f;
    private bool startBtnIsTap;

    private Vector2 startPointPos;
    private Vector2 endPointPos;

    /// <summary>
    /// Number of equal steps between the start and end pointer; spot i is placed (i + 1) steps from
    /// the start.
    /// </summary>
    protected int pointerSpotSubSectionNums = 9;
    /// <summary>
    /// Replaced in GetHalfScreenSize by CanvasBoard.designWidth / pointerSpotSubSectionNums, so 75
    /// holds only until Start runs.
    /// </summary>
    protected float spotMaxStretchPixelIntervel = 75;// 设计图的speedup max amount

    /*  十分号 tensile pointer spot
     *  主要分为 startpoint      spot  spot  spot  spot   endpoint
     *          pointerspot[0]  0     1     2     3      4         => totallength maxLength => sevenSpot.transform.localScale.x = 2
     */

    private float middleSpotPointTotalLength = 128f; // 设计图下， 所用 pointerspot.transform.localScale = Vector3.one时 spot中点的总长度


    [Header("游戏中界面UI")]
    public GameObject GameUI;


    [Header("BOOS能力种类UI")]
    public GameObject BoosMode;
    public Image BoosModeIcon;
    public Image BoosModeBackGround;
    public Image BoosIcon;
    public Text BoosName;

    private string levelChar = "LEVEL ";
    private string restartLevelChar = "LEVEL:";
    private string bestChar = "BEST ";

    private float showRestartUIDuration = 0.2f;

    private string addPointChar = "+";
    private float pointAnimateStartPosY = -140f;
    private float pointAnimateEndPosY = -103f;

    private int headShotTextFontSizeStart = 38;
    private int headShotTextFontSizeEnd = 50;
    private float headAnimationDuration = 1.5f;


    private Vector3 boosModeIconStartPos = new Vector3(0, -287, 0);
    /// <summary>
    /// Only the y value is used, as the anchored Y that BoosMode moves up to after the boss intro.
    /// </summary>
    private Vector3 boosModeIconEndPos = new Vector3(0, -43, 0);
    private float boosModeIconScaleValue = 1.2f;
    private float boosModeIconBackGroundScaleValue = 2.5f;


    [Header("BOOS血量UI")]
    public Slider BoosBloodVolumeSlider;
    public Image BoosBloodVolumeSliderHeartIcon;
    public Image BoosBloodVolumeSliderBackGround;
    private float sliderScaleAnimationDuration = 0.5f;
    private float sliderScaleValue = 1f;
    private float sliderFadeValue = 1f;
    /// <summary>
    /// The fill target used when the boss bar appears; UpdateBoosBloodVolume later tweens the value
    /// from there.
    /// </summary>
    private int BoosBloodVolumeSliderEndValue = 1;
    private float BoosBloodVolumeSliderValueAnimationDuration = 1f;

    /// <summary>
    /// Cached by GetInstance after the first successful scene search.
    /// </summary>
    private static UIScript instance;

    /// <summary>
    /// initPointer must run here so the pointer fields are set before any layout. PointerPrefab
    /// needs at least two children; with fewer, the spot array length would be negative and the
    /// array allocation throws.
    /// </summary>
    private void Awake()
    {
        SceneControl = SceneControl.GetInstance();
        initPointer();
        DOTween.Init();
    }
    // Start is called before the first frame update

    private void Start()
    {
        // Must run before the pulse begins, because it also resets spotMaxStretchPixelIntervel.
        GetHalfScreenSize();
        startButtonTextFadeOut();
    }

    // Update is called once per frame
    private void Update()
    {
        if (SceneControl.State != SceneControl.GameState.Playing)
        {
            return;
        }
    }

    /// <summary>
    /// Stores the main camera's full pixel width and height and derives the spot interval from the
    /// design width. For example, a designWidth of 720 divided by 9 steps gives 80.
    /// </summary>
    private void GetHalfScreenSize()
    {

        screenWidth = Camera.main.pixelWidth;
        screenHeight = Camera.main.pixelHeight;
        spotMaxStretchPixelIntervel = CanvasBoard.designWidth / pointerSpotSubSectionNums;

    }

    /// <summary>
    /// Looks up the editor-only GameView type by reflection and invokes its non-public static
    /// GetSizeOfMainGameView, then unboxes the result to Vector2. The lookup only finds the type
    /// where the UnityEditor assembly is loaded.
    /// </summary>
    public static Vector2 GetMainGameViewSize()
    {
        System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
        System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        System.Object Res = GetSizeOfMainGameView.Invoke(null, null);
        return (Vector2)Res;
    }

    /// <summary>
    /// Fades the start button's alpha from 0 to 1 over 0.8 s. On completion it calls
    /// startButtonTextFadeOut, and the two methods ping-pong until startBtnIsTap is set. The flag
    /// is only checked on entry, so the tween already running finishes first.
    /// </summary>
    private void startButtonTextFadeOn()
    {

        if (startBtnIsTap)
        {
            return;
        }

        Image tapButtonIamge = TapToStartButton.GetComponent<Image>();

        // The getter returns the constant alphaZero rather than the current colour, so every leg
        // starts from a fixed endpoint.
        DOTween.To(() => alphaZero, (x) => tapButtonIamge.color = new Color(tapButtonIamge.color.r, tapButtonIamge.color.g, tapButtonIamge.color.b, x),
           alphaOne, startBrnFadeTime).OnComplete(() =>
           {
               startButtonTextFadeOut();

           });
    }

    /// <summary>
    /// The fade-out leg (1 to 0 over 0.8 s). On completion it hands back to startButtonTextFadeOn.
    /// </summary>
    private void startButtonTextFadeOut()
    {

        if (startBtnIsTap)
        {
            return;
        }

        Image tapButtonIamge = TapToStartButton.GetComponent<Image>();

        DOTween.To(() => alphaOne, (x) => tapButtonIamge.color = new Color(tapButtonIamge.color.r, tapButtonIamge.color.g, tapButtonIamge.color.b, x),
            alphaZero, startBrnFadeTime).OnComplete(() =>
            {
                startButtonTextFadeOn();                
            });
    }

    /// <summary>
    /// The flag is set first, which ends the pulse and makes repeated taps do nothing. MainUI fades
    /// out over 0.2 s, borrowing showRestartUIDuration. GameStart is called right away instead of
    /// waiting for the fade.
    /// </summary>
    public void StartButtonTapEvent()
    {

        if (!startBtnIsTap)
        {
            startBtnIsTap = true;
            CanvasGroup mainUICanvasGroup = MainUI.GetComponent<CanvasGroup>();
            DOTween.To(() => mainUICanvasGroup.alpha, (x) => mainUICanvasGroup.alpha = x, 0, showRestartUIDuration).OnComplete(() =>
            {
                MainUI.gameObject.SetActive(false);
                // Alpha is restored after deactivation so the menu shows fully opaque the next
                // time it is activated.
                mainUICanvasGroup.alpha = 1;
                ThirdPartSdkScript.ShowBannerAdAtBottom();
            });

            showPointText();

            SceneControl.GameStart();
            StopIconAD();
        }
    }

    /// <summary>
    /// Lays the spots evenly along the drag vector and shrinks them for short drags. A length of 64
    /// gives a scale of 64 / 128 = 0.5, and anything of 128 or more keeps scale 1. With 9 steps and
    /// a drag of (90, 0), each step is 10, so spot 0 sits at +10, spot 1 at +20, and so on.
    /// </summary>
    private void updatePointerSpotPos()
    {
        float totalI = (endPointPos - startPointPos).magnitude;
        float spotI = totalI / pointerSpotSubSectionNums;
        float spotScaleIV = (totalI < middleSpotPointTotalLength) ? totalI / middleSpotPointTotalLength : 1;

        // The start pointer must be moved before the next line reads its anchoredPosition. The end
        // pointer is then offset from the start by the raw drag vector.
        startPointer.transform.position = SceneControl.GetInstance().GetCurrentPlayerAnchoredPosition();
        endPointer.GetComponent<RectTransform>().anchoredPosition = startPointer.GetComponent<RectTransform>().anchoredPosition + (endPointPos - startPointPos);
        float wFi = endPointPos.x - startPointPos.x;
        float hFi = endPointPos.y - startPointPos.y;
        float wi = wFi / pointerSpotSubSectionNums;
        float hi = hFi / pointerSpotSubSectionNums;

        for (int i = 0; i < PointerSpots.Length; i++)
        {
            float px = startPointer.GetComponent<RectTransform>().anchoredPosition.x + wi * (i + 1);
            float py = startPointer.GetComponent<RectTransform>().anchoredPosition.y + hi * (i + 1);
            PointerSpots[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(px, py);

            PointerSpots[i].transform.localScale = new Vector3(spotScaleIV, spotScaleIV, 1);
        }
    }

    /// <summary>
    /// Treats child 0 as the start pointer and the last child as the end pointer. Everything in
    /// between becomes a spot, in order.
    /// </summary>
    private void initPointer()
    {
        int childNums = PointerPrefab.transform.childCount;
        startPointer = PointerPrefab.transform.GetChild(0).gameObject;
        endPointer = PointerPrefab.transform.GetChild(childNums - 1).gameObject;

        PointerSpots = new GameObject[childNums - 2];

        for (int i = 1; i < childNums - 1; i++)
        {
            PointerSpots[i - 1] = PointerPrefab.transform.GetChild(i).gameObject;
        }

    }

    private void showPointer()
    {
        PointerPrefab.SetActive(true);
    }


    private void hidePointer()
    {
        PointerPrefab.SetActive(false);
    }

    /// <summary>
    /// The restart panel gets bare numbers, while the main view's labels get the "LEVEL " and "BEST
    /// " prefixes.
    /// </summary>
    public void refreshDataToUI(int coin, int level, int bestScore)
    {
        CoinText.text = coin.ToString();
        LevelText.text = levelChar + level.ToString();

        RestartLevelText.text = level.ToString();

        MainViewBestText.text = bestChar + bestScore.ToString();
        RestartBestScoreText.text = bestScore.ToString();

    }

    public void RefreshCoinUI()
    {
        // Reads the coin count straight from UserDataManager rather than taking it as a parameter.
        CoinText.text = UserDataManager.Share.GamePlay.Coin.ToString();
    }

    /// <summary>
    /// Puts the restart panel one design height below its rest position, activates it and slides it
    /// to anchored Y 0 over 0.2 s. The pointer, game UI and progress bar are hidden, the mask is
    /// shown and the ad button starts pulsing.
    /// </summary>
    public void showRestartUI()
    {
        ShowIconAD();
        RestartUI.gameObject.transform.localPosition = new Vector3(RestartUI.gameObject.transform.localPosition.x, -(CanvasBoard.designHeight), RestartUI.gameObject.transform.localPosition.z);
        RestartUI.gameObject.SetActive(true);
        RestartUI.gameObject.GetComponent<RectTransform>().DOAnchorPosY(0, showRestartUIDuration).SetEase(Ease.InOutSine);

        hidePointer();

        hideGameUI();
        hideLevelProgress();

        showMask();
        ADButtonAnimation();
    }

    private void ADButtonAnimation()
    {
        // Loops -1 means the scale keeps bouncing between 1.1 and back every 0.5 s until the tween
        // is killed.
        ADButton.transform.GetChild(0).DOScale(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Fades the CanvasGroup on MainUI's parent to 0 over 0.5 s and deactivates RestartUI when the
    /// fade ends. GameReStart runs immediately, before the fade finishes.
    /// </summary>
    public void ReStartButtonEvent()
    {
        Sequence mySequence = DOTween.Sequence();

        CanvasGroup mainUICanvasGroup = MainUI.transform.parent.GetComponent<CanvasGroup>();
        DOTween.To(() => mainUICanvasGroup.alpha, (x) => mainUICanvasGroup.alpha = x, 0, 0.5f).OnComplete(() =>
        {
            RestartUI.gameObject.SetActive(false);
        });

        SceneControl.GameReStart();
    }


    /// <summary>
    /// Kills tweens whose target is ADButton's own transform, then asks SceneControl to grant the
    /// restart-screen coins.
    /// </summary>
    public void GetCoinButtonEvent()
    {
        ADButton.transform.DOKill();
        SceneControl.RestartUIGetCoin();
    }

    public void HideRestartAdButton()
    {
        ADButton.gameObject.SetActive(false);
    }


    public void showReliveUI()
    {
        // The panel slides from wherever it currently sits to anchored Y 0 over 0.4 s.
        ReliveUI.gameObject.SetActive(true);
        ReliveUI.gameObject.GetComponent<RectTransform>().DOAnchorPosY(0, 0.4f).SetEase(Ease.OutSine);
    }

    private void showMask()
    {
        Mask.gameObject.SetActive(true);
        // Fades the mask up to 0.9 alpha over 0.1 s.
        Mask.DOFade(0.9f, 0.1f);
    }



    private void hideMask()
    {
        // A zero-duration fade sets alpha to 0, so the next showMask fades up from fully
        // transparent.
        Mask.DOFade(0, 0);
        Mask.gameObject.SetActive(false);
    }

    /// <summary>
    /// A score of 0 is shown as 1. Scores of 1000 or more are shown in thousands with one decimal,
    /// so 1520 becomes "1.5k". Smaller values use the default float format, so 37 shows as "37".
    /// The decimal separator follows the current culture.
    /// </summary>
    public void updatePoint(float point)
    {
        if (point == 0)
        {
            point = 1f;
        }

        string pointStr = string.Empty;

        if (point >= 1000)
        {
            pointStr = (point / 1000f).ToString("F1") + "k";
        }
        else
        {
            pointStr = point.ToString();
        }

        PointText.text = pointStr;
    }

    /// <summary>
    /// Each call restores full alpha and snaps the label to Y -140 with a zero-duration tween. It
    /// then rises to -103 while fading out, both over 1 s.
    /// </summary>
    public void updatePointAnimation(int point)
    {
        PointAnimateText.text = addPointChar + point.ToString();
        PointAnimateText.color = new Color(PointAnimateText.color.r, PointAnimateText.color.g, PointAnimateText.color.b, 1f);
        PointAnimateText.GetComponent<RectTransform>().DOAnchorPosY(pointAnimateStartPosY, 0f);
        PointAnimateText.GetComponent<RectTransform>().DOAnchorPosY(pointAnimateEndPosY, 1f);
        PointAnimateText.DOFade(0f, 1f);
    }

    private void showPointText()
    {
        // Fades the score panel's CanvasGroup in over 0.5 s; hidePointText is the same fade in
        // reverse.
        CanvasGroup pointPanelCanvsGroup = pointPanel.GetComponent<CanvasGroup>();
        DOTween.To(() => pointPanelCanvsGroup.alpha, (x) => pointPanelCanvsGroup.alpha = x, 1f, 0.5f);
    }

    private void hidePointText()
    {
        CanvasGroup pointPanelCanvsGroup = pointPanel.GetComponent<CanvasGroup>();
        DOTween.To(() => pointPanelCanvsGroup.alpha, (x) => pointPanelCanvsGroup.alpha = x, 0f, 0.5f);
    }

    private void hideGameUI()
    {
        GameUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// The text changes only when num is above 1; otherwise the previous text is reused. The font
    /// size grows as an int from 38 to 50 over 1.5 s, but alpha reaches 0 after 1 s. On completion
    /// the scale is reset to 1.
    /// </summary>
    public void updateHeadShotAnimation(int num)
    {
        if (num > 1)
        {
            HeadShotAnimateText.text = "HEADSHOT X" + num.ToString();
        }

        HeadShotAnimateText.color = new Color(HeadShotAnimateText.color.r, HeadShotAnimateText.color.g, HeadShotAnimateText.color.b, 1f);
        HeadShotAnimateText.fontSize = headShotTextFontSizeStart;
        DOTween.To(() => HeadShotAnimateText.fontSize, (x) => HeadShotAnimateText.fontSize = x, headShotTextFontSizeEnd, headAnimationDuration).OnComplete(() =>
                    {
                        HeadShotAnimateText.GetComponent<RectTransform>().DOScale(1, 0f);
                    });
        HeadShotAnimateText.DOFade(0, 1f);
    }

    private void showProgressLevelSlider()
    {
        LevelProgress.gameObject.SetActive(true);
    }

    public void updateLevelProgressAnimation(float progress)
    {
        // Tweens the slider to an absolute progress value over 0.7 s.
        DOTween.To(() => LevelProgress.value, (x) => LevelProgress.value = x, progress, 0.7f).OnComplete(() =>
        {

        });
    }


    public void hideLevelProgress()
    {
        LevelProgress.gameObject.SetActive(false);
    }

    /// <summary>
    /// Tweens the bar to the absolute value takeOffVolume over 1 s. The label counts from its
    /// current number to currentBlood over 1 s and shows "0" for negative values. BoosBloodText
    /// must hold integer text, or int.Parse throws. When currentBlood is 0 or less, the label then
    /// fades to transparent white over 0.5 s.
    /// </summary>
    public void UpdateBoosBloodVolume(float takeOffVolume, float currentBlood)
    {
        DOTween.To(() => BoosBloodVolumeSlider.value, (x) => BoosBloodVolumeSlider.value = x, takeOffVolume, BoosBloodVolumeSliderValueAnimationDuration);
        int blood = int.Parse(BoosBloodText.text.ToString());

        DOTween.To(() => blood, (x) => BoosBloodText.text = x >= 0 ? x.ToString("F0") : "0", currentBlood, 1f).OnComplete(() =>
                {
                    if (currentBlood <= 0)
                    {
                        DOTween.To(() => BoosBloodText.color.a, (x) => BoosBloodText.color = new Color(1, 1, 1, x), 0, 0.5f);
                    }
                });
    }

    /// <summary>
    /// Grows the icon and background from 0 to 1.2 and 2.5 over 0.5 s. The callback fires when the
    /// icon's scale ends. When the background finishes, BoosMode moves up to Y -43, the icon
    /// shrinks back to 1 and the background fades out, each over 0.3 s.
    /// </summary>
    public void BoosModeUiAppearanceAnimation(TweenCallback ShowEndCallback)
    {
        float boosAppearanceDuration = 0.5f;
        float scaleBackDuration = 0.3f;

        BoosModeIcon.transform.localScale = Vector3.zero;
        BoosModeBackGround.transform.localScale = Vector3.zero;

        // The sprite path is BoosIconResLoadPath followed by the BoosIndex of the entry for the
        // current ChapterLevel. The boss name comes from that same entry.
        BoosIcon.sprite = (Sprite)Resources.Load(GameNumericalValue.BoosIconResLoadPath + GameLevelData.Share.gameLevelEnemyDataItems[SceneControl.GetInstance().ChapterLevel].BoosIndex, typeof(Sprite));
        BoosName.text = ("Boss " + GameLevelData.Share.gameLevelEnemyDataItems[SceneControl.GetInstance().ChapterLevel].BoosName);

        BoosModeIcon.GetComponent<RectTransform>().DOScale(boosModeIconScaleValue, boosAppearanceDuration).SetEase(Ease.InOutSine).OnComplete(ShowEndCallback);
        BoosModeBackGround.GetComponent<RectTransform>().DOScale(boosModeIconBackGroundScaleValue, boosAppearanceDuration).OnComplete(() =>
        {
            //word position move up animation 
            BoosMode.GetComponent<RectTransform>().DOAnchorPosY(boosModeIconEndPos.y, 0.3f);

            //icon and background scale back animation
            BoosModeIcon.GetComponent<RectTransform>().DOScale(1f, scaleBackDuration);
            BoosModeBackGround.DOFade(0f, scaleBackDuration);
        });
    }


    /// <summary>
    /// Resets the bar to value 0, alpha 0 and scale 0. It then scales the bar to 1 while the
    /// background and heart fade in over 0.5 s. Only after the scale finishes does the value fill
    /// to 1 over 1 s.
    /// </summary>
    public void ShowBoosBloodVolumeUI()
    {
        BoosBloodVolumeSlider.value = 0;
        BoosBloodVolumeSliderBackGround.color = new Color(BoosBloodVolumeSliderBackGround.color.r, BoosBloodVolumeSliderBackGround.color.g, BoosBloodVolumeSliderBackGround.color.b, 0f);
        BoosBloodVolumeSliderHeartIcon.color = new Color(BoosBloodVolumeSliderHeartIcon.color.r, BoosBloodVolumeSliderHeartIcon.color.g, BoosBloodVolumeSliderHeartIcon.color.b, 0f);
        BoosBloodVolumeSlider.GetComponent<RectTransform>().localScale = Vector3.zero;

        BoosBloodVolumeSlider.GetComponent<RectTransform>().DOScale(sliderScaleValue, sliderScaleAnimationDuration).OnComplete(() =>
        {
            DOTween.To(() => BoosBloodVolumeSlider.value, (x) => BoosBloodVolumeSlider.value = x, BoosBloodVolumeSliderEndValue, BoosBloodVolumeSliderValueAnimationDuration);
        });


        BoosBloodVolumeSliderBackGround.DOFade(sliderFadeValue, sliderScaleAnimationDuration);
        BoosBloodVolumeSliderHeartIcon.DOFade(sliderFadeValue, sliderScaleAnimationDuration);
    }

    /// <summary>
    /// Plays the icon ad on the DalnobexManager attached to DalnobexAD; showRestartUI calls this,
    /// and StartButtonTapEvent calls StopIconAD.
    /// </summary>
    public void ShowIconAD()
    {
        DalnobexAD.GetComponent<DalnobexManager>().PlayIconAD();
    }

    public void StopIconAD()
    {
        DalnobexAD.GetComponent<DalnobexManager>().StopIconAD();
    }

    /// <summary>
    /// Passes the tap on to SceneControl.Get35Coin.
    /// </summary>
    public void GetCoin35ButtonEvent()
    {
        SceneControl.Get35Coin();
    }

    public void ShowGetCoinAnimation()
    {

    }

    /// <summary>
    /// Finds the first UIScript in the scene on first use and caches it. Unity's bool conversion
    /// treats a destroyed instance as missing, which triggers a fresh search. If none is found, it
    /// logs a message and returns null.
    /// </summary>
    public static UIScript GetInstance()
    {
        if (!instance)
        {
            instance = (UIScript)FindObjectOfType(typeof(UIScript));

            if (!instance)
            {
                Debug.Log("场景需要一个可以被使用的对象");
            }
        }

        return instance;
    }
}
