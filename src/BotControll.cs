/*
 * Runs a bot on a NavMeshAgent. Only the copy whose NetworkView is its own runs the logic; other
 * copies just apply the synced velocity. In team modes, which is neither free nor story play, the
 * bot takes targets from GameHandlerAll.GetTarget and chases either the flag or enemies. It also
 * keeps the shared team seeking counters balanced: it adds one when it picks the flag and
 * subtracts one when it drops it. The flag carrier runs toward a spawn-derived x instead. In free
 * or story play it simply chases its target. Unscaled timestamps throttle path updates and
 * raycasts (0.25 s), retargeting (2 s) and shots (`me_reload_time`).
 */
using UnityEngine;

public class BotControll : MonoBehaviour {

	public Transform target;


	NavMeshAgent agent;

	float last_shot;
	float last_search;
	float last_update;
	float last_raycast;

	[HideInInspector]
	public bool isTeam1;
	bool active = true;

	/// <summary>
	/// Velocity from the last network read, applied every frame on copies this client does not own.
	/// </summary>
	Vector3 velocity_received = Vector3.zero;
	[HideInInspector]
	public float live = 60f;
	[HideInInspector]
	public float live_current = 60f;
	[HideInInspector]
	public float me_max_live = 60f;
	[HideInInspector]
	public int me_damage = 20;
	[HideInInspector]
	public float me_ki = 2f;
	[HideInInspector]
	public float me_speed = 1f;
	[HideInInspector]
	public float me_reload_time = 1.25f;

	Vector3 last_send_values = new Vector3(-1, -1, -1);
	bool values_changed;

	/// <summary>
	/// Static defaults that are copied into the per-instance values only in free or story play;
	/// other modes keep each instance's own values.
	/// </summary>
	public static float max_live = 60f;
	public static int damage = 20;
	// Use this for initialization
	void Start () {
		agent = GetComponent<NavMeshAgent>();
		last_search = Time.unscaledTime;
		last_shot = Time.unscaledTime;
		last_update = Time.unscaledTime;
		last_raycast = Time.unscaledTime;

		if (GameControll.isFreePlay || GameControll.isStoryPlay)
		{
			me_max_live = max_live;
		}

		live = me_max_live;
		live_current = me_max_live;

		if (GameControll.isFreePlay || GameControll.isStoryPlay)
		{
			me_damage = damage;
		}

		agent.speed = me_speed;
	}

	/// <summary>
	/// Repeats Start's reset of health, damage and timers. SetActive also calls it, so a reused bot
	/// comes back with full health and fresh timers.
	/// </summary>
	void OnEnable(){
		agent = GetComponent<NavMeshAgent>();
		
		if (GameControll.isFreePlay || GameControll.isStoryPlay)
		{
			me_max_live = max_live;
		}
		
		live = me_max_live;
		live_current = me_max_live;
		
		if (GameControll.isFreePlay || GameControll.isStoryPlay)
		{
			me_damage = damage;
		}

		last_search = Time.unscaledTime;
		last_shot = Time.unscaledTime;
		last_update = Time.unscaledTime;
		last_raycast = Time.unscaledTime;

		agent.speed = me_speed;
	}
	
