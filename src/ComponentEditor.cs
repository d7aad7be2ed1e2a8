/*
 * Sets this NetworkView to observe the first child's Rigidbody, even in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ComponentEditor : MonoBehaviour
{
    void Start()
    {
        GetComponent<NetworkView>().observed = transform.GetChild(0).GetComponent<Rigidbody>();
    }
}
