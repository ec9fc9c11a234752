/*
 * Keeps one networked player's game state on the server and moves requests and results between
 * that player's client and the server. Commands build a PlayerData from the synced id and name and
 * hand it to a new Utils for the new-game, load, save, existence and collection checks. The
 * matching *Receive RPCs raise static events on the owning client only. The server-side playerPkg
 * holds world items, collections, inventory and saved passwords. The server places world items,
 * looks them up by list index and recounts collections, then sends the items to the owning
 * client's UI as protobuf byte arrays.
 */
using System;
using Mirror;
using UnityEngine;
using System.Collections.Generic;
using CommonUtils;
using gameProtobuf;
using TMPro;

public partial class Player : NetworkBehaviour
{

    //INFO PLAYER
    [SyncVar]
    public string playerName;
    [SyncVar]
    public string playerId;
    [SyncVar]
    public bool playerExists = false;

    /// <summary>
    /// Server-side package of PlayerData, WorldItems and Collections. A world item's position in
    /// WorldItems.List is the index sent to clients and stored in inventory, so the list order must
    /// stay fixed once items are handed out.
    /// </summary>
    public PlayerPackage playerPkg;

    /// <summary>
    /// Avatar instance created from playerPrefab on the owning client only; it is destroyed on
    /// reset and when the client stops.
    /// </summary>
    public GameObject gamePlayer;
    public GameObject playerPrefab;

    /// <summary>
    /// Spawn pose used each time the avatar is instantiated.
    /// </summary>
    public Vector3 InitPlayerPosition = Vector3.zero;
    public Quaternion InitPlayerRotation;

    /** Networking - DEMO **/
    public static event Action<Player, string> OnMessage;
    /// <summary>
    /// Raised only on the client that owns this Player, because every matching RPC returns early
    /// when isLocalPlayer is false.
    /// </summary>
    public static event Action<Player, bool> OnCheck;
    public static event Action<Player> OnNewGameCreate;
    public static event Action<byte[]> OnLoadGame;
    public static event Action<Player, bool> OnSaveGame;
    public static event Action<byte[]> OnCheckCollections;

    /// <summary>
    /// Runs on the server and drops messages that are empty after trimming. A ClientRpc runs on
    /// every client's copy of this object, but only the owning copy raises OnMessage, so only the
    /// sender sees the echo.
    /// </summary>
    [Command]
    public void CmdSend(string message)
    {
        if (message.Trim() != "")
        {
            RpcReceive(message.Trim());
        }
    }

    [ClientRpc]
    public void RpcReceive(string message)
    {
        if (!isLocalPlayer) return;
        OnMessage?.Invoke(this, message);
    }

    /// <summary>
    /// Runs on the server with the synced id and name. CheckReceive is the RPC that delivers the
    /// boolean answer to OnCheck on the owning client.
    /// </summary>
    [Command]
    public void CheckPlayerExists()
    {
        PlayerData pkg = new PlayerData()
        {
            Id = playerId,
            Name = playerName
        };
        // A fresh Utils is created per request; nothing is kept between calls here.
        Utils utils = new Utils();
        utils.CheckPlayer(this, pkg);
    }

    [ClientRpc]
    public void CheckReceive(bool exists)
    {
        if (!isLocalPlayer) return;
        OnCheck?.Invoke(this, exists);
    }

    /// <summary>
    /// Server-side request to start a new game for the synced id and name; CreateNewGameReceive is
    /// the matching notification to the owning client.
    /// </summary>
    [Command]
    public void CreateNewGame()
    {
        PlayerData pkg = new PlayerData()
        {
            Id = playerId,
            Name = playerName
        };
        Utils utils = new Utils();
        utils.NewGame(this, pkg);
    }

    [ClientRpc]
    public void CreateNewGameReceive()
    {
        if (!isLocalPlayer) return;
        OnNewGameCreate?.Invoke(this);
    }

