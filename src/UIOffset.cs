/*
 * Eases a UI element's anchored position toward a shared target offset each frame, using unscaled
 * time so it still moves when time scale is zero.
 */
using UnityEngine;

public class UIOffset : MonoBehaviour {

	/// <summary>
	/// Both fields are static, so all instances share one target, and any setter moves every
	/// UIOffset.
	/// </summary>
	static Vector3 offset_current = Vector3.zero;
	static Vector3 offset_target = Vector3.zero;

	void Start () {
		offset_current = GetComponent<RectTransform>().anchoredPosition3D;
	}

	void Update () {
		offset_current = GetComponent<RectTransform>().anchoredPosition3D;
		// At 60 fps the factor is 6/60 = 0.1, so each frame closes about a tenth of the remaining
		// gap.
		offset_current = Vector3.Lerp (offset_current, offset_target, Time.unscaledDeltaTime * 6);
		GetComponent<RectTransform>().anchoredPosition3D = offset_current;
	}

	public void SetTarget(float x)
	{
		offset_target = new Vector3 (x, offset_target.y, 0);
	}
	public static void SetTargetStatic(float x)
	{
		offset_target = new Vector3 (x, offset_target.y, 0);
	}

	public void SetTargetY(float y)
        {
            offset_target = new Vector3 (offset_target.x, y, 0);
        }
        public static void SetTargetStaticY(float y)
        {
            offset_target = new Vector3 (offset_target.x, y, 0);
        }
}
