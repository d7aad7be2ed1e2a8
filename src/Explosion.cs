using UnityEngine;

public class Explosion : MonoBehaviour
{
    public float live_time = 1f;
    float t;

    void Start()
    {
        // Uses scaled time, so the lifetime stops while the game is paused.
        t = Time.time;
    }

    void Update()
    {
        if(Time.time - t > live_time)
        {
            Destroy(gameObject);
        }
    }

}
