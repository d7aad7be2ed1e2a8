/*
 * Destroys this object once live_time seconds of scaled game time have passed since Start.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public float live_time = 1f;
    float time_started;

    void Start()
    {
        time_started = Time.time;
    }

    void Update()
    {
        if(Time.time - time_started > live_time)
        {
            Destroy(gameObject);
        }
    }

}
