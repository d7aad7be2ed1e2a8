/*
 * Draws a minimap overlay: once per frame, after the update pass, it drops destroyed entries from
 * the shared static lists, then places one UI dot per tracked object. Other players get green
 * dots, bots red dots and the local player a single blue dot, all created from the "PointPrefab"
 * resource under the object named "Canvas". Dot objects are pooled by index, so a dot is reused
 * while its slot is still needed and destroyed from the end of the pool when the count shrinks.
 * World X/Z positions are mapped linearly into a fixed UI rectangle by GetPosition.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MiniMap : MonoBehaviour
{
    /// <summary>
    /// World-space bounds: x and z are the X range, y and w are the Z range, as read by
    /// GetPosition.
    /// </summary>
    public Vector4 map_points = new Vector4();
    /// <summary>
    /// UI-space bounds in the same layout: x and z are the left and right edges, y and w are the
    /// bottom and top edges. LateUpdate rewrites x each frame.
    /// </summary>
    Vector4 ui_points = new Vector4(-378, -218, -178, -18);

    /// <summary>
    /// These are static, so every MiniMap instance reads the same objects and the same isActive
    /// switch.
    /// </summary>
    public static GameObject me_player;
    public static List<GameObject> other_players = new List<GameObject>();
    public static List<GameObject> bots = new List<GameObject>();
    public static bool isActive = true;

    List<GameObject> green_points = new List<GameObject>();
    List<GameObject> red_points = new List<GameObject>();

    GameObject blue_point;

    void LateUpdate()
    {
        if (!isActive)
        {
            return;
        }

        // Outside free play and story play the left edge moves from -378 to -538, widening the dot
        // area from 200 to 360 units.
        if (!GameControll.isFreePlay && !GameControll.isStoryPlay)
        {
            ui_points.x = -538;
        }
        else
        {
            ui_points.x = -378;
        }

        // Pruning must run first, because UpdatePosition dereferences every list entry.
        SearchNull();
        UpdatePosition();
    }

    void SearchNull()
    {
        // Each pass removes at most one destroyed object and then forces its for loop to exit. The
        // while loop repeats until a full pass finds nothing, so index shifts from RemoveAt never
        // skip an entry.
        bool removed = true;
        while (removed)
        {
            removed = false;
            for (int i = 0; i < other_players.Count; i++)
            {
                // Unity's bool conversion is false for objects that have been destroyed, not only
                // for real nulls.
                if (!other_players[i])
                {
                    other_players.RemoveAt(i);
                    i = other_players.Count + 10;
                    removed = true;
                }
            }
        }

        removed = true;
        while (removed)
        {
            removed = false;
            for (int i = 0; i < bots.Count; i++)
            {
                if (!bots[i])
                {
                    bots.RemoveAt(i);
                    i = bots.Count + 10;
                    removed = true;
                }
            }
        }
    }

    void UpdatePosition()
    {
        // index counts only entries that actually received a dot, so skipped entries leave no gaps
        // in green_points.
        int index = 0;
        for (int i = 0; i < other_players.Count; i++)
        {
            // Objects carrying BotControll are placed at their root position. Any other object is
            // placed at its first child, and only while that child is active; otherwise it gets no
            // dot.
            if (other_players[i].GetComponent<BotControll>() != null)
            {
                SetGreenPoint(index, other_players[i].transform.position);
                index++;
            }
            else if (other_players[i].transform.childCount != 0 && other_players[i].transform.GetChild(0).gameObject.activeSelf)
            {
                SetGreenPoint(index, other_players[i].transform.GetChild(0).position);
                index++;
            }
        }
        // Dots beyond the number placed this frame are destroyed from the tail of the pool.
        while (green_points.Count > index)
        {
            Destroy(green_points[green_points.Count - 1]);
            green_points.RemoveAt(green_points.Count - 1);
        }

        index = 0;
        for (int i = 0; i < bots.Count; i++)
        {
            if (bots[i].GetComponent<BotControll>() != null)
            {
                SetRedPoint(index, bots[i].transform.position);
                index++;
            }
            else if (bots[i].transform.childCount != 0 && bots[i].transform.GetChild(0).gameObject.activeSelf)
            {
                SetRedPoint(index, bots[i].transform.GetChild(0).position);
                index++;
            }
        }
        while (red_points.Count > index)
        {
            Destroy(red_points[red_points.Count - 1]);
            red_points.RemoveAt(red_points.Count - 1);
        }

        bool remove = true;

        // The blue dot follows the first child of me_player and only exists while that child is
        // active.
        if (me_player != null && me_player.transform.childCount != 0 && me_player.transform.GetChild(0).gameObject.activeSelf)
        {
            SetBluePoint(me_player.transform.GetChild(0).position);
            remove = false;
        }

        if (remove)
        {
            // Once destroyed, blue_point compares equal to null, so the next SetBluePoint call
            // builds a fresh dot.
            Destroy(blue_point);
        }
    }

    void SetGreenPoint(int index, Vector3 pos)
    {
        // An existing slot is only moved. A new slot is created, so index can be at most
        // green_points.Count.
        if (index < green_points.Count)
        {
            green_points[index].GetComponent<RectTransform>().anchoredPosition3D = GetPosition(pos);
        }
        else
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("PointPrefab"));
            go.GetComponent<Image>().color = new Color(0f, 1f, 0f, 1f);
            // Passing false keeps the prefab's local layout rather than its world position when it
            // is reparented.
            go.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
            go.GetComponent<RectTransform>().localScale = Vector3.one;
            go.GetComponent<RectTransform>().localRotation = Quaternion.identity;
            go.GetComponent<RectTransform>().anchoredPosition3D = GetPosition(pos);
            green_points.Add(go);
        }
    }

    void SetRedPoint(int index, Vector3 pos)
    {
        if (index < red_points.Count)
        {
            red_points[index].GetComponent<RectTransform>().anchoredPosition3D = GetPosition(pos);
        }
        else
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("PointPrefab"));
            go.GetComponent<Image>().color = new Color(1f, 0f, 0f, 1f);
            go.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
            go.GetComponent<RectTransform>().localScale = Vector3.one;
            go.GetComponent<RectTransform>().localRotation = Quaternion.identity;
            go.GetComponent<RectTransform>().anchoredPosition3D = GetPosition(pos);
            red_points.Add(go);
        }
    }

    void SetBluePoint(Vector3 pos)
    {
        if (blue_point != null)
        {
            blue_point.GetComponent<RectTransform>().anchoredPosition3D = GetPosition(pos);
        }
        else
        {
            blue_point = (GameObject)Instantiate(Resources.Load("PointPrefab"));
            blue_point.GetComponent<Image>().color = new Color(0f, 0f, 1f, 1f);
            blue_point.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
            blue_point.GetComponent<RectTransform>().localScale = Vector3.one;
            blue_point.GetComponent<RectTransform>().localRotation = Quaternion.identity;
            blue_point.GetComponent<RectTransform>().anchoredPosition3D = GetPosition(pos);
        }
    }


    /// <summary>
    /// Linear interpolation from world X/Z into the UI rectangle. For example, with map_points
    /// (0,0,100,100) and ui_points (-378,-218,-178,-18), world x=50, z=25 gives UI x = 0.5*200-378
    /// = -278 and y = 0.25*200-218 = -168.
    /// </summary>
    Vector3 GetPosition(Vector3 pos)
    {
        pos.x = ((pos.x - map_points.x) / (map_points.z - map_points.x)) * (ui_points.z - ui_points.x) + ui_points.x;
        pos.y = ((pos.z - map_points.y) / (map_points.w - map_points.y)) * (ui_points.w - ui_points.y) + ui_points.y;
        pos.z = 0f;
        return pos;
    }
}
