/*
 * Animates this object in from a hidden, rotated, offset pose to its normal local pose. Awake
 * publishes the instance and snaps to the start pose with zero scale. StartAnimation then runs a
 * coroutine that blends to the target.
 */
using UnityEngine;
using System.Collections;

public class ChangeLevelAnimation : MonoBehaviour
{
    private Vector3 position_start = new Vector3(0.5f, 0.2f, 2f);
    private Vector3 position_target = new Vector3(0f, 0f, 1f);

    private Vector3 rotation_start = new Vector3(-135f, -135f, 0);
    private Vector3 rotation_target = new Vector3(0, 0, 0);

    private Vector3 scale_start = new Vector3(0, 0, 0);
    private Vector3 scale_target = new Vector3(1, 1, 1);
    private float t = 0f;

    public static ChangeLevelAnimation instance = null;

    void Awake()
    {
        instance = this;
        t = 0f;
        Move();
    }

    public void StartAnimation() {
        StartCoroutine(StartAnimation_());
    }

    IEnumerator StartAnimation_() {
        t = 0f;
        while(t < 1f) {
            Move();
            // Four per unscaled second finishes in about a quarter second, even while paused.
            t += Time.unscaledDeltaTime * 4f;
            yield return null;
        }
        // Clamps to exactly 1 so the last frame lands on the target pose, not short of it.
        t = 1.0f;
        Move();
    }

    void Move()
    {
        transform.localPosition = Vector3.Lerp(position_start, position_target, t);
        transform.localScale = Vector3.Lerp(scale_start, scale_target, t);
        // Euler angles are blended per component, from -135 to 0 on x and y.
        transform.localEulerAngles = Vector3.Lerp(rotation_start, rotation_target, t);
    }

}
