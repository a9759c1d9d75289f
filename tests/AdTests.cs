/*
 * Drives a freshly launched game through scripted player actions and checks how ads respond:
 * revive by rewarded ad, coin ads, interstitials, banner timing, score reporting on scene unload
 * and the icon-ad bars. Each test steers outcomes through static switches (UPSDK flags,
 * ThirdPartSdkScript.ad_InsetProbability) before the action they should affect. It then reads
 * UPSDK.Shown for the placements requested, and it finishes by asserting that Host.Errors stayed
 * empty.
 */
using System.IO;
using Polymer;
using UnityEngine;
using Xunit;

public class AdTests
{
    /// <summary>
    /// The parent of the player's world transform, whose anchoredPosition serves as the player's
    /// spot on screen.
    /// </summary>
    static RectTransform PlayerRect()
    {
        return (RectTransform)TestGame.Scene.GetCurrentPlayerWorldTransform().parent;
    }

    // Level 1 moves 5 floors: a death above floor 1 (5 / 3) offers the revive panel.
    static void ReachRevivePanel()
    {
        Play.Do("start");
        Play.Do("body");
        Play.Do("miss");
        Assert.True(TestGame.UI.ReliveUI.activeSelf);
    }

    [Fact]
    public void DeathPastAThirdOffersReviveByAdOncePerRunAtTheDeathSpot()
    {
        TestGame.Launch();
        Play.Do("start");
        Play.Do("body");
        Vector2 spot = PlayerRect().anchoredPosition;
        Play.Do("miss");
        Assert.True(TestGame.UI.ReliveUI.activeSelf);
        Assert.False(TestGame.UI.RestartUI.activeSelf);
        Play.Do("continue");
        Assert.Equal(new[] { "reward_relive" }, UPSDK.Shown);
        Assert.Equal(SceneControl.GameState.Playing, TestGame.Scene.State);
        Assert.False(TestGame.Scene.PlayerIsDead);
        Assert.Equal(spot, PlayerRect().anchoredPosition);
        Play.Do("body");
        // One body before the revive and one after give floor 3, so the revive keeps the progress
        // made before dying.
        Assert.Equal(3, TestGame.Scene.CurrentFloor);
        Play.Do("miss");
        Assert.True(TestGame.Scene.PlayerIsDead);
        Assert.False(TestGame.UI.ReliveUI.activeSelf);
        Assert.True(TestGame.UI.RestartUI.activeSelf);
        Assert.Single(UPSDK.Shown);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ReviveAdClosedEarlyOrNotLoadedOpensRestartPanel()
    {
        // Both failures must end alike: with loaded true the ad is closed before its reward, and
        // with loaded false no reward ad exists; either way the restart panel opens and the player
        // stays dead.
        foreach (bool loaded in new[] { true, false })
        {
            TestGame.Launch();
            ReachRevivePanel();
            UPSDK.CloseNextRewardEarly = loaded;
            UPSDK.NoRewardAd = !loaded;
            Play.Do("continue");
            Assert.True(TestGame.UI.RestartUI.activeSelf);
            Assert.True(TestGame.Scene.PlayerIsDead);
            Assert.Empty(Host.Errors);
        }
    }

    static int SavedCoin()
    {
        // Reads what was written to UserData.json into a fresh object, so the check covers the
        // saved file and not only the in-memory Coin.
        GamePlayData saved = new GamePlayData();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(TestGame.Dir, "UserData.json")), saved);
        return saved.Coin;
    }

    [Fact]
    public void CoinAdsPay35OnceAndSaveAtOnce()
    {
        TestGame.Launch();
        // The first coin35 ad is closed early and pays nothing, so Coin stays 0; then a "coin" ad
        // pays 35 and a second coin35 pays 35 more, 0 to 35 to 70, each saved at once, while Shown
        // still lists all three ads.
        UPSDK.CloseNextRewardEarly = true;
        Play.Do("coin35");
        Assert.Equal(0, TestGame.Data.Coin);
        Play.Do("start");
        Play.Do("miss");
        Play.Do("coin");
        Host.Run(0.5f);
        Assert.Equal(35, TestGame.Data.Coin);
        Assert.Equal(35, SavedCoin());
        // After the coin ad has paid, its button is hidden.
        Assert.False(TestGame.UI.ADButton.activeSelf);
        Play.Do("coin35");
        Host.Run(0.5f);
        Assert.Equal(70, TestGame.Data.Coin);
        Assert.Equal(70, SavedCoin());
        Assert.Equal("70", TestGame.UI.CoinText.text);
        Assert.Equal(new[] { "reward_gold35", "reward_gold", "reward_gold35" }, UPSDK.Shown);
        Assert.Empty(Host.Errors);
    }

    // Level 6 moves 8 floors: a death on floor 1 is before a third; above it the revive panel opens.
    [Fact]
    public void InterstitialAtEarlyDeathGiveUpAndTimeoutAboveLevel5Only()
    {
        float p = ThirdPartSdkScript.ad_InsetProbability;
        // A probability of 1 makes the interstitial roll always succeed, so the expected Shown
        // list does not depend on chance.
        ThirdPartSdkScript.ad_InsetProbability = 1;
        try
        {
            // Each of levels 6 and 5 is tried with three endings: a miss straight after start, or
            // two bodies and a miss followed by "giveup" or "wait" on the revive panel.
            foreach (int level in new[] { 6, 5 })
            {
                foreach (string end in new[] { "early", "giveup", "wait" })
                {
                    TestGame.Launch(d => d.AchieveLevel = level);
                    Play.Do("start");
                    if (end != "early")
                    {
                        Play.Do("body");
                        Play.Do("body");
                    }
                    Play.Do("miss");
                    if (end != "early")
                    {
                        Play.Do(end);
                    }
                    Assert.True(TestGame.UI.RestartUI.activeSelf);
                    // Level 6 expects exactly one interstitial per ending and level 5 none.
                    Assert.Equal(level > 5 ? new[] { "interstitial" } : new string[0], UPSDK.Shown);
                    Assert.Empty(Host.Errors);
                }
            }
        }
        finally
        {
            ThirdPartSdkScript.ad_InsetProbability = p;
        }
    }

    [Fact]
    public void WinAboveLevel5RewardedAdPaysNothing()
    {
        TestGame.Launch(d => d.AchieveLevel = 6);
        Play.Do("start");
        // Seven bodies bring the run to one move before the end, so the eighth body at the next
        // step wins level 6 and raises AchieveLevel to 7.
        for (int i = 0; i < 7; i++)
        {
            Play.Do("body");
        }
        // The expected total is the current coins plus the boss coin award, so the reward_gold ad
        // shown at the win must add nothing beyond it.
        int coin = TestGame.Data.Coin + GameLevelData.Share.BoosCoin;
        // Seeding just before the winning move makes any random choice made there repeat on every
        // run.
        UnityEngine.Random.InitState(5);
        Play.Do("body");
        Host.Run(1);
        Assert.Equal(7, TestGame.Data.AchieveLevel);
        Assert.Equal(new[] { "reward_gold" }, UPSDK.Shown);
        Assert.Equal(coin, TestGame.Data.Coin);
        // Its reward is spent: a coin request in the next run, with no ad loaded, pays nothing.
        UPSDK.NoRewardAd = true;
        TestGame.Do("start", "miss", "coin");
        Host.Run(0.5f);
        Assert.Equal(coin, TestGame.Data.Coin);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BannerHiddenAtSceneStartShownAfterTapToStartFade()
    {
        // The launch callback switches the banner on, and it is asserted off right after launch,
        // so scene start hides it; a tap alone leaves it hidden until a second of host time has
        // passed and MainUI has gone.
        TestGame.Launch(d => UPSDK.BannerShown = true);
        Assert.False(UPSDK.BannerShown);
        TestGame.UI.TapToStartButton.onClick.Invoke();
        Assert.False(UPSDK.BannerShown);
        Host.Run(1);
        Assert.False(TestGame.UI.MainUI.activeSelf);
        Assert.True(UPSDK.BannerShown);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SceneUnloadReportsBestScore()
    {
        TestGame.Launch();
        ReachRevivePanel();
        Play.Do("giveup");
        // Cleared just before the restart, so only the report made when the scene unloads is
        // counted: best score 1, reported once.
        Social.ReportedScores.Clear();
        Play.Do("restart");
        Assert.Equal(1, TestGame.Data.BestScore);
        Assert.Equal(new long[] { 1 }, Social.ReportedScores);
        Assert.Empty(Host.Errors);
    }

    // The app goes to the background and comes back.
    static void Away()
    {
        Play.Do("pause");
        Play.Do("resume");
    }

    [Fact]
    public void AdBarShowsIconAdAndReturnAdRules()
    {
        TestGame.Launch();
        // The three icon-ad bars start hidden; "adimage" shows them all and records one
        // "normal:5". A return from the background adds nothing, and the "adtitle" action after
        // the second return appends "style:5" and "install".
        DalnobexManager dm = TestGame.UI.DalnobexAD.GetComponent<DalnobexManager>();
        GameObject[] bars = { dm.MainViewADBar, dm.RestartViewADBar, dm.SettingViewADBar };
        var shown = DalnobexAdsMain.instance.Shown;
        Assert.DoesNotContain(bars, b => b.activeSelf);
        shown.Clear();
        Play.Do("adimage");
        Assert.All(bars, b => Assert.True(b.activeSelf));
        Assert.Equal(new[] { "normal:5" }, shown);
        Away();
        Assert.Equal(new[] { "normal:5" }, shown);
        Away();
        Play.Do("adtitle");
        Assert.Equal(new[] { "normal:5", "style:5", "install" }, shown);

        Play.Do("start");
        // GameEvent reports "play" during a run and "main" again after the death.
        Assert.Equal("play", GameEvent.instance.State);
        Play.Do("miss");
        Assert.Equal("main", GameEvent.instance.State);
        // Every bar shows "Get" in child 1 and the ad title in child 2.
        Assert.All(bars, b => Assert.Equal("Get", b.transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text));
        Assert.All(bars, b => Assert.Equal("Icon ad title", b.transform.GetChild(2).GetComponent<UnityEngine.UI.Text>().text));
        // With the list cleared after all that, a further background round trip records nothing.
        shown.Clear();
        Away();
        Assert.Empty(shown);
        Assert.Empty(Host.Errors);
    }
}
