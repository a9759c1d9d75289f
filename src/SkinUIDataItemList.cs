/*
 * JsonUtility target for the skin pages; loadJson overwrites this instance, touching only the
 * pages named in the JSON.
 */
using UnityEngine;

/// <summary>
/// 皮肤UI页面的序列化bean，未写入json的页面为null
/// </summary>
[System.Serializable]
public class SkinUIDataItemList
{
    public SkinUIDataItem[] PageOne;
    public SkinUIDataItem[] PageTwo;
    public SkinUIDataItem[] PageThree;
    public SkinUIDataItem[] PageFour;
    public SkinUIDataItem[] PageFive;
    public SkinUIDataItem[] PageSix;

    public void loadJson(string json)
    {
        JsonUtility.FromJsonOverwrite(json, this);
    }
}
