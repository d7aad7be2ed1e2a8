/*
 * Keeps per-player histories as public lists, each filled independently of the others, since
 * nothing in this class adds entries. Each last_ accessor returns the newest entry, or a fixed
 * default when its list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

//class "PlayerData" is just used to save the data of the players on the local client side
public class PlayerData : MonoBehaviour {
    public List <Vector3> spawn_point = new List <Vector3> ();
    public List <Vector3> look_dir = new List <Vector3> ();
    public List <Vector3> move_dir = new List <Vector3> ();

    public List <float> live = new List <float> ();
    public List <float> resistance = new List <float> ();
    public List <float> kills = new List <float> ();
    public List <float> deaths = new List <float> ();
    public List <float> kd = new List <float> ();

    public List <int> weapon = new List <int> ();
    public List <bool> isTeam1 = new List <bool> ();

    /// <summary>
    /// An empty history gives Vector3.up, one unit above the origin.
    /// </summary>
    public Vector3 last_of_spawn_point () {
        if (spawn_point.Count == 0)
            return Vector3.up;
        else
            return spawn_point [spawn_point.Count - 1];
    }
    public Vector3 last_of_look_dir () {
        if (look_dir.Count == 0)
            return Vector3.zero;
        else
            return look_dir [look_dir.Count - 1];
    }
    public Vector3 last_of_move_dir () {
        if (move_dir.Count == 0)
            return Vector3.zero;
        else
            return move_dir [move_dir.Count - 1];
    }

    /// <summary>
    /// Kill, death and K/D accessors fall back to 0 when nothing is recorded.
    /// </summary>
    public float last_of_kills () {
        if (kills.Count == 0)
            return 0f;
        else
            return kills [kills.Count - 1];
    }
    public float last_of_deaths () {
        if (deaths.Count == 0)
            return 0f;
        else
            return deaths [deaths.Count - 1];
    }
    public float last_of_kd () {
        if (kd.Count == 0)
            return 0f;
        else
            return kd [kd.Count - 1];
    }

    /// <summary>
    /// The default of 100 matches the starting me_live in PlayerControll.
    /// </summary>
    public float last_live () {
        if (live.Count == 0)
            return 100f;
        else
            return live [live.Count - 1];
    }
    /// <summary>
    /// Resistance defaults to 1, weapon to 0 and team to team 1 when their lists are empty.
    /// </summary>
    public float last_resistance () {
        if (resistance.Count == 0)
            return 1f;
        else
            return resistance [resistance.Count - 1];
    }
    public int last_weapon () {
        if (weapon.Count == 0)
            return 0;
        else
            return weapon [weapon.Count - 1];
    }
    public bool last_isTeam1 () {
        if (isTeam1.Count == 0)
            return true;
        else
            return isTeam1 [isTeam1.Count - 1];
    }
}
