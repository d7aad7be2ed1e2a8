using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Runs one match. On the host (object named "Server") it starts the server, spawns the bots,
/// the flag and the goals and applies the rules; a joining peer only creates its own fighter.
/// </summary>
public class GameHandlerAll : MonoBehaviour {

	public static bool game_started = false;
	public static float time_game = 0f;
	public static float time_game_old = 0f;
	public static float distance_game = 0;
	public static int distance_game_record = 0;
	public static Transform game_plane;
	public static int capture_level_next = -1;
	public static GameHandlerAll instance;

	public int team1_seeking_count = 0;
	public int team2_seeking_count = 0;
	public float me_live = 100f;

	// Where the host announces its game; every run and test sets 127.0.0.1.
	public string broadcast_ip = "255.255.255.255";
	public int broadcast_port = 17490;

	bool hosting;
	bool ended;
	float last_announce;
	int score1, score2;
	Vector3 last_position;
	List<GameObject> bots = new List<GameObject>();
	List<NetworkPlayer> players = new List<NetworkPlayer>();

	void Awake () {
		instance = this;
		game_started = false;
		// An empty address to connect to means this peer hosts the game.
		hosting = GameControll.ip_to_connect == string.Empty;
		if (hosting)
		{
			name = "Server";
		}
	}

	void Start () {
		capture_level_next = -1;
		FlagControll.fixedTo = null;
		FlagControll.block_object = null;
		last_announce = Time.unscaledTime;

		if (GameControll.isStoryPlay)
		{
			distance_game_record = MyPlayerPrefs.GetInt("StoryLevel" + MyPlayerPrefs.GetInt("StoryLevelCurrent"));
			GameObject bottom = GameObject.Find("Bottom");
			if (bottom)
			{
				game_plane = bottom.transform.GetChild(0);
			}
		}

		StartCoroutine(Begin());
	}

	IEnumerator Begin () {
		// One frame later, so PlayerControll.Start has set the fighter's stats.
		yield return null;
		if (hosting)
		{
			Network.InitializeServer(8, 17489, false);
		}
	}

	void OnServerInitialized () {
		CreateMe();

		if (!GameControll.isFreePlay && !GameControll.isStoryPlay)
		{
			GameObject flag = Network.Instantiate(Resources.Load("Flag"), new Vector3(0f, 1f, 0f), Quaternion.identity, 0) as GameObject;
			FlagControll.gameObject_flag = flag;
			// The goals lie twice as far out as the spawn points, where carrying bots head, deep enough
			// for a bot that stops short: Side 1 on team 1's side (-x).
			CreateSide("Side 1", SpawnPoint(true).x * 2f);
			CreateSide("Side 2", SpawnPoint(false).x * 2f);

			for (int i = PlayerControll.player_real.Count; i < 3; i++)
			{
				SpawnBot(true, SpawnPoint(true));
			}
			int team2_bots = 3 + MyPlayerPrefs.GetInt("CaptureLevelCurrent");
			for (int i = 0; i < team2_bots; i++)
			{
				SpawnBot(false, SpawnPoint(false));
			}
		}
	}

	void OnConnectedToServer () {
		CreateMe();
	}

	void OnPlayerConnected (NetworkPlayer player) {
		players.Add(player);
	}

	void CreateMe () {
		Vector3 spawn = SpawnPoint(true);
		GameObject me = Network.Instantiate(Resources.Load("Player"), spawn, Quaternion.identity, 0) as GameObject;
		PlayerControll.me_gameObject = me;
		MiniMap.me_player = me;

		PlayerData data = me.GetComponent<PlayerData>();
		data.spawn_point.Add(spawn);
		data.isTeam1.Add(true);
		data.weapon.Add(GameControll.weapon);
		// Damage taken is divided by 1 + the skin's health level / 20: by 1.15 at level 3.
		data.resistance.Add(1f + PlayerControll.health_character / 20f);
		me_live = 100f;
		last_position = spawn;

		GetComponent<NetworkView>().RPC("SetPlayerAndName", RPCMode.AllBuffered, me.GetComponent<NetworkView>().viewID,
			GameControll.ipAddress, GameControll.player_name, true, GameControll.weapon, true);

		game_started = true;
	}

