/*
 * Sets up a Mirror session in which each client names its own player. On the client, the stored
 * PlayerName and PlayerId are sent as a CreatePlayerMessage once the connection is made. On the
 * server, OnCreatePlayer builds a player object from that message and binds it to the sending
 * connection. On disconnect, that object is destroyed. Server start also picks the logic-server
 * address from a launch argument and shares it through CommonUtils.Utils.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class LogonNetworkManager : NetworkManager
{
    [SerializeField] public Text m_ClientText;
    /// <summary>
    /// Sent from client to server on connect. Both fields are null when the client never set
    /// PlayerName or PlayerId.
    /// </summary>
    public struct CreatePlayerMessage : NetworkMessage
    {
        public string name;
        public string id;
    }
    public string PlayerName { get; set; }
    public string PlayerId { get; set; }
    public void SetHostname(string hostname)
    {
        networkAddress = hostname;
    }
    public override void OnStartServer()
    {
        base.OnStartServer();
        // The handler is registered here on server start, so a message arriving before this point
        // has no handler.
        NetworkServer.RegisterHandler<CreatePlayerMessage>(OnCreatePlayer);
        string logicServer = CommonUtils.Utils.GetArg("LOGICSERVER");
        // An argument that is missing or empty falls back to the built-in default address.
        if(logicServer == "" || logicServer == null)
        {
            logicServer = "https://server.renvinia.com";
        }
        Debug.Log(logicServer);
        CommonUtils.Utils.GameLogicServer = logicServer;
    }
    public override void OnClientConnect(NetworkConnection conn)
    {
        base.OnClientConnect(conn);
        // This runs after the base call, so the message goes out on a connection that is already
        // set up.
        conn.Send(new CreatePlayerMessage() {name = PlayerName, id = PlayerId});
    }
    public override void OnClientDisconnect(NetworkConnection connection)
    {
        Debug.Log("CLIENT DISCONNECT");
        if(connection != null && m_ClientText != null) { 
            m_ClientText.text = "Connection" + connection.connectionId + " Lost!";
        }
        base.OnClientDisconnect(connection);
    }
    private void OnCreatePlayer(NetworkConnection connection, CreatePlayerMessage createPlayerMessage)
    {
        GameObject playerInstance = Instantiate(playerPrefab);
        Player player = playerInstance.GetComponent<Player>();
        // Only the name is checked. A message with a name but a null id keeps that null id.
        if(createPlayerMessage.name == null)
        { // SETUP DEFAULT TEST USERNAME 
            player.NetworkplayerName = "TESTER";
            player.NetworkplayerId = "10000000000000001";
        } else
        {
            player.NetworkplayerName = createPlayerMessage.name;
            player.NetworkplayerId = createPlayerMessage.id;
        }
        // This binds the new object as the connection's player, and from then on the disconnect
        // handler can find and destroy it.
        NetworkServer.AddPlayerForConnection(connection, playerInstance);
        Debug.Log(player.playerName);
        Debug.Log(player.playerId);
    }

    public override void OnServerDisconnect(NetworkConnection conn)
    {
        Debug.Log("SERVER CLIENT DISCONNECT");
        base.OnServerDisconnect(conn);
        // This removes the player object that OnCreatePlayer bound to this connection.
        NetworkServer.DestroyPlayerForConnection(conn);
    }
    [SerializeField] public List<GameObject> DeskZones;
    [SerializeField] public List<GameObject> InternalZones;
}
