using Polymer;
using UnityEngine;
using Xunit;

public class FightTests
{
    static SceneControl Scene { get { return TestGame.Scene; } }

    static UIScript UI { get { return TestGame.UI; } }

    // Runs frames doing nothing, letting an enemy knife that reaches the player touch it.
    static void Idle(float seconds)
    {
        Play.Settle(() => Scene.PlayerIsDead, seconds);
    }

    [Fact]
    public void TapThrowsKnifeAfterThrowAnimation()
    {
        TestGame.Launch();
        TestGame.Do("start");
        GameObject knife = PlayerScript.GetInstance().Knife;
        int flew = 0;
        knife.GetComponent<KnifeScript>().KnifeReadyFlyEvent.AddListener(() => flew++);
        Input.Tap();
        Host.Run(0.25f);
        Assert.Equal(0, flew);
        Assert.Equal(PlayerScript.GetInstance().transform, knife.transform.parent);
        Host.Run(0.1f);
        Assert.Equal(1, flew);
        Assert.Equal(CanvasBoard.GetInstance().transform, knife.transform.parent);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BladeOnHeadKillsWithComboScoreCoinProgressAndClimb()
    {
        TestGame.Launch(d => d.AchieveLevel = 3);
        TestGame.Do("start", "head");
        EnemyScript enemy = Play.Enemy();
        TestGame.Do("head");
        Host.Run(2f);
        Assert.Equal(EnemyScript.EnemyState.Dead, enemy.state);
        Assert.Equal("HEADSHOT X2", UI.HeadShotAnimateText.text);
        Assert.Equal("12", UI.PointText.text);
        Assert.Equal(2, TestGame.Data.Coin);
        Assert.Equal(0.5f, UI.LevelProgress.value, 3);
        Assert.Equal(3, Scene.CurrentFloor);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BladeOnBodyKillsForLevelPointsNoCoinAndResetsCombo()
    {
        TestGame.Launch(d => d.AchieveLevel = 3);
        TestGame.Do("start", "head", "body");
        Host.Run(2f);
        Assert.Equal("9", UI.PointText.text);
        Assert.Equal(1, TestGame.Data.Coin);
        Assert.Equal(3, Scene.CurrentFloor);
        TestGame.Do("head");
        Assert.NotEqual("HEADSHOT X2", UI.HeadShotAnimateText.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HandleOrMissLetsEnemyKillPlayerAndBeforeAThirdOpensRestartAsALoss()
    {
        foreach (string action in new[] { "handle", "miss" })
        {
            TestGame.Launch(d => { d.isWin = true; d.point = 7; });
            TestGame.Do("start");
            EnemyScript enemy = Play.Enemy();
            TestGame.Do(action);
            Assert.Equal(enemy.transform, enemy.GetHandKnifeScript().transform.parent);
            Assert.True(Scene.PlayerIsDead);
            Assert.True(UI.RestartUI.activeSelf);
            Assert.False(UI.ReliveUI.activeSelf);
            Assert.Equal(0, TestGame.Data.point);
            Assert.False(TestGame.Data.isWin);
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void DeathPastAThirdOffersReviveOncePerRun()
    {
        TestGame.Launch();
        TestGame.Do("start", "head", "miss");
        Assert.True(UI.ReliveUI.activeSelf);
        Assert.False(UI.RestartUI.activeSelf);
        TestGame.Do("continue");
        Assert.False(Scene.PlayerIsDead);
        Assert.Equal(SceneControl.GameState.Playing, Scene.State);
        TestGame.Do("miss");
        Assert.True(Scene.PlayerIsDead);
        Assert.False(UI.ReliveUI.activeSelf);
        Assert.True(UI.RestartUI.activeSelf);
        Assert.Single(UPSDK.Shown, "reward_relive");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GiveUpOrCountdownEndOpensRestart()
    {
        foreach (string action in new[] { "giveup", "wait" })
        {
            TestGame.Launch();
            TestGame.Do("start", "head", "miss", action);
            Assert.False(UI.ReliveUI.activeSelf);
            Assert.True(UI.RestartUI.activeSelf);
            Assert.True(Scene.PlayerIsDead);
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void ReviveAdClosedEarlyOpensRestartWithoutRevive()
    {
        TestGame.Launch();
        TestGame.Do("start", "head", "miss");
        UPSDK.CloseNextRewardEarly = true;
        TestGame.Do("continue");
        Assert.True(UI.RestartUI.activeSelf);
        Assert.True(Scene.PlayerIsDead);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AboveLevel5IdleEnemyThrowsAfterStanding()
    {
        foreach (int level in new[] { 5, 6 })
        {
            TestGame.Launch(d => d.AchieveLevel = level);
            TestGame.Do("start");
            Idle(4f);
            Assert.False(Scene.PlayerIsDead);
            Idle(4f);
            Assert.Equal(level > 5, Scene.PlayerIsDead);
            Host.Run(0.5f);
            Assert.Equal(level > 5, UI.RestartUI.activeSelf);
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void RestartReloadsSceneAndScoreCarriesOnlyAfterWin()
    {
        TestGame.Launch(d => d.point = 7);
        TestGame.Do("start", "head", "head", "body", "head");
        Assert.True(TestGame.Data.isWin);
        Assert.Equal(15, TestGame.Data.point);
        TestGame.Do("start", "head");
        Assert.Equal("19", UI.PointText.text);
        TestGame.Do("handle", "giveup");
        Assert.Equal(0, TestGame.Data.point);
        SceneControl old = Scene;
        TestGame.Do("restart");
        Assert.NotEqual(old, Scene);
        Assert.True(UI.MainUI.activeSelf);
        Assert.Equal(0, Scene.CurrentFloor);
        TestGame.Do("start", "head");
        Assert.Equal("4", UI.PointText.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BossTakesDoubleOnHeadSingleOnBodyAndHeadKillOpensDoorToNextLevel()
    {
        TestGame.Launch(d => d.AchieveLevel = 3);
        TestGame.Do("start", "head", "body", "body", "body", "body");
        Assert.Equal("8", UI.BoosBloodText.text);
        Assert.Equal(2 / 3f, UI.BoosBloodVolumeSlider.value, 3);
        SceneControl old = Scene;
        Transform board = CanvasBoard.GetInstance().transform;
        Play.Throw("head");
        bool door = false;
        float x = 360;
        for (int i = 0; i < 600 && Scene == old; i++)
        {
            Host.Frame();
            door |= board && board.Find("Door(Clone)");
            x = board ? PlayerScript.GetInstance().GetComponent<RectTransform>().anchoredPosition.x : x;
        }
        Assert.True(door);
        Assert.True(x < 0 || x > CanvasBoard.designWidth);
        Assert.NotEqual(old, Scene);
        Assert.Equal(4, TestGame.Data.AchieveLevel);
        Assert.Equal(1 + 6 * 5, TestGame.Data.Coin);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BossBodyKillPaysPlainBossCoin()
    {
        TestGame.Launch();
        TestGame.Do("start", "body", "body", "body", "body");
        Assert.Equal("4", UI.BoosBloodText.text);
        TestGame.Do("body");
        Assert.Equal(2, TestGame.Data.AchieveLevel);
        Assert.Equal(5, TestGame.Data.Coin);
        Assert.Empty(Host.Errors);
    }
}
