/*
 * Connects to a game server with the legacy networking API, using the address in GameControll, and
 * sends the player's name once connected. Disconnection or a failed connect logs to DebugChat and
 * loads the "LevelManager" level through a LevelLoader prefab.
 */
using UnityEngine;

public class Client : MonoBehaviour
{
    public void CloseClient()
    {
        Network.Disconnect(0);
    }

    public void Start()
    {
        // Records the local address before connecting, so it matches the address later sent to the
        // server.
        GameControll.ipAddress = Network.player.ipAddress;
        Network.Connect(GameControll.ip_to_connect, 17489);
    }

    void OnConnectedToServer()
    {
        DebugChat.addLine("connected");
        // The server runs SetUpName and receives this client's address and player name.
        GetComponent<NetworkView>().RPC("SetUpName", RPCMode.Server, Network.player.ipAddress, GameControll.player_name);
    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if(info == NetworkDisconnection.LostConnection) {
            DebugChat.addLine("Lost connection to the server");
        } else {
            DebugChat.addLine("Successfully diconnected from the server");
        }
        
        // Disconnection for any reason returns to the "LevelManager" level.
        GameObject load = Instantiate(Resources.Load("LevelLoader", typeof(GameObject))) as GameObject;
        load.GetComponent<LevelLoader>().LoadLevel("LevelManager");
    }

    void OnFailedToConnect(NetworkConnectionError error)
    {
        DebugChat.addLine("Could not connect to server: " + error);

        GameObject load = Instantiate(Resources.Load("LevelLoader", typeof(GameObject))) as GameObject;
        load.GetComponent<LevelLoader>().LoadLevel("LevelManager");
    }

    /// <summary>
    /// Its body is empty here because RPCMode.Server makes the server run it, not the client.
    /// </summary>
    [RPC]
    public void SetUpName(string ip_, string name_)
    {
    }

}
