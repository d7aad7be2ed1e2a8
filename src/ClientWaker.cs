/*
 * After half a second, destroys the client object if a "Server" object exists, otherwise activates
 * it, then removes itself.
 */
using UnityEngine;
using System.Collections;

public class ClientWaker : MonoBehaviour
{
    public GameObject client;

    void Start()
    {
        StartCoroutine(Waker());
    }

    IEnumerator Waker()
    {
        yield return new WaitForSeconds(0.5f);

        if(GameObject.Find("Server"))
        {
            Destroy(client);
        }
        else
        {
            client.SetActive(true);
        }

        Destroy(gameObject);
    }

}
