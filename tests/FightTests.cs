/*
 * Exercises combat from throwing through to level change: the throw timing and angle, head and
 * body kills with combo, score, coin and progress, deaths from a handle or a miss, give-up and
 * countdown, unprompted throws by the enemy and the boss, score carry-over on restart, and boss
 * damage with its kill reward. Actions go through TestGame.Do and Play, results are read from the
 * UI and the save data singletons, and each test ends by requiring Host.Errors to be empty.
 */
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
        PlayerScript player = PlayerScript.GetInstance();
        GameObject knife = player.Knife;
        // flew counts each firing of KnifeReadyFlyEvent, which marks the knife leaving the player.
        int flew = 0;
        knife.GetComponent<KnifeScript>().KnifeReadyFlyEvent.AddListener(() => flew++);
        Host.Run(0.5f);
        // The angle is read before the tap, because the line resets once the throw starts.
        float aim = player.LineAngle;
        Input.Tap();
        Host.Run(0.1f);
        // A second tap before the throw throws nothing, and the hidden line rests at the bottom.
        Input.Tap();
        Host.Run(0.15f);
        // At 0.25 s after the first tap the knife has not flown yet and is still parented to the
        // player.
        Assert.Equal(0, flew);
        Assert.Equal(0, player.line.transform.localEulerAngles.z);
        Assert.Equal(player.transform, knife.transform.parent);
        // By 0.35 s it has flown once and has been reparented to the board.
        Host.Run(0.1f);
        Assert.Equal(1, flew);
        Assert.Equal(CanvasBoard.GetInstance().transform, knife.transform.parent);
        // The knife flies along the aim line's angle at the tap, to the side the player faces.
        Vector2 v = knife.GetComponent<Rigidbody2D>().velocity;
        Assert.True(aim > 1 && v.x * player.transform.localScale.x > 0);
        // The absolute value of vx removes the facing direction, so the degrees from Atan2 match
        // the aim to two decimals whichever way the player faces.
        Assert.Equal(aim, System.Math.Atan2(v.y, System.Math.Abs(v.x)) * 180 / System.Math.PI, 2);
        Host.Run(0.2f);
        // The count is still 1 after a further 0.2 s, so the early second tap never queued a throw
        // of its own.
        Assert.Equal(1, flew);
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
        // Two kills out of level 3's four army enemies give the progress value of 0.5.
        Assert.Equal(0.5f, UI.LevelProgress.value, 3);
        Assert.Equal(3, Scene.CurrentFloor);
        // The head kill on level 3's last army floor (currentFloor == armyCount, 4), where the boss comes in,
        // adds no combo, and its coin is an enemy's, not the boss's.
        TestGame.Do("head", "head");
        Assert.Equal("HEADSHOT X3", UI.HeadShotAnimateText.text);
        // The two further kills raise the coin count from 2 to 4, one coin each.
        Assert.Equal(4, TestGame.Data.Coin);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BladeOnBodyKillsForLevelPointsNoCoinAndResetsCombo()
    {
        TestGame.Launch(d => d.AchieveLevel = 3);
        TestGame.Do("start", "head", "body");
        Host.Run(2f);
        // A body kill scores 9 where two head kills scored 12, and only the head kill paid a coin.
        Assert.Equal("9", UI.PointText.text);
        Assert.Equal(1, TestGame.Data.Coin);
        Assert.Equal(3, Scene.CurrentFloor);
        TestGame.Do("head");
        // The body kill reset the combo, so this head kill cannot show X2.
        Assert.NotEqual("HEADSHOT X2", UI.HeadShotAnimateText.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HandleOrMissLetsEnemyKillPlayerAndBeforeAThirdOpensRestart()
    {
        foreach (string action in new[] { "handle", "miss" })
        {
            TestGame.Launch();
            TestGame.Do("start");
            EnemyScript enemy = Play.Enemy();
            TestGame.Do(action);
            // The enemy's hand knife ends up parented to the enemy again.
            Assert.Equal(enemy.transform, enemy.GetHandKnifeScript().transform.parent);
            Assert.True(Scene.PlayerIsDead);
            Assert.True(UI.RestartUI.activeSelf);
            // On this first death the relive offer is skipped, and restart is shown directly.
            Assert.False(UI.ReliveUI.activeSelf);
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void GiveUpOrCountdownEndOpensRestart()
    {
        // After the miss, "giveup" closes the relive offer by choice, while "wait" lets its
        // countdown run out.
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

    // A standing enemy throws 4.45 s after it stands, and the boss after its hops, above level 5 only.
    [Fact]
    public void AboveLevel5IdleEnemyAndBossThrowUnprompted()
    {
        // Levels 5 and 6 straddle the threshold. Idling for 4 s stays under the 4.45 s delay, so
        // the player must survive that part at either level.
        foreach (int level in new[] { 5, 6 })
        {
            TestGame.Launch(d => d.AchieveLevel = level);
            TestGame.Do("start");
            Idle(4f);
            Assert.False(Scene.PlayerIsDead);
            TestGame.Do("wait");
            Assert.Equal(level > 5, UI.RestartUI.activeSelf);
            TestGame.Launch(d => d.AchieveLevel = level);
            TestGame.Do("start");
            while (Scene.challengeModel == SceneControl.ChallengeModel.Army)
            {
                // Body kills clear the army until the boss fight starts. Waiting then kills the
                // player only at level 6.
                TestGame.Do("body");
            }
            TestGame.Do("wait");
            Assert.Equal(level > 5, Scene.PlayerIsDead);
            Assert.Empty(Host.Errors);
        }
    }

    // Restart reloads the scene; the score carries over only when the last run was won, and a handle or a miss
    // loses it.
    [Fact]
    public void ScoreCarriesOverOnlyAfterAWinAndRestartReloadsTheScene()
    {
        foreach (bool won in new[] { false, true })
        {
            TestGame.Launch(d => { d.isWin = won; d.point = 7; });
            TestGame.Do("start", "head");
            // A head kill is worth 2 points here, so the preset 7 shows up as 9 only when the
            // previous run was won.
            Assert.Equal(won ? "9" : "2", UI.PointText.text);
        }
        TestGame.Do("handle");
        // The handle death in the last, won run resets both the point total and the win flag.
        Assert.Equal((0, false), (TestGame.Data.point, TestGame.Data.isWin));
        SceneControl old = Scene;
        TestGame.Do("giveup", "restart");
        // Restart replaces the SceneControl singleton, so the old reference no longer matches the
        // current one.
        Assert.NotEqual(old, Scene);
        Assert.True(UI.MainUI.activeSelf);
        Assert.Equal(0, Scene.CurrentFloor);
        TestGame.Do("start", "head");
        // Because the last run was lost, the score starts again from the kill's 2 points.
        Assert.Equal("2", UI.PointText.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BossTakesDoubleOnHeadSingleOnBodyAndHeadKillOpensDoorToNextLevel()
    {
        TestGame.Launch(d => d.AchieveLevel = 3);
        TestGame.Do("start", "head", "body", "body", "body", "body");
        Assert.Equal("8", UI.BoosBloodText.text);
        // 8 blood left showing as 2/3 on the slider means a full volume of 12.
        Assert.Equal(2 / 3f, UI.BoosBloodVolumeSlider.value, 3);
        SceneControl old = Scene;
        Transform board = CanvasBoard.GetInstance().transform;
        Play.Throw("head");
        bool door = false;
        float x = 360;
        // Up to 600 frames are stepped until the scene is replaced. While the board still exists,
        // the loop records whether a Door clone appeared and the player's last x.
        for (int i = 0; i < 600 && Scene == old; i++)
        {
            Host.Frame();
            door |= board && board.Find("Door(Clone)");
            x = board ? PlayerScript.GetInstance().GetComponent<RectTransform>().anchoredPosition.x : x;
        }
        Assert.True(door);
        // The player's last x lies outside the board's width, so the player walked off screen
        // before the reload.
        Assert.True(x < 0 || x > CanvasBoard.designWidth);
        Assert.NotEqual(old, Scene);
        Assert.Equal(4, TestGame.Data.AchieveLevel);
        // The expected coin total is 1 + 6 * 5, that is 31.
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
        // At level 1, four body hits leave the boss at 4 blood, and the fifth body kill gives
        // level 2 with 5 coins in total.
        Assert.Equal(5, TestGame.Data.Coin);
        Assert.Empty(Host.Errors);
    }
}
