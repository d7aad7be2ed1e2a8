/*
 * Drives the game's components under a simulated host, where each test resets the host, registers
 * scenes and then steps frames with Host.Frame or Host.Run to check what the components produce.
 * The chat test checks line limits and expiry, the world-creator test checks walls, block
 * placement and spawn markers, the loader test checks worlds loaded one per frame, and the last
 * test checks camera looping, the box position and panel sliding.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
	[Fact]
	public void ChatShowsAtMostEightLinesForThreeSeconds()
	{
		// Reset comes before Scenes.Register so no objects, input or errors leak in from an
		// earlier test.
		Host.Reset();
		Scenes.Register();
		GameObject chat = new GameObject("DebugChat");
		new GameObject("Background").transform.SetParent(chat.transform, false);
		chat.AddComponent<DebugChat>();
		for (int i = 1; i <= 9; i++)
		{
			DebugChat.addLine("line " + i);
		}
		Host.Frame();
		Text text = chat.GetComponentInChildren<Text>();
		Assert.StartsWith("line 2\n", text.text);
		Assert.EndsWith("line 9\n", text.text);
		// After 185 further frames every line must have expired, leaving empty text.
		Host.Run(185);
		Assert.Equal("", text.text);
	}

	[Fact]
	public void WorldCreatorBuildsWallsAndPlacesAndRemovesBlocks()
	{
		Host.Reset();
		Scenes.Register();
		Application.LoadLevel("World Creator");
		Host.Frame();
		Assert.NotNull(GameObject.Find("cube: x: -15 y: 1 z: -8"));
		Assert.NotNull(GameObject.Find("cube: x: 15 y: 1 z: 7"));
		// Clicking the screen centre places a cube at the origin, and a second click on it removes
		// it.
		Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		Input.PressMouse(0);
		Host.Frame();
		Assert.NotNull(GameObject.Find("cube: x: 0 y: 1 z: 0"));
		Input.PressMouse(0);
		Host.Frame();
		Assert.Null(GameObject.Find("cube: x: 0 y: 1 z: 0"));
		WorldSettings ws = GameObject.Find("WorldSettings").GetComponent<WorldSettings>();
		// Only one spawn point is left, so ColorBlock must follow that single point, including an
		// in-place change to the array element.
		ws.spawn_points = new[] { new Vector3(3f, 1f, 3f) };
		ws.spawn_points2 = new Vector3[0];
		ws.health_points = new Vector3[0];
		Host.Frame();
		Assert.Equal(new Vector3(3f, 1f, 3f), GameObject.Find("ColorBlock").transform.position);
		ws.spawn_points[0] = new Vector3(-4f, 1f, 2f);
		Host.Frame();
		Assert.Equal(new Vector3(-4f, 1f, 2f), GameObject.Find("ColorBlock").transform.position);
		// Leaving edit mode must remove the marker.
		ws.edit_mode = false;
		Host.Frame();
		Assert.Null(GameObject.Find("ColorBlock"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TerrainLoaderLoadsEveryWorldOneAFrame()
	{
		Host.Reset();
		Scenes.Register();
		GameObject loader = Object.Instantiate(Resources.Load("TerrainLoader")) as GameObject;
		// World 0 loads during the call itself, and each frame after that adds the next world.
		loader.GetComponent<TerrainLoader>().LoadWorlds_();
		Assert.Equal(new[] { 0 }, TerrainLoader.worlds_loaded);
		Host.Frame();
		Assert.Equal(new[] { 0, 1 }, TerrainLoader.worlds_loaded);
		// Five more frames load worlds 2 to 5, which makes six in all. The loader then destroys
		// itself, so the destroyed object compares as false.
		Host.Run(5);
		Assert.Equal(1f, TerrainLoader.loading_terrains_time);
		Assert.False(loader);
		Assert.True(GameControll.loaded_terrains);
		Transform worlds = GameObject.Find("Worlds").transform;
		Assert.Equal(6, worlds.childCount);
		for (int i = 0; i < 6; i++)
		{
			Transform world = worlds.GetChild(i).GetChild(0);
			Assert.Equal("World" + i + "Terrain", world.name);
			Assert.True(world.GetComponent<WorldSettings>().spawn_points[0].x < 0);
			Assert.True(world.GetComponent<WorldSettings>().spawn_points2[0].x > 0);
		}
		Transform bottom = GameObject.Find("Bottom").transform;
		Assert.False(bottom.GetChild(0).gameObject.activeSelf);
		Application.LoadLevel("LevelManager");
		Assert.Equal(6, TerrainLoader.worlds_loaded.Count);
		Assert.True(bottom.GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void SceneryLoopsTheCameraHoldsTheBoxAndSlidesPanels()
	{
		Host.Reset();
		Scenes.Register();
		Time.unscaledDeltaTime = 0.25f;
		CameraMove cam = new GameObject("Camera").AddComponent<CameraMove>();
		cam.points = new System.Collections.Generic.List<Vector3> { new Vector3(0f, 5f, 0f), new Vector3(4f, 5f, 0f), new Vector3(4f, 5f, 4f) };
		cam.look_points = new System.Collections.Generic.List<Vector3> { Vector3.zero, Vector3.zero, Vector3.zero };
		cam.speed = 1f;
		// At 0.25 s per frame and speed 1, four frames cover one whole segment, ending exactly on
		// points[1].
		Host.Run(4);
		Assert.Equal(cam.points[1], cam.transform.position);
		Host.Run(11);
		Assert.Equal(cam.points[0], cam.transform.position);

		Time.unscaledDeltaTime = 1f / 60f;
		Application.loadedLevelName = "LevelManager";
		BoxControll box = new GameObject("Box").AddComponent<BoxControll>();
		box.transform.position = new Vector3(2f, 3f, 1f);
		GameObject panel = new GameObject("Panel");
		panel.AddComponent<UIOffset>();
		UIOffset.SetTargetStatic(-1280f);
		UIOffset.SetTargetStaticY(0f);
		// Five frames leave the panel strictly between its start and its target, which shows it
		// slides rather than jumps.
		Host.Run(5);
		Assert.InRange(panel.GetComponent<RectTransform>().anchoredPosition3D.x, -1270f, -10f);
		Assert.Equal(new Vector3(0f, 0.95f, 0f), box.transform.position);
		Host.Run(120);
		// A precision of 0 requires the panel to settle on -1280 once it has had time to get
		// there.
		Assert.Equal(-1280f, panel.GetComponent<RectTransform>().anchoredPosition3D.x, 0);
	}
}
