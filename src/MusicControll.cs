/*
 * Keeps a single music player alive across scene loads. It switches clip and base volume whenever
 * the loaded scene name changes, and applies the play/stop choice and volume setting read from
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicControll : MonoBehaviour {

	public List<AudioClip> clips;
	public static bool changed = false;

	string last = string.Empty;
	float volume = 1f;
	
	/// <summary>
	/// A static flag, so any copy that wakes after the first destroys itself.
	/// </summary>
	static int spawned = 0;
	void Awake () {
		if ( spawned == 1 )
		{
			Destroy(gameObject);
			return;
		}

		volume = GetComponent<AudioSource>().volume;
		spawned = 1;
		DontDestroyOnLoad(gameObject);
	}

	void check()
	{
		
		// A stored 0 means music plays; any other value stops it.
		if ( PlayerPrefs.GetInt("Play Music") == 0 )
		{
			if ( !GetComponent<AudioSource>().isPlaying )
			{
				GetComponent<AudioSource>().Play();
			}
		}
		else
		{
			if ( GetComponent<AudioSource>().isPlaying )
			{
				GetComponent<AudioSource>().Stop();
			}
		}

		// The setting scales the base volume down. For example, base 0.2 with "Music Volume" 0.25
		// gives 0.15.
		GetComponent<AudioSource>().volume = volume * (1f - PlayerPrefs.GetFloat("Music Volume" ));
	}
	
	void Update()
	{
		// last starts empty, so the first Update always takes this branch and overwrites the
		// volume captured in Awake.
		if ( Application.loadedLevelName != last )
		{
			if ( Application.loadedLevelName == "Shop" || Application.loadedLevelName == "LevelManager" )
			{
				GetComponent<AudioSource>().clip = clips[0];
				GetComponent<AudioSource>().volume = 0.2f;
			}
			else if ( Application.loadedLevelName == "Gameroom" )
			{
				GetComponent<AudioSource>().clip = clips[1];
				GetComponent<AudioSource>().volume = 0.15f;
			}
			else
			{
				GetComponent<AudioSource>().clip = clips[2];
				GetComponent<AudioSource>().volume = 0.07f;
			}
				// This becomes the new base volume for later check calls.
				volume = GetComponent<AudioSource>().volume;
			check();
		}
		else if ( Application.loadedLevelName.Equals("LevelManager") )
		{
			check();
		}
		else if ( changed )
		{
			check();
		}

		// The flag is cleared each frame, so a set request is consumed once.
		changed = false;
		last = Application.loadedLevelName;
	}
}
