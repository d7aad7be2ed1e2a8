/*
 * Sends this object's position axes and rotation through a network view stream, each preceded by a
 * flag so that only the parts enabled on the writer are sent; the reader applies what arrives.
 */
using UnityEngine;

public class TransformSynchronization : MonoBehaviour {
	public bool position_x;
	public bool position_y;
	public bool position_z;
	public bool rotation;

	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		// Starting from the current transform means any part that is not sent keeps its local
		// value when written back.
		Vector3 position = transform.position;
		Quaternion rot = transform.rotation;
		if (stream.isWriting)
		{
			stream.Serialize(ref position_x);
			if (position_x) {
				stream.Serialize (ref position.x);
			}

			stream.Serialize(ref position_y);
			if (position_y) {
				stream.Serialize (ref position.y);
			}

			stream.Serialize(ref position_z);
			if (position_z) {
				stream.Serialize (ref position.z);
			}

			stream.Serialize(ref rotation);

			if(rotation) {
				stream.Serialize(ref rot);
			}

		} else {
			// Reading overwrites this object's own flags with the writer's, so this branch must
			// read in exactly the order the write branch writes.
			stream.Serialize(ref position_x);
			if (position_x) {
				stream.Serialize (ref position.x);
			}

			stream.Serialize(ref position_y);
			if (position_y) {
				stream.Serialize (ref position.y);
			}

			stream.Serialize(ref position_z);
			if (position_z) {
				stream.Serialize (ref position.z);
			}

			stream.Serialize(ref rotation);

			if(rotation) {
				stream.Serialize(ref rot);
			}

			transform.position = position;
			transform.rotation = rot;
		}
	}
}
