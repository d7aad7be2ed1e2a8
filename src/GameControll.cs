/*
 * Runs the main menu: one instance persists across scene loads, restores saved settings and
 * statistics in Awake, and builds the capture and story score lists and the level and world
 * carousels. Each frame in the LevelManager scene, Update writes the settings back to PlayerPrefs,
 * scrolls the carousel from mouse drags and gathers host broadcasts into six join slots. Choosing
 * a mode picks a world through SetGamePlay, which swaps the visible scenery either at once with
 * ChangeWorld or behind a black fade. StartServer, Join and LoadShop leave the menu. They set
 * loading_server_client to stop the menu logic, store the chosen settings, world, name and join
 * address in static fields so these outlast the scene change, and pass the scene load to a
 * LevelLoader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class GameControll : MonoBehaviour {

    /// <summary>
    /// Join compares this against the version string each host broadcasts and refuses to join on
    /// any mismatch.
    /// </summary>
    public static string bundle_version_code = "25";

	//Public
	
	public Image panel_black_all;
	public GameObject button_free_play;
	public GameObject button_story_play;
	public GameObject gameObject_free_play;
	public GameObject gameObject_story_play;

	public Button button_capture_the_flag;
	public Button button_story;

	/// <summary>
	/// isFreePlay picks between the free-play and story panels. Inside the story panel, isStoryPlay
	/// picks a story run over the capture game. SetGamePlay and StartServer read both.
	/// </summary>
	public static bool isFreePlay = false;
	public static bool isStoryPlay = false;

	public Material grass_big;
	public Material floor_big;

	public GameObject black_panel;
	public GameObject join_panel;
	public GameObject settings_panel;

	//Settings panel
	private int settings_state = 0;
	public Toggle sound_toggle;
	public Slider sound_slider;
	public Toggle music_toggle;
	public Slider music_slider;
	public Toggle explosion_toggle;
	public Toggle isTwoJoysticks_toggle;
	public Toggle isOneJoysticks_toggle;
	public static bool isTwoJoysticks = false;

	// Join panel
	public Text searching_text;
	/// <summary>
	/// Timer and dot count (0 to 3) for the animated "Searching" label on the join panel.
	/// </summary>
	private float time_searching = 0f;
	private int points = 0;

	private string last_application_name = string.Empty;

	public static int weapon = 0;
	/// <summary>
	/// Becomes 1 at the end of the first Awake, so every later instance can tell that a persistent
	/// one already exists.
	/// </summary>
	private static int spawned = 0;

	/// <summary>
	/// Set from each parsed broadcast and then from the chosen slot in Join. Cleared whenever a
	/// message is empty, malformed or comes from this device.
	/// </summary>
	public static string ip_to_connect = string.Empty;
	/// <summary>
	/// This device's own address. SetNewConnection uses it to drop the device's own broadcasts.
	/// </summary>
	public static string ipAddress = string.Empty;

	public InputField name_field;
	public Toggle coop_toggle;
	public Toggle versus_toggle;

	//To share with Server, client
	public static string player_name = string.Empty;

	public Receiver receiver;

	public static bool isVersus = false;
	/// <summary>
	/// Versus state from the previous frame. Update compares it with isVersus to re-force the
	/// selection when the mode flips.
	/// </summary>
	private bool lastIsVersus = false;

	public List<int> highscores_ = new List<int>();
	
	public List<UnityEngine.UI.Button> level_buttons = new List<UnityEngine.UI.Button>();
	public List<UnityEngine.UI.Button> world_buttons = new List<UnityEngine.UI.Button>();
	
	public static int level = 0;
	public Toggle friendly_fire_toggle;
	public static bool isFriendlyFire = false;
	
	public static List<float> spawn_times = new List<float>();
	public static int wave_size = 3;
	public static int difficulty = 1;
	public static int difficulty_capture = 0;
	public static int lives = 1;
	public static int world = 0;
	public static string difficulty_text = string.Empty;
	
	public static int wave_round = 0;
	
	/// <summary>
	/// True from the moment a scene change is started. Update skips all menu work while it is set,
	/// and Awake clears it again.
	/// </summary>
	public static bool loading_server_client = false;

	public static bool loaded_terrains = false;

	public static int world_count = 6;
	public static int add_count = 0;

	public List<GameObject> join_buttons = new List<GameObject>();

	/// <summary>
	/// Six parallel slot arrays indexed like join_buttons. Slot i is live while can_connect[i] is
	/// true, and GoUp keeps live slots packed at the front.
	/// </summary>
	public bool[] can_connect = new bool[6]{false, false, false, false, false, false};
	public string[] ip_connect = new string[6];
	public string[] name_connect = new string[6];
	public string[] bundle_version_connect = new string[6];
	public int[] world_connect = new int[6]{0, 0, 0, 0, 0, 0};
	/// <summary>
	/// Unscaled time of each slot's latest broadcast. A slot with no refresh for more than 1.25 s
	/// is removed in Update.
	/// </summary>
	public float[] last_connect = new float[6]{0f, 0f, 0f, 0f, 0f, 0f};
	
	public static int[] character_damage = new int[2];
	public static int[] character_speed = new int[2];
	public static int[] character_health = new int[2];

    public static int my_kills = 0;
	public static int my_deaths = 0;
	public static int my_touchdowns = 0;
	public static int my_distance_run = 0;
	
	/// <summary>
	/// Horizontal offset of the level/world carousel. Buttons sit 450 units apart, and the button
	/// at offset 0 is centred.
	/// </summary>
	public float x_side;

	private int last_world = 0;

	/// <summary>
	/// The world picked in versus mode, kept apart from world so that leaving and re-entering
	/// versus restores it.
	/// </summary>
	private int versus_world = 0;

	/// <summary>
	/// (-1,-1,-1) marks that no previous pointer sample exists yet, so the first frame of a drag
	/// measures no movement.
	/// </summary>
	Vector3 last_mouse = new Vector3(-1, -1, -1);

	/// <summary>
	/// One-shot flag that lets the carousel's own SetLevel/SetWorld calls pass the drag guard. Both
	/// methods clear it.
	/// </summary>
	private bool isScript = false;

	/// <summary>
	/// Pointer distance dragged during the current press. Above 8 it blocks button-click selection,
	/// and it resets when the press ends.
	/// </summary>
	private float mouse_distance = 0f;

	/// <summary>
	/// Static reference to the live instance, assigned in Awake.
	/// </summary>
	public static GameControll gameControll;
	
	void Awake(){

		// spawned == 1 means an earlier instance already survived a scene load through
		// DontDestroyOnLoad.
		if(spawned == 1){

			//Only one GameControll per scene

			if(Application.loadedLevelName == "LevelManager"){

				//Destroy possibly existing Objects

				GameObject[] objs = GameObject.FindGameObjectsWithTag("GameControll");
				// On returning to the menu, the newly loaded instance wins. Every other object
				// tagged GameControll is destroyed immediately, and this one goes on with the full
				// Awake, taking its mode toggles from the static isVersus.
				foreach(GameObject r in objs) {
					if(r != this.gameObject){
						DestroyImmediate(r);
					}
				}

				versus_toggle.isOn = isVersus;
				coop_toggle.isOn = !isVersus;

			}else{
				
				//Destroy this Object here
				
				Destroy(this.gameObject);

                // Destroy only takes effect at the end of the frame, so without this return the
                // rest of Awake would still run on the object being removed.
                return;
			}

		}

        Debug.Log("############################");
        string output = PlayerPrefs.GetString("Game Settings");
        Debug.Log(output);
        output = MyPlayerPrefs.UnlockKey(output, 1);
        Debug.Log(output);
        JSONObject settings_json = new JSONObject(output);
        Debug.Log(settings_json.print());
        Debug.Log("############################");

        // The session counters in the static my_* fields are added to the saved totals and shown
        // on the Statistics page. They are then zeroed so the same session is not counted again on
        // the next return to the menu.
        int last_kills_total = MyPlayerPrefs.GetInt("Total Kills") + my_kills;
		int last_deaths_total = MyPlayerPrefs.GetInt("Total Deaths") + my_deaths;
		int last_touchdowns_total = MyPlayerPrefs.GetInt("Total Touchdowns") + my_touchdowns;
		int last_distance_total = MyPlayerPrefs.GetInt("Total Distance") + my_distance_run;

		MyPlayerPrefs.SetInt("Total Kills", last_kills_total);
		MyPlayerPrefs.SetInt("Total Deaths", last_deaths_total);
		MyPlayerPrefs.SetInt("Total Touchdowns", last_touchdowns_total);
		MyPlayerPrefs.SetInt("Total Distance", last_distance_total);

		settings_panel.transform.FindChild("Statistics").FindChild("TotalKills").GetComponent<Text>().text = "Total Kills: " + last_kills_total;
		settings_panel.transform.FindChild("Statistics").FindChild("TotalDeaths").GetComponent<Text>().text = "Total Deaths: " + last_deaths_total;
		settings_panel.transform.FindChild("Statistics").FindChild("TotalTouchdowns").GetComponent<Text>().text = "Total Touchdowns: " + last_touchdowns_total;
		settings_panel.transform.FindChild("Statistics").FindChild("TotalMeters").GetComponent<Text>().text = "Total run distance: " + last_distance_total + " meter";

		my_kills = 0;
		my_deaths = 0;
		my_touchdowns = 0;
		my_distance_run = 0;

		coins_text.text = "Coins: "+MyPlayerPrefs.GetInt("Coins");


		// Two fixed stat profiles, index 0 and 1, rewritten on every Awake.
		character_damage[0] = 2;
		character_speed[0] = 1;
		character_health[0] = 3;
		
		character_damage[1] = 4;
		character_speed[1] = 7;
		character_health[1] = 3;



		// Friendly Fire is stored as 1 for on, so a missing key means off.
		isFriendlyFire = PlayerPrefs.GetInt("Friendly Fire") == 1;
		friendly_fire_toggle.isOn = isFriendlyFire;



		// Inverted encoding: 0, which is also what PlayerPrefs returns for a missing key, means
		// two joysticks. A fresh install therefore starts with two joysticks, and Play Sound, Play
		// Music and Show Explosion follow the same rule that 0 means on.
		isTwoJoysticks = PlayerPrefs.GetInt("Two Joysticks") == 0;
		isTwoJoysticks_toggle.isOn = isTwoJoysticks;
		isOneJoysticks_toggle.isOn = !isTwoJoysticks;

		sound_toggle.isOn = PlayerPrefs.GetInt("Play Sound") == 0;
		// Volumes are saved as 1 minus the slider value, so a missing key (read as 0) gives a full
		// slider of 1. A stored 0.25, for example, shows as 0.75.
		sound_slider.value = 1f - PlayerPrefs.GetFloat("Sound Volume");
		music_toggle.isOn = PlayerPrefs.GetInt("Play Music") == 0;
		music_slider.value = 1f - PlayerPrefs.GetFloat("Music Volume");
		explosion_toggle.isOn = PlayerPrefs.GetInt("Show Explosion") == 0;


		// Clears round state left over from a previous game before the menu starts running.
		GameHandlerAll.game_started = false;
		GameHandlerAll.time_game = 0f;
		GameHandlerAll.time_game_old = 0f;
		GameHandlerAll.distance_game = 0;
		GameHandlerAll.distance_game_record = 0;
		
		if(GameHandlerAll.game_plane != null){
			GameHandlerAll.game_plane.position = new Vector3(0, 0.5f, 0);
		}

		difficulty_capture = 0;

		DebugChat.blocked = false;

		gameControll = this.GetComponent<GameControll>();
		// Start_ is called here by hand so that LevelData is set up before SetLevel and the
		// level-button loop below read its levels list.
		this.GetComponent<LevelData>().Start_();
		loading_server_client = false;
		
		Application.targetFrameRate = 60;

		ip_to_connect = string.Empty;

		PlayerControll.me_gameObject = null;
		PlayerControll.player_name = new List<string>();
		PlayerControll.player_real = new List<GameObject>();
		PlayerControll.loaded = false;
		PlayerControll.me_live = 100;
		PlayerControll.me_live_current = 100;
		PlayerControll.move_dir = Vector3.zero;
		PlayerControll.look_dir = Vector3.zero;
		PlayerControll.speed = 3.5f;

		// The instance is marked as spawned and made persistent only after the resets above. From
		// here on, an Awake in any other scene destroys its own copy.
		spawned = 1;
		DontDestroyOnLoad(this.gameObject);


		// The own address is recorded before Network.Disconnect ends any connection left from an
		// earlier game.
		ipAddress = Network.player.ipAddress;

        Network.Disconnect(0);

        // capture_level_next == -1 selects the highest unlocked capture level. Any other value
        // becomes the current capture level directly.
        int max_level = MyPlayerPrefs.GetInt("CaptureLevel");
        if(GameHandlerAll.capture_level_next == -1){
          MyPlayerPrefs.SetInt("CaptureLevelCurrent", max_level);
        }else{
          MyPlayerPrefs.SetInt("CaptureLevelCurrent", GameHandlerAll.capture_level_next);
        }

		// The content height grows by 60 per row. For example, max_level 2 gives 3 rows and a
		// height of 2*60+60 = 180.
		scores_info_capture.GetComponent<RectTransform>().sizeDelta = new Vector2(350, max_level * 60 + 60);

        // The loop runs max_level+1 times, so at least one row exists even with nothing saved. Row
        // 0 reuses the template child, and later rows are clones placed 60 units lower each.
        for(int i = 0; i < max_level + 1; i++){
			Transform score;
			if(i == 0){
				score = scores_info_capture.transform.GetChild(0);
				score.gameObject.name="ButtonScore"+i;
				// A fresh copy per iteration is needed because a C# for-loop variable is shared by
				// all iterations. Lambdas capturing i directly would all see its final value.
				int i_captured = i;
				score.GetComponent<Button>().onClick.AddListener(() => SetCaptureLevel(i_captured));
				score.GetComponent<Button>().onClick.AddListener(() => SetCaptureTheFlag());
			}else{
				score = Instantiate<Transform>(scores_info_capture.transform.GetChild(0));
				score.SetParent(scores_info_capture, true);
				score.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -i * 60, 0);
				score.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
				score.gameObject.name="ButtonScore"+i;
				int i_captured = i;
				score.GetComponent<Button>().onClick.AddListener(() => SetCaptureLevel(i_captured));
				score.GetComponent<Button>().onClick.AddListener(() => SetCaptureTheFlag());
			}
			// The last row, the highest unlocked level, shows "---". Every earlier row shows
			// GetTime of its stored "CaptureLevel"+i value.
			if(i == max_level){
                score.GetChild(0).GetComponent<Text>().text = " #" + (i + 1) + " | ---";
            }else{
                score.GetChild(0).GetComponent<Text>().text = " #" + (i + 1) + " | " + GetTime(MyPlayerPrefs.GetInt("CaptureLevel"+i));
            }
		}





		// The story list always has three rows, and "StoryLevelCurrent" is reset to 0 on each menu
		// load. Each row label needs "Story Settings" to have a child at index i with a
		// LevelSettings.
		int max_level_ = 3;
		MyPlayerPrefs.SetInt("StoryLevelCurrent", 0);

		scores_info_story.GetComponent<RectTransform>().sizeDelta = new Vector2(350, max_level_ * 60 + 60);

		for(int i = 0; i < max_level_; i++){
			Transform score;
			if(i == 0){
				score = scores_info_story.transform.GetChild(0);
				score.gameObject.name="ButtonScore"+i;
				int i_captured = i;
				score.GetComponent<Button>().onClick.AddListener(() => SetStoryLevel(i_captured));
				score.GetComponent<Button>().onClick.AddListener(() => SetStory());
			}else{
				score = Instantiate<Transform>(scores_info_story.transform.GetChild(0));
				score.SetParent(scores_info_story, true);
				score.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -i * 60, 0);
				score.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
				score.gameObject.name="ButtonScore"+i;
				int i_captured = i;
				score.GetComponent<Button>().onClick.AddListener(() => SetStoryLevel(i_captured));
				score.GetComponent<Button>().onClick.AddListener(() => SetStory());
			}
			score.GetChild(0).GetComponent<Text>().text = " # " + GameObject.Find("Story Settings").transform.GetChild(i).GetComponent<LevelSettings>().difficulty_text + " | " + MyPlayerPrefs.GetInt("StoryLevel"+i) + " meter";
		}






		// Level buttons are found by name, "ButtonLevel 1", "ButtonLevel 2" and so on, until the
		// first missing number, so the numbering must have no gaps. Button j reads highscore key
		// j-1 and LevelData.levels[j-1].
		bool found = true;
		int j = 1;
		while(found){
			GameObject button_ = GameObject.Find("ButtonLevel "+j);
			if(button_ != null){
				highscores_.Add(MyPlayerPrefs.GetInt("Highscore: "+(j-1)));
				level_buttons.Add(button_.GetComponent<UnityEngine.UI.Button>());
				level_buttons[level_buttons.Count - 1].GetComponentInChildren<UnityEngine.UI.Text>().text = "Level " + j + "\nSurvive! - " + GetComponent<LevelData>().levels[j-1].difficulty_text + "\nHighscore: " + highscores_[highscores_.Count - 1];
			}else{
				found = false;
			}
			j++;
		}

		found = true;
		j = 1;
		// Same scan for worlds. List index 0 holds "ButtonWorld 1", and this index is the world
		// number that SetWorld uses.
		while(found){
			GameObject button_ = GameObject.Find("ButtonWorld "+j);
			if(button_ != null){
				world_buttons.Add(button_.GetComponent<UnityEngine.UI.Button>());
			}else{
				found = false;
			}
			j++;
		}

		// A TerrainLoader is only instantiated while loaded_terrains is false.
		if(!loaded_terrains){
			GameObject go = (GameObject)Instantiate(Resources.Load("TerrainLoader"), Vector3.zero, Quaternion.identity);
			go.GetComponent<TerrainLoader>().LoadWorlds_();
		}

		// force = true skips the drag guard, so the saved level and world are highlighted no
		// matter how the pointer stands.
		SetLevel(level, true);
		SetWorld(world, true);
		SetGamePlay(false);

		ChangeWorld(world);

		last_world = world;

		// The carousel starts on the selected button instead of sliding to it. In coop with level
		// 2, x_side = 450-900 = -450, which places level 2 at -450+900-450 = 0.
		if(!isVersus){
			x_side = 450 - level * 450;
		}else{
			x_side = -(level_buttons.Count + 1) * 450 - world * 450;
		}

		lastIsVersus = isVersus;

		// Restores normal time and a 60 Hz physics step so that a slowed or paused previous scene
		// does not carry into the menu.
		Time.timeScale = 1.0f;
		Time.fixedDeltaTime = 1f / 60f;

		// The saved name only overwrites the input field when it is not blank after trimming.
		player_name = PlayerPrefs.GetString("player_name");
		player_name = player_name.Trim();
		if(!player_name.Equals(string.Empty)){
			name_field.text = player_name;
		}

		weapon = MyPlayerPrefs.GetInt("Weapon");
		
	}





	/// <summary>
	/// Shows 240 minus the stored value as minutes and seconds. A stored 95 becomes 145, the loop
	/// subtracts 60 twice, and the result is "2 min 25 sec". A stored 200 gives "40 sec".
	/// </summary>
	string GetTime(int seconds_){
  
    seconds_ = 240 - seconds_;

    int time_minutes = 0;

    while(seconds_ >= 60){
      time_minutes++;
      seconds_ -= 60;
    }
    
    if(time_minutes == 0){
      return seconds_ + " sec";
		}else{
			return time_minutes + " min " + seconds_ + " sec";
		}
  }

	/// <summary>
	/// Score list containers. Their first child is the row template that Awake clones.
	/// </summary>
	public Transform scores_info_capture;
	public Transform scores_info_story;

	public Text coins_text;





	/// <summary>
	/// Wired to every capture score row, together with SetCaptureTheFlag. Saves the index and
	/// relabels the capture button with the index plus one.
	/// </summary>
	public void SetCaptureLevel(int lev_){

		MyPlayerPrefs.SetInt("CaptureLevelCurrent", lev_);

		button_capture_the_flag.transform.GetChild(0).GetComponent<Text>().text = "Football #" + (MyPlayerPrefs.GetInt("CaptureLevelCurrent") + 1);

	}

	/// <summary>
	/// Wired to every story row, together with SetStory. The button label comes from the matching
	/// "Story Settings" child.
	/// </summary>
	public void SetStoryLevel(int lev_){

		MyPlayerPrefs.SetInt("StoryLevelCurrent", lev_);

		button_story.transform.GetChild(0).GetComponent<Text>().text = "Run #" + GameObject.Find("Story Settings").transform.GetChild(MyPlayerPrefs.GetInt("StoryLevelCurrent")).GetComponent<LevelSettings>().difficulty_text;

	}





	/// <summary>
	/// Only reached from Update on a right-click in the editor. The level labels are rewritten
	/// first, then DeleteAll erases every key (settings, name, statistics, coins), and then a
	/// starting profile is written back.
	/// </summary>
	public void ResetData(){

		DebugChat.addLine("...");

	  	highscores_ = new List<int>();
	  	
	  	for(int i = 0; i < level_buttons.Count; i++){
	  		highscores_.Add(0);
	  		level_buttons[i].GetComponentInChildren<UnityEngine.UI.Text>().text = "Level " + (i+1) + "\nSurvive! - " + GetComponent<LevelData>().levels[i].difficulty_text + "\nHighscore: " + highscores_[highscores_.Count - 1];
	  	}
	  	
	  	PlayerPrefs.DeleteAll();

        MyPlayerPrefs.SetInt("Coins", 0);

        MyPlayerPrefs.SetInt("Skin0", 1);
        MyPlayerPrefs.SetInt("Weapon0", 1);

        MyPlayerPrefs.SetInt("Master", 1);

    }
	
	/// <summary>
	/// Every join slot starts empty when the menu scene opens.
	/// </summary>
	void Start(){

		if(Application.loadedLevelName == "LevelManager"){
			
			for(int i = 0; i < 6; i++){
				can_connect[i] = false;
			}

		}
	}
	
	/// <summary>
	/// These one-argument overloads are the non-forced entry points, so they obey the drag guard in
	/// the two-argument versions.
	/// </summary>
	public void SetLevel(int level_){
		SetLevel(level_, false);
	}

	public void SetWorld(int world_){
		SetWorld(world_, false);
	}
	
	/// <summary>
	/// A non-forced, non-carousel call is ignored once the pointer has dragged more than 8 units
	/// during this press. This way a swipe that ends over a button does not also select it.
	/// </summary>
	public void SetLevel(int level_, bool force_){

		if(!force_ && !isScript && mouse_distance > 8){
			return;
		}
		
		isScript = false;
		
		level = level_;

		// In coop the world follows the level, so the scenery changes when Update sees world
		// differ from last_world.
		world = GetComponent<LevelData>().levels[level].world;

		ColorBlock cb;
		
		// Every button is reset to grey and then the selected one is turned red. level must be a
		// valid index into both level_buttons and LevelData.levels.
		for(int i = 0; i < level_buttons.Count; i++){
			cb = level_buttons[i].colors;
			cb.normalColor = new Color(0.62352941176471f, 0.62352941176471f, 0.62352941176471f, 1f);
			cb.highlightedColor = new Color(0.54901960784314f, 0.54901960784314f, 0.54901960784314f, 1f);
			cb.pressedColor = new Color(0.66666666666667f, 0.66666666666667f, 0.66666666666667f, 1f);
			level_buttons[i].colors = cb;
		}
		
		cb = level_buttons[level].colors;
		cb.normalColor = new Color(0.85f, 0f, 0f, 1f);
		cb.highlightedColor = new Color(0.7f, 0f, 0f, 1f);
		cb.pressedColor = new Color(1f, 0f, 0f, 1f);
		level_buttons[level].colors = cb;
	}

	public void SetWorld(int world_, bool force_){

		if(!force_ && !isScript && mouse_distance > 8){
			return;
		}
		
		isScript = false;
		
		world = world_;

		// Remembered so that Update and SetGamePlay can bring the versus pick back after coop mode
		// has changed world.
		versus_world = world;

		ColorBlock cb;
		
		for(int i = 0; i < world_buttons.Count; i++){
			cb = world_buttons[i].colors;
			cb.normalColor = new Color(0.62352941176471f, 0.62352941176471f, 0.62352941176471f, 1f);
			cb.highlightedColor = new Color(0.54901960784314f, 0.54901960784314f, 0.54901960784314f, 1f);
			cb.pressedColor = new Color(0.66666666666667f, 0.66666666666667f, 0.66666666666667f, 1f);
			world_buttons[i].colors = cb;
		}
		
		// world indexes world_buttons directly, so the world numbers and the button order must
		// line up.
		cb = world_buttons[world].colors;
		cb.normalColor = new Color(0.85f, 0f, 0f, 1f);
		cb.highlightedColor = new Color(0.7f, 0f, 0f, 1f);
		cb.pressedColor = new Color(1f, 0f, 0f, 1f);
		world_buttons[world].colors = cb;
	}

	/// <summary>
	/// Removes slot i_ by moving slots i_+1..5 down one place, including each button's active state
	/// and label, and then empties slot 5. If slots 0 to 2 are live and slot 1 expires, old slot 2
	/// moves to 1 and slot 2 takes the empty slot 3.
	/// </summary>
	private void GoUp(int i_){
		
		for(int i = i_; i<5; i++){
			
			can_connect[i] = can_connect[i+1];
			ip_connect[i] = ip_connect[i+1];
			name_connect[i] = name_connect[i+1];
			bundle_version_connect[i] = bundle_version_connect[i+1];
			world_connect[i] = world_connect[i+1];
			last_connect[i] = last_connect[i+1];
			
			join_buttons[i].SetActive(join_buttons[i+1].activeSelf);
			join_buttons[i].GetComponentInChildren<Text>().text = join_buttons[i+1].GetComponentInChildren<Text>().text;
			
		}
		
		can_connect[5] = false;
		ip_connect[5] = string.Empty;
		name_connect[5] = string.Empty;
		bundle_version_connect[5] = string.Empty;
		world_connect[5] = 0;
		last_connect[5] = 0f;
		
		join_buttons[5].SetActive(false);
	}

	/// <summary>
	/// Leaves exactly one child of "Worlds" active and needs a child named "World"+n. Setting
	/// last_world first keeps Update from starting a fade for this same change.
	/// </summary>
	public void ChangeWorld(int world_){

		last_world = world_;

		GameObject worlds = GameObject.Find("Worlds");

		for(int i = 0; i < worlds.transform.childCount; i++){
			worlds.transform.GetChild(i).gameObject.SetActive(false);
		}

		GameObject cur_world = worlds.transform.FindChild("World" + world_).gameObject;
		cur_world.SetActive(true);

		GameObject bottom = GameObject.Find("Bottom");

		// The floor tiles under "Bottom" match the world. A Terrain as the first child gets grass
		// at height 1, any other first child gets floor at 0.5, and a world with no children hides
		// the tiles.
		if(cur_world.transform.childCount != 0){

			cur_world = cur_world.transform.GetChild(0).gameObject;
			if(cur_world.GetComponent<Terrain>() != null){

				for(int i = 0; i < bottom.transform.childCount; i++){
					bottom.transform.GetChild(i).gameObject.SetActive(true);
					Vector3 pos = bottom.transform.GetChild(i).position;
					pos.y = 1f;
					bottom.transform.GetChild(i).position = pos;
					bottom.transform.GetChild(i).GetComponent<MeshRenderer>().material = grass_big;
				}

			}else{

				for(int i = 0; i < bottom.transform.childCount; i++){
					bottom.transform.GetChild(i).gameObject.SetActive(true);
					Vector3 pos = bottom.transform.GetChild(i).position;
					pos.y = 0.5f;
					bottom.transform.GetChild(i).position = pos;
					bottom.transform.GetChild(i).GetComponent<MeshRenderer>().material = floor_big;
				}

			}

		}else{
			for(int i = 0; i < bottom.transform.childCount; i++){
				bottom.transform.GetChild(i).gameObject.SetActive(false);
			}
        }
        

    }

	/// <summary>
	/// Counts the fades started so far. Each ChangeWorldEffect run keeps the value it began with.
	/// </summary>
	int creation_time = 0;

	/// <summary>
	/// Starts from the panel's current alpha, so an interrupted fade goes on smoothly. Alpha rises
	/// 1/12 per frame, the world is swapped once it passes 1 (about 12 frames), and then alpha
	/// falls at the same rate back to 0.
	/// </summary>
	IEnumerator ChangeWorldEffect(int world_){

		int creation_time_me = creation_time;
		creation_time++;

		float col = black_panel.GetComponent<RawImage>().color.a;
		bool back = false;
		bool go = true;
		while(go){

			yield return null;

			if(!back){
				col += 1f / 12f;
				if(col > 1){
					col = 1;
					back = true;
					ChangeWorld(world_);
				}
			}else{
				col -= 1f / 12f;
				if(col < 0){
					col = 0;
					go = false;
				}
			}

			black_panel.GetComponent<RawImage>().color = new Color(0, 0, 0, col);
			
			// When a newer fade has started, the counter has moved past this run's ticket and this
			// run stops, leaving only the newest fade driving the panel.
			if(creation_time_me + 1 != creation_time){
				go = false;
			}

		}
		
  	}

	

	/// <summary>
	/// Turning sound on while the slider sits at 0 sets it to 0.5. Otherwise Update, which derives
	/// the toggle from the slider each frame, would switch it straight back off.
	/// </summary>
	public void OnSoundToggleChanged(){
		if(sound_toggle.isOn){
			if(sound_slider.value == 0f){
				sound_slider.value = 0.5f;
			}
		}else{
			sound_slider.value = 0f;
		}
	}

	public void OnMusicToggleChanged(){
		if(music_toggle.isOn){
			if(music_slider.value == 0f){
				music_slider.value = 0.5f;
			}
		}else{
			music_slider.value = 0f;
		}
	}
	
	/// <summary>
	/// Menu logic only runs in the LevelManager scene and only until a scene change has been
	/// started.
	/// </summary>
	void Update(){
		
		if(Application.loadedLevelName.Equals("LevelManager") && !loading_server_client){



			//Reset Data

			if(InputControll.getMouseDown(1) && Application.isEditor){
				// Only a right-click inside the editor wipes the saved data.
				ResetData();
			}



			//Settings Panel

			isFriendlyFire = friendly_fire_toggle.isOn;
			// Every setting is read back from its control and written to PlayerPrefs each frame,
			// using the same inverted encodings that Awake reads.
			if(isFriendlyFire){
				PlayerPrefs.SetInt("Friendly Fire", 1);
			}else{
				PlayerPrefs.SetInt("Friendly Fire", 0);
			}

			isTwoJoysticks = isTwoJoysticks_toggle.isOn;
			if(isTwoJoysticks){
				PlayerPrefs.SetInt("Two Joysticks", 0);
			}else{
				PlayerPrefs.SetInt("Two Joysticks", 1);
			}

			// If both joystick toggles read on, the two-joystick choice wins because
			// isTwoJoysticks was just taken from it, and the one-joystick toggle is switched off.
			if(isTwoJoysticks_toggle.isOn && isOneJoysticks_toggle.isOn){
				isTwoJoysticks_toggle.isOn = isTwoJoysticks;
				isOneJoysticks_toggle.isOn = !isTwoJoysticks;
			}

			// The toggle follows the slider, so a slider at exactly 0 means sound off.
			sound_toggle.isOn = sound_slider.value != 0f;
			if(sound_toggle.isOn){
				PlayerPrefs.SetInt("Play Sound", 0);
			}else{
				PlayerPrefs.SetInt("Play Sound", 1);
			}
			// Saved inverted: slider 0.8 is stored as 0.2.
			PlayerPrefs.SetFloat("Sound Volume", 1f - sound_slider.value);
			music_toggle.isOn = music_slider.value != 0f;
			if(music_toggle.isOn){
				PlayerPrefs.SetInt("Play Music", 0);
			}else{
				PlayerPrefs.SetInt("Play Music", 1);
			}
			PlayerPrefs.SetFloat("Music Volume", 1f - music_slider.value);
			
			if(explosion_toggle.isOn){
				PlayerPrefs.SetInt("Show Explosion", 0);
			}else{
				PlayerPrefs.SetInt("Show Explosion", 1);
			}



			isVersus = versus_toggle.isOn;

			// Same rule as the joystick pair: if both read on, versus wins and coop is switched
			// off.
			if(versus_toggle.isOn && coop_toggle.isOn){
				versus_toggle.isOn = isVersus;
				coop_toggle.isOn = !isVersus;
			}
			
			// When the mode flips, the remembered versus world or the current level is forced
			// again so that highlighting and world match the new mode.
			if(lastIsVersus != isVersus){
				if(isVersus){
					SetWorld(versus_world, true);
				}else{
					SetLevel(level, true);
				}
			}



			// Every 0.7 s one dot is added, cycling from no dots to three.
			if(Time.unscaledTime - time_searching > 0.7f){
				time_searching = Time.unscaledTime;
				points++;
				if(points > 3){
					points = 0;
				}
				searching_text.text = "Searching";
				for(int i = 0; i < points; i++){
					searching_text.text = searching_text.text + ".";
				}
			}

			// Slots expire only while the join panel is open. After GoUp the next slot has moved
			// into index i, so i-- checks that index again.
			if(join_panel.activeSelf){
				for(int i = 0; i < 6; i++){
				
					if(can_connect[i]){
						if(Time.unscaledTime - last_connect[i] > 1.25f){
							GoUp(i);
							i--;
						}
					}
				
				}
			}

			refreshName();

			

			// Found by the object name "Receiver" whenever no Receiver is assigned.
			if(receiver == null){
				receiver = GameObject.Find("Receiver").GetComponent<Receiver>();
			}

			
			// Each frame's latest received string is parsed. An empty string just clears
			// ip_to_connect.
			if(receiver != null){
				string last_received_ = receiver.getReceived();
				SetNewConnection(last_received_);
			}
			


			// Scroll bounds with n level buttons: x_side = 450 centres level 0 and -(n-2)*450
			// centres the last level. With 5 levels, level 4 sits at -450+1800-1350 = 0. Versus
			// bounds start one gap past the levels, where world 0 sits at (n+1)*450 + x_side.
			float over_scroll = 100f;
			float max_side_coop = 450f;
			float min_side_coop = -(level_buttons.Count - 2) * 450;
			float max_side_versus = -(level_buttons.Count + 1) * 450;
			float min_side_versus = -(level_buttons.Count + 1) * 450 - 450 * (world_buttons.Count - 1);
			float max_side;
			float min_side;
			if(!isVersus){
				max_side = max_side_coop;
				min_side = min_side_coop;
			}else{
				max_side = max_side_versus;
				min_side = min_side_versus;
			}

			// over_distance is the signed overshoot past a bound. More than 100 units past it,
			// isUp turns false and the frame falls into the snap-back branch.
			float over_distance = 0f;
			bool isUp = true;
			if(x_side > max_side){
				over_distance = x_side - max_side;
				if(x_side > max_side + over_scroll){
					isUp = false;
				}
			}else if(x_side < min_side){
				over_distance = x_side - min_side;
				if(x_side < min_side - over_scroll){
					isUp = false;
				}
			}

			if(isFreePlay){
				// Dragging only works with no panel open and while the carousel is within the
				// overscroll margin.
				if(InputControll.getMouse(0) && !join_panel.activeSelf && !settings_panel.activeSelf && isUp){
					float distance_ = -1;
					float move_side_ = 0;
					// distance_ stays -1 when there is no previous sample, so that frame adds no
					// scroll.
					if(last_mouse != new Vector3(-1, -1, -1)){
						distance_ = Vector3.Distance(last_mouse, InputControll.getMousePosition());
                        move_side_ = InputControll.getMousePosition().x - last_mouse.x;
					}
			        if(distance_ != -1){



						mouse_distance += distance_;

			        	// Only pointers in the upper half of the screen scroll the carousel.
			        	if(InputControll.getMousePosition().y > 0.5f * Screen.height){
			        		float damping_ = 1f;
			        		// Pushing further past a bound is damped in proportion to how far past
			        		// it the carousel already is. At 40 units past, the damping is
			        		// (100-40)/100 = 0.6.
			        		if(move_side_ > 0f && over_distance > 0f || move_side_ < 0f && over_distance < 0f){
			        			damping_ = (Mathf.Abs(over_scroll) - Mathf.Abs(over_distance)) / Mathf.Abs(over_scroll);
			        		}
			        		// A swipe across the full screen width moves the carousel 1600 units,
			        		// about 3.5 buttons, whatever the resolution.
			        		x_side += damping_ * move_side_ * 1600f / Screen.width;
					        if(x_side > max_side + over_scroll){
					        	x_side = max_side + over_scroll;
					        }else if(x_side < min_side - over_scroll){
					        	x_side = min_side - over_scroll;
					        }
					    }

					}

				}else{
					// When not dragging, the drag length resets and x_side eases toward the
					// selected button by 7 × the frame time each frame.
					mouse_distance = 0;
					if(!isVersus){
						float level_side = -450 + level * 450;
				        x_side = Mathf.Lerp(x_side, -level_side, Time.unscaledDeltaTime * 7);
					}else{
						float level_side = (level_buttons.Count + 1) * 450 + versus_world * 450;
				        x_side = Mathf.Lerp(x_side, -level_side, Time.unscaledDeltaTime * 7);
					}
				}
			
				// In versus the level buttons are placed but not clickable. Whichever level lies
				// within ±225 of centre is selected while the pointer is held in the upper half in
				// coop mode.
				for(int i = 0; i < level_buttons.Count; i++){

					level_buttons[i].interactable = !versus_toggle.isOn;
			
					float move_ = -450 + i * 450 + x_side;
				
					level_buttons[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(move_, 190, 0);
				
					if(move_ >= -225 && move_ < 225){

						if(InputControll.getMouse(0)){

				        	if(InputControll.getMousePosition().y > 0.5f * Screen.height && !isVersus && level != i){

				        		// Marks this as a carousel call so that SetLevel ignores the drag
				        		// guard.
				        		isScript = true;

				        		SetLevel(i);

				        	}

				        }

					}

				}

				for(int i = 0; i < world_buttons.Count; i++){

					world_buttons[i].interactable = versus_toggle.isOn;
			
					// World buttons start one gap after the last level button, matching the versus
					// scroll bounds.
					float move_ = (level_buttons.Count + 1) * 450 + i * 450 + x_side;
				
					world_buttons[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(move_, 190, 0);
				
					if(move_ >= -225 && move_ < 225){

						if(InputControll.getMouse(0)){

				        	if(InputControll.getMousePosition().y > 0.5f * Screen.height && isVersus && world != i){

				        		isScript = true;

				        		SetWorld(i);

				        	}
							
				        }

					}

				}

			}



			// Sampled every frame, even without a press, so the first delta of a new drag comes
			// from the previous frame's position.
			last_mouse = InputControll.getMousePosition();





			// Check if world changed

			if(last_world != world){
				// A selection this frame changed world. The fade swaps the scenery at its darkest
				// point.
				StartCoroutine(ChangeWorldEffect(world));
			}

			// Synced at once so the fade starts only once, and ChangeWorld syncs it again when the
			// swap happens.
			last_world = world;





			lastIsVersus = isVersus;
            
        }else if(Application.loadedLevelName != last_application_name){

        }
        
        // Scene name from this frame.
        last_application_name = Application.loadedLevelName;
	}





	/// <summary>
	/// Runs after SetStoryLevel or SetCaptureLevel from a score row. Both fade the world when it
	/// changes.
	/// </summary>
	public void SetStory(){
		
		isStoryPlay = true;
		SetGamePlay(true);

	}

	public void SetCaptureTheFlag(){

		isStoryPlay = false;
		SetGamePlay(true);

	}

	/// <summary>
	/// Switching panels goes through the SwitchGameMode fade, which calls SetGamePlay when the
	/// screen is fully black.
	/// </summary>
	public void SetFreePlay(){

		isFreePlay = true;

		StartCoroutine(SwitchGameMode());
	}

	public void SetStoryPlay(){

		isFreePlay = false;

		StartCoroutine(SwitchGameMode());
	}

	/// <summary>
	/// Shows the panel for the current mode, relabels both story-panel buttons and marks the active
	/// one red. It then chooses the world: the versus pick, the level's world in coop, the
	/// StoryData world for a story run, or world 3 for capture.
	/// </summary>
	private void SetGamePlay(bool animation_){

		gameObject_free_play.SetActive(isFreePlay);
		gameObject_story_play.SetActive(!isFreePlay);
		
		button_free_play.SetActive(!isFreePlay);
		button_story_play.SetActive(isFreePlay);


		button_story.transform.GetChild(0).GetComponent<Text>().text = "Run #" + GameObject.Find("Story Settings").transform.GetChild(MyPlayerPrefs.GetInt("StoryLevelCurrent")).GetComponent<LevelSettings>().difficulty_text;
		button_capture_the_flag.transform.GetChild(0).GetComponent<Text>().text = "Football #" + (MyPlayerPrefs.GetInt("CaptureLevelCurrent") + 1);

		if(isStoryPlay){


			ColorBlock cb = button_story.colors;
			cb.normalColor = new Color(0.85f, 0f, 0f, 1f);
			cb.highlightedColor = new Color(0.7f, 0f, 0f, 1f);
			cb.pressedColor = new Color(1f, 0f, 0f, 1f);
			button_story.colors = cb;

			ColorBlock cb2 = button_capture_the_flag.colors;

			cb2.normalColor = new Color(0.62352941176471f, 0.62352941176471f, 0.62352941176471f, 1f);
			cb2.highlightedColor = new Color(0.54901960784314f, 0.54901960784314f, 0.54901960784314f, 1f);
			cb2.pressedColor = new Color(0.66666666666667f, 0.66666666666667f, 0.66666666666667f, 1f);

			button_capture_the_flag.colors = cb2;

		}else{


			ColorBlock cb = button_capture_the_flag.colors;
			cb.normalColor = new Color(0.85f, 0f, 0f, 1f);
			cb.highlightedColor = new Color(0.7f, 0f, 0f, 1f);
			cb.pressedColor = new Color(1f, 0f, 0f, 1f);
			button_capture_the_flag.colors = cb;


			ColorBlock cb2 = button_story.colors;

			cb2.normalColor = new Color(0.62352941176471f, 0.62352941176471f, 0.62352941176471f, 1f);
			cb2.highlightedColor = new Color(0.54901960784314f, 0.54901960784314f, 0.54901960784314f, 1f);
			cb2.pressedColor = new Color(0.66666666666667f, 0.66666666666667f, 0.66666666666667f, 1f);

			button_story.colors = cb2;

		}

		if(isFreePlay){
			if(isVersus){
				world = versus_world;
				SetWorld(world, true);
			}else{
				world = GetComponent<LevelData>().levels[level].world;
			}
		}else if(isStoryPlay){
			world = StoryData.instance.levels[MyPlayerPrefs.GetInt("StoryLevelCurrent")].world;
		}else{
			world = 3;
		}

		// With animation, last_world is set straight away so that Update does not start a second
		// fade. Without it, ChangeWorld updates last_world itself.
		if(world != last_world){
			if(animation_){
				StartCoroutine(ChangeWorldEffect(world));
				last_world = world;
			}else{
				ChangeWorld(world);
			}
		}

	}

	/// <summary>
	/// Alpha moves at 5 per second, reaching full black in about 0.2 s. The mode is switched at
	/// that peak, and the panel is hidden once alpha drops below 0.
	/// </summary>
	IEnumerator SwitchGameMode() {

		panel_black_all.gameObject.SetActive(true);

		float alpha_ = 0f;
		float fac_ = 1f;

		while(alpha_ >= 0f){

			alpha_ += 5 * fac_ * Time.unscaledDeltaTime;

			if(alpha_ >= 1f){
				alpha_ = 1f;
				fac_ = -1;
				SetGamePlay(false);
			}

			panel_black_all.color = new Color(0f, 0f, 0f, alpha_);

			yield return null;
		}

		panel_black_all.gameObject.SetActive(false);

    }

	
	
	/// <summary>
	/// Needs a non-blank name and a world that TerrainLoader has already finished loading.
	/// </summary>
	public void StartServer(){


		if( !refreshName() ){
			DebugChat.addLine("Enter your name");
			return;
		}

		// The world checked is the one chosen below; versus keeps the current one.
		int world_ = world;
		if(!isFreePlay){
			world_ = isStoryPlay ? StoryData.instance.levels[MyPlayerPrefs.GetInt("StoryLevelCurrent")].world : 3;
		}else if(!isVersus){
			world_ = GetComponent<LevelData>().levels[level].world;
		}
		if( !TerrainLoader.worlds_loaded.Contains(world_) ){
			DebugChat.addLine("Error at loading! Please restart the app!");
			return;
		}
		
		// From here on, Update leaves the menu alone.
		loading_server_client = true;
		
		//Load Level Settings
		
		if(!isFreePlay){

			// A story run copies its wave settings from StoryData. Capture only sets world 3, and
			// versus free play keeps the current world and leaves the wave settings as they were.
			if(isStoryPlay){

				spawn_times = StoryData.instance.levels[MyPlayerPrefs.GetInt("StoryLevelCurrent")].spawn_times;
				wave_size = StoryData.instance.levels[MyPlayerPrefs.GetInt("StoryLevelCurrent")].wave_size;
				difficulty = StoryData.instance.levels[MyPlayerPrefs.GetInt("StoryLevelCurrent")].difficulty;
				lives = StoryData.instance.levels[MyPlayerPrefs.GetInt("StoryLevelCurrent")].lives;
				world = StoryData.instance.levels[MyPlayerPrefs.GetInt("StoryLevelCurrent")].world;
				
				wave_round = 0;

				BotControll.max_live = StoryData.instance.levels[MyPlayerPrefs.GetInt("StoryLevelCurrent")].lives;
			}else{
				world = 3;
			}

		}else if(!isVersus){
			
			spawn_times = GetComponent<LevelData>().levels[level].spawn_times;
			wave_size = GetComponent<LevelData>().levels[level].wave_size;
			difficulty = GetComponent<LevelData>().levels[level].difficulty;
			lives = GetComponent<LevelData>().levels[level].lives;
			world = GetComponent<LevelData>().levels[level].world;
			
			// difficulty_text is only refreshed in this coop path.
			difficulty_text = GetComponent<LevelData>().levels[level].difficulty_text;
			
			wave_round = 0;
			
			BotControll.max_live = GetComponent<LevelData>().levels[level].lives;

		}

		ChangeWorld(world);
		
		// A LevelLoader prefab from Resources loads "Gameroom" once the world is shown.
		GameObject go = Instantiate(Resources.Load("LevelLoader", typeof(GameObject))) as GameObject;
		go.GetComponent<LevelLoader>().LoadLevel("Gameroom");
	}
	
	/// <summary>
	/// Parses a broadcast shaped as a world digit, a name length digit, the name, a version length
	/// digit, the version, "A" and then the address. For "13xyz225A" followed by the address: world
	/// 1, name "xyz", version "25", and removing "225A" leaves the address.
	/// </summary>
	public void SetNewConnection(string connection){
		
		if(!join_panel.activeSelf){
			return;
		}
		
		if(connection != string.Empty){
			
			char[] world_array = connection.ToCharArray();
			
			// Each length is a single digit, so names and version strings are limited to 0 to 9
			// characters. A message that does not fit clears ip_to_connect and is skipped.
			if(world_array.Length < 2 || !IsDigitChar(world_array[0])){
				ip_to_connect = string.Empty;
				return;
			}
			
			int world_connect_ = int.Parse(world_array[0].ToString());
			
			connection = string.Empty;
			
			for(int i = 1; i < world_array.Length; i++){
				
				connection = connection + world_array[i].ToString();
				
			}
			
			char[] count_array = connection.ToCharArray();
			
			if(count_array.Length < 1 || !IsDigitChar(count_array[0])){
				ip_to_connect = string.Empty;
				return;
			}
			
			// A name length that runs past the end of the message is rejected, so the Substring
			// below stays in range.
			int name_length = int.Parse(count_array[0].ToString());
			
			if(count_array.Length < name_length + 1){
				ip_to_connect = string.Empty;
				return;
			}
			
			string name_connect_ = string.Empty;
			
			for(int i = 1; i < name_length+1; i++){
				name_connect_ = name_connect_ + count_array[i].ToString();
			}
			
			connection = connection.Substring(name_length + 1);
			
			char[] version_array = connection.ToCharArray();
			
			if(version_array.Length < 1 || !IsDigitChar(version_array[0])){
				ip_to_connect = string.Empty;
				return;
			}
			
			int version_length = int.Parse(version_array[0].ToString());
			
			if(version_array.Length < version_length + 1){
				ip_to_connect = string.Empty;
				return;
			}
			
			string bundle_version_connect_ = string.Empty;
			
			for(int i = 1; i < version_length+1; i++){
				bundle_version_connect_ = bundle_version_connect_ + version_array[i].ToString();
			}
			
			// Removing the version header leaves only the address.
			connection = connection.Replace(version_length + bundle_version_connect_ + "A", string.Empty);
			
			ip_to_connect = connection;
			
			// The device's own broadcasts are ignored.
			if(ip_to_connect != GameControll.ipAddress){
				
				bool is_new = true;
				// A known address refreshes its slot in place. Otherwise the first free slot is
				// taken, and when all six are live the message is dropped.
				for(int i = 0; i < 6; i++){
					
					if(ip_connect[i] == ip_to_connect){
						is_new = false;
						
						can_connect[i] = true;
						ip_connect[i] = ip_to_connect;
						name_connect[i] = name_connect_;
						bundle_version_connect[i] = bundle_version_connect_;
						world_connect[i] = world_connect_;
						last_connect[i] = Time.unscaledTime;
						
						join_buttons[i].SetActive(true);
						join_buttons[i].GetComponentInChildren<Text>().text = "Join " + name_connect_;
					}
					
				}
				
				if(is_new){
					
					for(int i = 0; i < 6; i++){
						
						if(!can_connect[i] && is_new){
							is_new = false;
							
							can_connect[i] = true;
							ip_connect[i] = ip_to_connect;
							name_connect[i] = name_connect_;
							bundle_version_connect[i] = bundle_version_connect_;
							world_connect[i] = world_connect_;
							last_connect[i] = Time.unscaledTime;
							
							join_buttons[i].SetActive(true);
							join_buttons[i].GetComponentInChildren<Text>().text = "Join " + name_connect_;
						}
						
					}
						
				}
				
			}else{
				
				ip_to_connect = string.Empty;
				
			}
			
		}else{
			
			ip_to_connect = string.Empty;
			
		}
	}
	
	
	/// <summary>
	/// Accepts only ASCII 0 to 9, so int.Parse on that one character always succeeds.
	/// </summary>
	private static bool IsDigitChar(char c){
		return c >= '0' && c <= '9';
	}
	
	/// <summary>
	/// Leaves the menu for the "Shop" scene through the same LevelLoader path as StartServer.
	/// </summary>
	public void LoadShop(){
		
		loading_server_client = true;
		
		ChangeWorld(world);

		GameObject go = Instantiate(Resources.Load("LevelLoader", typeof(GameObject))) as GameObject;
		go.GetComponent<LevelLoader>().LoadLevel("Shop");
	}

	/// <summary>
	/// Animates the join panel shut and empties every slot, so the list is rebuilt from fresh
	/// broadcasts the next time it opens.
	/// </summary>
	public void ClosePanel(){

		StartCoroutine(ClosePanel(join_panel));

		for(int i = 0; i < 6; i++){
			can_connect[i] = false;
			ip_connect[i] = string.Empty;
			name_connect[i] = string.Empty;
			world_connect[i] = 0;
			last_connect[i] = 0f;
			join_buttons[i].SetActive(false);
		}

	}

	/// <summary>
	/// button_nr is a slot index from 0 to 5. The checks run in order: name set, slot live, same
	/// version, host's world loaded.
	/// </summary>
	public void Join(int button_nr){

		if( !refreshName() ){
			DebugChat.addLine("Enter your name");
			return;
		}

		if(can_connect[button_nr]){
			
			if(bundle_version_connect[button_nr] != bundle_version_code){
				DebugChat.addLine("Make sure you have the same game version!");
				return;
			}

			if( !TerrainLoader.worlds_loaded.Contains(world_connect[button_nr]) ){
				DebugChat.addLine("Still Loading...");
				return;
			}
		
			ip_to_connect = ip_connect[button_nr];
			world = world_connect[button_nr];
			loading_server_client = true;
			
			ChangeWorld(world);

			GameObject go = Instantiate(Resources.Load("LevelLoader", typeof(GameObject))) as GameObject;
			// The scene to load is "World " followed by the host's world number.
			go.GetComponent<LevelLoader>().LoadLevel("World " + world);
                
		}
	}

	/// <summary>
	/// Setting settings_state to 1 tells CloseSettings to return to the section buttons instead of
	/// closing. Each Show* method hides those buttons and shows one section.
	/// </summary>
	public void ShowSettingsStatistics(){

		settings_state = 1;

		settings_panel.transform.FindChild("GraficAndSoundButton").gameObject.SetActive(false);
		settings_panel.transform.FindChild("GameplayButton").gameObject.SetActive(false);
		settings_panel.transform.FindChild("StatisticsButton").gameObject.SetActive(false);

		settings_panel.transform.FindChild("GraficAndSound").gameObject.SetActive(false);
		settings_panel.transform.FindChild("Gameplay").gameObject.SetActive(false);
		settings_panel.transform.FindChild("Statistics").gameObject.SetActive(true);

	}

	public void ShowSettingsGraficAndSound(){

		settings_state = 1;

		settings_panel.transform.FindChild("GraficAndSoundButton").gameObject.SetActive(false);
		settings_panel.transform.FindChild("GameplayButton").gameObject.SetActive(false);
		settings_panel.transform.FindChild("StatisticsButton").gameObject.SetActive(false);

		settings_panel.transform.FindChild("GraficAndSound").gameObject.SetActive(true);
		settings_panel.transform.FindChild("Gameplay").gameObject.SetActive(false);
		settings_panel.transform.FindChild("Statistics").gameObject.SetActive(false);

	}

	public void ShowSettingsGameplay(){

		settings_state = 1;

		settings_panel.transform.FindChild("GraficAndSoundButton").gameObject.SetActive(false);
		settings_panel.transform.FindChild("GameplayButton").gameObject.SetActive(false);
		settings_panel.transform.FindChild("StatisticsButton").gameObject.SetActive(false);
		
		settings_panel.transform.FindChild("GraficAndSound").gameObject.SetActive(false);
		settings_panel.transform.FindChild("Gameplay").gameObject.SetActive(true);
		settings_panel.transform.FindChild("Statistics").gameObject.SetActive(false);

	}

	/// <summary>
	/// Always opens at the top level with only the section buttons visible.
	/// </summary>
	public void ShowSettings(){

		settings_panel.transform.FindChild("GraficAndSoundButton").gameObject.SetActive(true);
		settings_panel.transform.FindChild("GameplayButton").gameObject.SetActive(true);
		settings_panel.transform.FindChild("StatisticsButton").gameObject.SetActive(true);

		settings_panel.transform.FindChild("GraficAndSound").gameObject.SetActive(false);
		settings_panel.transform.FindChild("Gameplay").gameObject.SetActive(false);
		settings_panel.transform.FindChild("Statistics").gameObject.SetActive(false);

		StartCoroutine(OpenPanel(settings_panel));
	}

	/// <summary>
	/// Steps back one level: from a section to the buttons, or from the buttons to a closed panel.
	/// </summary>
	public void CloseSettings(){
		if(settings_state == 0){
			StartCoroutine(ClosePanel(settings_panel));
		}else{
			settings_state = 0;
			settings_panel.transform.FindChild("GraficAndSoundButton").gameObject.SetActive(true);
			settings_panel.transform.FindChild("GameplayButton").gameObject.SetActive(true);
			settings_panel.transform.FindChild("StatisticsButton").gameObject.SetActive(true);

			settings_panel.transform.FindChild("GraficAndSound").gameObject.SetActive(false);
			settings_panel.transform.FindChild("Gameplay").gameObject.SetActive(false);
			settings_panel.transform.FindChild("Statistics").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The join panel only opens once a non-blank name has been entered.
	/// </summary>
	public void ShowJoin(){
		
		if( !refreshName() ){
			DebugChat.addLine("Enter your name");
			return;
		}

		StartCoroutine(OpenPanel(join_panel));
	}

	/// <summary>
	/// Scale grows from 0 to 1 at 6 per second, about 1/6 s. After that the backdrop fades in at
	/// double speed while the scale stays at 1.
	/// </summary>
	IEnumerator OpenPanel(GameObject panel){

		panel.transform.localScale = new Vector3(0, 0, 0);
		panel.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		panel.SetActive(true);

		float sca = 0f;
      	bool go = true;
      	while(go){
      		// If something else deactivates the panel mid-animation, it is reset to hidden and the
      		// coroutine ends.
      		if(panel.activeSelf){
          		sca += Time.unscaledDeltaTime * 6;
          		float sca_ = sca;
          		if(sca_ > 1){
            		// Past scale 1, sca rises twice per frame, so this phase lasts about 1/12 s.
            		sca += Time.unscaledDeltaTime * 6;
            		sca_ = 1;
            		if(sca > 2){
		              sca = 2;
		              go = false;
		            }
		            // Backdrop alpha grows from 0 at sca = 1 to 150/255 at sca = 2.
		            panel.GetComponent<Image>().color = new Color(0, 0, 0, (sca - 1) * 150f / 255);
          		}
          		panel.transform.localScale = new Vector3(sca_, sca_, sca_);
      		}else{
      			panel.transform.localScale = new Vector3(0, 0, 0);
		        panel.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		        go = false;
      		}
          	yield return null;
      	}

    }

    /// <summary>
    /// Reverse of OpenPanel: the backdrop fades out first, at double speed, then the scale shrinks
    /// from 1 to 0.
    /// </summary>
    IEnumerator ClosePanel(GameObject panel){

    	panel.transform.localScale = new Vector3(1, 1, 1);
      	panel.GetComponent<Image>().color = new Color(0, 0, 0, 150f / 255);
		panel.SetActive(true);

		float sca = 2f;
      	bool go = true;
      	while(go){
      		if(panel.activeSelf){
          		sca -= Time.unscaledDeltaTime * 6;
          		float sca_ = sca;
          		// Below scale 1 the backdrop is fully clear and only the scale keeps shrinking.
          		if(sca_ <= 1){
            		panel.GetComponent<Image>().color = new Color(0, 0, 0, 0);
            		if(sca_ < 0){
		              sca_ = 0;
		              go = false;
		            }
          		}else{
            		sca_ = 1;
            		sca -= Time.unscaledDeltaTime * 6;
		            panel.GetComponent<Image>().color = new Color(0, 0, 0, (sca - 1) * 150f / 255);
          		}
          		panel.transform.localScale = new Vector3(sca_, sca_, sca_);
      		}else{
      			panel.transform.localScale = new Vector3(0, 0, 0);
		        panel.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		        go = false;
      		}
          	yield return null;
      	}

      	// The panel is deactivated after the animation ends, which also stops a running OpenPanel
      	// on its next frame.
      	panel.SetActive(false);

    }
	
	/// <summary>
	/// Trims the field text into the static player_name and saves it when not blank. Returns false
	/// for an empty or whitespace-only name, which blocks hosting, joining and opening the join
	/// panel.
	/// </summary>
	public bool refreshName(){
		
		player_name = name_field.text;
		
		player_name = player_name.Trim();
		
		
		if(player_name.Equals(string.Empty)){
			return false;
		}else{
			PlayerPrefs.SetString("player_name", player_name);
			
			return true;
		}
        
    }

}
