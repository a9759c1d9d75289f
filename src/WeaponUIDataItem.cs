/*
 * JsonUtility targets for the weapon pages: each item holds a knife index as a string, and
 * loadJson overwrites the two pages in place.
 */
using UnityEngine;

/// <summary>
/// 武器UI数据bean
/// </summary>
[System.Serializable]
public class WeaponUIDataItem
{
    public string KnifeIndex;
}

/// <summary>
/// 武器UI页面的序列化bean
/// </summary>
[System.Serializable]
public class WeaponUIDataItemList
{
    public WeaponUIDataItem[] PageOne;
    public WeaponUIDataItem[] PageTwo;

    public void loadJson(string json)
    {
        JsonUtility.FromJsonOverwrite(json, this);
    }
}
