/*
 * Builds every scene's objects in code and registers one builder per scene name in Host.Scenes,
 * after first resetting the game's static fields. Builders create objects through Go, which keeps
 * each parentless object inactive in the shared roots list. They set component fields and button
 * listeners directly. Wake then activates the roots in creation order, with any given ones last,
 * and empties the list. Off deactivates a child, and Asleep pulls a root out of the list so it
 * stays inactive.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Soomla.Store.Mine;

/// <summary>
/// The game's scenes as the editor saved them: each holds the objects its scripts bind, find or
/// look up, wired the same way. Roots stay inactive until the scene is built, so every script
/// wakes with its fields set.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The scene Program loads first, registered under this name.
	/// </summary>
	public const string First = "Intro";

	/// <summary>
	/// Parentless objects made by the current builder and waiting for Wake; shared by all builders
	/// and emptied by each Wake.
	/// </summary>
	static List<GameObject> roots = new List<GameObject>();

	public static void Register()
	{
		Fresh();
		Host.Scenes[First] = Intro;
		Host.Scenes["LevelManager"] = Menu;
		Host.Scenes["Gameroom"] = Game;
		// Game builds the Gameroom and every World scene, from World 0 up to one below
		// GameControll.world_count.
		for (int i = 0; i < GameControll.world_count; i++)
		{
			Host.Scenes["World " + i] = Game;
		}
		Host.Scenes["Shop"] = Shop;
		Host.Scenes["World Creator"] = Creator;
	}

	// The game's statics start over, as in a new process, so each test plays a fresh game: their
	// first values come from a fresh load of the game's assembly. The store's and ads' are unset.
	static void Fresh()
	{
		// A second copy of the game's assembly, loaded from the same file into a collectible
		// context, supplies each static's initial value.
		Assembly game = typeof(GameControll).Assembly;
		AssemblyLoadContext context = new AssemblyLoadContext("fresh", true);
		Assembly copy = context.LoadFromAssemblyPath(game.Location);
		foreach (Type t in game.GetTypes())
		{
			foreach (FieldInfo f in Statics(t))
			{
				// Finds the same field on the copy's same-named type; reading it runs the copy's
				// static initializers.
				object first = copy.GetType(t.FullName).GetField(f.Name, Static).GetValue(null);
				// The copy's value is kept only if the live field's type accepts it; values of
				// types the copy does not share with the running game, such as the copy's own
				// classes, are cleared instead.
				f.SetValue(null, f.FieldType.IsInstanceOfType(first) ? first : null);
			}
		}
		// Unloading the context once every value is read lets the copy be collected.
		context.Unload();
		foreach (Type t in typeof(Ads).Assembly.GetTypes())
		{
			// Types without a namespace are reset too; only UnityEngine namespaces keep their
			// statics. Value types get their default, such as zero for numbers, and all other
			// fields get null.
			if (t.Namespace == null || !t.Namespace.StartsWith("UnityEngine"))
			{
				foreach (FieldInfo f in Statics(t))
				{
					f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				}
			}
		}
	}

	/// <summary>
	/// Static fields declared on the type itself, public or not.
	/// </summary>
	const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	static IEnumerable<FieldInfo> Statics(Type t)
	{
		// Constants and readonly fields cannot be set, and an open generic type has no static
		// storage of its own, so both are left out.
		return t.IsGenericTypeDefinition ? new FieldInfo[0] : Array.FindAll(t.GetFields(Static), f => !f.IsLiteral && !f.IsInitOnly);
	}

	/// <summary>
	/// A child keeps its local transform (SetParent with false) and follows its parent's activity.
	/// A root is made inactive and queued for Wake, so components added to it meanwhile wake only
	/// after their fields are set.
	/// </summary>
	static GameObject Go(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent)
		{
			go.transform.SetParent(parent, false);
		}
		else
		{
			go.SetActive(false);
			roots.Add(go);
		}
		return go;
	}

	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Go(name, parent).AddComponent<T>();
	}

	static GameObject Off(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	// A root that stays inactive when the scene wakes.
	static GameObject Asleep(GameObject go)
	{
		roots.Remove(go);
		return go;
	}

	/// <summary>
	/// Each button gets a child Text for its caption, which Item and Upgrade fill and Program.Show
	/// reports under the button's name; a null call adds no listener.
	/// </summary>
	static Button Btn(string name, Transform parent, UnityAction call)
	{
		Button b = Add<Button>(name, parent);
		Add<Text>("Text", b.transform);
		if (call != null)
		{
			b.onClick.AddListener(call);
		}
		return b;
	}

	static GameObject Cam(Vector3 position, Vector3 angles)
	{
		GameObject cam = Go("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.transform.position = position;
		cam.transform.localEulerAngles = angles;
		return cam;
	}

	static GameObject Prefab(string name)
	{
		// The copy isn't added to roots, so Wake leaves it as Instantiate made it; "as" gives null
		// if the resource isn't a GameObject.
		return UnityEngine.Object.Instantiate(Resources.Load(name)) as GameObject;
	}

	// Activates the roots in the order they were made, then the given ones.
	static void Wake(params GameObject[] last)
	{
		// For example, roots A, B, G, C with Wake(G) become A, B, C, G, so G activates after the
		// objects it refers to.
		foreach (GameObject go in last)
		{
			roots.Remove(go);
		}
		roots.AddRange(last);
		foreach (GameObject go in roots)
		{
			go.SetActive(true);
		}
		// Emptied so the next scene's builder starts with no roots.
		roots.Clear();
	}

	static void Intro()
	{
		GameObject ex = Go("BigExplosion");
		ex.tag = "Big Explosion";
		ex.AddComponent<Rigidbody>();
		Add<ParticleSystem>("Fire", ex.transform);
		Add<ParticleSystem>("Smoke", ex.transform);
		// Burst starts hidden under the explosion, and Title and Tap below start hidden too.
		Off(Go("Burst", ex.transform));
		ex.AddComponent<BigExplosion>().force = new Vector3(0f, 12f, 3f);
		Transform canvas = Go("Canvas").transform;
		Off(Add<Text>("Title", canvas).gameObject);
		Off(Add<Text>("Tap", canvas).gameObject);
		Wake();
	}

	static void Menu()
	{
		// The Level Settings prefab's child count sets how many level buttons the free play page
		// gets.
		Transform levels = Prefab("Level Settings").transform;
		Prefab("Story Settings");
		CameraMove move = Cam(new Vector3(0f, 6f, -12f), Vector3.zero).AddComponent<CameraMove>();
		// Four stops 12 units out from the origin on each side at height 6, each looking at the
		// origin.
		move.points = new List<Vector3> { new Vector3(0f, 6f, -12f), new Vector3(12f, 6f, 0f), new Vector3(0f, 6f, 12f), new Vector3(-12f, 6f, 0f) };
		move.look_points = new List<Vector3> { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
		move.speed = 0.1f;
		Box(new Vector3(0f, 0.95f, 0f));
		Receiver receiver = Add<Receiver>("Receiver");
		// Program.Chat finds this object by its name to read the chat.
		GameObject chat = Go("DebugChat");
		Go("Background", chat.transform);
		chat.AddComponent<DebugChat>();
		GameObject music = Go("Music");
		music.AddComponent<AudioSource>();
		music.AddComponent<MusicControll>().clips = new List<AudioClip> { Clip("Menu"), Clip("Gameroom"), Clip("World") };

		// LevelData and StoryData go onto the same object before GameControll, which is then
		// handed the receiver, the materials and the widgets built below.
		GameObject g = Go("GameControll");
		g.tag = "GameControll";
		g.AddComponent<LevelData>();
		g.AddComponent<StoryData>();
		GameControll c = g.AddComponent<GameControll>();
		c.receiver = receiver;
		c.grass_big = new Material { name = "grass_big" };
		c.floor_big = new Material { name = "floor_big" };

		Transform canvas = Go("Canvas").transform;
		RawImage black = Add<RawImage>("BlackPanel", canvas);
		black.color = new Color(0f, 0f, 0f, 0f);
		c.black_panel = black.gameObject;
		c.button_free_play = Btn("ButtonFreePlay", canvas, () => c.SetFreePlay()).gameObject;
		c.button_story_play = Btn("ButtonStoryPlay", canvas, () => c.SetStoryPlay()).gameObject;
		Transform free = Go("FreePlay", canvas).transform;
		c.gameObject_free_play = free.gameObject;
		for (int i = 0; i < levels.childCount; i++)
		{
			// n is a fresh copy on each pass, so ButtonLevel 1 calls SetLevel(0) and ButtonLevel 2
			// calls SetLevel(1); capturing i would pass its final value to every button.
			int n = i;
			Btn("ButtonLevel " + (i + 1), free, () => c.SetLevel(n));
		}
		for (int i = 0; i < GameControll.world_count; i++)
		{
			int n = i;
			Btn("ButtonWorld " + (i + 1), free, () => c.SetWorld(n));
		}
		c.coop_toggle = Add<Toggle>("CoopToggle", free);
		// Set before Group adds its listeners, so no pairing listener runs for this change.
		c.coop_toggle.isOn = true;
		c.versus_toggle = Add<Toggle>("VersusToggle", free);
		Group(c.coop_toggle, c.versus_toggle);
		Transform story = Go("StoryPlay", canvas).transform;
		c.gameObject_story_play = story.gameObject;
		c.button_capture_the_flag = Btn("ButtonCaptureTheFlag", story, () => c.SetCaptureTheFlag());
		c.button_story = Btn("ButtonStory", story, () => c.SetStory());
		c.scores_info_capture = Go("ScoresCapture", story).transform;
		Btn("ButtonScore", c.scores_info_capture, null);
		c.scores_info_story = Go("ScoresStory", story).transform;
		Btn("ButtonScore", c.scores_info_story, null);

		c.panel_black_all = Add<Image>("PanelBlackAll", canvas);
		Off(c.panel_black_all.gameObject);
		c.coins_text = Add<Text>("Coins", canvas);
		c.name_field = Add<InputField>("NameField", canvas);
		Btn("ButtonStartServer", canvas, () => c.StartServer());
		Btn("ButtonShowJoin", canvas, () => c.ShowJoin());
		Btn("ButtonLoadShop", canvas, () => c.LoadShop());
		Btn("ButtonShowSettings", canvas, () => c.ShowSettings());

		Transform join = Add<Image>("JoinPanel", canvas).transform;
		c.join_panel = join.gameObject;
		c.searching_text = Add<Text>("Searching", join);
		// Six hidden join buttons, kept in join_buttons in order; ButtonJoin 1 calls Join(0).
		for (int i = 0; i < 6; i++)
		{
			int n = i;
			c.join_buttons.Add(Off(Btn("ButtonJoin " + (i + 1), join, () => c.Join(n)).gameObject));
		}
		Btn("ButtonClosePanel", join, () => c.ClosePanel());
		Off(join.gameObject);

		Transform set = Add<Image>("SettingsPanel", canvas).transform;
		c.settings_panel = set.gameObject;
		Btn("GraficAndSoundButton", set, () => c.ShowSettingsGraficAndSound());
		Btn("GameplayButton", set, () => c.ShowSettingsGameplay());
		Btn("StatisticsButton", set, () => c.ShowSettingsStatistics());
		Btn("ButtonCloseSettings", set, () => c.CloseSettings());
		// The three settings pages start hidden, and the panel itself is hidden after them.
		Transform page = Off(Go("GraficAndSound", set)).transform;
		c.sound_toggle = Add<Toggle>("SoundToggle", page);
		c.sound_toggle.onValueChanged.AddListener(() => c.OnSoundToggleChanged());
		c.sound_slider = Add<Slider>("SoundSlider", page);
		c.music_toggle = Add<Toggle>("MusicToggle", page);
		c.music_toggle.onValueChanged.AddListener(() => c.OnMusicToggleChanged());
		c.music_slider = Add<Slider>("MusicSlider", page);
		c.explosion_toggle = Add<Toggle>("ExplosionToggle", page);
		page = Off(Go("Gameplay", set)).transform;
		c.isTwoJoysticks_toggle = Add<Toggle>("TwoJoysticksToggle", page);
		c.isOneJoysticks_toggle = Add<Toggle>("OneJoystickToggle", page);
		Group(c.isTwoJoysticks_toggle, c.isOneJoysticks_toggle);
		c.friendly_fire_toggle = Add<Toggle>("FriendlyFireToggle", page);
		page = Off(Go("Statistics", set)).transform;
		foreach (string name in new[] { "TotalKills", "TotalDeaths", "TotalTouchdowns", "TotalMeters" })
		{
			Add<Text>(name, page);
		}
		Off(set.gameObject);
		// GameControll wakes last, after every widget its fields point at.
		Wake(g);
	}

	// A toggle group of two: turning one on turns the other off.
	static void Group(Toggle a, Toggle b)
	{
		// Each listener acts only when its own toggle turns on. Turning the other toggle off fires
		// that toggle's listener, which then does nothing, so the pair never loops.
		a.onValueChanged.AddListener(() => { if (a.isOn) b.isOn = false; });
		b.onValueChanged.AddListener(() => { if (b.isOn) a.isOn = false; });
	}

	// The box that shots push; in the menu BoxControll holds it still.
	static void Box(Vector3 position)
	{
		GameObject box = Go("Box");
		box.tag = "Box";
		box.AddComponent<Rigidbody>();
		box.AddComponent<BoxCollider>();
		box.AddComponent<BoxControll>();
		box.transform.position = position;
	}

	static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}

	static void Game()
	{
		GameObject g = Go("GameHandler");
		g.AddComponent<NetworkView>();
		g.AddComponent<GameHandlerAll>().broadcast_ip = "127.0.0.1";
		g.AddComponent<PlayerControll>();
		Transform canvas = Go("Canvas").transform;
		canvas.gameObject.AddComponent<MiniMap>().map_points = new Vector4(-16f, -9f, 16f, 9f);
		foreach (string name in new[] { "Kills", "Deaths", "KD", "FPS", "Sendrate", "Reloading" })
		{
			Add<Text>(name, canvas);
		}
		Add<Image>("Fill", Add<Button>("ClipSize", canvas).transform);
		// Two GUITexture roots with ButtonControll; only ButtonShot's is marked right.
		Add<GUITexture>("ButtonRun").gameObject.AddComponent<ButtonControll>();
		Add<GUITexture>("ButtonShot").gameObject.AddComponent<ButtonControll>().right = true;
		// In the line of fire of team 1's middle spawn point.
		Box(new Vector3(-8f, 1f, 0f));
		// Seen from above, with screen up along +x, as PlayerControll reads the mouse.
		CameraFollow follow = Cam(new Vector3(0f, 15f, 0f), new Vector3(90f, 90f, 0f)).AddComponent<CameraFollow>();
		// Prefabs stays asleep, so its Live and Name children are inactive templates for
		// CameraFollow rather than live objects.
		Transform prefabs = Asleep(Go("Prefabs")).transform;
		follow.live_prefab = Go("Live", prefabs);
		Add<GUITexture>("Health", follow.live_prefab.transform);
		Add<GUITexture>("Damage", follow.live_prefab.transform);
		follow.name_prefab = Add<GUIText>("Name", prefabs).gameObject;
		// Client stays asleep too; ClientWaker holds a reference to it.
		GameObject client = Asleep(Go("Client"));
		client.AddComponent<NetworkView>();
		client.AddComponent<Client>();
		Add<ClientWaker>("ClientWaker").client = client;
		Wake();
	}

	static void Shop()
	{
		ShopControll s = Add<ShopControll>("ShopControll");
		Transform canvas = Go("Canvas").transform;
		Transform p = Go("Panel", canvas).transform;
		// UIOffset moves the whole panel, and the page buttons below give it their targets.
		UIOffset offset = p.gameObject.AddComponent<UIOffset>();
		s.coins_text = Add<Text>("Coins", p);
		// Two skins at 100 coins, then three weapons of which the third costs 300.
		s.skins = new Transform[2];
		for (int i = 0; i < s.skins.Length; i++)
		{
			s.skins[i] = Item("Skin" + i, p, s, "100 Coins");
		}
		s.weapons = new Transform[3];
		for (int i = 0; i < s.weapons.Length; i++)
		{
			s.weapons[i] = Item("Weapon" + i, p, s, i == 2 ? "300 Coins" : "100 Coins");
		}
		// Each Upgrade call returns the button's caption and hands back its Bar image, filling one
		// text field and one image field on the shop.
		s.damage_text = Upgrade("UpgradeDamage", p, () => s.UpgradeDamage(), out s.damage_image);
		s.precision_text = Upgrade("UpgradePrecision", p, () => s.UpgradePrecision(), out s.precision_image);
		s.clip_size_text = Upgrade("UpgradeClipSize", p, () => s.UpgradeClipSize(), out s.clip_size_image);
		s.reload_time_text = Upgrade("UpgradeReloadTime", p, () => s.UpgradeReloadTime(), out s.reload_time_image);
		s.damage_character_image = Add<Image>("DamageCharacter", p);
		s.speed_character_image = Add<Image>("SpeedCharacter", p);
		s.health_character_image = Add<Image>("HealthCharacter", p);
		// foreach gives each pass its own coins variable, so the three buttons ask for 50, 100 and
		// 500.
		foreach (int coins in new[] { 50, 100, 500 })
		{
			Btn("GetCoins " + coins, p, () => s.GetCoins(coins));
		}
		s.full_version_text = Btn("GetFullVersion", p, () => s.GetFullVersion()).GetComponentInChildren<Text>();
		Btn("ShowAdvertisment", p, () => s.ShowAdvertisment());
		// The pages sit beside the main page: skins and weapons to the right, coins to the left,
		// the upgrades below the weapons.
		Btn("ButtonSkins", p, () => { s.SetState(1); offset.SetTarget(-1280f); });
		Btn("ButtonWeapons", p, () => { s.SetState(1); offset.SetTarget(-2560f); });
		Btn("ButtonCoins", p, () => { s.SetState(1); offset.SetTarget(1280f); });
		Btn("ButtonUpgrades", p, () => { s.SetState(2); offset.SetTargetY(720f); });
		Btn("LoadLevelManager", p, () => s.LoadLevelManager());
		Transform d = Add<Image>("Dialog", canvas).transform;
		s.dialog = d.gameObject;
		Add<Text>("Question", d).text = "Buy this?";
		Add<Image>("Image", d);
		Btn("Yes", d, () => s.Yes());
		Btn("No", d, () => s.No());
		Off(d.gameObject);
		Wake();
	}

	// An item's label shows its price until the shop marks it purchased.
	static Transform Item(string name, Transform parent, ShopControll s, string price)
	{
		// The id is the lower-cased name: Skin0 buys skin0 and Weapon2 buys weapon2.
		Transform t = Btn(name, parent, () => s.PurchaseWithID(name.ToLower())).transform;
		t.GetComponentInChildren<Text>().text = price;
		Add<Image>("ImageCurrent", t);
		return t;
	}

	static Text Upgrade(string name, Transform parent, UnityAction call, out Image bar)
	{
		// The Bar image is added after Btn's Text child, and GetComponentInChildren still returns
		// that caption because Bar holds no Text.
		Button b = Btn(name, parent, call);
		bar = Add<Image>("Bar", b.transform);
		return b.GetComponentInChildren<Text>();
	}

	static void Creator()
	{
		Application.isPlaying = false;
		Cam(new Vector3(0f, 30f, 0f), new Vector3(90f, 0f, 0f));
		GameObject w = Go("WorldCreator");
		GameObject ground = Go("Ground", w.transform);
		ground.AddComponent<BoxCollider>();
		ground.transform.localScale = new Vector3(31f, 1f, 17f);
		// The cube prefabs: children of an inactive holder, so only their copies take part.
		Transform cubes = Off(Go("Cubes", w.transform)).transform;
		GameObject[] prefabs = new GameObject[3];
		for (int i = 0; i < prefabs.Length; i++)
		{
			prefabs[i] = Go("Cube" + i, cubes);
			prefabs[i].AddComponent<BoxCollider>();
		}
		// WorldCreator gets the three cubes under the inactive holder as its prefab list.
		w.AddComponent<WorldCreator>().cubes = prefabs;
		WorldSettings ws = Add<WorldSettings>("WorldSettings");
		ws.edit_mode = true;
		// Two points for team 1 and one in spawn_points2 for team 2: the lists GetSpawnPoint picks
		// from.
		ws.spawn_points = new[] { new Vector3(-12f, 1f, 0f), new Vector3(12f, 1f, 0f) };
		ws.spawn_points2 = new[] { new Vector3(0f, 1f, -5f) };
		ws.health_points = new[] { new Vector3(0f, 1f, 5f) };
		GameObject ce = Go("ComponentEditor");
		ce.AddComponent<NetworkView>();
		Go("Body", ce.transform).AddComponent<Rigidbody>();
		ce.AddComponent<ComponentEditor>();
		Wake();
	}
}
