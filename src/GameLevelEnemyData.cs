/*
 * Serializable level enemy table for JsonUtility: one item per level, with every number kept as a
 * string, and loadJson overwrites only the fields present in the JSON.
 */
using UnityEngine;

/// <summary>
/// 关卡敌人数据bean，数字以字符串保存
/// </summary>
[System.Serializable]
public class GameLevelEnemyDataItem
{
    public string EnemyGold;
    public string EnemyCount;
    public string BoosBlood;
    public string BoosIndex;
    public string BoosName;
}

/// <summary>
/// 关卡敌人数据的序列化bean，下标为关卡
/// </summary>
[System.Serializable]
public class GameLevelEnemyDataList
{
    public GameLevelEnemyDataItem[] gameLevelEnemyDataItems;

    public void loadJson(string json)
    {
        JsonUtility.FromJsonOverwrite(json, this);
    }
}
