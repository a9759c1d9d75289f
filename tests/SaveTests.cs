/*
 * Checks what survives a save and reload: progress, the knife choice, the daily login count, the
 * sound and haptic switches, and the chosen skins together with the knife's damage. Relaunch
 * imitates a new process on the same folder: it destroys the scene so that it saves, runs an
 * optional hook, replaces the in-memory GamePlayData, and starts again from Dir. Saved reads one
 * of the written JSON files, so tests can check what is on disk as well as what was loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;
using State = GamePlayData.switchState;

public class SaveTests
{
    static GamePlayData Data { get { return TestGame.Data; } }

    // A new process on the same folder: the old scene unloads (saving), memory starts fresh.
    static void Relaunch(Action before = null)
    {
        // The scene has to be destroyed before the data object is replaced, because the save
        // written during unload reads the old in-memory values.
        UnityEngine.Object.Destroy(TestGame.Scene.gameObject);
        before?.Invoke();
        UserDataManager.Share.GamePlay = new GamePlayData();
        Play.Start(TestGame.Dir);
    }

    static JsonElement Saved(string file)
    {
        return JsonDocument.Parse(File.ReadAllText(Path.Combine(TestGame.Dir, file + ".json"))).RootElement;
    }

    [Fact]
    public void ProgressAndKnifeChoiceSurviveReloadAndNewProcess()
    {
        // The knife choice is set before the first save, and KnifeDamage 6 lets the run below win
        // level 1 quickly.
        TestGame.Launch(d => { d.KnifeInPageIndex = 1; d.KnifeUIKnifeIndex = 1; d.PlayerKnifePrefabIndex = "4"; d.KnifeDamage = 6; });
        foreach (string a in "start head body head body body".Split(' '))
        {
            Play.Do(a);
        }
        var won = (Data.Coin, Data.BestScore, Data.AchieveLevel);
        Assert.True(won.Coin > 0 && won.BestScore > 0 && won.AchieveLevel == 2);
        // GameReStart refreshes the UI in the same process, and one frame is run before the texts
        // are read.
        TestGame.Scene.GameReStart();
        Host.Frame();
        Assert.Equal((won.Coin.ToString(), "LEVEL 2", "BEST " + won.BestScore), (TestGame.UI.CoinText.text, TestGame.UI.LevelText.text, TestGame.UI.MainViewBestText.text));
        Relaunch();
        Assert.Equal(won, (Data.Coin, Data.BestScore, Data.AchieveLevel));
        Assert.Equal((1, 1, "4", 6), (Data.KnifeInPageIndex, Data.KnifeUIKnifeIndex, Data.PlayerKnifePrefabIndex, Data.KnifeDamage));
        // The knife fields are written only to WeaponData, which has exactly four properties
        // naming Knife and no Coin.
        Assert.DoesNotContain("Knife", Saved("UserData").GetRawText());
        Assert.Equal(4, Saved("WeaponData").EnumerateObject().Count(p => p.Name.Contains("Knife")));
        Assert.False(Saved("WeaponData").TryGetProperty("Coin", out _));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DailyLoginCountsEachNewDayAndIsWrittenAtOnce()
    {
        TestGame.Launch();
        // The first launch counts day 1 and writes it to the file straight away.
        Assert.Equal((1, 1), (Data.LoginDayCount, Saved("UserData").GetProperty("LoginDayCount").GetInt32()));
        Relaunch();
        Assert.Equal(1, Data.LoginDayCount);
        // The older date is set in memory, and the save made during Relaunch writes it to disk, so
        // the next load sees a gap of three days.
        Data.LastLoginDate = DateTime.Today.AddDays(-3).ToString("yyyyMMdd");
        Relaunch();
        Assert.Equal((2, 2), (Data.LoginDayCount, Saved("UserData").GetProperty("LoginDayCount").GetInt32()));
        Assert.Equal(DateTime.Today.ToString("yyyyMMdd"), Data.LastLoginDate);
    }

    [Fact]
    public void LoginDayCheckComparesWholeDatesAcrossMonthAndYear()
    {
        DateTime today = DateTime.Today;
        // The two dates are the last day of the previous year and the day before the current month
        // began. For example, on the fifth of a month, AddDays(-5) lands on the previous month's
        // last day.
        string[] earlier = { (today.Year - 1) + "1231", today.AddDays(-today.Day).ToString("yyyyMMdd") };
        foreach (string last in earlier)
        {
            TestGame.Launch(d => { d.LastLoginDate = last; d.LoginDayCount = 5; });
            Assert.Equal(6, Data.LoginDayCount);
        }
        // A last-login date in the future leaves the count at 5.
        TestGame.Launch(d => { d.LastLoginDate = (today.Year + 1) + "0101"; d.LoginDayCount = 5; });
        Assert.Equal(5, Data.LoginDayCount);
    }

    [Fact]
    public void SoundAndHapticSwitchesAreSavedAndObeyed()
    {
        TestGame.Launch();
        TestGame.Scene.SoundOff();
        TestGame.Scene.HapTicOff();
        Relaunch();
        Assert.Equal((State.OFF, State.OFF), (Data.SoundsSwitchState, Data.HapticSwitchState));
        Play.Do("start");
        KnifeScript knife = PlayerScript.GetInstance().Knife.GetComponent<KnifeScript>();
        AudioSource audio = knife.GetComponent<AudioSource>();
        // The first pass runs with both switches OFF and expects no vibration and no sound. The
        // switches are then turned on, and the second pass expects exactly one of each.
        foreach (bool on in new[] { false, true })
        {
            int vibrates = Handheld.VibrateCount, plays = audio.playCount;
            TestGame.Scene.ScreenFlash();
            knife.FlySound();
            Assert.Equal((on ? 1 : 0, on ? 1 : 0), (Handheld.VibrateCount - vibrates, audio.playCount - plays));
            TestGame.Scene.SoundOn();
            TestGame.Scene.HapTicOn();
        }
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ChosenPlayerAndKnifeSkinsAreShownAndTheKnifeDealsItsDamage()
    {
        TestGame.Launch();
        GameObject old = TestGame.Scene.GetCurrentPlayerWorldTransform().parent.gameObject;
        Data.PlayerSkinPrefabIndex = "2";
        TestGame.Scene.UpdatePlayer();
        GameObject player = TestGame.Scene.GetCurrentPlayerWorldTransform().parent.gameObject;
        // The earlier player object has been destroyed, so Unity's bool conversion gives false.
        Assert.False(old);
        Assert.Equal("2(Clone)", player.name);
        // The new player is placed at the board's horizontal centre, at FullFloorStartY.
        Assert.Equal(new Vector2(CanvasBoard.designWidth / 2f, CanvasBoard.FullFloorStartY), player.GetComponent<RectTransform>().anchoredPosition);
        Data.KnifeInPageIndex = 1;
        Data.KnifeUIKnifeIndex = 0;
        Data.PlayerKnifePrefabIndex = "3";
        TestGame.Scene.UpdatePlayerKnifeSkin();
        TestGame.Scene.UpdateKnifeDamage(3);
        Skeleton skeleton = player.GetComponent<SkeletonAnimator>().Skeleton;
        AtlasRegion region = (AtlasRegion)((RegionAttachment)skeleton.FindSlot("knife").Attachment).RendererObject;
        // The skeleton's skin, the knife slot's atlas page and its texture must all carry the
        // chosen name "3".
        Assert.Equal(("3", "3", "3"), (skeleton.Skin, region.page.name, ((Material)region.page.rendererObject).mainTexture.name));
        // A body hit on the boss takes the knife's damage.
        TestGame.Do("start", "head", "body", "head", "body");
        // UpdateKnifeDamage(3) makes the one body hit on the boss take 3 blood off the level's
        // full volume.
        Assert.Equal(GameLevelData.Share.CurrentLevelBoosBloodVolume - 3, int.Parse(TestGame.UI.BoosBloodText.text));
        Assert.Empty(Host.Errors);
    }
}
