/*
 * Runs a carry-the-flag rule with the server as authority. On the server, OnTriggerEnter attaches
 * the flag to a player or bot that touches it. It scores through GameHandlerAll when the flag
 * reaches "Side 1" or "Side 2", then resets the flag to the centre. LateUpdate keeps the flag on
 * its carrier, counts down a block on one object and publishes the flag's position in static
 * fields. OnSerializeNetworkView sends position, rotation and carrier to clients, and clients only
 * apply what they receive.
 */
using UnityEngine;

public class FlagControll : MonoBehaviour
{
    public static Vector3 position;
    public static GameObject gameObject_flag, block_object;
    /// <summary>
    /// Static, so all flags share one position, carrier, blocked object and block timer.
    /// </summary>
    public static float block_time;

    public static GameObject fixedTo = null;

    void OnTriggerEnter(Collider other)
    {
        if(Network.isClient)
		{
			return;
		}

        // The blocked object cannot trigger anything until LateUpdate clears it about one second
        // later.
        if(other.gameObject == block_object)
        {
            return;
        }

        Debug.Log("TRIGGER " + other.gameObject.name);

        GameObject col = other.gameObject;
        string n = col.name;
        string t = col.tag;

        // Side 1 scores if the flag is loose or if its carrier is not moving in positive x. A
        // carrier moving toward positive x passes through without scoring.
        if(n == "Side 1")
        {
            if(fixedTo == null)
            {
                GameHandlerAll.instance.Side1();
                transform.position = new Vector3(0f, 1f, 0f);
                fixedTo = null;
                return;
            }

            if(fixedTo.GetComponent<Rigidbody>().velocity.x <= 0f)
            {
                GameHandlerAll.instance.Side1();
                transform.position = new Vector3(0f, 1f, 0f);
                fixedTo = null;
                return;
            }
            return;
        }

        if(n == "Side 2")
        {
            if(fixedTo == null)
            {
                GameHandlerAll.instance.Side2();
                transform.position = new Vector3(0f, 1f, 0f);
                fixedTo = null;
                return;
            }

            // Mirror of Side 1: scores unless the carrier is moving in negative x.
            if(fixedTo.GetComponent<Rigidbody>().velocity.x >= 0f)
            {
                GameHandlerAll.instance.Side2();
                transform.position = new Vector3(0f, 1f, 0f);
                fixedTo = null;
                return;
            }
            return;
        }

        // Only a loose flag can be picked up; a second toucher does not take it.
        if(fixedTo)
        {
            return;
        }

        // Matching by substring, so any tag containing "Player" or "Bot" can carry.
        if(t.Contains("Player") || t.Contains("Bot"))
        {
            fixedTo = col;
        }
    }

    void LateUpdate()
    {
        // Runs on clients too, so the flag follows its carrier between network updates.
        if(fixedTo)
        {
            transform.position = fixedTo.transform.position;
        }

        if(Network.isClient)
		{
			return;
		}

        if(block_object)
        {
            // The block timer only advances while the game is not paused, although it adds
            // unscaled time.
            if(Time.timeScale != 0f)
            {
                block_time += Time.unscaledDeltaTime;
            }
            if(block_time > 1f)
            {
                block_time = 0f;
                block_object = null;
            }
        }

        if(!gameObject_flag)
        {
            gameObject_flag = this.gameObject;
        }

        position = transform.position;
    }

    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        bool isPlayer = false;
        NetworkViewID networkViewID = new NetworkViewID();
        bool haveFixed = false;

        if (stream.isWriting) 
        {
			Vector3 pos = transform.position;
			Quaternion rot = transform.rotation;
			stream.Serialize(ref pos);
			stream.Serialize(ref rot);

            // A carrier with its own NetworkView sends that view's ID. Otherwise it sends its
            // parent's ID with isPlayer set, and the reader takes child 0 of that parent.
            if(fixedTo)
            {
                if(fixedTo.GetComponent<NetworkView>())
                {
                    isPlayer = false;
                    networkViewID = fixedTo.GetComponent<NetworkView>().viewID;
                }
                else
                {
                    isPlayer = true;
                    networkViewID = fixedTo.transform.parent.GetComponent<NetworkView>().viewID;
                }
                haveFixed = true;
            }
            
            // These three are always written, even with no carrier, so the reader can read the
            // same fields in the same order.
            stream.Serialize(ref haveFixed);
            stream.Serialize(ref isPlayer);
            stream.Serialize(ref networkViewID);

		}
		else 
        {
			Vector3 pos = Vector3.zero;
			Quaternion rot = Quaternion.identity;
			stream.Serialize(ref pos);
			stream.Serialize(ref rot);
			transform.position = pos;
			transform.rotation = rot;

            stream.Serialize(ref haveFixed);
            stream.Serialize(ref isPlayer);
            stream.Serialize(ref networkViewID);
            
            if(haveFixed)
            {
                if(isPlayer)
                {
                    fixedTo = NetworkView.Find(networkViewID).transform.GetChild(0).gameObject;
                }
                else
                {
                    fixedTo = NetworkView.Find(networkViewID).gameObject;
                }
                if(fixedTo)
                {
                    transform.position = fixedTo.transform.position;
                }
            }
            else
            {
                fixedTo = null;
            }

		}
    }

}
