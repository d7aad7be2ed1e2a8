/*
 * On Awake, publishes itself as instance and fills levels with the LevelSettings of each child of
 * the Story Settings object, in child order.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryData : MonoBehaviour
{
	public static StoryData instance;
	
	public List<LevelSettings> levels = new List<LevelSettings>();
	
	void Awake()
	{
		instance = this;
		
		levels = new List<LevelSettings>();
		
		GameObject hSettings = GameObject.Find("Story Settings");
		for (int i = 0; i < hSettings.transform.childCount; i++) 
		{
			levels.Add(hSettings.transform.GetChild(i).GetComponent<LevelSettings>());
		}
	}
}
