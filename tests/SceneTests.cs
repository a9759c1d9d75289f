using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneTests
{
    [Fact]
    public void LaunchShowsTheSavedLevelBestAndCoinsAndFadesTheTapPrompt()
    {
        TestGame.Launch(g =>
        {
            Application.persistentDataPath = TestGame.Dir;
            g.AchieveLevel = 3;
            g.BestScore = 42;
            g.Coin = 17;
            UserDataManager.Share.WirteToFile(UserDataManager.FileName.UserData);
        });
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
        int low = alpha.FindIndex(a => a < 0.05f);
        Assert.True(low > 0 && alpha[0] > 0.9f);
        Assert.Contains(alpha.Skip(low), a => a > 0.95f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WholeLevelWinsAndTheNextLevelCarriesTheScore()
    {
        TestGame.Launch();
        UIScript ui = TestGame.UI;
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
        TestGame.Do("start", "body");
        Assert.Equal("17", TestGame.UI.PointText.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MKeyClimbsOneFloor()
    {
        TestGame.Launch();
        Play.Do("start");
        int floor = TestGame.Scene.CurrentFloor;
        Play.Do("up");
        Assert.Equal(floor + 1, TestGame.Scene.CurrentFloor);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ScoreCarriesOverOnlyAfterAWinAndALostThrowResetsIt()
    {
        TestGame.Launch(g =>
        {
            g.point = 50;
            g.BestScore = 1;
        });
        TestGame.Do("start", "head");
        Assert.Equal("2", TestGame.UI.PointText.text);
        Assert.Equal(2, TestGame.Data.BestScore);
        Assert.Equal(50, TestGame.Data.point);
        Play.Do("handle");
        Assert.Equal(0, TestGame.Data.point);
        Assert.False(TestGame.Data.isWin);
        Assert.Empty(Host.Errors);
    }
}
