/*
 * Keeps the camera at `offset` above the local player's first child and draws name labels and
 * health bars in viewport coordinates. OnPreCull does nothing until UpdateNow has been called at
 * least once. The first UpdateNow after PlayerControll.loaded creates one label per player, with
 * each label's index matching its player in `player_real`. Each pre-cull moves the camera, places
 * the labels, syncs the other bars through ShowOtherLives, and then draws the local bar.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraFollow : MonoBehaviour {

	private Vector3 target_pos;
	public Vector3 offset = new Vector3(0f, 15, 0);

	public GameObject live_prefab;
	private GameObject live;
	private float last_live;
	private float last_live_change;
	private bool show_live = false;

	public GameObject name_prefab;
	private GameObject me_name;
	
	public List<GameObject> live_others = new List<GameObject>();
	public List<GameObject> name_real = new List<GameObject>();

	// Use this for initialization
	void Start () {
		live = Instantiate(live_prefab);
		live.SetActive(false);
	}

	/// <summary>
	/// `loaded` ensures labels are created only once, `updated` gates OnPreCull, and `time` marks
	/// the start of a 1.5 s catch-up.
	/// </summary>
	bool loaded = false;
	bool updated = false;
	float time;
	
	public void UpdateNow()
	{
		if (PlayerControll.loaded && !loaded)
		{
			loaded = true;
			
			for (int i = 0; i<PlayerControll.player_real.Count; i++)
			{
				Debug.Log(""+PlayerControll.player_real+PlayerControll.player_real[i].name);
				GameObject p = (GameObject)Instantiate(name_prefab, Vector3.zero, Quaternion.identity);
				p.GetComponent<GUIText>().text = PlayerControll.player_name[i];
				name_real.Add(p);
				if (PlayerControll.player_real[i] == PlayerControll.me_gameObject)
				{
					me_name = p;
				}
			}
		}
		
		updated = true;
	}
	
	void OnPreCull()
	{
		if (!updated)
		{
			return;
		}
		if (!PlayerControll.me_gameObject)
		{
			return;
		}
		Vector3 target_pos = PlayerControll.me_gameObject.transform.GetChild(0).position;
		// A gap over 1.5 starts a catch-up unless one is already running. The lerp factor grows
		// from 0 to 1 over 1.5 s; for example, at 0.75 s each frame closes half the remaining gap.
		// After that the camera snaps.
		if (Vector3.Distance(transform.position, target_pos + offset) > 1.5f){
			if (Time.unscaledTime - time >= 1.5f)
			{
				time = Time.unscaledTime;
			}
		}
		if (Time.unscaledTime - time < 1.5f)
		{
			transform.position = Vector3.Lerp(transform.position, target_pos + offset, (Time.unscaledTime - time)/1.5f);
		}
		else
		{
			transform.position = target_pos + offset;
		}
		
		if (loaded)
		{
			for (int i = 0; i<name_real.Count; i++)
			{
				if (name_real[i])
				{
					if (PlayerControll.player_real[i])
					{
						if (PlayerControll.player_real[i].transform.GetChild(0).gameObject.activeSelf){
							name_real[i].SetActive(true);
							
							float height = 0.08f;
							
							// Labels sit 0.08 of the viewport height above their player.
							name_real[i].transform.position = GetComponent<Camera>().WorldToViewportPoint(PlayerControll.player_real[i].transform.GetChild(0).position)+new Vector3(0f,height,0f);
						}
						else
						{
							name_real[i].SetActive(false);
						}
					}
					else
					{
						name_real[i].SetActive(false);
					}
				}
			}
		}

		ShowOtherLives();

		if (!PlayerControll.me_gameObject.transform.GetChild(0).gameObject.activeSelf)
		{
			if (live)
			{
				live.SetActive(false);
			}
			return;
		}
		// Any health change shows the bar at full colour for 1 s. After that the lerp factor
		// (elapsed − 1) fades it out over the next second.
		if (last_live != PlayerControll.me_live_current)
		{
			last_live_change = Time.unscaledTime;
			show_live = true;
		}
		if (show_live)
		{
			live.transform.GetChild(0).GetComponent<GUITexture>().color = new Color(0f, 1f, 0f, 80f/255f);
			live.transform.GetChild(1).GetComponent<GUITexture>().color = new Color(1f, 0f, 0f, 60f/255f);
		}
		else
		{
			Color health_color = live.transform.GetChild(0).GetComponent<GUITexture>().color;
			Color damage_color = live.transform.GetChild(1).GetComponent<GUITexture>().color;
			live.transform.GetChild(0).GetComponent<GUITexture>().color = Color.Lerp(health_color, new Color(0f, 1f, 0f, 0f), Time.unscaledTime - last_live_change - 1f);
			live.transform.GetChild(1).GetComponent<GUITexture>().color = Color.Lerp(damage_color, new Color(1f, 0f, 0f, 0f), Time.unscaledTime - last_live_change - 1f);
		}
		
		
		live.SetActive(true);
		
		Vector3 pos = GetComponent<Camera>().WorldToViewportPoint(target_pos)+new Vector3(0f,0.12f,0f);
		live.transform.GetChild(0).position = pos;
		live.transform.GetChild(1).position = pos;
		
		Vector3 pos_live = live.transform.GetChild(0).position;
		Vector3 scale = live.transform.GetChild(0).localScale;
		
		// The bar stays anchored at its left edge. Example: at health 50 the width is 0.04 and the
		// centre moves by 0.08·(−0.5+0.25) = −0.02, so the left edge stays at pos − 0.04, the same
		// as a full bar. This formula treats 100 as full health.
		pos_live.x = pos_live.x + 0.08f * (-0.5f+PlayerControll.me_live_current/200);
		scale.x = 0.08f * PlayerControll.me_live_current/100;

		live.transform.GetChild(0).position = pos_live;
		live.transform.GetChild(0).localScale = scale;
		last_live = PlayerControll.me_live_current;
		if (Time.unscaledTime - last_live_change > 1)
		{
			show_live = false;
		}
	}
	
	/// <summary>
	/// Pools one bar per bot, then per other player; the pool grows or shrinks so index i always
	/// pairs with p[i].
	/// </summary>
	void ShowOtherLives(){
		List<GameObject> p = new List<GameObject>();
		for (int i = 0; i< MiniMap.bots.Count; i++)
		{
			p.Add(MiniMap.bots[i]);
		}
		p.AddRange(MiniMap.other_players);
		
		while (live_others.Count < p.Count)
		{
			live_others.Add(Instantiate(live_prefab));
			live_others[live_others.Count-1].transform.GetChild(0).GetComponent<GUITexture>().color = new Color(0f, 1f, 0f, 80f/255f);
			live_others[live_others.Count-1].transform.GetChild(1).GetComponent<GUITexture>().color = new Color(1f, 0f, 0f, 60f/255f);
		}
		while (live_others.Count > p.Count)
		{
			Destroy(live_others[live_others.Count-1]);
			live_others.RemoveAt(live_others.Count-1);
		}

		BotControll b;

		float live;
		float live_current;
		float max_live;
		Vector3 pos;
		bool active;

		for (int i = 0; i<p.Count; i++)
		{
			b = p[i].GetComponent<BotControll>();
			if (b)
			{
				live = b.live;
				live_current = b.live_current;
				max_live = b.me_max_live;
				pos = p[i].transform.position;
				active = p[i].activeSelf;
			}
			else
			{
				live = p[i].GetComponent<PlayerSynchronization>().live;
				live_current = p[i].GetComponent<PlayerSynchronization>().live_current;
				max_live = p[i].GetComponent<PlayerSynchronization>().me_max_live;
				pos = p[i].transform.GetChild(0).position;
				active = p[i].transform.GetChild(0).gameObject.activeSelf;
			}


			// A bar is shown only while that object's live and live_current differ, and only while
			// it is active.
			if (live != live_current && active)
			{
				live_others[i].SetActive(true);
				
				Vector3 pos_screen = GetComponent<Camera>().WorldToViewportPoint(pos)+new Vector3(0f,0.12f,0f);

				live_others[i].transform.GetChild(0).position = pos_screen;
				live_others[i].transform.GetChild(1).position = pos_screen;
				
				Vector3 pos_live = live_others[i].transform.GetChild(0).position;
				Vector3 scale = live_others[i].transform.GetChild(0).localScale;
				
				// The same left-anchored formula as the local bar, using each object's own
				// max_live.
				pos_live.x = pos_live.x + 0.08f * (-0.5f+live_current/(2*max_live));
				scale.x = 0.08f * live_current/max_live;
				
				live_others[i].transform.GetChild(0).position = pos_live;
				live_others[i].transform.GetChild(0).localScale = scale;
			}
			else
			{
				live_others[i].SetActive(false);
			}
		}
	}
}
