// Stands in for engine content: the Unity scene "Main" and its prefabs, built in code (objects and serialized fields only).
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class MainScene
{
    static GameObject enemy, coin;
    static Image door;

    public static void Register()
    {
        SceneManager.Register("Main", Build);
    }

    static void Build()
    {
        if (!enemy)
        {
            Prefabs();
        }
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        GameObject canvas = Go("Canvas", null);
        Transform c = canvas.transform;
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 1280);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasGroup>();
        SceneControl sc = canvas.AddComponent<SceneControl>();
        UIScript ui = canvas.AddComponent<UIScript>();
        Go("Board", c).AddComponent<CanvasBoard>();
        sc.Enemy = enemy;
        sc.KillGetCoin = coin;
        sc.OutDoor = door;
        sc.HitHeadAnimation = Add<Animator>("HitHead", c).gameObject;
        sc.HitBodyAnimation = Add<Animator>("HitBody", c).gameObject;
        sc.FlashImage = Add<Image>("Flash", c);
        sc.FlashImage.color = new Color(1, 1, 1, 0);

        Transform top = Go("Top", c).transform;
        sc.GoldPanelCoin = Add<Image>("CoinIcon", top).gameObject;
        ui.CoinText = Txt("Coin", top);
        ui.LevelText = Txt("Level", top);
        Btn("Coin35", top, ui.GetCoin35ButtonEvent);

        GameObject main = Go("MainUI", c);
        main.AddComponent<CanvasGroup>();
        ui.MainUI = main;
        ui.TapToStartButton = Btn("TapToStart", main.transform, ui.StartButtonTapEvent);
        ui.MainViewBestText = Txt("Best", main.transform);

        GameObject game = Go("GameUI", c);
        ui.GameUI = game;
        ui.pointPanel = Add<Image>("PointPanel", game.transform);
        ui.pointPanel.gameObject.AddComponent<CanvasGroup>().alpha = 0;
        ui.PointText = Txt("Point", ui.pointPanel.transform, "0");
        ui.PointAnimateText = Txt("PointAnimate", ui.pointPanel.transform);
        ui.HeadShotAnimateText = Txt("HeadShot", ui.pointPanel.transform);
        ui.LevelProgress = Add<Slider>("LevelProgress", game.transform);
        ui.WindText = Txt("Wind", game.transform);
        ui.BoosMode = Go("BoosMode", game.transform);
        ui.BoosModeIcon = Add<Image>("Icon", ui.BoosMode.transform);
        ui.BoosModeBackGround = Add<Image>("BackGround", ui.BoosMode.transform);
        ui.BoosIcon = Add<Image>("BoosIcon", ui.BoosMode.transform);
        ui.BoosName = Txt("BoosName", ui.BoosMode.transform);
        ui.BoosBloodVolumeSlider = Add<Slider>("BoosBlood", game.transform);
        ui.BoosBloodVolumeSliderHeartIcon = Add<Image>("Heart", ui.BoosBloodVolumeSlider.transform);
        ui.BoosBloodVolumeSliderBackGround = Add<Image>("BackGround", ui.BoosBloodVolumeSlider.transform);
        ui.BoosBloodText = Txt("BoosBloodText", game.transform, "0");

        GameObject restart = Go("RestartUI", c);
        ui.RestartUI = restart;
        ui.ReStartButton = Btn("Restart", restart.transform, ui.ReStartButtonEvent);
        ui.RestartBestScoreText = Txt("Best", restart.transform);
        ui.RestartLevelText = Txt("Level", restart.transform);
        ui.ADButton = Btn("AD", restart.transform, ui.GetCoinButtonEvent).gameObject;
        Add<Image>("Icon", ui.ADButton.transform);

        GameObject relive = Go("ReliveUI", c);
        ReliveUIScript rs = relive.AddComponent<ReliveUIScript>();
        ui.ReliveUI = relive;
        rs.TimeText = Txt("Time", relive.transform);
        Btn("Continue", relive.transform, rs.ContinueButtonClick);
        Btn("GiveUp", relive.transform, rs.GiveUpButtonClick);

        ui.Mask = Add<Image>("Mask", c);
        ui.PointerPrefab = Go("Pointer", c);
        for (int i = 0; i < 10; i++)
        {
            Add<Image>("Spot", ui.PointerPrefab.transform);
        }

        GameObject ad = Go("DalnobexAD", c);
        DalnobexManager dm = ad.AddComponent<DalnobexManager>();
        dm.iconAdC = ad.AddComponent<IconAdComponent>();
        dm.eve = ad.AddComponent<DalnobexPauseEvent>();
        ui.DalnobexAD = ad;
        dm.MainViewADBar = Bar(main.transform, dm);
        dm.RestartViewADBar = Bar(restart.transform, dm);
        dm.SettingViewADBar = Bar(ad.transform, dm);

        restart.SetActive(false);
        relive.SetActive(false);
        ui.Mask.gameObject.SetActive(false);
        ui.PointerPrefab.SetActive(false);
    }

    static void Prefabs()
    {
        GameObject[] knives = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            string n = (i + 1).ToString();
            GameObject k = knives[i] = Go(n, null);
            k.tag = "Knife";
            k.AddComponent<SpriteRenderer>();
            k.AddComponent<Rigidbody2D>().isKinematic = true;
            k.AddComponent<AudioSource>();
            KnifeScript ks = k.AddComponent<KnifeScript>();
            ks.HeadCollider = Col("Head", k.transform, "Untagged", 30);
            ks.BodyCollider = Col("Body", k.transform, "Untagged", -20);
            ks.HeadCollider.enabled = ks.BodyCollider.enabled = false;
            Resources.Add(GameNumericalValue.KnifePrefabResLoadPath + n, k);
        }
        foreach (string n in new[] { "1", "2" })
        {
            GameObject p = Go(n, null);
            Transform t = p.transform;
            p.tag = "Player";
            Anim(p);
            p.AddComponent<Rigidbody2D>();
            p.AddComponent<BoxCollider2D>();
            p.AddComponent<PolygonCollider2D>();
            p.AddComponent<SkeletonAnimator>().skeleton.AddSlot("knife", new RegionAttachment("knife") { Width = 40, Height = 120 });
            PlayerScript ps = p.AddComponent<PlayerScript>();
            GameObject center = Go("Center", t);
            center.transform.localPosition = new Vector3(0, 60, 0);
            Go("Point", center.transform);
            ps.KnifeBornTransform = Go("KnifeBorn", t).transform;
            ps.KnifeBornTransform.localPosition = new Vector3(30, 50, 0);
            Add<ParticleSystem>("Dust", t);
            ps.Hand = Add<Image>("Hand", t);
            ps.Hand.gameObject.AddComponent<Canvas>();
            ps.lineBackGround = Add<Image>("LineBackGround", t).gameObject;
            ps.line = Add<Image>("Line", t).gameObject;
            ps.lineBackGround.SetActive(false);
            ps.line.SetActive(false);
            Resources.Add(GameNumericalValue.PlayerPrefabResLoadPath + n, p);
        }
        enemy = Enemy("Enemy", knives[0]);
        Object.MakeAsset(enemy);
        foreach (string n in new[] { "1", "2", "3" })
        {
            Resources.Add(GameNumericalValue.BoosPrefabResLoadPath + n, Enemy(n, knives[0]));
        }
        coin = Go("Coin", null);
        coin.AddComponent<Image>();
        coin.AddComponent<Rigidbody2D>();
        Object.MakeAsset(coin);
        door = Add<Image>("Door", null);
        Object.MakeAsset(door.gameObject);
    }

    // The root holds one child, the skin with head, body, hand and knife point, so a knife stuck in it is child 1.
    static GameObject Enemy(string name, GameObject knife)
    {
        GameObject e = Go(name, null);
        Anim(e);
        e.AddComponent<Rigidbody2D>().isKinematic = true;
        e.AddComponent<BoxCollider2D>();
        e.AddComponent<PolygonCollider2D>();
        e.AddComponent<Canvas>();
        EnemyScript es = e.AddComponent<EnemyScript>();
        Transform s = Go("Skin", e.transform).transform;
        es.HeadBodyCols = new[] { Col("Head", s, "Head", 90), Col("Body", s, "Body", 40) };
        es.Hand = Add<Canvas>("Hand", s).gameObject;
        es.KnifeInitPointPrefab = Go("KnifePoint", s);
        es.KnifeInitPointPrefab.transform.localPosition = new Vector3(-30, 50, 0);
        es.KnifePrefab = knife;
        return e;
    }

    static void Anim(GameObject go)
    {
        RuntimeAnimatorController rc = new RuntimeAnimatorController();
        rc.animationClips = new[] { new AnimationClip { name = "gongji", length = 1f }, new AnimationClip { name = "walk", length = 0.5f }, new AnimationClip { name = "jump", length = 0.3f } };
        go.AddComponent<Animator>().runtimeAnimatorController = rc;
    }

    static Collider2D Col(string name, Transform parent, string tag, float y)
    {
        BoxCollider2D col = Add<BoxCollider2D>(name, parent);
        col.gameObject.tag = tag;
        col.transform.localPosition = new Vector3(0, y, 0);
        return col;
    }

    // An ad bar: child 0 the image, child 1 the button text, child 2 the title.
    static GameObject Bar(Transform parent, DalnobexManager dm)
    {
        GameObject bar = Go("ADBar", parent);
        Btn("Image", bar.transform, dm.DalnobexADBarImageClick);
        Txt("CTA", bar.transform);
        Txt("Title", bar.transform).gameObject.AddComponent<Button>().onClick.AddListener(dm.DalnobexADBarTtitleClick);
        bar.SetActive(false);
        return bar;
    }

    static GameObject Go(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Go(name, parent).AddComponent<T>();
    }

    static Text Txt(string name, Transform parent, string text = "")
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, UnityAction call)
    {
        Button b = Add<Image>(name, parent).gameObject.AddComponent<Button>();
        b.onClick.AddListener(call);
        return b;
    }
}
