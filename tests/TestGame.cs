using System;
using System.IO;
using Polymer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Launches scene Main through the example's host on a fresh save folder, as a first launch; setup edits the save first.
static class TestGame
{
    public static string Dir;

    public static SceneControl Scene { get { return SceneControl.GetInstance(); } }

    public static UIScript UI { get { return UIScript.GetInstance(); } }

    public static GamePlayData Data { get { return UserDataManager.Share.GamePlay; } }

    public static void Do(params string[] actions)
    {
        foreach (string a in actions)
        {
            Play.Do(a);
        }
    }

    public static void Launch(Action<GamePlayData> setup = null)
    {
        // The last test's scene unloads first, saving into its own folder, so that the new folder starts empty.
        if (Scene)
        {
            UnityEngine.Object.Destroy(Scene.gameObject);
        }
        Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Dir);
        UserDataManager.Share.GamePlay = new GamePlayData();
        if (setup != null)
        {
            setup(UserDataManager.Share.GamePlay);
        }
        ThirdPartSdkScript.isRewarAdClosed = 0;
        ThirdPartSdkScript.ADDidSelectClose = false;
        UPSDK.CloseNextRewardEarly = false;
        UPSDK.NoRewardAd = false;
        UPSDK.Shown.Clear();
        UnityEngine.Random.InitState(1);
        Host.Errors.Clear();
        Play.Start(Dir);
    }
}
