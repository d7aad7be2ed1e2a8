/*
 * Shows a short on-screen log of recent lines that survives scene loads. Lines come in through the
 * static addLine and are kept in two parallel lists of text and time. Each LateUpdate drops lines
 * older than 3 seconds and redraws the text and background only when something changed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DebugChat : MonoBehaviour
{
    /// <summary>
    /// Marks that a copy already exists; Awake destroys any later copies.
    /// </summary>
    static int spawned = 0;
    static string debug_chat = string.Empty;
    /// <summary>
    /// debugs and debug_times stay index-aligned; every add or remove touches both.
    /// </summary>
    static List<string> debugs = new List<string>();
    static List<float> debug_times = new List<float>();
    static bool update_view = false;
    public static bool no_parent = false;
    public static bool blocked = false;

	void Awake()
    {
        if(spawned == 1)
        {
            Destroy(gameObject);
            return;
        }
        spawned = 1;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Removes lines from the front while the oldest is over 3 unscaled seconds old. It returns
    /// true if at least one was removed.
    /// </summary>
    bool DeleteLines(bool isDeleted)
    {
        if(debug_times.Count == 0)
        {
            return isDeleted;
        }
        if(Time.unscaledTime - debug_times[0] > 3f)
        {
            debugs.RemoveAt(0);
            debug_times.RemoveAt(0);
            return DeleteLines(true);
        }
        return isDeleted;
    }

    void LateUpdate()
    {
        if(no_parent)
        {
            // One-shot request to detach from the parent, cleared before acting on it.
            no_parent = false;
            transform.parent = null;
        }

        if(DeleteLines(false))
        {
            update_view = true;
        }

        if(update_view)
        {
            update_view = false;
            UpdateView();
        }
    }

    void UpdateView()
    {
        debug_chat = string.Empty;
        float scale = 0f;
        for(int i=0;i<debugs.Count;i++)
        {
            debug_chat += debugs[i] + '\n';
            // The background grows 0.11875 in height per line, so 8 lines give 0.95.
            scale += 0.11875f;
        }

        transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1f, scale, 1f);
        // A single child means the text object does not exist yet, so it is created from the
        // "Text" resource under this object.
        if(transform.childCount == 1)
        {
            RectTransform new_text = (Instantiate(Resources.Load("Text")) as GameObject).transform as RectTransform;
            new_text.parent = transform;
            new_text.localScale = Vector3.one;
            new_text.localRotation = Quaternion.identity;
            new_text.anchoredPosition3D = new Vector3(5f, -5f, 0f);
        }
        GetComponentInChildren<Text>().text = debug_chat;
    }

    public static void deleteAll()
    {
        while(debugs.Count > 0)
        {
            debugs.RemoveAt(0);
            debug_times.RemoveAt(0);
        }
        update_view = true;
    }

    /// <summary>
    /// Trims the list to 7 before adding, so at most 8 lines are ever shown.
    /// </summary>
    public static void addLine(string line)
    {
        if(blocked)
        {
            return;
        }
        while(debugs.Count > 7)
        {
            debugs.RemoveAt(0);
            debug_times.RemoveAt(0);
        }
        debugs.Add(line);
        debug_times.Add(Time.unscaledTime);
        update_view = true;
    }

}