    /// <summary>
    /// Server-side load request; LoadGameReceive hands the raw bytes to OnLoadGame without parsing
    /// them here.
    /// </summary>
    [Command]
    public void LoadGame()
    {
        PlayerData pkg = new PlayerData()
        {
            Id = playerId,
            Name = playerName
        };
        Utils utils = new Utils();
        utils.LoadGame(this, pkg);
    }

    [ClientRpc]
    public void LoadGameReceive(byte[] msgData)
    {
        if (!isLocalPlayer) return;
        OnLoadGame?.Invoke(msgData);
    }

    /// <summary>
    /// Records the scene and position in the package before Utils.SaveGame runs. If the package or
    /// its PlayerData is null, no position is recorded, but SaveGame is still called.
    /// </summary>
    [Command]
    public void SaveGame(string scene, Vector3 position)
    {
        if (playerPkg != null && playerPkg.PlayerData != null)
        {
            Debug.Log("Saving Game: " + scene + position.ToString());
            playerPkg.PlayerData.Transform.CurrentScene = scene;
            // Position is kept as a three-entry list x, y, z. It is cleared first so that repeated
            // saves replace it instead of appending: (1, 2, 3) becomes [1, 2, 3].
            playerPkg.PlayerData.Transform.Position.Clear();
            playerPkg.PlayerData.Transform.Position.Add(position.x);
            playerPkg.PlayerData.Transform.Position.Add(position.y);
            playerPkg.PlayerData.Transform.Position.Add(position.z);
        }
        Utils utils = new Utils();
        utils.SaveGame(this);
    }

    [ClientRpc]
    public void SaveGameReceive(bool isSaved)
    {
        if (!isLocalPlayer) return;
        OnSaveGame?.Invoke(this, isSaved);
    }

