/*
 * Moves and aims the camera along a looping path of points, blending position and look target
 * between consecutive entries at a fixed rate. Update advances a shared timer and segment index,
 * and GetPos wraps indices so the last point blends back into the first.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraMove : MonoBehaviour
{
    public List<Vector3> points;
    public List<Vector3> look_points;
    public float speed;
    /// <summary>
    /// Static, so every CameraMove instance shares one timer and segment index.
    /// </summary>
    private static float t_current = 0.0f;
    private static int current_point = 0;

    void Update ()
    {
        // Seconds per segment: a speed of 0.5 gives 2 seconds.
        float time_end = 1.0f / speed;
        // Unscaled time keeps the camera moving while the game is paused.
        t_current += Time.unscaledDeltaTime;
        if(t_current > time_end)
        {
            t_current = 0;
            current_point++;
            if(current_point >= points.Count)
            {
                current_point = 0;
            }
        }

        Vector3 p1_pos, p2_pos;
        Vector3 l1_pos, l2_pos;

        p1_pos = GetPos(points, current_point);
        p2_pos = GetPos(points, current_point+1);

        l1_pos = GetPos(look_points, current_point);
        l2_pos = GetPos(look_points, current_point+1);

        transform.position = Vector3.Lerp(p1_pos, p2_pos, t_current / time_end);
        transform.LookAt(Vector3.Lerp(l1_pos, l2_pos, t_current / time_end));
    }

    /// <summary>
    /// Wraps any index into range by whole list lengths; with 4 points, 4 maps to 0 and -1 maps to
    /// 3.
    /// </summary>
    private Vector3 GetPos(List<Vector3> pos, int cur)
    {
        while(cur >= pos.Count || cur < 0)
        {
            if(cur >= pos.Count)
            {
                cur -= pos.Count;
            }
            else
            {
                cur += pos.Count;
            }
        }
        return pos[cur];
    }

}
