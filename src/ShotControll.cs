/*
 * Guards a projectile's collisions. Pack and flag triggers, client-side events and repeat hits are
 * ignored. Otherwise the server explodes the shot, pushes a Box it hits, damages a Player or Bot
 * it hits, and removes the shot.
 */
using UnityEngine;

/// <summary>
/// Networked projectile. Only the server resolves hits, and only the server removes it after 30 s.
/// </summary>
public class ShotControll : MonoBehaviour 
{
	public Transform my_player;
	private bool destroyed;
	private float time_started, time_now;
	
	public int damage;
	public bool large;
	public bool isTeam1;
	
	void Start() 
	{
		time_started = Time.time;
		time_now = Time.time;
	}
	
	void Update()
	{
		time_now += Time.deltaTime;
		
		if (!Network.isClient && (time_now-time_started) > 30.0f)
		{
			Network.Destroy(gameObject);
			destroyed = true;
		}
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Pack") return;
		if (other.tag == "Flag") return;
		if (Network.isClient) return;
		if (destroyed) return;
		// Touching my_player is ignored only within 0.5 s of Start; after that the shooter can be
		// hit.
		if (other.transform == my_player && (Time.time-time_started) < 0.5f) return;
		
		GameObject.Find("Server").GetComponent<GameHandlerAll>().Explode(transform.position, 0, large);
		
		if(other.tag == "Box")
		{
			Debug.Log("AddImpulse: " + GetComponent<Rigidbody>().velocity);
			// The impulse is 0.2 of the shot's velocity, so 40 units/s along x pushes the box with
			// 8.
			other.GetComponent<Rigidbody>().AddForce(GetComponent<Rigidbody>().velocity * 0.2f, ForceMode.Impulse);
		}
		
		if (other.tag == "Player" || other.tag == "Bot") 
		{
			GameObject.Find("Server").GetComponent<GameHandlerAll>().Damage(transform.position, other.gameObject, name, damage, large, isTeam1);
		}

		Network.Destroy(gameObject);
		destroyed = true;
	}
}
