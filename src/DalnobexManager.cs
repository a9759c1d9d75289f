/*
 * Drives the in-game ad bars and the return-to-app ads. Start wires the pause-menu callbacks and
 * the icon ad's OnPlay handler, asks for icon placement "6", and then polls every two seconds
 * until that ad is prepared; only then are the three ad bars activated and filled with its title
 * and call-to-action text. Update shows one styled ad for placement "5" each time the app is back
 * in the foreground, unless the player is dead. A click on a bar image sets a shared flag so that
 * this return ad is skipped once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class DalnobexManager : MonoBehaviour
{
    public GameObject MainViewADBar;
    public GameObject RestartViewADBar;
    public GameObject SettingViewADBar;
    public IconAdComponent iconAdC;
    public DalnobexPauseEvent eve;

    private string path;
    AndroidJavaObject ajo;
    String adTitle;
    String adCTAText;

    bool appIsPause;
    bool appIsFocus;
    bool isShowStyle;
    bool iconIsShow;

    private void Update()
    {
        // The isShowStyle flag resets whenever the app is paused or loses focus, so a styled ad is
        // tried at most once per return to the foreground.
        if (appIsPause != true && appIsFocus)
        {
            // This returns before isShowStyle is set, so the attempt is put off, not lost, until
            // the player is no longer dead.
            if(SceneControl.GetInstance().State == SceneControl.GameState.PlayerDead)
            {
                return;
            }
            if (!isShowStyle)
            {
                isShowStyle = true;
                if (UserDataManager.Share.isShowAd == true)
                {
                    // Set by DalnobexADBarImageClick, this skips the return ad once after the player
                    // comes back from the ad they opened.
                    UserDataManager.Share.isShowAd = false;
                    return;
                }
                else
                {
                    if (DalnobexAdsMain.instance.HasReadyDalnobex("5"))
                    {
                        ShowStyleAds();
                    }
                }
            }
        }
        else
        {
            isShowStyle = false;
        }
    }

    private void OnApplicationPause(bool pause)
    {
        appIsPause = pause;
    }


    private void OnApplicationFocus(bool focus)
    {
        appIsFocus = focus;
    }

    private void Start()
    {
        DalnobexADInit();
    }

    private void DalnobexADInit()
    {
        eve.OnClickMenuEvent = DalnobexMenuClick;
        eve.OnClickResumeEvent = DalnobexResumeClick;

        // The ad object is stored on every callback, even before the bars are shown, so a title
        // click always installs from the latest ad.
        iconAdC.OnPlay = (AndroidJavaObject _ajo) =>
        {
            ajo = _ajo;
            if (iconIsShow != true) return;
            adTitle = DalnobexAdsMain.instance.GetIconTitle(ajo);
            adCTAText = DalnobexAdsMain.instance.GetIconCTAText(ajo);
            Debug.Log("adTitle" + adTitle);
            Debug.Log("adCTAText" + adCTAText);
            // Each bar must have a Text component on its child 1, which gets the call-to-action,
            // and on its child 2, which gets the title.
            MainViewADBar.transform.GetChild(1).GetComponent<Text>().text = adCTAText;
            MainViewADBar.transform.GetChild(2).GetComponent<Text>().text = adTitle;

            RestartViewADBar.transform.GetChild(1).GetComponent<Text>().text = adCTAText;
            RestartViewADBar.transform.GetChild(2).GetComponent<Text>().text = adTitle;

            SettingViewADBar.transform.GetChild(1).GetComponent<Text>().text = adCTAText;
            SettingViewADBar.transform.GetChild(2).GetComponent<Text>().text = adTitle;
        };

        ShowIcon();
        StartCoroutine(checkIconADLoadComplete());

    }


    /// <summary>
    /// The coroutine restarts itself every two seconds and stops only once checkIconADState has set
    /// iconIsShow.
    /// </summary>
    IEnumerator checkIconADLoadComplete()
    {
        yield return new WaitForSeconds(2);
        if (iconIsShow != true)
        {
            Debug.Log("StartCoroutine(checkIconADLoadComplete())");
            checkIconADState();
            StartCoroutine(checkIconADLoadComplete());
        }
    }

    void checkIconADState()
    {
        if (DalnobexAdsMain.instance.DalnobexGetPreparedIconAD("6") != null)
        {
            Debug.Log("iconIsShow");
            iconIsShow = true;
            ShowIconAD();
        }
    }

    private void ShowIconAD()
    {
        MainViewADBar.gameObject.SetActive(true);
        RestartViewADBar.gameObject.SetActive(true);
        SettingViewADBar.gameObject.SetActive(true);

    }

    public void DalnobexADBarImageClick()
    {
        if (DalnobexAdsMain.instance.HasReadyDalnobex("5"))
        {
            // The flag is set before the ad opens, so the next foreground Update clears it and
            // skips the styled ad.
            UserDataManager.Share.isShowAd = true;
            ShowNormalAds();
        }
    }

    public void DalnobexADBarTtitleClick()
    {
        DalnobexAdsMain.instance.CallIconInstall(ajo);
    }

    public void StopIconAD()
    {
        GameEvent.instance.NotifyPlay();
    }

    public void PlayIconAD()
    {
        GameEvent.instance.NotifyMainPage();
    }

    //暂停菜单－>菜单
    private void DalnobexMenuClick()
    {
        Debug.Log("DalnobexMenuClick");
    }
    //暂停菜单－>继续
    private void DalnobexResumeClick()
    {
        Debug.Log("DalnobexResumeClick");
    }


    public void ShowNormalAds()
    {
        Debug.Log("ShowNormalAds");
        DalnobexAdsMain.instance.DalnobexShowAD("5");
    }

    public void ShowStyleAds()
    {
        DalnobexAdsMain.instance.DalnobexShowADWithStyle("5", 1);
    }

    public void ShowIcon()
    {
        // An exception here is logged and its message kept in path, so Start still goes on to
        // begin polling.
        try { iconAdC.ChangePid("6"); }
        catch (Exception e)
        {
            path = e.Message;
            Debug.LogError(e);
        }
    }

}