	void CreateSide (string name_, float x) {
		GameObject side = new GameObject(name_);
		side.transform.position = new Vector3(x, 1f, 0f);
		side.transform.localScale = new Vector3(6f, 4f, 40f);
		side.AddComponent<BoxCollider>().isTrigger = true;
		// Shots fly through packs, so a goal tagged as one lets them pass; the flag scores by name.
		side.tag = "Pack";
	}

	void SpawnBot (bool isTeam1, Vector3 position) {
		GameObject bot = Network.Instantiate(Resources.Load("Bot"), position, Quaternion.identity, 0) as GameObject;
		BotControll b = bot.GetComponent<BotControll>();
		b.isTeam1 = isTeam1;
		if (GameControll.isFreePlay || GameControll.isStoryPlay)
		{
			b.me_speed = 1f + GameControll.difficulty * 0.5f;
		}
		bots.Add(bot);
		// Team mates show on the minimap beside the players, rivals as bots.
		(isTeam1 ? MiniMap.other_players : MiniMap.bots).Add(bot);
	}

	void Update () {
		if (hosting && Time.unscaledTime - last_announce > 0.5f)
		{
			Announce();
		}

		if (!game_started || ended)
		{
			return;
		}

		time_game += Time.deltaTime;

		Transform body = PlayerControll.me_gameObject.transform.GetChild(0);
		if (GameControll.isStoryPlay && body.gameObject.activeSelf)
		{
			distance_game += Vector3.Distance(last_position, body.position);
			if (game_plane)
			{
				game_plane.position = new Vector3(body.position.x, game_plane.position.y, body.position.z);
			}
		}
		last_position = body.position;

		if (!hosting)
		{
			return;
		}

		if (GameControll.isStoryPlay || (GameControll.isFreePlay && !GameControll.isVersus))
		{
			float next = NextWave();
			if (time_game >= next)
			{
				time_game_old = next;
				GameControll.wave_round++;
				List<Vector3> taken = new List<Vector3>();
				for (int i = 0; i < GameControll.wave_size; i++)
				{
					Vector3 p = GetSpawnPoint(taken.ToArray(), false, false, null);
					taken.Add(p);
					SpawnBot(false, p);
				}
			}
		}
		else if (!GameControll.isFreePlay && time_game >= 240f)
		{
			EndCapture();
		}
	}

	/// <summary>
	/// Wave k starts at spawn_times[k]; after the last one the last gap repeats.
	/// </summary>
	float NextWave () {
		List<float> times = GameControll.spawn_times;
		if (GameControll.wave_round < times.Count)
		{
			return times[GameControll.wave_round];
		}
		if (times.Count > 1)
		{
			return time_game_old + times[times.Count - 1] - times[times.Count - 2];
		}
		return time_game_old + times[0];
	}

	/// <summary>
	/// world digit, name length digit, name, version length digit, version, "A", own address: the
	/// form GameControll.SetNewConnection reads.
	/// </summary>
	void Announce () {
		last_announce = Time.unscaledTime;
		// The name's length is one digit, so at most its first 9 characters are announced.
		string name_ = GameControll.player_name.Length > 9 ? GameControll.player_name.Substring(0, 9) : GameControll.player_name;
		string text = GameControll.world + "" + name_.Length + name_
			+ GameControll.bundle_version_code.Length + GameControll.bundle_version_code + "A" + GameControll.ipAddress;
		byte[] data = Encoding.UTF8.GetBytes(text);
		UdpClient udp = new UdpClient();
		udp.EnableBroadcast = true;
		udp.Send(data, data.Length, broadcast_ip, broadcast_port);
		udp.Close();
	}

	WorldSettings GetWorldSettings () {
		return GameObject.Find("Worlds").transform.FindChild("World" + GameControll.world).GetChild(0).GetComponent<WorldSettings>();
	}

