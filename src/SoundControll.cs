/*
 * Plays one listed clip on this object's AudioSource, quieter with camera distance, then destroys
 * the object after that clip's listed time. The object is destroyed at once if the Play Sound pref
 * is nonzero or the index is missing from any list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SoundControll : MonoBehaviour
{
	public List<AudioClip> clips;
	public List<float> destroy_times;
	public List<float> sound_volume;
	
	public void PlaySound(int clip_nr) 
	{
		if (PlayerPrefs.GetInt("Play Sound") != 0)
		{
			Destroy(gameObject);
			return;
		}
		
		if (clip_nr < clips.Count && clip_nr >= 0 && clip_nr < destroy_times.Count && clip_nr < sound_volume.Count) 
		{
			StartCoroutine(PlaySound_(clip_nr));
		}
		else 
		{
			Destroy(gameObject);
		}
	}
	
	IEnumerator PlaySound_(int clip_nr)
	{
		GetComponent<AudioSource>().clip = clips[clip_nr];
		
		// Distance beyond 5 units divides the volume: at 15 units fac is 10, and within 6 units it
		// stays 1.
		float fac = Vector3.Distance(transform.position, Camera.main.transform.position) - 5;
		
		if (fac < 1) fac = 1;
		
		GetComponent<AudioSource>().volume = (1-PlayerPrefs.GetFloat("Sound Volume")) * sound_volume[clip_nr] / fac;
		
		GetComponent<AudioSource>().Play();
		yield return new WaitForSeconds(destroy_times[clip_nr]);
		
		Destroy(gameObject);
	}
}
