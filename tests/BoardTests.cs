using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class BoardTests
{
    public class Trail : MonoBehaviour
    {
        public Func<Component> Of;
        public List<Vector2> At = new List<Vector2>();

        void Update()
        {
            Component c = Of();
            if (c)
            {
                At.Add(c.GetComponent<RectTransform>().anchoredPosition);
            }
        }
    }

    static CanvasBoard Board { get { return CanvasBoard.GetInstance(); } }

    static float BoardY { get { return Board.GetComponent<RectTransform>().anchoredPosition.y; } }

    static bool Near(Vector2 a, Vector3 b) { return Vector2.Distance(a, b) < 0.5f; }

    static Trail Follow(Func<Component> of)
    {
        Trail t = Board.gameObject.AddComponent<Trail>();
        t.Of = of;
        return t;
    }

    [Fact]
    public void ClimbsWalkToTheFootHopTheStepsLandAndScrollWhileEnemiesWalkIn()
    {
        TestGame.Launch();
        List<List<Vector3>> pos = Board.GetFloorPosList();
        PlayerScript p = PlayerScript.GetInstance();
        Trail trail = Follow(() => p);
        List<string> triggers = p.GetComponent<Animator>().Triggers;
        float y = BoardY;
        for (int f = 0; f < 3; f++)
        {
            trail.At.Clear();
            triggers.Clear();
            Play.Do(f == 0 ? "start" : "body");
            Host.Run(0.5f);
            y -= Board.GetNextLevelFootStepNums(f) * CanvasBoard.footStepSize;
            Assert.Contains(trail.At, v => Near(v, pos[f][0]));
            Assert.Contains(trail.At, v => Near(v, pos[f][1]));
            Assert.Equal(Board.GetCurrentLevelFootStepNums(f), triggers.Count(t => t == "jump"));
            Assert.True(Near(p.GetComponent<RectTransform>().anchoredPosition, pos[f][2]));
            Assert.Equal(y, BoardY, 3);
            EnemyScript e = Board.gameObject.GetComponentsInChildren<EnemyScript>().Single(x => x.state == EnemyScript.EnemyState.Stand);
            Assert.True(Near(e.GetComponent<RectTransform>().anchoredPosition, Board.GetEnemyMoveEndPos(f + 1)));
        }
        Assert.Empty(Host.Errors);
    }

    // Where the boss rests (stands still on its floor), rounded.
    static HashSet<int> Rests(List<Vector2> at, float floorY)
    {
        return new HashSet<int>(at.Where((v, i) => i > 0 && Math.Round(v.x) == Math.Round(at[i - 1].x) && Math.Abs(v.y - floorY) < 0.01f).Select(v => (int)Math.Round(v.x)));
    }

    static HashSet<int> Places(EnemyScript boss, params float[] more)
    {
        float h = TestGame.Scene.GetCurrentLevelTopFloorHeadPos().x, w = CanvasBoard.designWidth;
        float[] xs = boss.transform.localScale.x < 0 ? new[] { w - 70, h + (w - h) * 2 / 3, h + (w - h) / 3, h } : new[] { 70, h * 2 / 3, h / 3 };
        return new HashSet<int>(xs.Concat(more).Select(x => (int)Math.Round(x)));
    }

    [Fact]
    public void BossJumpsInHopsBetweenItsPlacesAndClimbsAheadAfterEachHitItSurvives()
    {
        TestGame.Launch(g => g.KnifeDamage = 2);
        List<List<Vector3>> pos = Board.GetFloorPosList();
        Func<EnemyScript> boss = () => Board.gameObject.GetComponentsInChildren<EnemyScript>().FirstOrDefault(e => e.name != "Enemy(Clone)");
        Trail trail = Follow(boss);
        foreach (string a in new[] { "start", "head", "head", "head" })
        {
            Play.Do(a);
        }
        Host.Run(2);
        Vector3 jumpIn = Board.GetEnemyMoveEndPos(TestGame.Scene.CurrentFloor);
        Assert.True(trail.At[0].x < 0);
        HashSet<int> rests = Rests(trail.At, jumpIn.y);
        Assert.Contains((int)Math.Round(jumpIn.x), rests);
        Assert.True(rests.Count > 1);
        Assert.Subset(Places(boss(), jumpIn.x), rests);
        for (int hit = 0; hit < 2; hit++)
        {
            Play.Do("body");
            trail.At.Clear();
            Host.Run(4);
            Vector3 landing = pos[TestGame.Scene.CurrentFloor][2];
            rests = Rests(trail.At, landing.y);
            Assert.True(rests.Count > 1);
            Assert.Subset(Places(boss(), landing.x), rests);
            Assert.Equal(landing.y, trail.At.Skip(trail.At.Count - 60).Min(v => v.y), 3);
        }
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FloorPositionsFollowTheStepCountsAndAlternateSides()
    {
        TestGame.Launch();
        List<List<Vector3>> pos = Board.GetFloorPosList();
        int[] steps = GameLevelData.Share.GetFloorStepCounts(0);
        float mid = CanvasBoard.designWidth / 2;
        Assert.Equal(GameLevelData.Share.CurrentLevelFloorsCount, pos.Count);
        for (int f = 0; f < pos.Count; f++)
        {
            float side = f % 2 == 0 ? -1 : 1;
            Assert.Equal(steps[f], Board.GetCurrentLevelFootStepNums(f));
            Assert.Equal(steps[f] * CanvasBoard.footStepSize, pos[f][1].y - pos[f][0].y, 3);
            Assert.Equal(pos[f][1].y, pos[f][2].y);
            Assert.Equal(f == 0 ? CanvasBoard.FullFloorStartY : pos[f - 1][2].y, pos[f][0].y);
            Assert.True(side * (pos[f][1].x - pos[f][0].x) > 0 && side * (pos[f][2].x - pos[f][1].x) >= 0);
            if (f + 1 < pos.Count)
            {
                Vector3 e = Board.GetEnemyMoveEndPos(f);
                Assert.Equal(pos[f][2].y, e.y);
                Assert.InRange(side * (e.x - pos[f + 1][0].x), 0.01f, mid);
            }
        }
        Assert.Equal(new Vector3(mid, CanvasBoard.FullFloorStartY), pos[0][0]);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BoardStopsScrollingOnceTheBossHasThreeBloodOrLess()
    {
        TestGame.Launch(g => g.KnifeDamage = 6);
        foreach (string a in new[] { "start", "head", "head", "head" })
        {
            Play.Do(a);
        }
        int floor = TestGame.Scene.CurrentFloor;
        float y = BoardY;
        Play.Do("body");
        Host.Run(1);
        Assert.Equal(floor + 1, TestGame.Scene.CurrentFloor);
        Assert.Equal(y, BoardY);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void JumpExternEndsAtTheEndAfterNumJumpsHopsCallingBackOncePerHop()
    {
        TestGame.Launch();
        RectTransform rt = new GameObject("J").GetComponent<RectTransform>();
        int hops = 0;
        bool back = false;
        DOTween.Sequence().Append(rt.DOAnchorPos(new Vector2(30, 0), 0.1f))
            .Append(DotweenExtern.DOJumpAnchorPos_Extern(rt, new Vector2(90, 60), 10, 3, 0.3f, () => hops++));
        for (int i = 0; i < 40; i++)
        {
            float x = rt.anchoredPosition.x;
            Host.Frame();
            back |= rt.anchoredPosition.x < x;
        }
        Assert.Equal(new Vector2(90, 60), rt.anchoredPosition);
        Assert.Equal(3, hops);
        Assert.False(back);
    }
}
