// Stands in for the cross-promotion ad SDK DalnobexManager uses: full-screen and icon ads, its pause menu and game-state notices.
using System;
using System.Collections.Generic;
using UnityEngine;

public class DalnobexAdsMain
{
    public static DalnobexAdsMain instance = new DalnobexAdsMain();

    // Host side: what was shown, e.g. "normal:5", "style:5", "install".
    public List<string> Shown = new List<string>();

    // The stand-in has one full-screen ad loaded, pid "5".
    const string LoadedPid = "5";
    string iconPid;
    AndroidJavaObject icon = new AndroidJavaObject();

    public bool HasReadyDalnobex(string pid)
    {
        return pid == LoadedPid;
    }

    public void PrepareIcon(string pid)
    {
        iconPid = pid;
    }

    public AndroidJavaObject DalnobexGetPreparedIconAD(string pid)
    {
        return pid == iconPid ? icon : null;
    }

    public string GetIconTitle(AndroidJavaObject ajo)
    {
        return "Icon ad title";
    }

    public string GetIconCTAText(AndroidJavaObject ajo)
    {
        return "Get";
    }

    public void CallIconInstall(AndroidJavaObject ajo)
    {
        Shown.Add("install");
    }

    public void DalnobexShowAD(string pid)
    {
        Shown.Add("normal:" + pid);
    }

    public void DalnobexShowADWithStyle(string pid, int style)
    {
        Shown.Add("style:" + pid);
    }
}

public class IconAdComponent : MonoBehaviour
{
    public Action<AndroidJavaObject> OnPlay;
    public string pid;

    public void ChangePid(string pid)
    {
        this.pid = pid;
        DalnobexAdsMain.instance.PrepareIcon(pid);
        Play();
    }

    public void Play()
    {
        if (OnPlay != null)
            OnPlay(DalnobexAdsMain.instance.DalnobexGetPreparedIconAD(pid));
    }
}

public class DalnobexPauseEvent : MonoBehaviour
{
    public Action OnClickMenuEvent;
    public Action OnClickResumeEvent;

    // Host side: the pause menu's two buttons.
    public void ClickMenu()
    {
        OnClickMenuEvent();
    }

    public void ClickResume()
    {
        OnClickResumeEvent();
    }
}

public class GameEvent
{
    public static GameEvent instance = new GameEvent();

    // Host side: the last notice, "play" or "main".
    public string State;

    public void NotifyPlay()
    {
        State = "play";
    }

    public void NotifyMainPage()
    {
        State = "main";
        IconAdComponent icon = (IconAdComponent)UnityEngine.Object.FindObjectOfType(typeof(IconAdComponent));
        if (icon && icon.pid != null)
            icon.Play();
    }
}
