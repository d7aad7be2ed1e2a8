// Engine stand-in (UnityEngine): the legacy Network API with one peer in the process. RPCs reach
// this peer's own behaviours by method name; no data leaves the process. Written from the callers in src/.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RPCMode { Server, All, AllBuffered }
    public enum NetworkDisconnection { LostConnection, Disconnected }
    public enum NetworkConnectionError { NoError }

    [AttributeUsage(AttributeTargets.Method)] public sealed class RPC : Attribute { }

    public struct NetworkPlayer
    {
        public string ipAddress;
    }

    public struct NetworkViewID
    {
        internal int id;
        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
        public override bool Equals(object o) { return o is NetworkViewID v && v.id == id; }
        public override int GetHashCode() { return id; }
    }

    public struct NetworkMessageInfo { }

    public static class Network
    {
        internal static bool isServer;
        public static bool isClient { get; private set; }
        public static int sendRate = 15;
        public static NetworkPlayer player { get { return new NetworkPlayer { ipAddress = "127.0.0.1" }; } }
        static bool connecting;
        static int lastID;

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            isServer = true; isClient = false;
            Host.Broadcast("OnServerInitialized");
            return NetworkConnectionError.NoError;
        }

        // OnConnectedToServer comes in the next frame.
        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            isClient = true; isServer = false; connecting = true;
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect(int timeout)
        {
            bool client = isClient;
            isServer = isClient = connecting = false;
            if (client) Host.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }

        public static NetworkViewID AllocateViewID() { return new NetworkViewID { id = ++lastID }; }

        // Object.Instantiate, with every NetworkView of the copy given a new id before its Awake.
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            return Object.Clone(prefab, position, rotation, g => SetIDs(g.transform));
        }

        static void SetIDs(Transform t)
        {
            foreach (var c in t.go.comps) if (c is NetworkView v) { v.viewID = AllocateViewID(); v.isMine = true; }
            foreach (var ch in t.children) SetIDs(ch);
        }

        public static void Destroy(GameObject gameObject) { Object.Destroy(gameObject); }

        internal static void Pump()
        {
            if (!connecting) return;
            connecting = false;
            Host.Broadcast("OnConnectedToServer");
        }

        internal static void Reset()
        {
            isServer = isClient = connecting = false;
            sendRate = 15;
            lastID = 0;
        }
    }

    // A view in the scene without an id gets a new one when it first wakes.
    public class NetworkView : Behaviour
    {
        public NetworkViewID viewID;
        public bool isMine = true;
        public Component observed;

        // Calls the [RPC] method of that name on this object's behaviours when the mode reaches this peer.
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server && Network.isServer) Call(name, args);
        }

        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            if (target.ipAddress == Network.player.ipAddress) Call(name, args);
        }

        void Call(string name, object[] args)
        {
            foreach (var c in go.comps.ToArray())
                if (c is MonoBehaviour b && !b.dead) Host.Invoke(b, Host.Method(b.GetType(), name, true), args);
        }

        public static NetworkView Find(NetworkViewID viewID)
        {
            foreach (var g in Host.objects)
                if (!g.dead)
                    foreach (var c in g.comps) if (c is NetworkView v && v.viewID == viewID) return v;
            return null;
        }
    }

    // A writing stream keeps the values in order; new BitStream(written) reads them back in that order.
    public class BitStream
    {
        readonly List<object> values;
        int next;
        public bool isWriting { get; }

        public BitStream() { values = new List<object>(); isWriting = true; }
        public BitStream(BitStream written) { values = written.values; }

        public void Serialize(ref bool value) { Pass(ref value); }
        public void Serialize(ref float value) { Pass(ref value); }
        public void Serialize(ref Vector3 value) { Pass(ref value); }
        public void Serialize(ref Quaternion value) { Pass(ref value); }
        public void Serialize(ref NetworkViewID value) { Pass(ref value); }

        void Pass<T>(ref T value)
        {
            if (isWriting) values.Add(value);
            else value = (T)values[next++];
        }
    }
}