	Vector3 SpawnPoint (bool isTeam1) {
		return GetSpawnPoint(new Vector3[]{}, false, isTeam1, null);
	}

	public Vector3 GetSpawnPoint (Vector3[] taken, bool isPlayer, bool isTeam1, GameObject who) {
		WorldSettings settings = GetWorldSettings();
		Vector3[] points = isTeam1 ? settings.spawn_points : settings.spawn_points2;
		List<Vector3> free = new List<Vector3>();
		for (int i = 0; i < points.Length; i++)
		{
			if (System.Array.IndexOf(taken, points[i]) < 0)
			{
				free.Add(points[i]);
			}
		}
		if (free.Count == 0)
		{
			return points[Random.Range(0, points.Length)];
		}
		return free[Random.Range(0, free.Count)];
	}

	public bool GetPlayerTeam1 (GameObject player) {
		return player.GetComponent<PlayerData>().last_isTeam1();
	}

	bool GetTeam1 (GameObject fighter) {
		if (fighter.GetComponent<BotControll>())
		{
			return fighter.GetComponent<BotControll>().isTeam1;
		}
		return GetPlayerTeam1(fighter.transform.parent.gameObject);
	}

	public Transform GetTarget (Vector3 from, bool isTeam1) {
		bool team_match = !GameControll.isFreePlay && !GameControll.isStoryPlay;
		if (team_match)
		{
			int seeking = isTeam1 ? team1_seeking_count : team2_seeking_count;
			if (FlagControll.gameObject_flag && !FlagControll.fixedTo && seeking < 2)
			{
				return FlagControll.gameObject_flag.transform;
			}
			if (FlagControll.fixedTo && GetTeam1(FlagControll.fixedTo) != isTeam1)
			{
				return FlagControll.fixedTo.transform;
			}
		}

		List<Transform> rivals = new List<Transform>();
		for (int i = 0; i < PlayerControll.player_real.Count; i++)
		{
			GameObject p = PlayerControll.player_real[i];
			if (p && p.transform.GetChild(0).gameObject.activeSelf && (!team_match || GetPlayerTeam1(p) != isTeam1))
			{
				rivals.Add(p.transform.GetChild(0));
			}
		}
		if (team_match)
		{
			for (int i = 0; i < bots.Count; i++)
			{
				// Dead bots wait far out until they respawn.
				if (bots[i] && bots[i].GetComponent<BotControll>().isTeam1 != isTeam1 && Mathf.Abs(bots[i].transform.position.x) < 500f)
				{
					rivals.Add(bots[i].transform);
				}
			}
		}

		Transform nearest = null;
		for (int i = 0; i < rivals.Count; i++)
		{
			if (!nearest || Vector3.Distance(from, rivals[i].position) < Vector3.Distance(from, nearest.position))
			{
				nearest = rivals[i];
			}
		}
		return nearest;
	}

	public void ShotBot (Transform bot, int damage, bool large, bool isTeam1) {
		GameObject shot = Network.Instantiate(Resources.Load("Shot"), bot.position + bot.forward, bot.rotation, 0) as GameObject;
		// The players' shots fly 6 units per second.
		SetShot(shot, bot.forward * 6f, "bot", damage, large, isTeam1, bot);
	}

	[RPC]
	public void Shot (Vector3 position, Vector3 velocity, int kind, NetworkViewID id, string ip, int damage, bool destroy_on_not) {
		GameObject player = GameObject.Find("player: " + ip);
		GameObject shot = Instantiate(Resources.Load("Shot"), position, Quaternion.LookRotation(velocity)) as GameObject;
		shot.GetComponent<NetworkView>().viewID = id;
		// The shot is named after the shooter's ip, so Damage can credit the kill.
		SetShot(shot, velocity, ip, damage, false, GetPlayerTeam1(player), player.transform.GetChild(0));
	}

