/*
 * Builds a persistent Worlds hierarchy and loads one terrain prefab per world index, one per
 * frame, from Resources. A Bottom prefab is instantiated with its children inactive, then each
 * terrain is parented under its matching holder while worlds_loaded and loading_terrains_time
 * record progress for other code to read. LoadWorlds_ starts the coroutine, which destroys this
 * loader when done.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TerrainLoader : MonoBehaviour {
    public static List<int> worlds_loaded = new List<int>();

    public static float loading_terrains_time = 0;
    void Start() {
        DontDestroyOnLoad(gameObject);
        GameControll.loaded_terrains = true;
    }

    public void LoadWorlds_() {
        GameControll.loaded_terrains = true;
        StartCoroutine(LoadWorlds());
    }

    System.Collections.IEnumerator LoadWorlds() {
        DontDestroyOnLoad(gameObject);
        loading_terrains_time = 0; //float percentage of loading worlds

        GameObject worlds_parent = new GameObject();
        worlds_parent.name = "Worlds";
        DontDestroyOnLoad(worlds_parent);

        // Holders are created first, so child index i of Worlds is World i when terrain i is
        // parented below it.
        for (int i=0 ; i < GameControll.world_count;i++) {
            GameObject holder = new GameObject();
            holder.name = "World" + i;
            DontDestroyOnLoad(holder);
            holder.transform.SetParent(worlds_parent.transform, true);
        }

        GameObject bottom = (GameObject)Instantiate(
                    Resources.Load("Bottom"),
                    Vector3.zero, Quaternion.identity);
        bottom.name = "Bottom";
        DontDestroyOnLoad(bottom);

        for (int i = 0; i < bottom.transform.childCount; i++) {
            bottom.transform.GetChild(i).gameObject.SetActive(false);
        }

        for (int i = 0; i < GameControll.world_count; i++) {
            GameObject instance = (GameObject)Instantiate(
                    Resources.Load("Worlds/terrain World " + i),
                    Vector3.zero, Quaternion.identity);

            instance.name = "World" + i + "Terrain";
            DontDestroyOnLoad(instance);
            instance.transform.SetParent(worlds_parent.transform.GetChild(i), true);
            if (instance.transform.GetComponent<Terrain>() != null) {
                instance.transform.position = new Vector3(-35, 0, -35);
            } else {
                instance.transform.position = new Vector3(0, 0, 0);
            }

            // Fraction of worlds loaded: with world_count 4, this reads 0.25 after the first
            // terrain and 1 after the last.
            loading_terrains_time = ((float)i + 1) / GameControll.world_count;

            worlds_loaded.Add(i);

            if (GameControll.gameControll != null) {
                GameControll.gameControll.ChangeWorld(GameControll.world);
            }

            // Waits one frame between terrain loads.
            yield return null;
        }

        // The created objects stay, since each was marked DontDestroyOnLoad.
        Destroy(gameObject);
    }
}
