/*
 * Builds the per-level gameplay settings for the current achieved level from JSON text assets.
 * These cover enemy counts, boss health and gold, floor totals, floor colour themes, and the
 * weapon and skin page data for the UI. The Share property keeps one instance and rebuilds it
 * whenever UserDataManager's AchieveLevel differs from the level it was built for. The
 * constructor's order matters: enemy data is loaded before it is indexed, floor counts are derived
 * before the random floor arrays are sized, and colour data is loaded before a theme is picked.
 * FloorColorItemList is the JSON shape from which the three colour themes are read.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 数据来自加载json文件，程序类型：GameLevelData
/// </summary>
public class GameLevelData
{
    /// <summary>
    /// Each resource path is this prefix plus a file name, such as "Json/" + "FloorColor", loaded
    /// through Resources.Load as a TextAsset.
    /// </summary>
    public static string JsonResLoadPath = "Json/";
    public static string SkinUIGameDataJsonFileName = "SkinUI";
    public static string FloorColorDataJsonFileName = "FloorColor";
    public static string GameLevelEnemyDataJsonFileName = "GameLevelEnemyData";
    public static string WeaponUIGameDataJsonFileName = "WeaponUI";

    public int KillBoosCoinPointMultiple = 5;      //击杀牛头加分的倍数
    public int killArmyDefaultPoint = 10;          //杀掉一个小兵的默认分数
    public int HeadShootMultiple = 2;           //爆头倍数

    public int backGroundFloorNums = 15;           //背景楼层数量
    public int KnifeMinDamage = 4;
    public int EnemyCoin = 1;

    public GameLevelData()
    {
        loadGameLevelEnemyDataFormFile();
        CurrentChapterLevel = UserDataManager.Share.GamePlay.AchieveLevel;
        // AchieveLevel is used directly as an array index, so it must lie within
        // gameLevelEnemyDataItems; the numeric fields are stored as strings, and int.Parse throws
        // FormatException on non-numeric text.
        BoosCoin = int.Parse(gameLevelEnemyDataItems[UserDataManager.Share.GamePlay.AchieveLevel].EnemyGold);
        loadWeaponUIDataFormFile();
        CurrentLevelArmyCount = int.Parse(gameLevelEnemyDataItems[UserDataManager.Share.GamePlay.AchieveLevel].EnemyCount); 
        CurrentLevelBoosBloodVolume = int.Parse(gameLevelEnemyDataItems[UserDataManager.Share.GamePlay.AchieveLevel].BoosBlood); 
        CurrentPlayerWeaponDamage = UserDataManager.Share.GamePlay.KnifeDamage;

        /// 关卡的楼层 = boos血量 除 最低武器伤害 + 士兵数量 + 背景楼层数量
        CurrentLevelFloorsCount = CurrentLevelBoosBloodVolume / KnifeMinDamage + CurrentLevelArmyCount + backGroundFloorNums;
        // Integer division truncates. With boss blood 100, KnifeMinDamage 4 and 10 soldiers, the
        // level has 100/4 + 10 + 15 = 50 floors and the player moves through 35. Boss blood 10
        // would give only 2 boss floors.
        PlayerMoveFloorsCount = CurrentLevelBoosBloodVolume / KnifeMinDamage + CurrentLevelArmyCount;
        // 读取文件数据进行刷新
        loadFloorColorItemDataFromFile();
        // The constructor always starts with the Grass theme; a random theme comes only from
        // GetLevelColor.
        CurrentLevelFloorColor = GetFloorColor(FloorColorThemeIndex.Grass);

        // 预制创建关卡间距集合
        FloorIntervelArrayList = new List<int[]>();
        int[] FloorIntervels = new int[CurrentLevelFloorsCount];
        for (int i = 0; i < CurrentLevelFloorsCount; i++)
        {
            // Unity's integer overload excludes the maximum, so each interval is 50 to 99.
            FloorIntervels[i] = Random.Range(50, 100);
        }
        // Only one array is added, so 0 is the only index GetFloorIntervels accepts; any other
        // index throws ArgumentOutOfRangeException.
        FloorIntervelArrayList.Add(FloorIntervels);

        // 预制创建关卡镰刀叠加高度集合
        // 每关集合长度为关卡楼层数。
        FloorStepCountsArrayList = new List<int[]>();
        // A single step array is built, with one entry per floor, so GetFloorStepCounts also
        // accepts only index 0.
        int FloorStepCountsArrayListCount = 1;
        for (int i = 0; i < FloorStepCountsArrayListCount; i++)
        {
            int[] FloorStepCountsArray = new int[CurrentLevelFloorsCount];
            for (int j = 0; j < CurrentLevelFloorsCount; j++)
            {
                // A value from 2 to 6 is drawn on every pass, but floors 0, 1, 2 and 5 discard it
                // and get a fixed 3.
                int a = Random.Range(2, 7);
                if (j == 0)
                {
                    FloorStepCountsArray[j] = 3;
                }
                else if (j == 1)
                {
                    FloorStepCountsArray[j] = 3;
                }
                else if (j == 2)
                {
                    FloorStepCountsArray[j] = 3;
                }
                else if (j == 5)
                {
                    FloorStepCountsArray[j] = 3;
                }
                else
                {
                    FloorStepCountsArray[j] = a;
                }
            }
            FloorStepCountsArrayList.Add(FloorStepCountsArray);
        }
        // 加载皮肤页面数据文件
        loadSkinPageItemDataFormFile();
    }

    private static GameLevelData share = null;
    public static GameLevelData Share
    {
        get
        {
            // The instance is created lazily on first access with no locking, and again for a new
            // level. This assumes access from Unity's main thread only.
            if (share == null || share.CurrentChapterLevel != UserDataManager.Share.GamePlay.AchieveLevel)
            {
                // Rebuilding reloads every JSON file, because the loaded flags belong to the old
                // instance.
                share = new GameLevelData();
            }
            return share;
        }
    }

    // 当前章节关卡
    public int CurrentChapterLevel;
    // 当前关卡NPC数量
    public int CurrentLevelArmyCount;
    // 当前关卡Boss的血量
    public int CurrentLevelBoosBloodVolume;
    // 当前关卡玩家武器伤害
    private int CurrentPlayerWeaponDamage;
    // 当前关卡楼层的总数
    public int CurrentLevelFloorsCount;
    // 关卡玩家移动楼层数
    public int PlayerMoveFloorsCount;
    //当前关卡的地板颜色渐变数组
    public FloorColorItem[] CurrentLevelFloorColor;
    // 当前关卡Boss金币
    public int BoosCoin;

    #region 关卡楼层皮肤颜色配置逻辑
    // 楼层皮肤的随机种子变量
    private int floorSkinIndex;
    // 管理楼层细分主题类型
    public enum FloorColorThemeIndex
    {
        /// <summary>
        /// The values 0, 1 and 2 match the order in which Grass, Desert and Hallows are added to
        /// Colors, and GetFloorColor depends on that order for indexing.
        /// </summary>
        Grass,
        Desert,
        Hallows
    }

    // 皮肤颜色集合的组集合
    private List<FloorColorItem[]> Colors;

    private void loadFloorColorItemDataFromFile()
    {
        TextAsset FloorColorItemTextAsset = Resources.Load(JsonResLoadPath + FloorColorDataJsonFileName) as TextAsset;
        FloorColorItemList list = new FloorColorItemList();
        // FromJsonOverwrite leaves any theme missing from the JSON as null, and that null is still
        // added to Colors.
        list.loadJson(FloorColorItemTextAsset.text);
        Colors = new List<FloorColorItem[]>();
        Colors.Add(list.Grass);
        Colors.Add(list.Desert);
        Colors.Add(list.Hallows);
    }

    /// <summary>
    /// 获取一个随机的皮肤颜色数组
    /// </summary>
    /// <returns></returns>
    public FloorColorItem[] GetLevelColor()
    {
        // With three themes this yields 0, 1 or 2, which is stored so that GetFloorSkinName
        // reports the same theme.
        floorSkinIndex = Random.Range(0, Colors.Count);
        return GetFloorColor((FloorColorThemeIndex)floorSkinIndex);
    }

    public string GetFloorSkinName()
    {
        // Before any call to GetLevelColor, floorSkinIndex is 0, so this returns "Grass".
        return ((FloorColorThemeIndex)floorSkinIndex).ToString();
    }

    private FloorColorItem[] GetFloorColor(FloorColorThemeIndex floorColorThemeIndex)
    {
        return Colors[(int)floorColorThemeIndex];
    }


    #endregion

    #region 关卡NPC数据处理逻辑

    public GameLevelEnemyDataItem[] gameLevelEnemyDataItems;
    private bool LevelEnemyDataIsLoad = false;
    private void loadGameLevelEnemyDataFormFile()
    {
        // The flag belongs to each instance, so it only skips a repeated call on the same object.
        if (LevelEnemyDataIsLoad)
        {
            return;
        }
        LevelEnemyDataIsLoad = true;
        GameLevelEnemyDataList list = new GameLevelEnemyDataList();
        string loadFilePath = JsonResLoadPath + GameLevelEnemyDataJsonFileName;
        TextAsset TextAssetData = Resources.Load(loadFilePath) as TextAsset;
        list.loadJson(TextAssetData.text);
        gameLevelEnemyDataItems = list.gameLevelEnemyDataItems;
    }

    #endregion 关卡NPC数据处理逻辑

    #region 关卡镰刀、楼层数据集合处理

    public int[] GetFloorIntervels(int level)
    {
        return FloorIntervelArrayList[level];
    }
    private List<int[]> FloorIntervelArrayList;

    public int[] GetFloorStepCounts(int level)
    {
        return FloorStepCountsArrayList[level];
    }

    private List<int[]> FloorStepCountsArrayList;

    #endregion

    #region 武器UI页面数据处理逻辑
    // Json武器数据集合
    private List<WeaponUIDataItem[]> weaponUIDataItems;
    // 可用UI页面数量
    private int weaponUIPageCount = 0;
    private void loadWeaponUIDataFormFile()
    {
        WeaponUIDataItemList list = new WeaponUIDataItemList();
        string loadFilePath = JsonResLoadPath + WeaponUIGameDataJsonFileName;
        TextAsset TextAssetData = Resources.Load(loadFilePath) as TextAsset;
        list.loadJson(TextAssetData.text);
        weaponUIDataItems = new List<WeaponUIDataItem[]>();
        weaponUIDataItems.Add(list.PageOne);
        weaponUIDataItems.Add(list.PageTwo);
        // The count includes only non-null pages, but GetWeaponPageData indexes the full two-slot
        // list, so a null PageOne still occupies index 0.
        foreach (WeaponUIDataItem[] page in weaponUIDataItems)
        {
            if (page != null)
            {
                weaponUIPageCount++;
            }
        }
    }
    public int GetWeaponUIPageCount()
    {
        return weaponUIPageCount;
    }
    public WeaponUIDataItem[] GetWeaponPageData(int index)
    {
        return weaponUIDataItems[index];
    }
    #endregion

    #region 武器皮肤UI页面数据处理逻辑
    // Json皮肤数据集合
    private List<SkinUIDataItem[]> skinPageItemData;

    // 皮肤列表加载过程标记
    private bool isLoad = false;
    // 可用UI页面数量
    private int SkinUIPageCount = 0;

    private void loadSkinPageItemDataFormFile()
    {
        if (isLoad)
        {
            return;
        }
        isLoad = true;
        TextAsset TextAssetData = Resources.Load(JsonResLoadPath + SkinUIGameDataJsonFileName) as TextAsset;
        SkinUIDataItemList list = new SkinUIDataItemList();
        list.loadJson(TextAssetData.text);
        skinPageItemData = new List<SkinUIDataItem[]>();
        skinPageItemData.Add(list.PageOne);
        skinPageItemData.Add(list.PageTwo);
        skinPageItemData.Add(list.PageThree);
        skinPageItemData.Add(list.PageFour);
        skinPageItemData.Add(list.PageFive);
        skinPageItemData.Add(list.PageSix);
        // Pages are counted the same way as weapon pages: up to six non-null pages, while
        // GetSkinPageData indexes by slot among all six, including null ones.
        foreach (SkinUIDataItem[] page in skinPageItemData)
        {
            if (page != null)
            {
                SkinUIPageCount++;
            }
        }
    }
    public int GetSkinUIPageCount()
    {
        return SkinUIPageCount;
    }
    public SkinUIDataItem[] GetSkinPageData(int index)
    {
        return skinPageItemData[index];
    }
    #endregion
}
/// <summary>
/// 地板颜色配置bean，颜色代码：16进制
/// </summary>
[System.Serializable]
public class FloorColorItem
{
    /// <summary>
    /// Colours are kept as strings; turning them into colour values is left to whoever reads them.
    /// </summary>
    public string StarColor;
    public string CricleColor;
    public string GrassSmallColor;
    public string GrassMiddleColor;
    public string GrassBigColor;
    public string SpecialFootStepColor;
    public string Wall_FloorColor;
}

/// <summary>
/// 地板颜色配置的序列化bean，程序类型：集合
/// </summary>
[System.Serializable]
public class FloorColorItemList
{
    public FloorColorItem[] Grass;
    public FloorColorItem[] Desert;
    public FloorColorItem[] Hallows;

    public string ToJson()
    {
        // Passing true makes JsonUtility write indented, readable JSON.
        return JsonUtility.ToJson(this, true);
    }
    public void loadJson(string json)
    {
        // Fields absent from the JSON keep their current values instead of being reset.
        JsonUtility.FromJsonOverwrite(json, this);
    }
}
