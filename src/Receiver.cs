using UnityEngine;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Listens by UDP for the hosts' announcements and keeps them, oldest first, until
/// GameControll reads them.
/// </summary>
public class Receiver : MonoBehaviour {

	public int port = 17490;

	UdpClient udp;
	List<string> received = new List<string>();

	void Start(){
		udp = new UdpClient(port);
	}

	// Reads only what has arrived, so the frame never waits.
	void Update(){
		while(udp.Available > 0){
			IPEndPoint from = null;
			received.Add(Encoding.UTF8.GetString(udp.Receive(ref from)));
		}
	}

	public string getReceived(){
		if(received.Count == 0){
			return string.Empty;
		}
		string oldest = received[0];
		received.RemoveAt(0);
		return oldest;
	}

	void OnDestroy(){
		if(udp != null){
			udp.Close();
		}
	}
}
