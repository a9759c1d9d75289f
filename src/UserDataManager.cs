/*
 * Saves and loads player data as JSON in two files under Application.persistentDataPath.
 * UserData.json holds GamePlayData's serialized fields, and WeaponData.json holds the four knife
 * fields, which GamePlayData excludes from serialization. Both files map into the one shared
 * GamePlay object, so each load or write must name the file holding the fields it touches. Share
 * creates the manager on first use.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 玩家数据的读写，文件保存在 Application.persistentDataPath
/// </summary>
public class UserDataManager
{
    public enum FileName
    {
        UserData,
        WeaponData
    }

    private static UserDataManager share = null;
    public static UserDataManager Share
    {
        get
        {
            if (share == null)
            {
                share = new UserDataManager();
            }
            return share;
        }
    }

    public GamePlayData GamePlay = new GamePlayData();
    // 广告展示标记，不保存
    public bool isShowAd;

    private string GetFilePath(FileName fileName)
    {
        // The enum's name forms the file name; for example, WeaponData maps to WeaponData.json in
        // the data folder.
        return Path.Combine(Application.persistentDataPath, fileName + ".json");
    }

    /// <summary>
    /// Without a file, what is in memory is kept.
    /// </summary>
    public void loadFile(FileName fileName)
    {
        string path = GetFilePath(fileName);
        if (!File.Exists(path))
        {
            return;
        }
        string json = File.ReadAllText(path);
        if (fileName == FileName.UserData)
        {
            // FromJsonOverwrite keeps any field missing from the JSON at its current value, such
            // as the default AchieveLevel of 1.
            JsonUtility.FromJsonOverwrite(json, GamePlay);
            return;
        }
        // A fresh WeaponData is read, and all four knife fields are copied over the in-memory
        // values.
        WeaponData weapon = JsonUtility.FromJson<WeaponData>(json);
        GamePlay.KnifeDamage = weapon.KnifeDamage;
        GamePlay.KnifeInPageIndex = weapon.KnifeInPageIndex;
        GamePlay.KnifeUIKnifeIndex = weapon.KnifeUIKnifeIndex;
        GamePlay.PlayerKnifePrefabIndex = weapon.PlayerKnifePrefabIndex;
    }

    public void WirteToFile(FileName fileName)
    {
        // GamePlay can be written as it is, because JsonUtility skips its non-serialized knife
        // fields; those fields are copied into a WeaponData object for the other file.
        object data = GamePlay;
        if (fileName == FileName.WeaponData)
        {
            WeaponData weapon = new WeaponData();
            weapon.KnifeDamage = GamePlay.KnifeDamage;
            weapon.KnifeInPageIndex = GamePlay.KnifeInPageIndex;
            weapon.KnifeUIKnifeIndex = GamePlay.KnifeUIKnifeIndex;
            weapon.PlayerKnifePrefabIndex = GamePlay.PlayerKnifePrefabIndex;
            data = weapon;
        }
        // Replaces the whole file with pretty-printed JSON; the data folder must already exist.
        File.WriteAllText(GetFilePath(fileName), JsonUtility.ToJson(data, true));
    }
}

/// <summary>
/// WeaponData.json: the knife fields of GamePlayData
/// </summary>
[System.Serializable]
public class WeaponData
{
    public int KnifeDamage;
    public int KnifeInPageIndex;
    public int KnifeUIKnifeIndex;
    public string PlayerKnifePrefabIndex;
}
