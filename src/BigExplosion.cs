/*
 * Plays a slowed-down launch and burst. Start sets the time scale to 0.2. The first instance to
 * run with no static level loader creates the loader, starts loading "LevelManager", and destroys
 * every "Big Explosion" object. Any later instance clones itself inactive, launches with `force`,
 * and tracks its peak height. Once it falls 0.5 below that peak, it stops its first two emitters,
 * shows its third child, and activates the clone, so the next launch begins. The static `nr`
 * counts launches; after the fifth, the canvas children appear and a click loads the level.
 */
using UnityEngine;

public class BigExplosion : MonoBehaviour {

	public Vector3 force;

	float y;
	bool active;
	bool start_direct = true;
	float time;
	GameObject clone;
	public static GameObject level_loader;
	public static bool level_loader_started;

	public static int nr = 0;

	// Use this for initialization
	void Start () {
		Time.timeScale = 0.2f;
		// fixedDeltaTime is in scaled time, so at a scale of 0.2 this gives 0.2 × 300 = 60 physics
		// steps per real second, matching the 60 fps target.
		Time.fixedDeltaTime = 1f / 300f;
		Application.targetFrameRate = 60;

		if (!level_loader)
		{
			level_loader = Instantiate(Resources.Load("LevelLoader", typeof(GameObject))) as GameObject;
			level_loader.transform.GetChild(0).gameObject.SetActive(false);
			if (start_direct)
			{
				level_loader_started = true;
				level_loader.transform.GetChild(0).gameObject.SetActive(true);
				level_loader.GetComponent<LevelLoader>().LoadLevel("LevelManager");
				GameObject[] big_explosions = GameObject.FindGameObjectsWithTag("Big Explosion");
				foreach (GameObject big_ex in big_explosions)
				{
					if (big_ex != this.gameObject)
					{
						DestroyImmediate(big_ex);
					}
				}
				DestroyImmediate(this.gameObject);
				return;
			}
		}

		// The clone is copied before the velocity is set and stays inactive. Activating it later
		// runs its own Start, which increments `nr` again.
		clone = Instantiate(this.gameObject);
		clone.SetActive(false);
		GetComponent<Rigidbody>().velocity = force;
		y = transform.position.y;

		nr++;

		if (nr>5)
		{
			GameObject canvas = GameObject.Find("Canvas");
			canvas.transform.GetChild(0).gameObject.SetActive(true);
			canvas.transform.GetChild(1).gameObject.SetActive(true);
		}
	}

	void Update()
	{
		if (level_loader && InputControll.getMouseDown(0))
		{
			if (nr>5 && !level_loader_started)
			{
				level_loader_started = true;
				level_loader.transform.GetChild(0).gameObject.SetActive(true);
				level_loader.GetComponent<LevelLoader>().LoadLevel("LevelManager");
			}
		}

		if (!active)
		{
			if (transform.position.y > y)
			{
				y = transform.position.y;
			}
			else
			{
				// Triggers only after a 0.5 drop below the highest point seen, not on the first
				// frame of descent.
				if (transform.position.y < y - 0.5f)
				{
					transform.GetChild(0).GetComponent<ParticleSystem>().enableEmission = false;
					transform.GetChild(1).GetComponent<ParticleSystem>().enableEmission = false;
					transform.GetChild(2).gameObject.SetActive(true);
					clone.SetActive(true);
					active = true;
					time = Time.unscaledTime;
				}
			}
		}
		else
		{
			// Unscaled time is used, so this is 9 real seconds whatever the time scale.
			if (Time.unscaledTime - time > 9f)
			{
				Destroy(gameObject);
			}
		}
		transform.LookAt(transform.position+GetComponent<Rigidbody>().velocity);
	}
}
