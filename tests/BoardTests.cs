/*
 * Checks how the board moves in play: the player's climb path and jumps, the board's scroll, where
 * enemies stand, the boss's hops between its resting places, and the point where scrolling stops
 * near the end of a boss fight. A Trail component on the board samples, once per frame, the
 * anchored position of whatever component its function returns, so a test can run the host for a
 * while and then assert over the whole path. Each test starts fresh with TestGame.Launch, acts
 * through Play.Do, advances time with Host.Run, and finally requires Host.Errors to be empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests
{
    /// <summary>
    /// Of is called again on every Update, so it can follow an object found by a query that only
    /// appears later. Frames where the result is null or destroyed add no sample, because the test
    /// uses Unity's bool conversion of Component.
    /// </summary>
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

    /// <summary>
    /// The Vector3 converts implicitly to Vector2, so z is ignored; positions count as the same
    /// when they are within half a unit.
    /// </summary>
    static bool Near(Vector2 a, Vector3 b) { return Vector2.Distance(a, b) < 0.5f; }

    /// <summary>
    /// The Trail lives on the board's GameObject, so it keeps sampling for as long as the board
    /// exists.
    /// </summary>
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
        // Three climbs are checked. Floor 0 is reached by "start" and each later floor by a body
        // kill. The variable y carries the expected board height, which drops by the next level's
        // step count times footStepSize on each climb.
        for (int f = 0; f < 3; f++)
        {
            // Samples and triggers are cleared before each action, so the checks below only see
            // this climb.
            trail.At.Clear();
            triggers.Clear();
            Play.Do(f == 0 ? "start" : "body");
            Host.Run(0.5f);
            y -= Board.GetNextLevelFootStepNums(f) * CanvasBoard.footStepSize;
            // The path must pass near the first two points of floor f's list and must end near the
            // third point.
            Assert.Contains(trail.At, v => Near(v, pos[f][0]));
            Assert.Contains(trail.At, v => Near(v, pos[f][1]));
            // Each climb rises its steps, onto even floors to the left, onto odd ones to the right.
            Assert.Equal(Board.GetCurrentLevelFootStepNums(f) * CanvasBoard.footStepSize, pos[f][1].y - pos[f][0].y, 3);
            Assert.True((f % 2 == 0 ? -1 : 1) * (pos[f][1].x - pos[f][0].x) > 0);
            // Each step of the climb fires one "jump" trigger.
            Assert.Equal(Board.GetCurrentLevelFootStepNums(f), triggers.Count(t => t == "jump"));
            Assert.True(Near(p.GetComponent<RectTransform>().anchoredPosition, pos[f][2]));
            Assert.Equal(y, BoardY, 3);
            // Single throws unless exactly one enemy is in the Stand state, so this also checks
            // that only one enemy is waiting.
            EnemyScript e = Board.gameObject.GetComponentsInChildren<EnemyScript>().Single(x => x.state == EnemyScript.EnemyState.Stand);
            Vector3 end = Board.GetEnemyMoveEndPos(f + 1);
            Assert.True(Near(e.GetComponent<RectTransform>().anchoredPosition, end));
            // The enemy stands on its floor, on the side away from the next climb.
            Assert.Equal(pos[f + 1][2].y, end.y);
            // The product of the two x differences is negative only when the enemy's end x lies on
            // the other side of the next climb's foot from the direction that climb takes. For
            // example, if the climb goes right, end.x must be left of pos[f+2][0].x.
            Assert.True((end.x - pos[f + 2][0].x) * (pos[f + 2][1].x - pos[f + 2][0].x) < 0);
        }
        Assert.Empty(Host.Errors);
    }

    // Where the boss rests (stands still on its floor), rounded.
    static HashSet<int> Rests(List<Vector2> at, float floorY)
    {
        // A sample counts as a rest when its rounded x equals the previous sample's rounded x and
        // its y lies within 0.01 of the floor. For example, samples at x 100.2 and then 99.8 both
        // round to 100, so 100 is added. Math.Round rounds halves to even, so 100.5 also gives
        // 100.
        return new HashSet<int>(at.Where((v, i) => i > 0 && Math.Round(v.x) == Math.Round(at[i - 1].x) && Math.Abs(v.y - floorY) < 0.01f).Select(v => (int)Math.Round(v.x)));
    }

    // Up to level 50 the boss rests where it lands and on its fixed places; above, anywhere between the
    // top floor's head and its own edge.
    static void AssertHops(EnemyScript boss, HashSet<int> rests, float landing)
    {
        float h = TestGame.Scene.GetCurrentLevelTopFloorHeadPos().x, w = CanvasBoard.designWidth;
        bool left = boss.transform.localScale.x < 0;
        // A negative x scale means the boss faces left. Its places then run from 70 inside the
        // right edge, through the thirds of the span between h and w, to h itself. Facing right,
        // they run from 70 through two thirds and one third of h. With w 720 and h 300, left gives
        // 650, 580, 440 and 300.
        float[] xs = left ? new[] { w - 70, h + (w - h) * 2 / 3, h + (w - h) / 3, h } : new[] { 70, h * 2 / 3, h / 3 };
        HashSet<int> places = new HashSet<int>(xs.Append(landing).Select(x => (int)Math.Round(x)));
        // More than one distinct rest means the boss hopped at least once after landing.
        Assert.True(rests.Count > 1);
        Assert.Contains((int)Math.Round(landing), rests);
        if (TestGame.Data.AchieveLevel <= 50)
        {
            Assert.Subset(places, rests);
            return;
        }
        // Above level 50, at least one rest must fall off the fixed places, and each such rest
        // must lie between h and w when facing left, or between 0 and h when facing right.
        Assert.False(rests.IsSubsetOf(places));
        Assert.All(rests.Except(places), x => Assert.InRange(x, left ? h : 0, left ? w : h));
    }

    [Fact]
    public void BossJumpsInHopsBetweenItsPlacesAndClimbsAheadAfterEachHitItSurvives()
    {
        // Levels 1 and 55 fall on either side of the level-50 split in AssertHops, so both of its
        // branches are exercised.
        foreach (int level in new[] { 1, 55 })
        {
            TestGame.Launch(g => { g.KnifeDamage = 2; g.AchieveLevel = level; });
            List<List<Vector3>> pos = Board.GetFloorPosList();
            // The boss is taken to be the first enemy not named "Enemy(Clone)". Before it exists
            // this returns null, and the Trail skips those frames.
            Func<EnemyScript> boss = () => Board.gameObject.GetComponentsInChildren<EnemyScript>().FirstOrDefault(e => e.name != "Enemy(Clone)");
            Trail trail = Follow(boss);
            Play.Do("start");
            // Head kills continue until the challenge model leaves Army, which means the boss
            // fight has begun.
            while (TestGame.Scene.challengeModel == SceneControl.ChallengeModel.Army)
            {
                Play.Do("head");
            }
            Host.Run(2);
            Vector3 jumpIn = Board.GetEnemyMoveEndPos(TestGame.Scene.CurrentFloor);
            // The first sample has a negative x, so the boss enters from beyond the board's left
            // edge.
            Assert.True(trail.At[0].x < 0);
            AssertHops(boss(), Rests(trail.At, jumpIn.y), jumpIn.x);
            // With KnifeDamage 2, each of the two body hits leaves the boss alive, and it climbs
            // to the floor the scene now reports as current.
            for (int hit = 0; hit < 2; hit++)
            {
                Play.Do("body");
                trail.At.Clear();
                Host.Run(4);
                Vector3 landing = pos[TestGame.Scene.CurrentFloor][2];
                AssertHops(boss(), Rests(trail.At, landing.y), landing.x);
                // The lowest y over the last 60 samples equals the landing floor's y, so the boss
                // ends on that floor and never dips below it.
                Assert.Equal(landing.y, trail.At.Skip(trail.At.Count - 60).Min(v => v.y), 3);
            }
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void BoardStopsScrollingOnceTheBossHasThreeBloodOrLess()
    {
        // KnifeDamage 6 is set so that the body hit after three army head kills leaves the boss in
        // the low-blood case.
        TestGame.Launch(g => g.KnifeDamage = 6);
        foreach (string a in new[] { "start", "head", "head", "head" })
        {
            Play.Do(a);
        }
        int floor = TestGame.Scene.CurrentFloor;
        float y = BoardY;
        Play.Do("body");
        Host.Run(1);
        // The scene still advances one floor on the hit, but the board's height has to stay
        // exactly where it was.
        Assert.Equal(floor + 1, TestGame.Scene.CurrentFloor);
        Assert.Equal(y, BoardY);
        Assert.Empty(Host.Errors);
    }
}
