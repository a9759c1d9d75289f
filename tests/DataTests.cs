/*
 * Checks level data against the JSON tables shipped beside the test binary in Resources/Json, and
 * checks that the MiniJson extensions round-trip values and reject input of the wrong top-level
 * kind. Shipped loads and parses a table by name, and Col flattens one string field of an array
 * into a comma-joined string so that whole columns can be compared at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GarvaRel;
using UnityEngine;
using Xunit;

public class DataTests
{
    static JsonElement Shipped(string name)
    {
        // The path is built from the test binary's folder, so a missing table makes
        // File.ReadAllText throw instead of the test reading stale data.
        return JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Json", name + ".json"))).RootElement;
    }

    static string Col(JsonElement page, string field)
    {
        // GetString throws when a field is not a JSON string, so every field compared this way
        // must be stored as a string.
        return string.Join(",", page.EnumerateArray().Select(e => e.GetProperty(field).GetString()));
    }

    [Fact]
    public void LevelNumbersComeFromTheLevelsRow()
    {
        TestGame.Launch(d => d.AchieveLevel = 7);
        GameLevelData g = GameLevelData.Share;
        // Row 7 is chosen to match AchieveLevel 7. The table keeps its numbers as strings, which
        // is why they are passed through int.Parse.
        JsonElement row = Shipped("GameLevelEnemyData").GetProperty("gameLevelEnemyDataItems")[7];
        Assert.Equal(int.Parse(row.GetProperty("EnemyCount").GetString()), g.CurrentLevelArmyCount);
        Assert.Equal(int.Parse(row.GetProperty("BoosBlood").GetString()), g.CurrentLevelBoosBloodVolume);
        Assert.Equal(int.Parse(row.GetProperty("EnemyGold").GetString()), g.BoosCoin);
    }

    [Fact]
    public void LevelColorIsAThemeAndSkinNameNamesIt()
    {
        TestGame.Launch();
        JsonElement themes = Shipped("FloorColor");
        HashSet<string> seen = new HashSet<string>();
        // Launch seeds Random with 1, so these 30 draws are repeatable. Each draw's colours must
        // match the theme its skin name points to, and the names seen must be exactly the three
        // themes.
        for (int i = 0; i < 30; i++)
        {
            FloorColorItem[] c = GameLevelData.Share.GetLevelColor();
            string name = GameLevelData.Share.GetFloorSkinName();
            JsonElement t = themes.GetProperty(name);
            // Both columns are concatenated on each side, so any difference in order or in either
            // field fails the comparison.
            Assert.Equal(Col(t, "StarColor") + Col(t, "Wall_FloorColor"), string.Join(",", c.Select(x => x.StarColor)) + string.Join(",", c.Select(x => x.Wall_FloorColor)));
            seen.Add(name);
        }
        Assert.Equal(new[] { "Desert", "Grass", "Hallows" }, seen.OrderBy(x => x).ToArray());
    }

    [Fact]
    public void MiniJsonRoundTripsAndRejectsTheWrongKind()
    {
        TestGame.Launch();
        // The values cover quotes, a backslash, a non-ASCII letter, a double, a bool, a null, a
        // list and a nested table.
        Hashtable h = new Hashtable { { "name", "knife \"1\"\\é" }, { "level", 3.5 }, { "on", true }, { "none", null },
            { "list", new ArrayList { 1.0, "x" } }, { "sub", new Hashtable { { "k", "v" } } } };
        Hashtable back = h.toJson().hashtableFromJson();
        Assert.Equal(6, back.Count);
        foreach (string k in new[] { "name", "level", "on", "none" })
        {
            // Assert.Equal compares these boxed values with Equals, so 3.5 must come back as a
            // double and null must come back as null.
            Assert.Equal(h[k], back[k]);
        }
        Assert.Equal(new ArrayList { 1.0, "x" }, back["list"]);
        Assert.Equal("v", ((Hashtable)back["sub"])["k"]);

        // The newline in a key and the "</" in a value test whether the writer escapes them.
        Dictionary<string, string> d = new Dictionary<string, string> { { "a", "1" }, { "b\n", "</tag>" } };
        Hashtable dback = d.toJson().hashtableFromJson();
        Assert.Equal(d.Count, dback.Count);
        Assert.All(d, p => Assert.Equal(p.Value, dback[p.Key]));

        // The parser returns null when the top-level kind does not match the method called, or
        // when the input is not JSON. An array that holds an object still parses, giving two
        // elements.
        Assert.Null("{\"a\":[1]}".arrayListFromJson());
        Assert.Null("[{\"a\":1}]".hashtableFromJson());
        Assert.Null("not json".hashtableFromJson());
        Assert.Equal(2, "[1,{}]".arrayListFromJson().Count);
    }
}