	// Update is called once per frame
	void Update () {
		if (!GetComponent<NetworkView>().isMine)
		{
			GetComponent<Rigidbody>().velocity = velocity_received;
			return;
		}

		// Pins the bot to a height of 1 every frame.
		transform.position = new Vector3(transform.position.x, 1f, transform.position.z);

		// While paused, every timestamp moves forward by the frame's real time, so elapsed
		// intervals do not build up. Without this, the bot would shoot and retarget at once on
		// unpause.
		if (Time.timeScale == 0)
		{
			last_update += Time.unscaledDeltaTime;
			last_shot += Time.unscaledDeltaTime;
			last_raycast += Time.unscaledDeltaTime;
			last_search += Time.unscaledDeltaTime;
			return;
		}

		if (live != live_current)
		{
			// Example: live 40, live_current 60 closes 10·dt of the gap per frame, then snaps once
			// within 0.25.
			if (Mathf.Abs(live - live_current)<0.25f)
			{
				live_current = live;
			}
			else
			{
				live_current = Mathf.Lerp(live_current, live, Time.unscaledDeltaTime*10f);
			}
		}

		if (!active)
		{
			transform.LookAt(transform.position+transform.forward);
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			return;
		}

		bool has_target = target != null;
		if (has_target)
		{
			has_target = target.gameObject.activeSelf;
		}
		
		// Team modes override this with true further down.
		agent.enabled = has_target;
		
		bool p_is_reaching = false;
		if (!GameControll.isFreePlay && !GameControll.isStoryPlay)
		{
			if (target)
			{
				if (target.tag == "Flag")
				{
					// Another object holds the flag, so the bot drops it and undoes the +1 it
					// added when it chose the flag.
					if (FlagControll.fixedTo && FlagControll.fixedTo != this.gameObject)
					{
						target=null;
						if (isTeam1)
						{
							GameHandlerAll.instance.team1_seeking_count -= 1;
						}
						else
						{
							GameHandlerAll.instance.team2_seeking_count -= 1;
						}
					}
				}
				else
				{
					// A target is dropped when both |x| and |z| exceed 500, or when it is
					// inactive.
					if (Mathf.Abs(target.position.x) > 500f && Mathf.Abs(target.position.z) > 500f)
					{
						target = null;
					}
					else if (!target.gameObject.activeSelf)
					{
						target = null;
					}
				}

			}

			if (!target){
				target = GameHandlerAll.instance.GetTarget(transform.position, isTeam1);
				if (target){
					if (target.tag == "Flag"){
						// Stopping distance 0 lets the agent reach the flag itself; enemies are
						// approached to within 2.
						GetComponent<NavMeshAgent>().stoppingDistance = 0f;
						if (isTeam1)
						{
							GameHandlerAll.instance.team1_seeking_count += 1;
						}
						else
						{
							GameHandlerAll.instance.team2_seeking_count += 1;
						}
					}
					else
					{
						GetComponent<NavMeshAgent>().stoppingDistance = 2f;
					}
				}
			}

			agent.enabled = true;
			if (FlagControll.fixedTo == this.gameObject)
			{
				agent.speed = me_speed*1.3f;

				if (Time.unscaledTime - last_update > 0.25f)
				{
					// The carrier moves 1.3× faster toward twice the x that GetSpawnPoint returns
					// for the other team flag value, keeping its own z.
					float x_pos = GameHandlerAll.instance.GetSpawnPoint(new Vector3[]{}, false, !isTeam1, gameObject).x*2f;
					agent.SetDestination(new Vector3(x_pos, 1f, transform.position.z));
					last_update = Time.unscaledTime;
				}

				if (Time.unscaledTime - last_shot > me_reload_time){
					if (Time.unscaledTime - last_raycast > 0.25f)
					{
						RaycastHit rc;
						if (Physics.Raycast(transform.position, transform.forward, out rc, 30f))
						{
							ShotNow(rc.transform);
						}
						last_raycast = Time.unscaledTime;
					}
				}
			}
			else
			{
				agent.speed = me_speed;

				if (Time.unscaledTime - last_update > 0.25f){
					if (target)
					{
						if (target.tag == "Flag"){
							agent.SetDestination(target.position);
						}
						else{
							Vector3 predicted_position = target.position;
							float distance = Vector3.Distance(predicted_position, transform.position);
							// Within `me_ki` the bot leads the target. Example: target speed 3
							// along +x at distance 1.5 gives 3·3·1.5/(4.2·1.7) ≈ 1.89 units ahead.
							if (distance < me_ki){
								p_is_reaching = true;
								predicted_position += target.GetComponent<Rigidbody>().velocity * target.GetComponent<Rigidbody>().velocity.magnitude * distance / 4.2f / 1.7f;
								if (Time.unscaledTime - last_shot > me_reload_time)
								{
									ShotNow(target);
								}
							}
							agent.SetDestination(predicted_position);
						}
					}
					last_update = Time.unscaledTime;
				}

				// Casts a 30-unit ray forward at most every 0.25 s once reloaded; ShotNow decides
				// whether the hit counts as an enemy.
				if (Time.unscaledTime - last_shot > me_reload_time){
					if (Time.unscaledTime - last_raycast > 0.25f){
						RaycastHit rc;
						if (Physics.Raycast(transform.position, transform.forward, out rc, 30f))
						{
							ShotNow(rc.transform);
						}
						last_raycast = Time.unscaledTime;
					}
				}
			}

			// The agent only plans the path; the rigidbody does the moving, using the agent's
			// desired velocity.
			GetComponent<Rigidbody>().velocity = agent.desiredVelocity;
			// Within 2.5 units, and while not leading, the bot turns toward the target by a 5·dt
			// fraction per frame.
			if (target && FlagControll.fixedTo != this.gameObject && !p_is_reaching) {
				if ((transform.position - target.position).sqrMagnitude < 2.5f * 2.5f) {
					Quaternion rot1 = transform.rotation;
					transform.LookAt(target.position);
					Quaternion rot2 = transform.rotation;
					transform.rotation = Quaternion.Lerp(rot1, rot2, Time.unscaledDeltaTime*5f);
				}
			}

			// Every 2 s the bot retargets. It first releases the flag count, so re-picking the
			// flag does not count twice.
			if (Time.unscaledTime - last_search > 2.0f)
			{
				last_search = Time.unscaledTime;
				
				if (target && target.tag == "Flag")
				{
					if (isTeam1)
					{
						GameHandlerAll.instance.team1_seeking_count -= 1;
					}
					else
					{
						GameHandlerAll.instance.team2_seeking_count -= 1;
					}
				}
				
				target = GameHandlerAll.instance.GetTarget(transform.position, isTeam1);
				if (target){
					if (target.tag == "Flag"){
						GetComponent<NavMeshAgent>().stoppingDistance = 0f;
						if (isTeam1)
						{
							GameHandlerAll.instance.team1_seeking_count += 1;
						}
						else
						{
							GameHandlerAll.instance.team2_seeking_count += 1;
						}
					}
					else
					{
						GetComponent<NavMeshAgent>().stoppingDistance = 2f;
					}
				}
			}
		}
		else if (has_target)
		{
			// Free or story play: a fixed 2.5 range and a 1.2 divisor replace `me_ki` and 1.7.
			if (Time.unscaledTime - last_update > 0.25f){
				Vector3 predicted_position = target.position;
				float distance = Vector3.Distance(predicted_position, transform.position);
				if (distance < 2.5f)
				{
					p_is_reaching = true;
					predicted_position += target.GetComponent<Rigidbody>().velocity * target.GetComponent<Rigidbody>().velocity.magnitude * distance / 4.2f / 1.2f;
					if (Time.unscaledTime - last_shot > me_reload_time)
					{
						ShotNow(target);
					}
				}
				agent.SetDestination(predicted_position);
				last_update = Time.unscaledTime;
			}
			
			if (Time.unscaledTime - last_shot > me_reload_time){
				if (Time.unscaledTime - last_raycast > 0.25f){
					RaycastHit rc;
					if (Physics.Raycast(transform.position, transform.forward, out rc, 30f))
					{
						ShotNow(rc.transform);
					}
					last_raycast = Time.unscaledTime;
				}
			}
			
			GetComponent<Rigidbody>().velocity = agent.desiredVelocity;
			if ((transform.position - target.position).sqrMagnitude < 2.5f * 2.5f) {
				if (!p_is_reaching)
				{
					Quaternion rot1 = transform.rotation;
					transform.LookAt(target.position);
					Quaternion rot2 = transform.rotation;
					transform.rotation = Quaternion.Lerp(rot1, rot2, Time.unscaledDeltaTime*5f);
				}
			}
			
			if (Time.unscaledTime - last_search > 2.0f)
			{
				last_search = Time.unscaledTime;
				target = GameHandlerAll.instance.GetTarget(transform.position, isTeam1);
			}
		}
		else
		{
			// With no usable target, the bot asks for one every frame.
			target = GameHandlerAll.instance.GetTarget(transform.position, isTeam1);
		}
	}

