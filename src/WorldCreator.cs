/*
 * Builds a rectangular wall of blocks at startup, then lets clicks add or remove blocks; each
 * block is parented here and named after its position.
 */
using UnityEngine;

public class WorldCreator : MonoBehaviour {
	public GameObject[] cubes;

	// Use this for initialization
	void Start () {

		// Each area fills size cells from its corner: rows along x from -15 to 15 at z -8 and 8,
		// then columns at x -15 and 15 from z -7 to 7.
		createBlockArea (cubes [1], new Vector3 (-15, 1, -8), new Vector3 (31, 1, 1));
		createBlockArea (cubes [1], new Vector3 (-15, 1, 8), new Vector3 (31, 1, 1));

		createBlockArea (cubes [1], new Vector3 (-15, 1, -7), new Vector3 (1, 1, 15));
		createBlockArea (cubes [1], new Vector3 (15, 1, -7), new Vector3 (1, 1, 15));
	}
	
	// Update is called once per frame
	void Update () {
	
		if (InputControll.getMouseDown (0)) {
			Ray ray = Camera.main.ScreenPointToRay(InputControll.getMousePosition());
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit, float.PositiveInfinity)) {
				// The first child is the placement surface: a hit at (3.6, y, -2.2) rounds to a
				// block at (4, 1, -2), with Left Shift choosing cubes[1] instead of cubes[2].
				if (hit.transform == transform.GetChild(0)) {
					float x_point = Mathf.RoundToInt (hit.point.x);
					float z_point = Mathf.RoundToInt(hit.point.z);

					if (Input.GetKey (KeyCode.LeftShift)) {
						createBlock (cubes [1], new Vector3 (x_point, 1, z_point));
					} else {
						createBlock (cubes [2], new Vector3 (x_point, 1, z_point));
					}
				} else if(hit.transform.IsChildOf(transform)) {
					Destroy(hit.transform.gameObject);
				}
				
			}
		} 
	}

	private void createBlock(GameObject cube, Vector3 position)
	{
		if (!cube) {
			return;
		}
		GameObject newCube = Instantiate (cube);
		newCube.transform.position = position;
		newCube.name = getName (position);
		newCube.transform.parent = transform;
	}

	private void createBlockArea(GameObject cube, Vector3 position, Vector3 size)
	{
		for (int x = 0; x < size.x; x++) {
			for (int y = 0; y < size.y; y++) {
				for (int z = 0; z < size.z; z++) {
					createBlock (cube, position + new Vector3 (x, y, z));
				}
			}
		}
	}

	private string getName(Vector3 position)
	{
		return "cube: x: " + position.x + " y: " + position.y + " z: " + position.z;
	}

	private GameObject getBlock(Vector3 position)
	{
		// Matches only the exact name createBlock builds from the same coordinates.
		return GameObject.Find (getName (position));
	}
}
