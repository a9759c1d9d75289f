/*
 * Holds the Resources folder prefixes that loaders append a name to, plus per-knife tables of
 * swing radius and aim sweep time. The tables are keyed by the instantiated object's name, which
 * Unity gives a "(Clone)" suffix, so an object with any other name has no entry in either table.
 */
using System.Collections.Generic;

/// <summary>
/// 资源路径与武器数值，武器表以实例化后的刀名为键
/// </summary>
public class GameNumericalValue
{
    public static string PlayerPrefabResLoadPath = "Prefabs/Player/";
    public static string BoosPrefabResLoadPath = "Prefabs/Boos/";
    public static string KnifePrefabResLoadPath = "Prefabs/Knife/";
    public static string KnifePlayerSkinResLoadPath = "Textures/Knife/";
    public static string BoosIconResLoadPath = "Textures/BoosIcon/";
    /// <summary>
    /// CanvasBoard.Create appends the skin name to this prefix to load the floor sprite.
    /// </summary>
    public static string FloorSkinResLoadPath = "Textures/Floor/";

    // 挥刀半径（设计单位）
    public static Dictionary<string, float> PlayerLineLength = new Dictionary<string, float>
    {
        { "1(Clone)", 300f },
        { "2(Clone)", 330f },
        { "3(Clone)", 360f },
        { "4(Clone)", 400f }
    };

    // 瞄准线扫过一程（0 到最大角度，或返回）的时间（秒），PlayerScript.pointerAnimation 使用
    public static Dictionary<string, float> PlayerLineSpeed = new Dictionary<string, float>
    {
        { "1(Clone)", 1.6f },
        { "2(Clone)", 1.4f },
        { "3(Clone)", 1.2f },
        { "4(Clone)", 1f }
    };
}
