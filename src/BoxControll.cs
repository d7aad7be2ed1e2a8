using UnityEngine;

public class BoxControll : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// In the menu level the box is held still in the centre.
		if (Application.loadedLevelName == "LevelManager")
		{
			transform.position = new Vector3(0f, 0.95f, 0f);
			transform.rotation = Quaternion.identity;
		}
	}
}
