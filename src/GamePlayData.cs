/// <summary>
/// 玩家存档数据，默认值为首次启动的状态
/// </summary>
[System.Serializable]
public class GamePlayData
{
    public enum switchState
    {
        ON,
        OFF
    }

    public int AchieveLevel = 1;
    public int BestScore;
    public int Coin;
    public int GetCoinCount;
    public int KillBoosCount;
    public int KillEnemyCount;
    public int LoginDayCount;
    public int point;
    public bool isWin;
    // yyyyMMdd, null until the first launch
    public string LastLoginDate;
    public string PlayerSkinPrefabIndex = "1";
    public switchState SoundsSwitchState = switchState.ON;
    public switchState HapticSwitchState = switchState.ON;

    // The knife choice is saved in WeaponData.json (UserDataManager.WeaponData), not with the rest.
    [System.NonSerialized] public int KnifeDamage;
    [System.NonSerialized] public int KnifeInPageIndex;
    [System.NonSerialized] public int KnifeUIKnifeIndex;
    [System.NonSerialized] public string PlayerKnifePrefabIndex = "1";
}