	public void SetInactive(){
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		active = false;
		agent.enabled = false;
	}

	public void SetActive(){
		active=true;
		agent.enabled = true;
		OnEnable();
	}

	/// <summary>
	/// In team modes it fires only at bots of the other team, or at players whose team lookup via
	/// the parent differs. In free or story play any "Player" hit counts. The reload timer restarts
	/// only when a shot is fired.
	/// </summary>
	void ShotNow(Transform hit)
	{
		bool should_shot = false;
		if (!GameControll.isFreePlay && !GameControll.isStoryPlay)
		{
			if (hit.transform.tag == "Bot"){
				if (hit.transform.GetComponent<BotControll>().isTeam1 != isTeam1)
				{
					should_shot = true;
				}
				
			}
			else if(hit.transform.tag == "Player"){
				if (GameHandlerAll.instance.GetPlayerTeam1(hit.transform.parent.gameObject) != isTeam1)
				{
					should_shot = true;
				}
			}
		}
		else if(hit.transform.tag == "Player")
		{
			should_shot = true;
		}
		
		if (should_shot)
		{
			// ShotBot receives this bot's own transform, not the hit one.
			GameHandlerAll.instance.ShotBot(transform, me_damage, true, isTeam1);
			last_shot = Time.unscaledTime;
		}
	}

	/***** Network View *****/


	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{

		// Send data to server
		if (stream.isWriting)
		{	
			// The read branch must deserialize the same six values in the same order: position,
			// velocity, rotation, live, live_current, me_max_live.
			Vector3 p_pos = transform.position;
			Vector3 p_velocity = GetComponent<Rigidbody>().velocity;
			Quaternion r = transform.rotation;
			stream.Serialize(ref p_pos);
			stream.Serialize(ref p_velocity);
			stream.Serialize(ref r);
			stream.Serialize(ref live);
			stream.Serialize(ref live_current);
			stream.Serialize(ref me_max_live);
		}
		// Read data from remote client
		else 
		{
			Vector3 p_pos = Vector3.zero;
			velocity_received = Vector3.zero;
			Quaternion r = Quaternion.identity;
			stream.Serialize(ref p_pos);
			stream.Serialize(ref velocity_received);
			stream.Serialize(ref r);
			stream.Serialize(ref live);
			stream.Serialize(ref live_current);
			stream.Serialize(ref me_max_live);
			// An error over 0.7 snaps the position; smaller errors close by a 5·deltaTime
			// fraction.
			if (Vector3.Distance(transform.position, p_pos)>0.7f)
			{
				transform.position = p_pos;
			}
			else
			{
				transform.position = Vector3.Lerp(transform.position, p_pos, Time.deltaTime*5f);
			}

			GetComponent<Rigidbody>().velocity = velocity_received;
			transform.rotation = r;
		}
	}
}
