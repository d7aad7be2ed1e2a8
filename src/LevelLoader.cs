using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour {

	/// <summary>
	/// Shows the loading screen (child 0) and plays its animation, then loads the scene. The loader
	/// survives the load and removes itself afterwards.
	/// </summary>
	public void LoadLevel(string name_){

		DontDestroyOnLoad(gameObject);

		transform.GetChild(0).gameObject.SetActive(true);
		transform.GetChild(0).GetComponent<ChangeLevelAnimation>().StartAnimation();

		StartCoroutine(Load(name_));
	}

	IEnumerator Load(string name_){

		// Waits a quarter second of unscaled time, as long as the animation, so the slow motion
		// of the intro does not stretch it.
		float start = Time.unscaledTime;
		while(Time.unscaledTime - start < 0.25f){
			yield return null;
		}

		Application.LoadLevel(name_);

		Destroy(gameObject);
	}
}
