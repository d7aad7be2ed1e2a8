using UnityEngine;
using System.Collections.Generic;

public class LevelData : MonoBehaviour {

	public List<LevelSettings> levels = new List<LevelSettings>();

	/// <summary>
	/// Rebuilds the list from the children of "Level Settings" in child order, as StoryData does
	/// for "Story Settings".
	/// </summary>
	public void Start_(){

		levels = new List<LevelSettings>();

		GameObject hSettings = GameObject.Find("Level Settings");
		for(int i = 0; i < hSettings.transform.childCount; i++){
			levels.Add(hSettings.transform.GetChild(i).GetComponent<LevelSettings>());
		}
	}
}
