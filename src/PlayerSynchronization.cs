/*
 * Synchronizes a player's body, its child 0, over a NetworkView. The owner writes position,
 * velocity, rotation and two health values on each serialization, and other clients read them back
 * in the same order and apply the transform and velocity. For bodies not owned here, Update keeps
 * reapplying the received velocity between packets. Each write also increments
 * PlayerControll.pings for the send-rate display.
 */
using UnityEngine;

//class "PlayerSynchronization" is used to send to, and receive from, the other clients their characters datas
public class PlayerSynchronization : MonoBehaviour
{
    /// <summary>
    /// The body, set from child 0 in Start; all synced values belong to it.
    /// </summary>
    GameObject observed;
    Vector3 velocity_received = Vector3.zero;

    [HideInInspector] public float live = 100;
    [HideInInspector] public float live_current = 100;
    [HideInInspector] public float me_max_live = 100;

    void Start()
    {
        observed = transform.GetChild(0).gameObject;
    }

    public void Update()
    {
        #region if character is not the own character, set velocity by received velocity
        // Keeps a remote body moving at its last received velocity until the next packet.
        if (!GetComponent <NetworkView>().isMine) //is in sended packet this client the owner of the networkView?
            observed.GetComponent <Rigidbody> ().velocity = velocity_received;
        #endregion
    }

    //sending and receiving character datas
    void OnSerializeNetworkView (BitStream stream, NetworkMessageInfo info)
    {
        if (stream.isWriting) //self client sending
        {
            // Counted before the checks below, so sends skipped for a missing or inactive body
            // still count.
            PlayerControll.pings++;

            #region if there is not a character, return
            // Returns before writing anything when the body is missing or inactive.
            if (observed) {
                if (!observed.activeSelf)
                    return;
            }
            else {
                return;
            }
            #endregion

            #region get the datas of the characters
            Vector3 observed_position = observed.transform.position;
            Vector3 observed_velocity = observed.GetComponent <Rigidbody> ().velocity;
            Quaternion observed_rotation = observed.transform.rotation;

            live = PlayerControll.me_live;
            live_current = PlayerControll.me_live_current;
            #endregion

            #region serialize the sended data: position, velocity, rotation
            // The write order must match the read order below field for field, or values would
            // land in the wrong variables.
            stream.Serialize (ref observed_position);
            stream.Serialize (ref observed_velocity); //serialize position and velocity
            stream.Serialize (ref observed_rotation);

            stream.Serialize( ref live);
            stream.Serialize( ref live_current);
            #endregion
        }
        else //other clients receiving
        {
            //create-data
            Vector3 position_received = Vector3.zero;
            velocity_received = Vector3.zero;
            Quaternion rotation_received = Quaternion.identity;

            #region deserialize the sended data and save it: position, velocity, rotation, live
            stream.Serialize( ref position_received);
            stream.Serialize( ref velocity_received);
            stream.Serialize( ref rotation_received);

            // Received health is only stored on this component, not applied to the body here.
            stream.Serialize( ref live);
            stream.Serialize( ref live_current);
            #endregion

            #region set data in game
            observed.transform.position = position_received;
            observed.GetComponent <Rigidbody> ().velocity = velocity_received;
            observed.transform.rotation = rotation_received;
            #endregion
        }
    }
}
