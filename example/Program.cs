using System;
using System.IO;
using Polymer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Plays the host's part: loads scene "Main", gives each action's input, runs the frames and plays the physics engine.
public static class Play
{
    public static void Main(string[] args)
    {
        string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".knife-game");
        Start(dir);
        Console.WriteLine("launch: " + Screen());
        foreach (string action in args)
        {
            Do(action);
            Console.WriteLine(action + ": " + Screen());
        }
        foreach (Exception e in Host.Errors)
        {
            Console.WriteLine("error: " + e.Message);
        }
    }

    public static void Start(string dataDir)
    {
        Application.persistentDataPath = dataDir;
        MainScene.Register();
        SceneManager.LoadScene("Main");
        Host.Broadcast("OnApplicationFocus", true);
        Settle(Waiting);
    }

    public static void Do(string action)
    {
        UIScript ui = UIScript.GetInstance();
        Func<bool> done = Waiting;
        switch (action)
        {
            case "start":
                Click(ui.MainUI.transform, "TapToStart");
                break;
            case "head":
            case "body":
            case "handle":
            case "miss":
                Throw(action);
                break;
            case "continue":
            case "giveup":
                Click(ui.ReliveUI.transform, action == "continue" ? "Continue" : "GiveUp");
                break;
            case "wait":
                // No tap for six seconds: time for a standing enemy's throw (4.45 s, then its swing) and
                // for the revive count (5 s).
                Settle(() => false, 6f);
                break;
            case "restart":
                Click(ui.RestartUI.transform, "Restart");
                break;
            case "coin":
                Click(ui.RestartUI.transform, "AD");
                break;
            case "coin35":
                Click(ui.transform, "Top/Coin35");
                break;
            case "pause":
                // The app loses focus, draws one more frame, then gets none in the background.
                Host.Broadcast("OnApplicationFocus", false);
                Host.Frame();
                Host.Broadcast("OnApplicationPause", true);
                return;
            case "resume":
                Host.Broadcast("OnApplicationPause", false);
                Host.Broadcast("OnApplicationFocus", true);
                break;
            case "adimage":
            case "adtitle":
                // A bar shows once its icon ad has loaded; the one on screen is tapped.
                DalnobexManager dm = ui.DalnobexAD.GetComponent<DalnobexManager>();
                GameObject[] bars = { dm.MainViewADBar, dm.RestartViewADBar, dm.SettingViewADBar };
                Settle(() => Array.Exists(bars, b => b.activeInHierarchy), 5f);
                GameObject bar = Array.Find(bars, b => b.activeInHierarchy);
                if (bar)
                {
                    Click(bar.transform, action == "adimage" ? "Image" : "Title");
                }
                break;
            case "up":
                int floor = SceneControl.GetInstance().CurrentFloor;
                Input.Hold(KeyCode.M, true);
                Host.Frame();
                Input.Hold(KeyCode.M, false);
                Settle(() => SceneControl.GetInstance().CurrentFloor != floor, 5f);
                break;
            default:
                throw new ArgumentException("unknown action " + action);
        }
        Settle(done);
    }

    public static string Screen()
    {
        SceneControl sc = SceneControl.GetInstance();
        UIScript ui = UIScript.GetInstance();
        string panels = (ui.MainUI.activeSelf ? " main" : "") + (ui.ReliveUI.activeSelf ? " revive" : "") + (ui.RestartUI.activeSelf ? " restart" : "");
        return sc.State + " | floor " + sc.CurrentFloor + " | score " + ui.PointText.text + " | coins " + ui.CoinText.text + " | " + ui.LevelText.text
            + " | " + ui.MainViewBestText.text + " | boss " + ui.BoosBloodText.text + " | panels:" + (panels == "" ? " none" : panels)
            + " | banner " + (UPSDK.BannerShown ? "on" : "off") + " | ads shown: " + string.Join(" ", UPSDK.Shown) + " " + string.Join(" ", DalnobexAdsMain.instance.Shown);
    }

    // The tap throws the knife; once it has left the hand, it touches the enemy's head or body with its blade or
    // handle, or for a miss the floor above.
    public static void Throw(string action)
    {
        if (!Ready())
        {
            return;
        }
        PlayerScript player = Player();
        EnemyScript enemy = Enemy();
        GameObject knife = player.Knife;
        Input.Tap();
        for (float t = 0; t < 5f && knife && knife.transform.parent == player.transform; t += 1f / 60f)
        {
            Host.Frame();
        }
        if (!knife || knife.transform.parent == player.transform)
        {
            return;
        }
        KnifeScript ks = knife.GetComponent<KnifeScript>();
        Collider2D target = action == "miss"
            ? CanvasBoard.GetInstance().transform.Find("Floor" + SceneControl.GetInstance().CurrentFloor).GetComponent<Collider2D>()
            : enemy.HeadBodyCols[action == "body" ? 1 : 0];
        Physics2D.Contact(action == "handle" ? ks.BodyCollider : ks.HeadCollider, target);
    }

    // Only a button on screen can be tapped.
    static void Click(Transform parent, string path)
    {
        Button button = parent.Find(path).GetComponent<Button>();
        if (button.gameObject.activeInHierarchy)
        {
            button.onClick.Invoke();
        }
    }

    // Runs frames until done (capped), playing the physics engine for enemy knives that reach the player.
    public static void Settle(Func<bool> done, float cap = 20f)
    {
        for (float t = 0; t < cap; t += 1f / 60f)
        {
            Host.Frame();
            PlayerScript player = Player();
            if (player)
            {
                Vector3 aim = player.transform.GetChild(0).position;
                foreach (KnifeScript k in CanvasBoard.GetInstance().gameObject.GetComponentsInChildren<KnifeScript>())
                {
                    if (k.HeadCollider.isTrigger && k.HeadCollider.enabled && Vector3.Distance(k.transform.position, aim) < 1f)
                    {
                        Physics2D.Contact(k.HeadCollider, player.GetComponent<PolygonCollider2D>());
                    }
                }
            }
            if (done())
            {
                return;
            }
        }
    }

    // The game waits for the player: a panel is open, or in play the enemy stands and the player holds a knife.
    static bool Waiting()
    {
        UIScript ui = UIScript.GetInstance();
        return ui.RestartUI.activeSelf || ui.ReliveUI.activeSelf || Ready()
            || SceneControl.GetInstance().State == SceneControl.GameState.GameWaitStart && ui.MainUI.activeSelf;
    }

    static bool Ready()
    {
        PlayerScript player = Player();
        return SceneControl.GetInstance().State == SceneControl.GameState.Playing && Enemy() && player && player.Knife && player.Knife.transform.parent == player.transform;
    }

    static PlayerScript Player()
    {
        Transform t = SceneControl.GetInstance().GetCurrentPlayerWorldTransform();
        return t ? t.parent.GetComponent<PlayerScript>() : null;
    }

    public static EnemyScript Enemy()
    {
        foreach (EnemyScript e in CanvasBoard.GetInstance().gameObject.GetComponentsInChildren<EnemyScript>())
        {
            if (e.state == EnemyScript.EnemyState.Stand)
            {
                return e;
            }
        }
        return null;
    }
}
