using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One level's data, read by GameControll when a game starts.
/// </summary>
public class LevelSettings : MonoBehaviour {

	public string difficulty_text = string.Empty;
	public int world = 0;
	public List<float> spawn_times = new List<float>();
	public int wave_size = 3;
	public int difficulty = 1;
	public int lives = 60;

}
