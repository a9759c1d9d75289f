/*
 * Serializable fields describing one skin entry; arrays of these make up the six skin pages that
 * GameLevelData reads.
 */
using UnityEngine;

/// <summary>
/// 镰刀皮肤数据bean
/// </summary>
[System.Serializable]
public class SkinUIDataItem
{
    public string Name;
    public string ImageName;
    public string PlayerPrefabName;
    public string UnlockDescript;
    public int GetPoint;
    public int LoginDayCount;
    public int Level;
    public int CoinCount;
    public int PlayerReliveCount;
}
