/*
 * Shows marker blocks in the editor at the configured spawn and health points: outside play mode
 * with edit_mode on, each point gets one marker from a Resources prefab placed on it, and turning
 * edit_mode off destroys them. All markers share one name so leftovers can be found and cleared in
 * Start.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class WorldSettings : MonoBehaviour {
	public Vector3[] spawn_points;
	public Vector3[] spawn_points2;
	public Vector3[] health_points;

	public bool edit_mode = false;

	/// <summary>
	/// These private lists are not serialized, so markers left from an earlier session are not
	/// tracked here; Start removes them by name instead.
	/// </summary>
	List<GameObject> blue = new List<GameObject>();
	List<GameObject> green = new List<GameObject>();
	List<GameObject> yellow = new List<GameObject>();

	void Start()
	{

		bool found = true;
		// Find returns one match per call, so the loop repeats until none remain.
		while (found) {
			GameObject spawn = GameObject.Find ("ColorBlock");
			found = spawn != null;
			if(found) {
				DestroyImmediate(spawn);
			}
		}
	}
	void Update()
	{
		if (Application.isPlaying) {
			return;
		}

		if(edit_mode) {

			bool removed = true;
			while(removed) {
				removed = false;
				// Entries whose object was destroyed test false; each removal ends the pass by
				// pushing i past the end, and the while loop rescans until a pass removes nothing.
				for (int i = 0; i < blue.Count; i++) {
					if (!blue[i]) {
						blue.RemoveAt (i);
						i = blue.Count + 10;
						removed = true;
					}
				}
			}
			removed = true;
			while(removed) {
				removed = false;
				for (int i = 0; i < green.Count; i++) {
					if (!green[i]) {
						green.RemoveAt (i);
						i = green.Count + 10;
						removed = true;
					}
				}
			}
			removed = true;
			while(removed) {
				removed = false;
				for (int i = 0; i < yellow.Count; i++) {
					if (!yellow[i]) {
						yellow.RemoveAt (i);
						i = yellow.Count + 10;
						removed = true;
					}
				}
			}
			// Trims from the end or adds markers until the counts match; for example, 5 blue
			// markers for 3 spawn points destroys the last two.
			while(blue.Count != spawn_points.Length) {
				if(blue.Count > spawn_points.Length) {
					DestroyImmediate(blue[blue.Count-1]);
					blue.RemoveAt(blue.Count-1);
				} else {
					GameObject go = Instantiate(Resources.Load("BlockBlue", typeof(GameObject))) as GameObject;
					go.name = "ColorBlock";
					blue.Add(go);
				}
			}
			while(green.Count != spawn_points2.Length) {
				if(green.Count > spawn_points2.Length) {
					DestroyImmediate(green[green.Count-1]);
					green.RemoveAt(green.Count-1);
				} else {
					GameObject go = Instantiate(Resources.Load("BlockGreen", typeof(GameObject))) as GameObject;
					go.name = "ColorBlock";
					green.Add(go);
				}
			}
			while(yellow.Count != health_points.Length) {
				if(yellow.Count > health_points.Length) {
					DestroyImmediate(yellow[yellow.Count-1]);
					yellow.RemoveAt(yellow.Count-1);
				} else {
					GameObject go = Instantiate(Resources.Load("BlockYellow", typeof(GameObject))) as GameObject;
					go.name = "ColorBlock";
					yellow.Add(go);
				}
			}



			// Index i pairs each marker with the point at the same index in its array, which the
			// count matching above keeps in range.
			for(int i = 0; i < blue.Count; i++) {
				blue[i].transform.position = spawn_points[i];
			}
			for(int i = 0; i < green.Count; i++) {
				green[i].transform.position = spawn_points2[i];
			}

			for(int i = 0; i < yellow.Count; i++) {
				yellow[i].transform.position = health_points[i];
			}

		} else {
			for(int i = 0; i < blue.Count; i++) {
				if(blue[i]) {
					DestroyImmediate(blue[i]);
				}
			}
			for(int i = 0; i < green.Count; i++) {
				if(green[i]) {
					DestroyImmediate(green[i]);
				}
			}
			for(int i = 0; i < yellow.Count; i++) {
				if(yellow[i]) {
					DestroyImmediate(yellow[i]);
				}
			}
			blue.Clear();
			green.Clear();
			yellow.Clear();
		}

	}
}
