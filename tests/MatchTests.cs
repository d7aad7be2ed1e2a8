/*
 * Plays whole matches from the menu scene and checks what they leave behind: kills, deaths, goals,
 * saved prefs, network serialization, touch controls, reloading and the minimap. Menu resets the
 * host, registers the scenes, loads LevelManager and names the player. StartServer then hosts,
 * replaces GameControll.spawn_times and runs 40 steps, and Hosted chains the two with editor mouse
 * input. The tests reach the game through statics such as GameControll, PlayerControll,
 * FlagControll and MyPlayerPrefs, which they read and set directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Xunit;

public class MatchTests
{
	// Hosts a match from the menu, as the game does: a name, StartServer, then the "Gameroom".
	// Waves come at the given times; the editor's mouse aims and fires.
	static GameHandlerAll Hosted(bool free, params float[] waves)
	{
		Menu(true, free);
		return StartServer(waves);
	}

	// The menu of a fresh game, in the editor or on the phone (the host's default).
	static void Menu(bool editor, bool free)
	{
		Host.Reset();
		Scenes.Register();
		if (editor)
		{
			// Without these lines the host stays on its default phone platform, which
			// FighterRunsAimsShootsAndReloadsByTouch relies on to drive the fighter through
			// Input.touches instead.
			Application.isEditor = true;
			Application.platform = RuntimePlatform.LinuxEditor;
		}
		GameControll.isFreePlay = free;
		Application.LoadLevel("LevelManager");
		Host.Run(10);
		GameControll.gameControll.name_field.text = "Bob";
	}

	static GameHandlerAll StartServer(params float[] waves)
	{
		GameControll.gameControll.StartServer();
		// The wave times are put in place after StartServer but before any step runs; later a test
		// overwrites spawn_times[0] with 0 to bring a wave in at once.
		GameControll.spawn_times = new List<float>(waves);
		Host.Run(40);
		Assert.Equal("127.0.0.1", GameHandlerAll.instance.broadcast_ip);
		return GameHandlerAll.instance;
	}

	static Transform Me()
	{
		// Position, Rigidbody and activeSelf of the player's fighter are on this first child, not
		// on the object PlayerControll keeps, and a dead fighter is this child switched off.
		return PlayerControll.me_gameObject.transform.GetChild(0);
	}

	static BotControll Bot(int i)
	{
		return MiniMap.bots[i].GetComponent<BotControll>();
	}

	// Mouse above the screen's centre aims along +x.
	static void Fire(int shots)
	{
		// x 640 is the middle of the 1280 x 720 screen and y 720 its top edge.
		Input.mousePosition = new Vector3(640f, 720f, 0f);
		for (int i = 0; i < shots; i++)
		{
			// One step with the button down, a release, then 20 steps, so each press counts as its
			// own click.
			Input.PressMouse(0);
			Host.Frame();
			Input.ReleaseMouse(0);
			Host.Run(20);
		}
	}

	static void Die(GameObject body)
	{
		// 1000 damage is ten times the 100 a fighter starts with, so one call kills whatever body
		// it names.
		GameHandlerAll.instance.Damage(body.transform.position, body, "bot", 1000, true, false);
	}

	[Fact]
	public void HostedCoopMatchKillsABotAndSavesTheResult()
	{
		// Times 0.2 and 1000 bring the first wave in almost at once and keep the second out of
		// reach.
		GameHandlerAll game = Hosted(true, 0.2f, 1000f);
		Assert.Equal("Server", game.name);
		Assert.True(GameHandlerAll.game_started);
		Assert.Equal(1, GameControll.wave_round);
		BotControll bot = Bot(0);
		// Three units along +x, the line Fire aims on, so the shots reach the bot; a destroyed
		// Unity object tests false, which is what the next assert checks.
		bot.transform.position = Me().position + new Vector3(3f, 0f, 0f);
		Fire(8);
		Assert.False(bot);
		Assert.Equal(1, GameControll.my_kills);
		Assert.Equal("Kills: 1", GameObject.Find("Kills").GetComponent<Text>().text);

		// Dying ends the free-play match: 240 steps later the menu is loaded, the result is stored
		// under "Highscore: 0" and the kill is added to the statistics total.
		Die(Me().gameObject);
		Host.Run(240);
		Assert.Equal("LevelManager", Application.loadedLevelName);
		Assert.Equal(1, MyPlayerPrefs.GetInt("Highscore: 0"));
		Assert.Equal("Total Kills: 1", GameControll.gameControll.settings_panel.transform.FindChild("Statistics").FindChild("TotalKills").GetComponent<Text>().text);
	}

	[Fact]
	public void BotFindsAndShootsThePlayer()
	{
		GameHandlerAll game = Hosted(true, 0.2f, 1000f);
		BotControll bot = Bot(0);
		bot.transform.position = Me().position + new Vector3(6f, 0f, 0f);
		// The agent turns the chasing bot toward the player before it is within 2.5 units.
		Host.Run(30);
		Assert.True(Vector3.Distance(bot.transform.position, Me().position) > 2.5f);
		// forward.x below -0.99 means the bot faces almost straight along -x, from x + 6 back
		// toward the player at x.
		Assert.True(bot.transform.forward.x < -0.99f);
		Host.Run(270);
		// After 270 more steps the bot targets the fighter and has hit it, and GameHandlerAll's
		// live matches PlayerControll's static copy.
		Assert.Equal(Me(), bot.target);
		Assert.True(game.me_live < 100f);
		Assert.Equal(game.me_live, PlayerControll.me_live);
	}

	[Fact]
	public void FlagCarriedIntoSide2ScoresForTeam1()
	{
		Hosted(false);
		GameObject flag = GameObject.FindGameObjectsWithTag("Flag")[0];
		Me().position = flag.transform.position;
		Host.Run(2);
		Assert.Equal(Me().gameObject, FlagControll.fixedTo);
		Me().position = GameObject.Find("Side 2").transform.position;
		// Reaching Side 2 scores a touchdown, frees the flag, puts it back at (0, 1, 0) and writes
		// the score into the chat.
		Host.Run(3);
		Assert.Equal(1, GameControll.my_touchdowns);
		Assert.Null(FlagControll.fixedTo);
		Assert.Equal(new Vector3(0f, 1f, 0f), flag.transform.position);
		Assert.Contains("Team 1 1 : 0 Team 2", GameObject.Find("DebugChat").GetComponentInChildren<Text>().text);
	}

	// Shots fly through the goal volumes: one from the player crosses Side 2 and hits a bot behind it.
	[Fact]
	public void ShotCrossesAGoalAndHitsABotBehindIt()
	{
		GameHandlerAll game = Hosted(false);
		Vector3 side = GameObject.Find("Side 2").transform.position;
		// s is +1 when Side 2 lies on the +x half and -1 otherwise, so each offset points away
		// from the centre: with Side 2 at x = 14 the bot stands at 19 and the shot starts at 10.
		float s = side.x > 0f ? 1f : -1f;
		BotControll bot = Bot(0);
		bot.SetInactive();
		bot.transform.position = side + new Vector3(s * 5f, 0f, 0f);
		// Starting 4 units before the goal and moving at 30 along the same line, the shot crosses
		// Side 2 before it can reach the bot 5 units beyond.
		game.Shot(side - new Vector3(s * 4f, 0f, 0f), new Vector3(s * 30f, 0f, 0f), 0, Network.AllocateViewID(), GameControll.ipAddress, 10, false);
		Host.Run(30);
		Assert.Equal(50f, bot.live);
	}

	// Two shots that enter one fighter in the same step count one death, or one kill.
	[Fact]
	public void TwoShotsInOneStepCountOneDeathAndOneKill()
	{
		GameHandlerAll game = Hosted(false);
		// Away from the spawn points, where a team mate may stand in the way.
		Me().position = new Vector3(-6f, 1f, -8f);
		Transform shooter = new GameObject("Shooter").transform;
		// The shooter stands 1.7 units along +z and looks back at the fighter, so both ShotBot
		// shots head straight into it.
		shooter.position = Me().position + new Vector3(0f, 0f, 1.7f);
		shooter.LookAt(Me().position);
		game.ShotBot(shooter, 1000, true, false);
		game.ShotBot(shooter, 1000, true, false);
		Host.Run(5);
		Assert.False(Me().gameObject.activeSelf);
		Assert.Equal(1, GameControll.my_deaths);

		BotControll bot = Bot(0);
		bot.SetInactive();
		bot.transform.position = new Vector3(6f, 1f, -8f);
		for (int i = 0; i < 2; i++)
		{
			// Both shots start 0.7 units short of the bot and move along +z, and both exist before
			// the 5 steps run.
			game.Shot(bot.transform.position - new Vector3(0f, 0f, 0.7f), new Vector3(0f, 0f, 6f), 0, Network.AllocateViewID(), GameControll.ipAddress, 1000, false);
		}
		Host.Run(5);
		Assert.Equal(1, GameControll.my_kills);
	}

	// A match lost on time takes no goals or hits afterwards: no unlock for a later 3 : 0.
	[Fact]
	public void NothingCountsAfterTheMatchHasEnded()
	{
		GameHandlerAll game = Hosted(false);
		// Setting time_game to 240 runs the clock out, so a single step ends the match as lost.
		GameHandlerAll.time_game = 240f;
		Host.Run(1);
		Text chat = GameObject.Find("DebugChat").GetComponentInChildren<Text>();
		Assert.Contains("You lost!", chat.text);
		// These three goals would be the 3 : 0 that unlocks CaptureLevel 1 in
		// WinningTheHighestCaptureLevelUnlocksTheNext.
		game.Side2();
		game.Side2();
		game.Side2();
		Die(Me().gameObject);
		Assert.DoesNotContain("Goal!", chat.text);
		Assert.Equal(0, MyPlayerPrefs.GetInt("CaptureLevel"));
		Assert.True(Me().gameObject.activeSelf);
	}

	[Fact]
	public void ShotPushesABox()
	{
		Hosted(true, 1000f);
		Rigidbody body = GameObject.FindGameObjectsWithTag("Box")[0].GetComponent<Rigidbody>();
		// Three units on the -x side of the box, so the +x shot hits it.
		Me().position = body.transform.position - new Vector3(3f, 0f, 0f);
		Fire(1);
		Assert.True(body.velocity.x > 0f);
		Assert.True(GameObject.Find("Explosion"));
	}

	/// <summary>
	/// Sends OnSerializeNetworkView with a new, empty BitStream for the object's scripts to write
	/// into; Read passes a BitStream made from the written one to another object, whose scripts
	/// should read the same values back.
	/// </summary>
	static BitStream Write(GameObject from)
	{
		BitStream written = new BitStream();
		Host.Send(from, "OnSerializeNetworkView", written, new NetworkMessageInfo());
		return written;
	}

	static void Read(GameObject to, BitStream written)
	{
		Host.Send(to, "OnSerializeNetworkView", new BitStream(written), new NetworkMessageInfo());
	}

	[Fact]
	public void EachCopyReadsBackWhatAnotherWrote()
	{
		Hosted(true, 0.2f, 1000f);
		GameObject copy = Object.Instantiate(PlayerControll.me_gameObject);
		Host.Run(1);
		Me().position = new Vector3(-5f, 1f, 2f);
		Me().GetComponent<Rigidbody>().velocity = new Vector3(1f, 0f, 0f);
		PlayerControll.me_live = 40f;
		Read(copy, Write(PlayerControll.me_gameObject));
		Assert.Equal(new Vector3(-5f, 1f, 2f), copy.transform.GetChild(0).position);
		Assert.Equal(new Vector3(1f, 0f, 0f), copy.transform.GetChild(0).GetComponent<Rigidbody>().velocity);
		Assert.Equal(40f, copy.GetComponent<PlayerSynchronization>().live);

		BotControll bot = Bot(0);
		BotControll bot2 = Object.Instantiate(bot);
		bot.live = 25f;
		bot.transform.position += new Vector3(5f, 0f, 0f);
		Read(bot2.gameObject, Write(bot.gameObject));
		Assert.Equal(bot.transform.position, bot2.transform.position);
		Assert.Equal(25f, bot2.live);

		GameObject flag = Object.Instantiate(Resources.Load("Flag")) as GameObject;
		GameObject flag2 = Object.Instantiate(flag);
		// fixedTo is one static shared by both flags, so it is set only while writing and cleared
		// before reading; reading must restore it and move flag2 onto the carrier.
		FlagControll.fixedTo = Me().gameObject;
		BitStream written = Write(flag);
		FlagControll.fixedTo = null;
		Read(flag2, written);
		Assert.Equal(Me().gameObject, FlagControll.fixedTo);
		Assert.Equal(Me().position, flag2.transform.position);

		TransformSynchronization t = new GameObject("A").AddComponent<TransformSynchronization>();
		TransformSynchronization t2 = new GameObject("B").AddComponent<TransformSynchronization>();
		// Only x and z are carried: (3, 4, 5) arrives as (3, 0, 5).
		t.position_x = t.position_z = true;
		t.transform.position = new Vector3(3f, 4f, 5f);
		Read(t2.gameObject, Write(t.gameObject));
		Assert.Equal(new Vector3(3f, 0f, 5f), t2.transform.position);
	}

	[Fact]
	public void TeamMatesHurtEachOtherOnlyWithFriendlyFire()
	{
		GameHandlerAll game = Hosted(true, 0.2f, 1000f);
		BotControll bot = Bot(0);
		// The bot loses 10 each time, 50 to 40 without friendly fire and 40 to 30 with it, while
		// 10 from the player's own address leaves me_live at 100.
		game.Damage(bot.transform.position, bot.gameObject, "bot", 10, true, false);
		Assert.Equal(40f, bot.live);
		game.Damage(Me().position, Me().gameObject, GameControll.ipAddress, 10, false, true);
		Assert.Equal(100f, game.me_live);
		GameControll.isFriendlyFire = true;
		game.Damage(bot.transform.position, bot.gameObject, "bot", 10, true, false);
		Assert.Equal(30f, bot.live);
	}

	[Fact]
	public void DeadCarrierDropsTheBlockedFlagAndRespawns()
	{
		GameHandlerAll game = Hosted(false);
		GameObject flag = GameObject.FindGameObjectsWithTag("Flag")[0];
		Me().position = flag.transform.position;
		Host.Run(2);
		// Dying while carrying drops the flag: fixedTo clears and block_object names the dead
		// fighter, which is back at full live 200 steps later.
		Die(Me().gameObject);
		Assert.Null(FlagControll.fixedTo);
		Assert.Equal(Me().gameObject, FlagControll.block_object);
		Assert.False(Me().gameObject.activeSelf);
		Assert.Equal(1, GameControll.my_deaths);
		Host.Run(200);
		Assert.True(Me().gameObject.activeSelf);
		Assert.Equal(100f, game.me_live);
	}

	[Fact]
	public void WavesStartAtTheirSpawnTimesAndTheLastGapRepeats()
	{
		Hosted(true, 1f, 2f);
		// Before time 1 no wave has come; each 60 steps brings one more, the first with two bots,
		// the third after the same gap of 2 - 1 = 1.
		Assert.Equal(0, GameControll.wave_round);
		Host.Run(60);
		Assert.Equal(1, GameControll.wave_round);
		Assert.Equal(2, MiniMap.bots.Count);
		Host.Run(60);
		Assert.Equal(2, GameControll.wave_round);
		Host.Run(60);
		Assert.Equal(3, GameControll.wave_round);
	}

	[Fact]
	public void ResultsAreSavedOnlyWhenBetter()
	{
		// With 5 stored, this match's result of 1 is lower and not saved; with 0 stored, the 1
		// replaces it.
		foreach (int stored in new[] { 5, 0 })
		{
			Hosted(true, 0.2f, 1000f);
			MyPlayerPrefs.SetInt("Highscore: 0", stored);
			Die(Me().gameObject);
			Assert.Equal(stored == 5 ? 5 : 1, MyPlayerPrefs.GetInt("Highscore: 0"));
		}
	}

	[Fact]
	public void WinningTheHighestCaptureLevelUnlocksTheNext()
	{
		GameHandlerAll game = Hosted(false);
		// A 3 : 0 win unlocks CaptureLevel 1 and stores over 230 for level 0, which the menu's
		// capture list, showing 240 minus the stored value, would read as under 10 sec.
		game.Side2();
		game.Side2();
		game.Side2();
		Assert.Equal(1, MyPlayerPrefs.GetInt("CaptureLevel"));
		Assert.True(MyPlayerPrefs.GetInt("CaptureLevel0") > 230);
		Host.Run(240);
		Assert.Equal("LevelManager", Application.loadedLevelName);
		Assert.Equal(1, MyPlayerPrefs.GetInt("CaptureLevelCurrent"));
	}

	[Fact]
	public void AnnouncementListsAJoinButton()
	{
		// The announcement carries the first 9 characters of a longer name.
		Menu(true, false);
		GameControll.gameControll.name_field.text = "Christopher1";
		StartServer();
		Receiver receiver = new GameObject("Receiver").AddComponent<Receiver>();
		Host.Run(40);
		string text = receiver.getReceived();
		Application.LoadLevel("LevelManager");
		GameControll menu = GameControll.gameControll;
		menu.join_panel.SetActive(true);
		// An announcement carrying the menu's own address is not listed (see MenuTests), so the
		// address is changed first.
		GameControll.ipAddress = "10.0.0.2";
		menu.SetNewConnection(text);
		Assert.Equal("Join Christoph", menu.join_buttons[0].GetComponentInChildren<Text>().text);
		Assert.Equal("127.0.0.1", menu.ip_connect[0]);
		Assert.Equal(3, menu.world_connect[0]);
	}

	[Fact]
	public void FighterSpeedIsTheSameInASecondMatch()
	{
		Hosted(true, 1000f);
		float speed = PlayerControll.speed;
		Application.LoadLevel("LevelManager");
		Host.Run(10);
		StartServer(1000f);
		Assert.Equal(speed, PlayerControll.speed);
	}

	// A finger on the phone's screen for some frames, the last one ending it, then lifted. The
	// sticks' centres lie 148 px in from the bottom corners of the 1280 x 720 screen.
	static void Press(float x, float y, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			// The first frame begins the touch, the last ends it and those between move it.
			TouchPhase phase = i == 0 ? TouchPhase.Began : i == frames - 1 ? TouchPhase.Ended : TouchPhase.Moved;
			Input.touches = new[] { new Touch { position = new Vector2(x, y), phase = phase } };
			Host.Frame();
		}
		Input.touches = new Touch[0];
		Host.Frame();
	}

	[Fact]
	public void FighterRunsAimsShootsAndReloadsByTouch()
	{
		Menu(false, true);
		GameHandlerAll game = StartServer(1000f);
		Vector3 start = Me().position;
		Transform feet = Me().FindChild("Feet");
		// 100 px right of the left stick's centre at (148, 148), so the fighter runs along +x and
		// its feet swing as mirror images.
		Press(248f, 148f, 10);
		Assert.True(Me().position.x > start.x + 0.4f);
		Assert.NotEqual(0f, feet.GetChild(0).localPosition.x);
		Assert.Equal(-feet.GetChild(0).localPosition.x, feet.GetChild(1).localPosition.x, 4);

		Image fill = GameObject.Find("ClipSize").GetComponentInChildren<Image>();
		// 100 px above the right stick's centre at (1132, 148): as with the mouse, up on the
		// screen aims along +x, and one shot out of a clip of 15 leaves 14 / 15.
		Press(1132f, 248f, 8);
		Host.Frame();
		Assert.True(PlayerControll.look_dir.x > 0.5f);
		Assert.True(GameObject.Find(GameControll.ipAddress).GetComponent<Rigidbody>().velocity.x > 5f);
		Assert.Equal(14f / 15f, fill.fillAmount);

		GameObject reloading = GameObject.Find("Canvas").transform.FindChild("Reloading").gameObject;
		// Selecting the object holding the clip image starts a reload; 15 shots later another
		// starts by itself.
		EventSystem.current.currentSelectedGameObject = fill.transform.parent.gameObject;
		Host.Run(2);
		Assert.True(reloading.activeSelf);
		Assert.Equal("Reloading...", reloading.GetComponent<Text>().text);
		EventSystem.current.currentSelectedGameObject = null;
		Host.Run(8);
		Assert.False(reloading.activeSelf);
		Assert.Equal(1f, fill.fillAmount);
		for (int i = 0; i < 15; i++)
		{
			Press(1132f, 248f, 3);
		}
		Host.Run(2);
		Assert.True(reloading.activeSelf);
		Host.Run(120);
		Assert.False(reloading.activeSelf);

		for (int i = 0; i < 3; i++)
		{
			Write(PlayerControll.me_gameObject);
		}
		Host.Run(60);
		Assert.Equal("FPS: 59", GameObject.Find("FPS").GetComponent<Text>().text);
		Assert.Equal("Sendrate: 3 (15)", GameObject.Find("Sendrate").GetComponent<Text>().text);

		GameObject label = Camera.main.GetComponent<CameraFollow>().name_real[0];
		// The name label shows Bob at height 0.58; 46 damage then shrinks the live bar to a scale
		// of 0.048.
		Assert.Equal("Bob", label.GetComponent<GUIText>().text);
		Assert.Equal(0.58f, label.transform.position.y, 3);
		game.Damage(Me().position, Me().gameObject, "bot", 46, true, false);
		Host.Run(60);
		Assert.Equal(0.048f, GameObject.Find("Live").transform.GetChild(0).localScale.x, 3);

		GameControll.spawn_times[0] = 0f;
		Host.Run(2);
		Vector3 bot = Bot(0).transform.position;
		// x maps -16..16 onto 0..200 and z -9..9 onto 0..200, then shifts by (-378, -218): a bot
		// at x = 0, z = 0 gives (-278, -118).
		Vector3 dot = new Vector3((bot.x + 16f) / 32f * 200f - 378f, (bot.z + 9f) / 18f * 200f - 218f, 0f);
		List<Vector3> points = new List<Vector3>();
		Transform canvas = GameObject.Find("Canvas").transform;
		for (int i = 0; i < canvas.childCount; i++)
		{
			points.Add(canvas.GetChild(i).GetComponent<RectTransform>().anchoredPosition3D);
		}
		Assert.Contains(dot, points);
	}

	// Upgrade levels count up to 10 only; skin 0's damage level 2 adds a tenth: 27 + 3.
	[Fact]
	public void WeaponUpgradesStopAtLevelTen()
	{
		Menu(true, true);
		// Both levels are stored above 10; the asserts expect capped results, damage 30 and one
		// shot out of a 45-shot clip.
		MyPlayerPrefs.SetInt("DamageWeapon0", 15);
		MyPlayerPrefs.SetInt("ClipSizeWeapon0", 12);
		StartServer(1000f);
		Fire(1);
		Assert.Equal(30, GameObject.Find(GameControll.ipAddress).GetComponent<ShotControll>().damage);
		Assert.Equal(44f / 45f, GameObject.Find("ClipSize").GetComponentInChildren<Image>().fillAmount);
	}

	[Fact]
	public void FlagCarrierRunsThirtyPercentFaster()
	{
		Hosted(false);
		Me().position = GameObject.FindGameObjectsWithTag("Flag")[0].transform.position;
		Input.SetKey(KeyCode.RightArrow, true);
		Host.Run(4);
		Assert.Equal(Me().gameObject, FlagControll.fixedTo);
		// Holding the right arrow on the flag: after 4 steps the carrier's x velocity is 1.3 times
		// PlayerControll.speed.
		Assert.Equal(1.3f * PlayerControll.speed, Me().GetComponent<Rigidbody>().velocity.x, 4);
	}

	// In team matches the map is wider; team mates, bots too, show green and rivals red.
	[Fact]
	public void MinimapShowsTeamMatesGreenAndRivalsRed()
	{
		Hosted(false);
		List<Color> colors = new List<Color>();
		Transform canvas = GameObject.Find("Canvas").transform;
		for (int i = 0; i < canvas.childCount; i++)
		{
			Image dot = canvas.GetChild(i).GetComponent<Image>();
			if (dot)
			{
				colors.Add(dot.color);
				// A dot with full blue is taken as the player's own; its x maps -16..16 onto
				// 0..360 less 538, so x = 0 gives 180 - 538 = -358.
				if (dot.color.b == 1f)
				{
					Assert.Equal((Me().position.x + 16f) / 32f * 360f - 538f, dot.GetComponent<RectTransform>().anchoredPosition3D.x, 3);
				}
			}
		}
		Assert.Equal(2, colors.FindAll(c => c.g == 1f).Count);
		Assert.Equal(3, colors.FindAll(c => c.r == 1f).Count);
	}
}
