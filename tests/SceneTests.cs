/*
 * Checks the main scene at launch, a full level played to a win, and the one-floor climb action.
 * Each test starts through TestGame.Launch, drives play with TestGame.Do or Play.Do, reads the UI
 * and scene singletons, and requires Host.Errors to be empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneTests
{
    [Fact]
    public void LaunchShowsTheSavedLevelBestAndCoinsAndFadesTheTapPrompt()
    {
        // The setup hook writes UserData.json into the new folder before the scene starts, so the
        // values shown come from that file.
        TestGame.Launch(g => File.WriteAllText(Path.Combine(TestGame.Dir, "UserData.json"), "{\"AchieveLevel\":3,\"BestScore\":42,\"Coin\":17}"));
        UIScript ui = TestGame.UI;
        Assert.Equal("LEVEL 3", ui.LevelText.text);
        Assert.Equal("BEST 42", ui.MainViewBestText.text);
        Assert.Equal("17", ui.CoinText.text);
        Image tap = ui.TapToStartButton.GetComponent<Image>();
        List<float> alpha = new List<float>();
        for (int i = 0; i < 120; i++)
        {
            Host.Frame();
            alpha.Add(tap.color.a);
        }
        // The prompt starts above 0.9 alpha, falls below 0.05 after the first frame, and later
        // rises above 0.95 again, so it fades out and back in within 120 frames.
        int low = alpha.FindIndex(a => a < 0.05f);
        Assert.True(low > 0 && alpha[0] > 0.9f);
        Assert.Contains(alpha.Skip(low), a => a > 0.95f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WholeLevelWinsAndOpensTheNextLevel()
    {
        TestGame.Launch();
        UIScript ui = TestGame.UI;
        // At level 1 the two head kills and one body kill score 5 and bring in the boss. A body
        // hit leaves it at 4 blood, and the head kill then wins with 15 points.
        TestGame.Do("start", "head", "head", "body");
        Assert.Equal("5", ui.PointText.text);
        Assert.Equal(SceneControl.ChallengeModel.Boos, TestGame.Scene.challengeModel);
        TestGame.Do("body");
        Assert.Equal("4", ui.BoosBloodText.text);
        TestGame.Do("head");
        Assert.True(TestGame.Data.isWin);
        Assert.Equal(15, TestGame.Data.point);
        Assert.Equal("LEVEL 2", TestGame.UI.LevelText.text);
        Assert.Equal(SceneControl.GameState.GameWaitStart, TestGame.Scene.State);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MKeyClimbsOneFloor()
    {
        TestGame.Launch();
        Play.Do("start");
        int floor = TestGame.Scene.CurrentFloor;
        // The "up" action raises the current floor by exactly one.
        Play.Do("up");
        Assert.Equal(floor + 1, TestGame.Scene.CurrentFloor);
        Assert.Empty(Host.Errors);
    }
}
