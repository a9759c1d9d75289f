/*
 * Builds a level's staircase of floors as UI images under this board and records each floor's
 * climb points. It also scrolls the board down, recolours floors, raises one floor's sorting and
 * enables the next floor's collider. Create must run first, because every other method reads the
 * floors, stepCounts or floorPosList that it fills. Floors zigzag: even floors climb to the left
 * of the middle and odd floors to the right. GetInstance finds the board in the scene once and
 * caches it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CanvasBoard : MonoBehaviour
{
    /// <summary>
    /// All positions and sizes below are in this 720 by 1280 design space.
    /// </summary>
    public static float designWidth = 720f;
    public static float designHeight = 1280f;
    public static float FullFloorStartY = 200f;
    public static float footStepSize = 20f;

    GameObject[] floors;
    /// <summary>
    /// Filled by Create from the level data; it must hold an entry for every floor created, and so
    /// must the intervals array.
    /// </summary>
    int[] stepCounts;
    // floorPosList[f] is the climb onto floor f, of stepCounts[f] steps: [0] foot (on floor f - 1,
    // or the start ground), [1] top, [2] landing on floor f.
    List<List<Vector3>> floorPosList = new List<List<Vector3>>();

    public void Create(int level, int floorsCount, string skinName)
    {
        stepCounts = GameLevelData.Share.GetFloorStepCounts(level);
        int[] intervels = GameLevelData.Share.GetFloorIntervels(level);
        Sprite sprite = Resources.Load(GameNumericalValue.FloorSkinResLoadPath + skinName, typeof(Sprite)) as Sprite;
        floors = new GameObject[floorsCount];
        float mid = designWidth / 2f;
        float y = FullFloorStartY;
        // Worked example: y starts at 200. For floor 0 with 3 steps and an interval of 100, dir is
        // -1, topY is 260 and topX is 260, so the landing is at (220, 260). The floor image sits
        // at (360, 260) at full width, and y becomes 260 as floor 1's foot.
        for (int f = 0; f < floorsCount; f++)
        {
            int n = stepCounts[f];
            float dir = f % 2 == 0 ? -1f : 1f;
            float topY = y + n * footStepSize;
            float topX = mid + dir * intervels[f];
            floorPosList.Add(new List<Vector3> { new Vector3(mid, y), new Vector3(topX, topY), new Vector3(topX + dir * footStepSize * 2, topY) });
            GameObject floor = createPart("Floor" + f, transform, sprite, new Vector2(mid, topY), new Vector2(designWidth, footStepSize));
            for (int i = 1; i <= n; i++)
            {
                // Each step is placed relative to its floor: step i lies i/n of the way from the
                // middle toward the top and n - i steps lower. With n = 3, interval 100 and dir
                // -1, the steps are at x -33.3, -66.7 and -100 and at y -40, -20 and 0, so the
                // last step is level with the floor.
                createPart("Step", floor.transform, sprite, new Vector2(dir * intervels[f] * i / n, (i - n) * footStepSize), new Vector2(footStepSize * 2, footStepSize));
            }
            // Giving each floor its own overriding Canvas lets UpdateFloorSotringLayer lift a
            // single floor above the others.
            floor.AddComponent<Canvas>().overrideSorting = true;
            // The collider starts disabled; TurnOnNextFloor enables it for the floor above the
            // current one.
            floor.AddComponent<BoxCollider2D>().enabled = false;
            floors[f] = floor;
            y = topY;
        }
    }

    GameObject createPart(string name, Transform parent, Sprite sprite, Vector2 pos, Vector2 size)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<Image>().sprite = sprite;
        go.transform.SetParent(parent, false);
        RectTransform rt = go.GetComponent<RectTransform>();
        rt.anchoredPosition = pos;
        rt.sizeDelta = size;
        return go;
    }

    public void UpdateFloorsBackGroundColor(FloorColorItem[] colors)
    {
        for (int i = 0; i < floors.Length; i++)
        {
            // Colours cycle through the array: with 3 items, floor 4 uses colors[1].
            FloorColorItem item = colors[i % colors.Length];
            foreach (Image image in floors[i].GetComponentsInChildren<Image>())
            {
                Color color;
                // The floor's own image gets the wall colour and every step under it gets the step
                // colour.
                ColorUtility.TryParseHtmlString(image.gameObject == floors[i] ? item.Wall_FloorColor : item.SpecialFootStepColor, out color);
                image.color = color;
            }
        }
    }

    public List<List<Vector3>> GetFloorPosList()
    {
        // Returns the field itself, so callers share the list that Create filled.
        return floorPosList;
    }

    public int GetCurrentLevelFootStepNums(int floor)
    {
        return stepCounts[floor];
    }

    public int GetNextLevelFootStepNums(int floor)
    {
        // floor + 1 must be a floor that Create made.
        return stepCounts[floor + 1];
    }

    public void MoveFloorsHeight(int footSteps, TweenCallback callback)
    {
        RectTransform rt = GetComponent<RectTransform>();
        // Lowers the whole board by footSteps steps over 0.5 s; for example, 3 steps move it down
        // 60 units. The callback runs when the tween completes.
        rt.DOAnchorPosY(rt.anchoredPosition.y - footSteps * footStepSize, 0.5f).OnComplete(callback);
    }

    public void TurnOnNextFloor(int floor)
    {
        floors[floor + 1].GetComponent<BoxCollider2D>().enabled = true;
    }

    public void UpdateFloorSotringLayer(int floor)
    {
        for (int i = 0; i < floors.Length; i++)
        {
            // Only the given floor gets order 1, and every other floor is reset to 0.
            floors[i].GetComponent<Canvas>().sortingOrder = i == floor ? 1 : 0;
        }
    }

    // Halfway between the foot of the next climb (the middle) and the edge the enemy comes from.
    public Vector3 GetEnemyMoveEndPos(int floor)
    {
        // Floor 0 gives x 180 and floor 1 gives x 540, both at the height of that floor's landing
        // point.
        return new Vector3(designWidth * (floor % 2 == 0 ? 0.25f : 0.75f), floorPosList[floor][2].y, 0);
    }

    private static CanvasBoard instance;

    public static CanvasBoard GetInstance()
    {
        if (!instance)
        {
            // The first board found is cached; if there is none, a message is logged, null is
            // returned and the next call searches again.
            instance = FindObjectOfType(typeof(CanvasBoard)) as CanvasBoard;
            if (!instance)
                Debug.Log("场景需要一个可以被使用的对象");
        }
        return instance;
    }
}