    void Start()
    {
        // Keeps this networked object, with its package and connection state, alive across scene
        // loads.
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Server-only. For each placeable type, it picks a random spot inside the item's target zone,
    /// tells the owning client to spawn it, sets HasCoords and finally recounts collections. It
    /// returns early when no object is tagged NetworkManager or when WorldItems is null.
    /// </summary>
    [Server]
    public void InitNewGame()
    {
        Debug.Log("INITNEWGAME!");
        GameObject networkManager = GameObject.FindWithTag("NetworkManager");
        if (networkManager == null) return;
        LogonNetworkManager logonNetworkManager = networkManager.GetComponent<LogonNetworkManager>();
        
        if (playerPkg.WorldItems == null) return;

        for (int i = 0; i < playerPkg.WorldItems.List.Count; i++)
        {
            gameProtobuf.WorldItem item = playerPkg.WorldItems.List[i];
            // Only these types are placed in the world here. Types 5, 6, 8 and 11 reach the client
            // through LookUpDeskItem instead.
            switch (item.Type)
            {
                case 1: //BOOKSLOT
                case 2: //COMPUTER
                case 3: //PHONE
                case 4: //PRINTER
                case 7: //MONEYLINE
                case 9: //DESK AD ITEM
                case 10: //COLLECTABLE
                case 12: //CRYPTO
                case 13: //DOOR
                    Debug.Log(item.Name + " " + item.TargetName + " " + item.Transform.CurrentScene);
                    GeneratePosition(item, logonNetworkManager.InternalZones, "InternalZones_");
                    Debug.Log(item.Transform.Position[0]);
                    // Reading Position[0..2] requires the item to already hold three coordinates,
                    // either from GeneratePosition or from the package data.
                    Vector3 itemPosition = new Vector3((float)item.Transform.Position[0], (float)item.Transform.Position[1], (float)item.Transform.Position[2]);
                    AddItem((int)(item.Type), item.Transform.CurrentScene, itemPosition, i);
                    item.HasCoords = true;
                    break;
            }
            // Writes the item back at the same index so that list order, and with it every
            // client-held index, is unchanged.
            playerPkg.WorldItems.List[i] = item;
        }
        UpdateCollections();
    }

    /// <summary>
    /// Unlike SendReset, this has no local-player check and does not respawn; OnStopClient uses it
    /// to tear the avatar down.
    /// </summary>
    public void SendResetMenu()
    {
        Debug.Log("NEW GAME");
        if (gamePlayer != null)
        {
            DestroyImmediate(gamePlayer);
        }
    }

    /// <summary>
    /// Owning client only. It replaces any existing avatar with a fresh one at the spawn pose and
    /// sets its name label.
    /// </summary>
    public void SendReset()
    {
        if (!isLocalPlayer)
        {
            return;
        }
        Debug.Log("NEW GAME");
        if (gamePlayer != null)
        {
            DestroyImmediate(gamePlayer);
        }
        gamePlayer = Instantiate(playerPrefab, InitPlayerPosition, InitPlayerRotation);
        ThirdPersonMovement playerScript = gamePlayer.GetComponent<ThirdPersonMovement>();
        playerScript.playerText.GetComponent<TextMeshPro>().text = playerName;
    }

    /// <summary>
    /// Only the owning client creates an avatar. Other clients' copies of this Player spawn nothing
    /// here.
    /// </summary>
    public override void OnStartClient()
    {
        if (isLocalPlayer)
        {
            gamePlayer = Instantiate(playerPrefab, InitPlayerPosition, InitPlayerRotation);
            ThirdPersonMovement playerScript = gamePlayer.GetComponent<ThirdPersonMovement>();
            playerScript.playerText.GetComponent<TextMeshPro>().text = playerName;
        }
    }

    public override void OnStopClient()
    {
        SendResetMenu();
    }

    /// <summary>
    /// Finds the first zone whose name contains the item's scene name. Inside it, it looks for the
    /// child whose name, with prefix added, equals item.TargetName, and places the item at a random
    /// point in that child's BoxCollider bounds. For example, scene "Lobby" matches zone
    /// "LobbyZones", and child "Desk1" matches TargetName "InternalZones_Desk1". The match is a
    /// substring test, so scene "Lab" also matches zone "LabB". If nothing matches, the position is
    /// left unchanged.
    /// </summary>
    [Server]
    public static void GeneratePosition(gameProtobuf.WorldItem item, List<GameObject> zones, string prefix)
    {
        if (item == null || zones == null) return;
        foreach (GameObject zone in zones)
        {
            string zoneName = zone.name;
            string sceneName = item.Transform.CurrentScene;
            if (zoneName.Contains(sceneName))
            {
                foreach (Transform child in zone.transform)
                {
                    string childName = prefix + child.gameObject.name;
                    if (item.TargetName == childName)
                    {
                        // The matching child must carry a BoxCollider, because bounds are read
                        // from it directly.
                        Vector3 randomPosition = RandomPointInBounds(child.gameObject.GetComponent<BoxCollider>().bounds);
                        Debug.Log("GeneratePosition: " + randomPosition.ToString());
                        item.Transform.Position.Clear();
                        item.Transform.Position.Add(randomPosition.x);
                        item.Transform.Position.Add(randomPosition.y);
                        item.Transform.Position.Add(randomPosition.z);
                        item.HasCoords = true;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// x and z are random within the box while y is pinned to its bottom face. Bounds min (0,1,0)
    /// and max (4,3,2) give x in [0,4], y = 1 and z in [0,2].
    /// </summary>
    [Server]
    public static Vector3 RandomPointInBounds(Bounds bounds)
    {
        return new Vector3(
            UnityEngine.Random.Range(bounds.min.x, bounds.max.x),
            bounds.min.y,
            UnityEngine.Random.Range(bounds.min.z, bounds.max.z)
        );
    }

    /// <summary>
    /// Called on the server; it runs on the owning client and forwards to the object tagged
    /// WorldItemManager. index is the item's position in WorldItems.List, which later lookups use.
    /// </summary>
    [ClientRpc]
    private void AddItem(int type, string scene, Vector3 position, int index)
    {
        if (!isLocalPlayer) return;
        Debug.Log("PLAYER ADDTIEM " + index.ToString());
        GameObject worldItemManagerObj = GameObject.FindWithTag("WorldItemManager");
        if (worldItemManagerObj != null)
        {
            WorldItemManager worldItemManager = worldItemManagerObj.GetComponent<WorldItemManager>();
            worldItemManager.AddItem(type, scene, position, index);
        }
    }

    /// <summary>
    /// Reuses stored coordinates instead of generating new ones. Only items with HasCoords and
    /// Enabled are respawned, so disabled items stay absent. The inventory is then rebuilt and
    /// collections recounted.
    /// </summary>
    [Server]
    public void InitLoadGame()
    {
        for (int i = 0; i < playerPkg.WorldItems.List.Count; i++)
        {
            gameProtobuf.WorldItem item = playerPkg.WorldItems.List[i];
            switch (item.Type)
            {
                case 1: //BOOKSLOT
                case 2: //COMPUTER
                case 3: //PHONE
                case 4: //PRINTER
                case 7: //MONEYLINE
                case 9: //DESK AD ITEM
                case 10: //COLLECTABLE
                case 12: //CRYPTO
                case 13: //DOOR
                    Debug.Log(item.Name + " " + item.TargetName + " " + item.Transform.CurrentScene);
                    Debug.Log(item.Transform.Position);
                    if (item.HasCoords && item.Enabled)
                    {
                        Vector3 itemPosition = new Vector3((float)item.Transform.Position[0], (float)item.Transform.Position[1], (float)item.Transform.Position[2]);
                        AddItem((int)(item.Type), item.Transform.CurrentScene, itemPosition, i);
                    }
                    break;
            }
        }
        // An inventory entry of 0 or more is an index into WorldItems.List and is mapped to that
        // item's type. A negative entry holds a type directly as its absolute value: [3, -7] gives
        // item 3's type, then 7.
        var InventoryType = new List<int>();
        foreach (var index in playerPkg.PlayerData.Inventory)
        {
            if (index >= 0)
            {
                gameProtobuf.WorldItem item = playerPkg.WorldItems.List[(int)index];
                InventoryType.Add((int)(item.Type));
            } else
            {
                InventoryType.Add((int)Math.Abs(index));
            }
        }
        Debug.Log("LOADGAME inventory: " + playerPkg.PlayerData.Inventory.Count.ToString());
        // Both lists go to the client in the same order and with equal length, entry for entry.
        SetInventory(playerPkg.PlayerData.Inventory, InventoryType);
        UpdateCollections();
    }

    /// <summary>
    /// Owning client only; it stops without error if the GameUI object, its manager or the
    /// inventory manager is missing.
    /// </summary>
    [ClientRpc]
    public void SetInventory(List<long> inventoryIndex, List<int> inventory)
    {
        if (!isLocalPlayer) return;
        if (inventoryIndex == null) return;
        GameObject gameCanvasObj = GameObject.FindWithTag("GameUI");
        if (gameCanvasObj == null) return;
        GameUIManager gameUIManager = gameCanvasObj.GetComponent<GameUIManager>();
        if (gameUIManager == null) return;
        InventoryManager inventoryManager = gameUIManager.InventoryMenu.GetComponent<InventoryManager>();
        if (inventoryManager == null) return;
        Debug.Log("CLIENTRPC LOADGAME inventory: " + inventoryIndex.Count.ToString());
        inventoryManager.PopulateInventory(inventoryIndex, inventory);
    }

    /// <summary>
    /// Client-triggered entry point that runs the server-only desk lookup.
    /// </summary>
    [Command]
    public void DeskTrigger(string targetScene, string targetName)
    {
        LookUpDeskItem(targetScene, targetName);
    }

    /// <summary>
    /// Bounds-checks index against WorldItems.List, then sends that single item serialized as bytes
    /// to the owning client.
    /// </summary>
    [Command]
    public void LookUpQuestionItem(int index)
    {
        if (playerPkg.WorldItems == null) return;
        if (index < 0 || index >= playerPkg.WorldItems.List.Count) return;
        var item = playerPkg.WorldItems.List[index];
        byte[] msgData = Utils.ProtoSerialize(item);
        SetQuestionItem(msgData, index);
    }

    [ClientRpc]
    public void SetQuestionItem(byte[] msgData, int index)
    {
        if (!isLocalPlayer) return;
        gameProtobuf.WorldItem item = Utils.ProtoDeserialize<gameProtobuf.WorldItem>(msgData);
        if (item == null) return;
        GameObject gameCanvasObj = GameObject.FindWithTag("GameUI");
        if (gameCanvasObj == null) return;
        GameUIManager gameUIManager = gameCanvasObj.GetComponent<GameUIManager>();
        if (gameUIManager == null) return;
        if (gameUIManager.QuestionBox == null) return;
        if (item == null || item.Question == null) return;
        // A disabled item shows the box's dialog instead of its question content.
        if (!item.Enabled)
        {
            gameUIManager.QuestionBox.DisplayDialog();
            return;
        }
        gameUIManager.QuestionBox.SetContent(item, index);
        gameUIManager.QuestionBox.OpenMenu();
    }

    /// <summary>
    /// Same flow as LookUpQuestionItem, but the result opens the phone menu.
    /// </summary>
    [Command]
    public void LookUpPhoneItem(int index)
    {
        if (playerPkg.WorldItems == null) return;
        if (index < 0 || index >= playerPkg.WorldItems.List.Count) return;
        var item = playerPkg.WorldItems.List[index];
        byte[] msgData = Utils.ProtoSerialize(item);
        SetPhoneItem(msgData, index);
    }

    [ClientRpc]
    public void SetPhoneItem(byte[] msgData, int index)
    {
        if (!isLocalPlayer) return;
        gameProtobuf.WorldItem item = Utils.ProtoDeserialize<gameProtobuf.WorldItem>(msgData);
        if (item == null) return;
        GameObject gameCanvasObj = GameObject.FindWithTag("GameUI");
        if (gameCanvasObj == null) return;
        GameUIManager gameUIManager = gameCanvasObj.GetComponent<GameUIManager>();
        if (gameUIManager == null) return;
        if (item == null) return;
        if (!item.Enabled)
        {
            gameUIManager.PhoneMenu.DisplayDialog();
            return;
        }
        gameUIManager.PhoneMenu.SetContent(item, index);
        gameUIManager.PhoneMenu.OpenMenu();
    }

    /// <summary>
    /// Server-only. For every enabled item whose scene is a substring of targetScene (for example,
    /// item scene "Office" within "Office_Desk"), types 5, 6, 8 and 11 are sent to the computer UI
    /// with their list index.
    /// </summary>
    [Server]
    public void LookUpDeskItem(string targetScene, string targetName)
    {
        if (playerPkg.WorldItems == null) return;
        for (int i = 0; i < playerPkg.WorldItems.List.Count; i++)
        {
            var item = playerPkg.WorldItems.List[i];
            if ( targetScene.Contains(item.Transform.CurrentScene) && item.Enabled)
            {
                var msgData = Utils.ProtoSerialize(item);
                Debug.Log(item.Transform.CurrentScene);
                switch (item.Type)
                {
                    case 5:
                    case 6:
                    case 8:
                    case 11:
                        SetComputerItem(msgData, i);
                        break;
                }
                playerPkg.WorldItems.List[i] = item;
            }
        }
        // The password list is sent once after the loop, whether or not any item matched.
        SetLoginItem(playerPkg.PlayerData.PasswordManager);
    }

    [ClientRpc]
    public void SetLoginItem(List<string> passwordManager)
    {
        if (!isLocalPlayer) return;
        GameObject computerCanvasObj = GameObject.FindWithTag("ComputerUI");
        if (computerCanvasObj == null) return;
        var computerUIManager = computerCanvasObj.GetComponent<ComputerUIManager>();
        computerUIManager.SetGenericContent(passwordManager);
    }

    /// <summary>
    /// Types 6, 8 and 11 each fill a different section of the ComputerUI; type 5 arrives but
    /// matches no case here.
    /// </summary>
    [ClientRpc]
    public void SetComputerItem(byte[] msgData, int index)
    {
        if (!isLocalPlayer) return;
        gameProtobuf.WorldItem item = Utils.ProtoDeserialize<gameProtobuf.WorldItem>(msgData);
        Debug.Log("GAME SetComputerItem: " + item.Name);
        GameObject computerCanvasObj = GameObject.FindWithTag("ComputerUI");
        if (computerCanvasObj == null) return;
        var computerUIManager = computerCanvasObj.GetComponent<ComputerUIManager>();
        switch (item.Type)
        {
            case 6: //LOGIN
                computerUIManager.SetLoginContent(item, index);
                break;
            case 8: //CRYPTO
                computerUIManager.SetCryptoContent(item, index);
                break;
            case 11: //EMAIL
                computerUIManager.SetEmailContent(item, index);
                break;
        }
    }

    /// <summary>
    /// Client-side entry: only the owner serializes the edited item and sends it to the server.
    /// </summary>
    public void SetWorldItem(gameProtobuf.WorldItem item, int index)
    {
        if (!isLocalPlayer) return;
        byte[] msgData = Utils.ProtoSerialize(item);
        SetServerWorldItem(msgData, index);
    }

    /// <summary>
    /// Replaces the whole server copy at index with the client's version, then recounts collections
    /// so that newly disabled items count.
    /// </summary>
    [Command]
    public void SetServerWorldItem(byte[] msgData, int index)
    {
        if (playerPkg.WorldItems == null) return;
        if (index < 0 || index >= playerPkg.WorldItems.List.Count) return;
        gameProtobuf.WorldItem item = Utils.ProtoDeserialize<gameProtobuf.WorldItem>(msgData);
        if (item == null) return;
        playerPkg.WorldItems.List[index] = item;
        UpdateCollections();
    }

    /// <summary>
    /// Updates scene and position in place if coordinates exist, which assumes three entries;
    /// otherwise it appends x, y, z. HasCoords and collections are not touched.
    /// </summary>
    [Command]
    public void UpdateWorldItemByIndex(int index, string scene, Vector3 position)
    {
        if (playerPkg.WorldItems == null) return;
        if (index < 0 || index >= playerPkg.WorldItems.List.Count) return;
        gameProtobuf.WorldItem item = playerPkg.WorldItems.List[index];
        item.Transform.CurrentScene = scene;
        if (item.Transform.Position.Count > 0)
        {
            item.Transform.Position[0] = position.x;
            item.Transform.Position[1] = position.y;
            item.Transform.Position[2] = position.z;
        }
        else
        {
            item.Transform.Position.Add(position.x);
            item.Transform.Position.Add(position.y);
            item.Transform.Position.Add(position.z);
        }
    }

    /// <summary>
    /// Disables the item and copies every dialog value whose key is "password" into
    /// PasswordManager. Enabled is not checked first, so calling it twice on the same index adds
    /// the passwords again.
    /// </summary>
    [Command]
    public void AddPassword(int index)
    {
        if (playerPkg.WorldItems == null) return;
        if (index < 0 || index >= playerPkg.WorldItems.List.Count) return;
        gameProtobuf.WorldItem item = playerPkg.WorldItems.List[index];
        item.Enabled = false;
        foreach (var dialog in item.Dialog)
        {
            if (dialog.Key == "password")
            {
                Debug.Log("ADDING PASSWORD");
                playerPkg.PlayerData.PasswordManager.Add(dialog.Value);
            }
        }
        playerPkg.WorldItems.List[index] = item;
    }

    /// <summary>
    /// Replaces the stored inventory wholesale with the client's list. InitLoadGame later reads it,
    /// treating entries of 0 or more as indices and negative ones as types.
    /// </summary>
    [Command]
    public void UpdateInventory(List<long> inventory)
    {
        playerPkg.PlayerData.Inventory.Clear();
        foreach (var item in inventory)
        {
            Debug.Log("ADDING ITEM " + item.ToString());
            playerPkg.PlayerData.Inventory.Add(item);
        }
    }

    /// <summary>
    /// Server-only. For each collection, it counts disabled world items of the same type and stores
    /// the count in Ammount. When the count reaches Total, the collection is disabled: Total 3 with
    /// three disabled type-10 items gives Ammount 3 and Enabled false. Nothing here re-enables a
    /// collection. The result is serialized and sent to the owning client's UI.
    /// </summary>
    [Server]
    public void UpdateCollections()
    {
        if (playerPkg.WorldItems == null) return;
        if (playerPkg.Collections == null) return;
        for (int i = 0; i < playerPkg.Collections.List.Count; i++)
        {
            int counter = 0;
            Collection col = playerPkg.Collections.List[i];
            for (int j = 0; j < playerPkg.WorldItems.List.Count; j++)
            {
                gameProtobuf.WorldItem item = playerPkg.WorldItems.List[j];
                if (item.Enabled == false && col.Type == item.Type)
                {
                    counter += 1;
                }
                col.Ammount = (ulong)counter;
                if (col.Ammount == col.Total)
                {
                    col.Enabled = false;
                }
                playerPkg.Collections.List[i] = col;
            }
        }

        var msgData = Utils.ProtoSerialize(playerPkg.Collections);
        UpdateCollectionUI(msgData);
    }

    /// <summary>
    /// Owning client only; it parses the collections and hands their list to the CollectionManager
    /// on the GameUI object.
    /// </summary>
    [ClientRpc]
    public void UpdateCollectionUI(byte[] msgData)
    {
        if (!isLocalPlayer) return;
        GameObject gameCanvasObj = GameObject.FindWithTag("GameUI");
        if (gameCanvasObj == null) return;
        var collectionManager = gameCanvasObj.GetComponent<CollectionManager>();
        var collections = Utils.ProtoDeserialize<Collections>(msgData);
        collectionManager.SetCollectionContent(collections.List);
    }

    /// <summary>
    /// Runs the server-side collection check only when both the package and its PlayerData exist;
    /// CheckCollectionsReceive is the matching result RPC.
    /// </summary>
    [Command]
    public void UpdateHackatron()
    {
        if (playerPkg != null && playerPkg.PlayerData != null)
        {
            Utils utils = new Utils();
            utils.CheckCollections(this);
        }
    }

    [ClientRpc]
    public void CheckCollectionsReceive(byte[] msgData)
    {
        if (!isLocalPlayer) return;
        // The event is raised before the UI lookups, so subscribers receive the bytes even if the
        // GameUI object is missing.
        OnCheckCollections?.Invoke(msgData);
        GameObject gameCanvasObj = GameObject.FindWithTag("GameUI");
        if (gameCanvasObj == null) return;
        GameUIManager gameUIManager = gameCanvasObj.GetComponent<GameUIManager>();
        if (gameUIManager == null) return;
        HackatronUIManager hackatronUIManager = gameUIManager.HackatronMenu.GetComponent<HackatronUIManager>();
        Collections msg = Utils.ProtoDeserialize<Collections>(msgData);
        hackatronUIManager.SetCollectionContent(msg.List);
        hackatronUIManager.OpenMenu();
    }
}