	void SetShot (GameObject shot, Vector3 velocity, string name_, int damage, bool large, bool isTeam1, Transform my_player) {
		shot.name = name_;
		shot.GetComponent<Rigidbody>().velocity = velocity;
		ShotControll s = shot.GetComponent<ShotControll>();
		s.my_player = my_player;
		s.damage = damage;
		s.large = large;
		s.isTeam1 = isTeam1;
	}

	public void Explode (Vector3 position, int kind, bool large) {
		GameObject explosion = Instantiate(Resources.Load("Explosion"), position, Quaternion.identity) as GameObject;
		if (large)
		{
			explosion.transform.localScale = new Vector3(2f, 2f, 2f);
		}
		// "Show Explosion" is stored inverted: 0 shows the flash (child 0); the sound (child 1)
		// plays either way.
		if (PlayerPrefs.GetInt("Show Explosion") != 0)
		{
			Destroy(explosion.transform.GetChild(0).gameObject);
		}
		explosion.transform.GetChild(1).GetComponent<SoundControll>().PlaySound(kind);
	}

	public void Damage (Vector3 position, GameObject hit, string shot_name, int damage, bool large, bool isTeam1) {
		if (ended)
		{
			return;
		}
		bool team_match = !GameControll.isFreePlay && !GameControll.isStoryPlay;
		bool versus = GameControll.isFreePlay && GameControll.isVersus;
		GameObject shooter = GameObject.Find("player: " + shot_name);

		if (hit.tag == "Player")
		{
			// A second shot in the same step finds the fighter already dead.
			if (!hit.activeSelf)
			{
				return;
			}
			GameObject player = hit.transform.parent.gameObject;
			// Team mates are spared unless friendly fire is on; in versus everyone is a rival.
			if (!GameControll.isFriendlyFire && !versus && GetPlayerTeam1(player) == isTeam1)
			{
				return;
			}
			PlayerData data = player.GetComponent<PlayerData>();
			float live = data.last_live() - damage / data.last_resistance();
			data.live.Add(live);
			if (player == PlayerControll.me_gameObject)
			{
				me_live = Mathf.Max(live, 0f);
			}
			if (live > 0f)
			{
				return;
			}

			hit.SetActive(false);
			Killed(shooter, hit);
			data.deaths.Add(data.last_of_deaths() + 1);
			NetworkPlayer victim = GetNetworkPlayer(player);
			GetComponent<NetworkView>().RPC("Die", victim);
			GetComponent<NetworkView>().RPC("UpdateKD", victim, data.last_of_kills(), data.last_of_deaths());

			if (!team_match && !versus && player == PlayerControll.me_gameObject)
			{
				EndSurvive();
			}
			else
			{
				StartCoroutine(RespawnPlayer(player));
			}
		}
		else if (hit.tag == "Bot")
		{
			BotControll bot = hit.GetComponent<BotControll>();
			if (bot.live <= 0f || !GameControll.isFriendlyFire && bot.isTeam1 == isTeam1)
			{
				return;
			}
			bot.live -= damage;
			if (bot.live > 0f)
			{
				return;
			}

			Killed(shooter, hit);
			if (team_match)
			{
				StartCoroutine(RespawnBot(bot));
			}
			else
			{
				bots.Remove(hit);
				MiniMap.bots.Remove(hit);
				Network.Destroy(hit);
			}
		}
	}

	void Killed (GameObject shooter, GameObject victim) {
		// A dead carrier drops the flag and cannot take it back at once.
		if (FlagControll.fixedTo == victim)
		{
			FlagControll.fixedTo = null;
			FlagControll.block_object = victim;
		}
		if (!shooter)
		{
			return;
		}
		PlayerData data = shooter.GetComponent<PlayerData>();
		data.kills.Add(data.last_of_kills() + 1);
		NetworkPlayer player = GetNetworkPlayer(shooter);
		GetComponent<NetworkView>().RPC("Kill", player);
		GetComponent<NetworkView>().RPC("UpdateKD", player, data.last_of_kills(), data.last_of_deaths());
	}

