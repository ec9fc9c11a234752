// Stand-in for the Mirror networking library in host mode: the server and the local client share one process,
// so with no weaver a [Command] or [ClientRpc] is an ordinary call on the same object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public interface NetworkMessage { }

    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }

    public class NetworkIdentity : MonoBehaviour { }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer { get; internal set; }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
    }

    public class NetworkConnection
    {
        public readonly int connectionId;
        public NetworkIdentity identity;
        public NetworkConnection(int connectionId) { this.connectionId = connectionId; }

        // The local client's message reaches the server's handler for its type.
        public void Send<T>(T message) where T : struct, NetworkMessage { NetworkServer.Handle(this, message); }
    }

    public static class NetworkClient
    {
        public static NetworkConnection connection { get; internal set; }
    }

    public static class NetworkServer
    {
        static readonly Dictionary<Type, Action<NetworkConnection, object>> handlers = new Dictionary<Type, Action<NetworkConnection, object>>();

        public static void RegisterHandler<T>(Action<NetworkConnection, T> handler) where T : struct, NetworkMessage
        {
            handlers[typeof(T)] = (connection, message) => handler(connection, (T)message);
        }

        internal static void Handle<T>(NetworkConnection connection, T message)
        {
            if (handlers.TryGetValue(typeof(T), out Action<NetworkConnection, object> handler)) handler(connection, message);
        }

        public static void AddPlayerForConnection(NetworkConnection connection, GameObject player)
        {
            // Mirror logs and returns false when the object has no NetworkIdentity. This stub adds
            // one instead.
            connection.identity = player.GetComponent<NetworkIdentity>();
            if (connection.identity == null) connection.identity = player.AddComponent<NetworkIdentity>();
            foreach (NetworkBehaviour behaviour in player.GetComponents<NetworkBehaviour>())
            {
                behaviour.isLocalPlayer = connection == NetworkClient.connection;
                behaviour.OnStartClient();
            }
        }

        public static void DestroyPlayerForConnection(NetworkConnection connection)
        {
            if (connection.identity == null) return;
            foreach (NetworkBehaviour behaviour in connection.identity.gameObject.GetComponents<NetworkBehaviour>()) behaviour.OnStopClient();
            UnityEngine.Object.Destroy(connection.identity.gameObject);
            connection.identity = null;
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public string networkAddress = "localhost";
        public GameObject playerPrefab;
        NetworkConnection hostConnection;

        void Awake() { DontDestroyOnLoad(gameObject); }

        public virtual void OnStartServer() { }
        /// <summary>
        /// Mirror's base OnClientConnect readies the client and, with autoCreatePlayer on, asks the
        /// server for a player. This stub's version is empty, so no player appears unless an
        /// override adds one.
        /// </summary>
        public virtual void OnClientConnect(NetworkConnection conn) { }
        public virtual void OnClientDisconnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { }

        // The server starts, then the local connection 0 connects as the client.
        public void StartHost()
        {
            OnStartServer();
            hostConnection = new NetworkConnection(0);
            NetworkClient.connection = hostConnection;
            OnClientConnect(hostConnection);
        }

        public void StopHost()
        {
            OnClientDisconnect(hostConnection);
            OnServerDisconnect(hostConnection);
            NetworkClient.connection = null;
        }
    }
}
