/*
 * Swings two child feet back and forth along x in opposite phase, at a rate set by how fast the
 * parent moves. Update measures the parent's speed each frame and drives a phase value between 0
 * and 1. When the parent is still, the phase eases back to 0.5.
 */
using UnityEngine;

public class FootSteps : MonoBehaviour
{
    public float min, max;
    private Transform parent;
    private float current = 0.5f;
    private bool up = true;
    private Vector3 last = Vector3.zero;

    void Start()
    {
        parent = transform.parent;
        last = parent.position;
    }

	void Update ()
    {
        // Speed in units per second from the parent's movement since the last frame.
        float speed = Vector3.Distance(last, parent.position) / Time.unscaledDeltaTime;
        last = parent.position;
        if(speed == 0f)
        {
            // When standing still, both feet ease toward the midpoint between min and max.
            current = Mathf.Lerp(current, 0.5f, Time.unscaledDeltaTime * 5f);
        }
        else if(Time.timeScale != 0f)
        {
            if(up)
            {
                // Phase rate is 5 times speed over 3.5, so at speed 3.5 the full 0 to 1 swing
                // takes 0.2 seconds.
                current += (Time.unscaledDeltaTime * 5f) * (speed / 3.5f);
                if(current >= 1f)
                {
                    current = 1f;
                    up = false;
                }
            }
            else
            {
                current -= (Time.unscaledDeltaTime * 5f) * (speed / 3.5f);
                if(current <= 0f)
                {
                    current = 0f;
                    up = true;
                }
            }
        }
		
        Vector3 f_1 = transform.GetChild(0).localPosition;
        Vector3 f_2 = transform.GetChild(1).localPosition;

        f_1.x = Mathf.Lerp(min, max, current);
        // The second foot uses the mirrored phase. With min -0.1, max 0.1 and phase 0.75, the feet
        // sit at 0.05 and -0.05.
        f_2.x = Mathf.Lerp(min, max, 1f - current);

        transform.GetChild(0).localPosition = f_1;
        transform.GetChild(1).localPosition = f_2;
	}
}
