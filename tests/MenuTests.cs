/*
 * Checks the menu scene: the intro's loading screen, statistics totals, settings saved and
 * restored, level choice and the carousel drag, the host list fed by announcements, refused joins
 * and hosting, capture times, settings pages and Receiver's UDP queue. Menu loads LevelManager,
 * runs 7 steps and fails on any error Host collected. JoinPanel opens the join panel with the
 * scene's Receiver off, so SetNewConnection can be fed by hand. Send delivers a real UDP datagram
 * to a local port, then sleeps 20 ms before the test steps on.
 */
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	static GameControll Menu()
	{
		Application.LoadLevel("LevelManager");
		Host.Run(7);
		Assert.Empty(Host.Errors);
		return GameControll.gameControll;
	}

	// The rules are fed by hand, with the scene's Receiver off.
	static GameControll JoinPanel()
	{
		GameControll c = Menu();
		c.receiver.gameObject.SetActive(false);
		c.join_panel.SetActive(true);
		return c;
	}

	static void Click(string name)
	{
		GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
	}

	static string Stat(GameControll c, string name)
	{
		return c.settings_panel.transform.FindChild("Statistics").FindChild(name).GetComponent<Text>().text;
	}

	static void Send(int port, string text)
	{
		using (UdpClient udp = new UdpClient())
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			udp.Send(data, data.Length, "127.0.0.1", port);
		}
		Thread.Sleep(20);
	}

	[Fact]
	public void IntroLoadsTheMenuBehindThePlayingLoadingScreen()
	{
		Host.Reset();
		Scenes.Register();
		Application.LoadLevel(Scenes.First);
		Host.Run(3);
		Transform screen = GameObject.Find("LevelLoader").transform.GetChild(0);
		Assert.True(screen.gameObject.activeSelf);
		// A scale between 0.1 and 0.9 shows the loading screen part way through while the intro is
		// still the loaded level.
		Assert.InRange(screen.localScale.x, 0.1f, 0.9f);
		Assert.Equal(Scenes.First, Application.loadedLevelName);
		Host.Run(20);
		Assert.Equal("LevelManager", Application.loadedLevelName);
		Assert.Null(GameObject.Find("LevelLoader"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MenuShowsTotalsWithTheLastGameAndCoins()
	{
		Host.Reset();
		Scenes.Register();
		MyPlayerPrefs.SetInt("Total Kills", 5);
		MyPlayerPrefs.SetInt("Coins", 40);
		GameControll.my_kills = 2;
		GameControll.my_distance_run = 30;
		GameControll c = Menu();
		// Totals add the last game's statics to the stored ones: 5 stored kills plus 2 gives 7.
		Assert.Equal("Total Kills: 7", Stat(c, "TotalKills"));
		Assert.Equal("Total run distance: 30 meter", Stat(c, "TotalMeters"));
		Assert.Equal("Coins: 40", c.coins_text.text);
	}

	[Fact]
	public void TotalsAreAddedOnce()
	{
		Host.Reset();
		Scenes.Register();
		GameControll.my_deaths = 3;
		Menu();
		// A second Menu must not add the 3 deaths again: the total stays 3, not 6.
		GameControll c = Menu();
		Assert.Equal("Total Deaths: 3", Stat(c, "TotalDeaths"));
		Assert.Equal(3, MyPlayerPrefs.GetInt("Total Deaths"));
	}

	[Fact]
	public void SettingsAreSavedAndMusicAndSoundFollow()
	{
		Host.Reset();
		Scenes.Register();
		GameControll c = Menu();
		Click("ButtonShowSettings");
		Click("GraficAndSoundButton");
		Assert.True(GameObject.Find("GraficAndSound"));
		c.music_toggle.isOn = false;
		c.sound_slider.value = 0f;
		AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		// Two steps later the toggle is still off and the music has stopped; both prefs then read
		// 1.
		Host.Run(2);
		Assert.False(c.music_toggle.isOn);
		Assert.Equal(1, PlayerPrefs.GetInt("Play Music"));
		Assert.Equal(1, PlayerPrefs.GetInt("Play Sound"));
		Assert.False(music.isPlaying);
		c.sound_toggle.isOn = true;
		// Turning sound on again lifts the slider from 0 to 0.5.
		Assert.Equal(0.5f, c.sound_slider.value);
		SoundControll sound = new GameObject("Sound").AddComponent<SoundControll>();
		sound.PlaySound(0);
		Host.Frame();
		// The SoundControll object is gone one frame after PlaySound(0).
		Assert.False(sound);
	}

	[Fact]
	public void SettingsAreRestoredByTheNextMenu()
	{
		Host.Reset();
		Scenes.Register();
		GameControll c = Menu();
		c.sound_slider.value = 0.25f;
		c.explosion_toggle.isOn = false;
		c.isTwoJoysticks_toggle.isOn = false;
		c.isOneJoysticks_toggle.isOn = true;
		c.friendly_fire_toggle.isOn = true;
		Host.Frame();
		// A fresh Menu must bring back each value set above, and the statics isTwoJoysticks and
		// isFriendlyFire with them.
		c = Menu();
		Assert.Equal(0.25f, c.sound_slider.value, 4);
		Assert.True(c.sound_toggle.isOn);
		Assert.False(c.explosion_toggle.isOn);
		Assert.True(c.isOneJoysticks_toggle.isOn && !c.isTwoJoysticks_toggle.isOn && !GameControll.isTwoJoysticks);
		Assert.True(c.friendly_fire_toggle.isOn && GameControll.isFriendlyFire);
	}

	[Fact]
	public void ChoosingALevelHighlightsItAndFadesToItsWorld()
	{
		Host.Reset();
		Scenes.Register();
		GameControll c = Menu();
		Click("ButtonFreePlay");
		Host.Run(20);
		Assert.True(c.gameObject_free_play.activeSelf && !c.gameObject_story_play.activeSelf);
		Click("ButtonLevel 3");
		// "ButtonLevel 3" is index 2: its normal colour turns to (0.85, 0, 0, 1) and level 1's
		// does not.
		Assert.Equal(new Color(0.85f, 0f, 0f, 1f), c.level_buttons[2].colors.normalColor);
		Assert.NotEqual(new Color(0.85f, 0f, 0f, 1f), c.level_buttons[0].colors.normalColor);
		Assert.Equal(c.GetComponent<LevelData>().levels[2].world, GameControll.world);
		Transform worlds = GameObject.Find("Worlds").transform;
		Assert.True(worlds.GetChild(0).gameObject.activeSelf);
		// After 30 steps the chosen world has replaced world 0 and the black panel has faded to
		// alpha 0.
		Host.Run(30);
		Assert.True(worlds.GetChild(GameControll.world).gameObject.activeSelf);
		Assert.False(worlds.GetChild(0).gameObject.activeSelf);
		Assert.Equal(0f, c.black_panel.GetComponent<RawImage>().color.a);
		Click("ButtonStoryPlay");
		Host.Run(20);
		c.scores_info_story.GetChild(1).GetComponent<Button>().onClick.Invoke();
		Assert.Equal("Run #" + StoryData.instance.levels[1].difficulty_text, c.button_story.GetComponentInChildren<Text>().text);
		Assert.Equal(StoryData.instance.levels[1].world, GameControll.world);
	}

	[Fact]
	public void DraggingTheCarouselSelectsTheCentredLevelAndIgnoresClicksUntilReleased()
	{
		Host.Reset();
		Scenes.Register();
		GameControll c = Menu();
		Click("ButtonFreePlay");
		Input.mousePosition = new Vector3(640, 600, 0);
		Host.Run(20);
		Assert.Equal(450f, c.x_side, 0);
		Input.PressMouse(0);
		Host.Frame();
		Input.mousePosition = new Vector3(440, 600, 0);
		Host.Frame();
		// Dragging from x 640 to 440 moves x_side from 450 to 200 and selects level 1; a click
		// during the drag changes nothing.
		Assert.Equal(200f, c.x_side, 0);
		Assert.Equal(1, GameControll.level);
		Click("ButtonLevel 3");
		Assert.Equal(1, GameControll.level);
		Input.ReleaseMouse(0);
		Host.Run(60);
		// Once released, x_side settles at 0 and the same click selects level 2.
		Assert.Equal(0f, c.x_side, 0);
		Click("ButtonLevel 3");
		Assert.Equal(2, GameControll.level);
	}

	[Fact]
	public void AnnouncedHostIsListedAndJoined()
	{
		Host.Reset();
		Scenes.Register();
		GameControll c = Menu();
		GameControll.ipAddress = "192.168.1.20";
		c.name_field.text = "Ann";
		Click("ButtonShowJoin");
		Send(c.receiver.port, "23Bob225A127.0.0.1");
		Host.Run(2);
		int i = System.Array.IndexOf(c.ip_connect, "127.0.0.1");
		Assert.True(c.join_buttons[i].activeSelf);
		Assert.Equal("Join Bob", c.join_buttons[i].GetComponentInChildren<Text>().text);
		Click("ButtonJoin " + (i + 1));
		Host.Run(60);
		Assert.Equal("World 2", Application.loadedLevelName);
		Assert.True(Network.isClient);
		Network.Disconnect(0);
		Host.Run(30);
		Assert.Equal("LevelManager", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnnouncementsListEachOtherHostOnceInSixSlots()
	{
		Host.Reset();
		Scenes.Register();
		GameControll c = JoinPanel();
		// Dropped unlisted: a text not starting with a digit, one too short, and one carrying the
		// menu's own address.
		c.SetNewConnection("x3Bob225A127.0.0.2");
		c.SetNewConnection("09Bob");
		c.SetNewConnection("03Bob225A" + GameControll.ipAddress);
		Assert.False(c.can_connect[0] || c.join_buttons[0].activeSelf);
		for (int i = 2; i <= 7; i++)
		{
			c.SetNewConnection("13Bob225A127.0.0." + i);
		}
		c.SetNewConnection("23Eve225A127.0.0.2");
		c.SetNewConnection("13Bob225A127.0.0.8");
		Assert.Equal("127.0.0.2", c.ip_connect[0]);
		Assert.Equal("Join Eve", c.join_buttons[0].GetComponentInChildren<Text>().text);
		Assert.Equal(2, c.world_connect[0]);
		Assert.Equal("127.0.0.7", c.ip_connect[5]);
		Assert.DoesNotContain("127.0.0.8", c.ip_connect);
		Assert.All(c.join_buttons, b => Assert.True(b.activeSelf));
	}

	[Fact]
	public void HostSilentFor125SecondsIsDropped()
	{
		Host.Reset();
		Scenes.Register();
		GameControll c = JoinPanel();
		c.SetNewConnection("03Bob225A127.0.0.2");
		Host.Run(30);
		c.SetNewConnection("03Eve225A127.0.0.3");
		Host.Run(50);
		// Bob has been dropped by step 80 and Eve moved up into slot 0; 80 steps after her arrival
		// she is dropped too.
		Assert.Equal("127.0.0.3", c.ip_connect[0]);
		Assert.False(c.can_connect[1] || c.join_buttons[1].activeSelf);
		Host.Run(30);
		Assert.False(c.can_connect[0] || c.join_buttons[0].activeSelf);
	}

	[Fact]
	public void JoinIsRefusedWithoutNameForAnotherVersionAndForAWorldNotLoaded()
	{
		Host.Reset();
		Scenes.Register();
		// Worlds load one a frame from the menu's first frame on, so world 5 is not there yet.
		Application.LoadLevel("LevelManager");
		GameControll c = GameControll.gameControll;
		c.join_panel.SetActive(true);
		c.SetNewConnection("03Bob225A127.0.0.2");
		c.SetNewConnection("03Eve224A127.0.0.3");
		c.SetNewConnection("53Max225A127.0.0.4");
		// Refused in turn: no name, an announcement with 224 where the others have 225, and world
		// 5 before it is loaded; with a name, Bob's join starts loading.
		c.Join(0);
		Assert.False(GameControll.loading_server_client);
		c.name_field.text = "Ann";
		c.Join(1);
		c.Join(2);
		Assert.False(GameControll.loading_server_client);
		c.Join(0);
		Assert.True(GameControll.loading_server_client);
	}

	[Fact]
	public void HostingWaitsForTheWorldOfTheMode()
	{
		Host.Reset();
		Scenes.Register();
		// On the menu's first frame level 1's world 0 is loaded, but not capture's world 3.
		Application.LoadLevel("LevelManager");
		GameControll c = GameControll.gameControll;
		c.name_field.text = "Ann";
		c.StartServer();
		Assert.False(GameControll.loading_server_client);
		Host.Run(6);
		c.StartServer();
		Assert.True(GameControll.loading_server_client);
	}

	[Fact]
	public void CaptureListShowsTimesLeft()
	{
		Host.Reset();
		Scenes.Register();
		MyPlayerPrefs.SetInt("CaptureLevel", 3);
		MyPlayerPrefs.SetInt("CaptureLevel0", 75);
		MyPlayerPrefs.SetInt("CaptureLevel1", 180);
		MyPlayerPrefs.SetInt("CaptureLevel2", 200);
		GameControll c = Menu();
		// Each row shows 240 minus the stored value: 240 - 75 = 165 s is 2 min 45 sec, 240 - 180 =
		// 60, 240 - 200 = 40; level 4 has no value.
		string[] rows = { " #1 | 2 min 45 sec", " #2 | 1 min 0 sec", " #3 | 40 sec", " #4 | ---" };
		for (int i = 0; i < rows.Length; i++)
		{
			Assert.Equal(rows[i], c.scores_info_capture.GetChild(i).GetChild(0).GetComponent<Text>().text);
		}
	}

	[Fact]
	public void CloseSettingsGoesBackAPageBeforeClosing()
	{
		Host.Reset();
		Scenes.Register();
		GameControll c = Menu();
		c.ShowSettings();
		c.ShowSettingsStatistics();
		Host.Run(30);
		Transform panel = c.settings_panel.transform;
		Assert.False(panel.FindChild("GameplayButton").gameObject.activeSelf);
		// The first close leaves Statistics for the main settings page; only the second closes the
		// panel.
		c.CloseSettings();
		Host.Run(30);
		Assert.True(c.settings_panel.activeSelf && panel.FindChild("GameplayButton").gameObject.activeSelf);
		Assert.False(panel.FindChild("Statistics").gameObject.activeSelf);
		c.CloseSettings();
		Host.Run(30);
		Assert.False(c.settings_panel.activeSelf);
	}

	[Fact]
	public void ReceiverHandsOnDatagramsOldestFirstAndClosesWhenDestroyed()
	{
		Host.Reset();
		Receiver r = new GameObject("Receiver").AddComponent<Receiver>();
		r.port = 17491;
		// One frame lets the receiver open its port before the datagrams are sent.
		Host.Frame();
		Send(r.port, "first");
		Send(r.port, "second");
		Host.Frame();
		Assert.Equal("first", r.getReceived());
		Assert.Equal("second", r.getReceived());
		// With nothing queued, getReceived returns an empty string.
		Assert.Equal(string.Empty, r.getReceived());
		Object.Destroy(r.gameObject);
		Host.Frame();
		// Binding a new UdpClient to the port throws while it is still in use, so this passes only
		// if destroying the receiver released it.
		new UdpClient(r.port).Close();
	}
}