	NetworkPlayer GetNetworkPlayer (GameObject player) {
		for (int i = 0; i < players.Count; i++)
		{
			if (player.name == "player: " + players[i].ipAddress)
			{
				return players[i];
			}
		}
		return Network.player;
	}

	IEnumerator RespawnPlayer (GameObject player) {
		Transform body = player.transform.GetChild(0);
		yield return new WaitForSeconds(3f);
		body.position = SpawnPoint(GetPlayerTeam1(player));
		player.GetComponent<PlayerData>().live.Add(100f);
		if (player == PlayerControll.me_gameObject)
		{
			me_live = 100f;
		}
		body.gameObject.SetActive(true);
	}

	IEnumerator RespawnBot (BotControll bot) {
		bot.SetInactive();
		bot.transform.position = new Vector3(1000f, 1f, 1000f);
		yield return new WaitForSeconds(3f);
		bot.transform.position = SpawnPoint(bot.isTeam1);
		bot.SetActive();
	}

	public void Side1 () {
		Goal(false);
	}

	public void Side2 () {
		Goal(true);
	}

	void Goal (bool isTeam1) {
		if (ended)
		{
			return;
		}
		if (isTeam1)
		{
			score1++;
		}
		else
		{
			score2++;
		}
		DebugChat.addLine("Goal! Team 1 " + score1 + " : " + score2 + " Team 2");
		// FlagControll calls this before it lets go of the flag, so the carrier is still known.
		if (PlayerControll.me_gameObject && FlagControll.fixedTo == PlayerControll.me_gameObject.transform.GetChild(0).gameObject)
		{
			GameControll.my_touchdowns++;
		}
		if (score1 >= 3 || score2 >= 3)
		{
			EndCapture();
		}
	}

	void EndSurvive () {
		if (GameControll.isStoryPlay)
		{
			int distance = (int) distance_game;
			GameControll.my_distance_run = distance;
			if (distance > distance_game_record)
			{
				MyPlayerPrefs.SetInt("StoryLevel" + MyPlayerPrefs.GetInt("StoryLevelCurrent"), distance);
			}
			End("Game over! " + distance + " meter");
		}
		else
		{
			if (GameControll.wave_round > MyPlayerPrefs.GetInt("Highscore: " + GameControll.level))
			{
				MyPlayerPrefs.SetInt("Highscore: " + GameControll.level, GameControll.wave_round);
			}
			End("Game over! Wave " + GameControll.wave_round);
		}
	}

	void EndCapture () {
		if (score1 > score2)
		{
			int level = MyPlayerPrefs.GetInt("CaptureLevelCurrent");
			// Stored as 240 less the seconds taken, so a faster win is a higher value.
			int result = 240 - (int) time_game;
			if (result > MyPlayerPrefs.GetInt("CaptureLevel" + level))
			{
				MyPlayerPrefs.SetInt("CaptureLevel" + level, result);
			}
			if (level == MyPlayerPrefs.GetInt("CaptureLevel"))
			{
				MyPlayerPrefs.SetInt("CaptureLevel", level + 1);
				capture_level_next = level + 1;
			}
			End("You won!");
		}
		else
		{
			End("You lost!");
		}
	}

	void End (string line) {
		if (ended)
		{
			return;
		}
		ended = true;
		DebugChat.addLine(line);
		StartCoroutine(Leave());
	}

	IEnumerator Leave () {
		yield return new WaitForSeconds(3f);
		Network.Disconnect(0);
		GameObject load = Instantiate(Resources.Load("LevelLoader", typeof(GameObject))) as GameObject;
		load.GetComponent<LevelLoader>().LoadLevel("LevelManager");
	}

	/// <summary>
	/// The server records a joining player's name and team (all players play for team 1).
	/// </summary>
	[RPC]
	public void SetUpName (string ip_, string name_) {
		DebugChat.addLine(name_ + " joined");
		GameObject player = GameObject.Find("player: " + ip_);
		if (player)
		{
			player.GetComponent<PlayerData>().isTeam1.Add(true);
		}
	}
}
