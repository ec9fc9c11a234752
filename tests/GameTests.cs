/*
 * Runs the game in-process: one logic server for all tests is started on a free local port, and
 * each test builds the example scene, hosts through the manager and then points
 * Utils.GameLogicServer at that server. Test actions go through Do, which calls Example.Settle
 * after each action so assertions read the state that follows it. Console output is captured in a
 * StringWriter for assertions on printed lines. Dispose stops the host and quits EngineHost so
 * that the next test can host again. One test runs Example.dll as a separate process against the
 * same server.
 */
extern alias server;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CommonUtils;
using gameProtobuf;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test runs the game as the start does: the example's scene, the host through LogonNetworkManager,
// the logic server stand-in on a free port of this machine.
public class GameTests : IDisposable
{
    /// <summary>
    /// The static initializer runs once, so every test shares this server; the returned URL has no
    /// trailing slash, unlike the prefix the server is started with.
    /// </summary>
    static readonly string Url = StartLogicServer();
    readonly StringWriter output = new StringWriter();
    LogonNetworkManager manager;
    string logicServerAtStart;
    Player player { get { return NetworkClient.connection.identity.GetComponent<Player>(); } }

    static string StartLogicServer()
    {
        // Port 0 lets the system choose a free port; the probe only reads that number and is
        // stopped so LogicServer can listen on it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        new server::LogicServer().Start("http://localhost:" + port + "/");
        return "http://localhost:" + port;
    }

    /// <summary>
    /// Console.SetOut is process-wide, so anything the engine prints during a test lands in this
    /// test's writer.
    /// </summary>
    public GameTests() { Console.SetOut(output); }

    /// <summary>
    /// Called by xUnit after each test and also directly by SaveAndLoadRestoreTheGameOnANewHost to
    /// end the first host before starting a second one; StopHost is skipped when no client
    /// connection exists.
    /// </summary>
    public void Dispose()
    {
        if (NetworkClient.connection != null) manager.StopHost();
        EngineHost.Quit();
    }

    /// <summary>
    /// Name and id are set before StartHost so the player starts with them, and null leaves the
    /// defaults. The logic server is read only after StartHost, so logicServerAtStart holds the
    /// value the game chose before the test overrides it.
    /// </summary>
    void Host(string name, string id)
    {
        manager = Example.BuildScene();
        manager.PlayerName = name;
        manager.PlayerId = id;
        manager.StartHost();
        logicServerAtStart = Utils.GameLogicServer;
        Utils.GameLogicServer = Url;
        Example.Settle();
    }

    /// <summary>
    /// The fresh Guid gives an id with no saved game on the shared server; moving to Office through
    /// the SceneChanger is what instantiates the world items the other helpers find.
    /// </summary>
    void NewGameInOffice()
    {
        Host("Ann", Guid.NewGuid().ToString());
        Do(() => player.CreateNewGame());
        Do(() => GameObject.FindWithTag("SceneChanger").GetComponent<SceneChanger>().ChangeScene("Office", Vector3.zero));
    }

    static void Do(Action action)
    {
        action();
        Example.Settle();
    }

    /// <summary>
    /// Passing false skips inactive children, so a hidden or destroyed item is not found;
    /// Array.Find returns null when no item has that kind.
    /// </summary>
    static WorldItem Item(int kind)
    {
        return Array.Find(GameObject.FindWithTag("InstanceWorldItems").GetComponentsInChildren<WorldItem>(false), item => item.ItemKind == kind);
    }

    /// <summary>
    /// Moving the avatar onto an item's position triggers it, and moving back to the origin leaves
    /// it again; Enter throws if Item finds nothing.
    /// </summary>
    static void Enter(int kind) { Do(() => ThirdPersonMovement.Instance.transform.position = Item(kind).transform.position); }
    static void Leave() { Do(() => ThirdPersonMovement.Instance.transform.position = Vector3.zero); }
    static void Press(KeyCode key) { Do(() => EngineHost.Press(key)); }
    /// <summary>
    /// Throws when no object has that name, so a missing UI object fails the test at the lookup.
    /// </summary>
    static T Find<T>(string name) where T : class { return GameObject.Find(name).GetComponent<T>(); }
    static void Click(string name) { Do(() => Find<Button>(name).onClick.Invoke()); }
    static string Shown(string name) { return Find<Text>(name).text; }

    [Fact]
    public void HostStartsWithDefaultPlayerAndDisconnectDestroysIt()
    {
        // Null name and id keep the default player values checked below.
        Host(null, null);
        Assert.Equal("https://server.renvinia.com", logicServerAtStart);
        Player local = player;
        GameObject avatar = local.gamePlayer;
        Assert.Equal(("TESTER", "10000000000000001"), (local.playerName, local.playerId));
        Assert.Equal("TESTER", avatar.GetComponentInChildren<TextMeshPro>().text);
        Do(() => manager.StopHost());
        Assert.Equal("Connection0 Lost!", manager.m_ClientText.text);
        // Uses == rather than `is null`, relying on the engine's equality to report destroyed
        // objects as null while the references are still held.
        Assert.True(local == null && avatar == null);
    }

    [Fact]
    public void ExampleStartsFromTheCommandLineAndLoadsASavedGame()
    {
        string id = Guid.NewGuid().ToString();
        // One command per line on standard input; the same id is used for both runs so the second
        // process loads what the first one saved.
        string first = RunExample(id, "check\nnew\nscene Office\nat 1 0 2\nsave\nquit\n");
        Assert.Contains("PlayerText: Ann", first);
        Assert.Contains("OnCheck: False", first);
        Assert.Contains("OnNewGameCreate", first);
        Assert.Contains("OnSaveGame: True", first);
        Assert.Contains("ClientText: Connection0 Lost!", first);
        Assert.Contains("OnLoadGame: Office (1, 0, 2)", RunExample(id, "load\nquit\n"));
    }

    static string RunExample(string id, string commands)
    {
        string dll = Path.Combine(AppContext.BaseDirectory, "Example.dll");
        // The process gets the same server URL as the in-process tests, passed as command-line
        // flags.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", new[] { dll, "-LOGICSERVER", Url, "-NAME", "Ann", "-ID", id }) { RedirectStandardInput = true, RedirectStandardOutput = true };
        using Process process = Process.Start(start);
        process.StandardInput.Write(commands);
        // Closing standard input ends the command list, and reading all output before WaitForExit
        // keeps a full output pipe from blocking the child.
        process.StandardInput.Close();
        string text = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return text;
    }

    [Fact]
    public void ChatTrimsAndSkipsBlankMessages()
    {
        Host("Ann", "1");
        List<string> received = new List<string>();
        Player.OnMessage += (from, message) => received.Add(message);
        // Called without Do: the assertion expects OnMessage to have fired already, and only the
        // trimmed non-blank message arrives.
        player.CmdSend("  hello  ");
        player.CmdSend("   ");
        Assert.Equal(new[] { "hello" }, received);
    }

    [Fact]
    public void CheckIsFalseUntilANewGamePlacesItsItems()
    {
        Host("Ann", Guid.NewGuid().ToString());
        List<bool> checks = new List<bool>();
        Player.OnCheck += (from, exists) => checks.Add(exists);
        // The first check runs before any game exists and is expected to give false; after
        // CreateNewGame the same check gives true.
        Do(() => player.CheckPlayerExists());
        Do(() => player.CreateNewGame());
        Do(() => player.CheckPlayerExists());
        Assert.Equal(new[] { false, true }, checks);
        Bounds floor = GameObject.Find("Floor").GetComponent<BoxCollider>().bounds;
        // Items with a TargetName are the placed ones; each must have coordinates inside the floor
        // collider's bounds, and their count must match the manager's states.
        List<gameProtobuf.WorldItem> placed = player.playerPkg.WorldItems.List.FindAll(item => item.TargetName != null);
        Assert.All(placed, item => Assert.True(item.HasCoords && floor.Contains(new Vector3((float)item.Transform.Position[0], (float)item.Transform.Position[1], (float)item.Transform.Position[2]))));
        Assert.Equal(placed.Count, WorldItemManager.Instance.worldItemStates.Count);
        Assert.Contains("8 0/1", Shown("CollectionText"));
    }

    [Fact]
    public void SceneChangeInstantiatesItemsAndSavesTheirPositions()
    {
        NewGameInOffice();
        SceneChanger changer = GameObject.FindWithTag("SceneChanger").GetComponent<SceneChanger>();
        WorldItem usb = Item(1);
        // Office is expected to hold four active items, and the kind 1 item has index 0, which is
        // why List[0] below holds its saved position.
        Assert.Equal(4, GameObject.FindWithTag("InstanceWorldItems").GetComponentsInChildren<WorldItem>(false).Length);
        Assert.Equal(0, usb.ItemIndex);
        // Leaving the scene is expected to write each item's position into playerPkg and move the
        // avatar to the given position.
        Do(() => changer.ChangeScene("Menu", new Vector3(3, 0, 4)));
        Assert.Equal("(3.00, 0.00, 4.00)", ThirdPersonMovement.Instance.transform.position.ToString());
        Assert.Equal(new List<double> { usb.transform.position.x, usb.transform.position.y, usb.transform.position.z }, player.playerPkg.WorldItems.List[0].Transform.Position);
        Assert.Null(GameObject.FindWithTag("InstanceWorldItems").GetComponentInChildren<WorldItem>());
        // Entering OfficeLobby and leaving it again is expected to change entry 0's CurrentScene
        // to OfficeLobby, even though the item started in Office.
        Do(() => changer.ChangeScene("OfficeLobby", Vector3.zero));
        Do(() => changer.ChangeScene("Menu", Vector3.zero));
        Assert.Equal("OfficeLobby", player.playerPkg.WorldItems.List[0].Transform.CurrentScene);
    }

    [Fact]
    public void PickUpKeepsItemsAndPasswordsUntilTheInventoryIsFull()
    {
        NewGameInOffice();
        WorldItem usb = Item(1);
        Enter(1);
        Press(KeyCode.C);
        // Picking up stores the item's index, 0, in Inventory and destroys the object.
        Assert.Equal(new List<long> { 0 }, player.playerPkg.PlayerData.Inventory);
        Assert.True(usb == null);
        Enter(7);
        Press(KeyCode.C);
        // Kind 7 adds a password instead of an inventory entry and disables world item entry 1.
        Assert.Equal(new List<string> { "letmein" }, player.playerPkg.PlayerData.PasswordManager);
        Assert.False(player.playerPkg.WorldItems.List[1].Enabled);
        // Shrinking the inventory to one slot makes the third pickup fail: Inventory keeps its
        // single entry and the kind 10 object stays in the scene.
        GameObject.FindWithTag("Inventory").GetComponent<InventoryManager>().InventorySize = 1;
        Enter(10);
        Press(KeyCode.C);
        Assert.Single(player.playerPkg.PlayerData.Inventory);
        Assert.NotNull(Item(10));
    }

    [Fact]
    public void DeskOpensTerminalLoginAndEmail()
    {
        NewGameInOffice();
        Do(() => player.DeskTrigger("Office", "Desk"));
        Assert.Equal("uryyb jbeyq", Shown("TerminalBody"));
        Assert.Equal("Login: Desk login", Shown("LoginText"));
        Assert.StartsWith("Your account is locked", Shown("EmailText"));
        Do(() => Find<InputField>("TerminalInput").text = "hello");
        // A wrong answer gives [FAIL]; the right one gives [PASS], disables entry 5 and completes
        // the collection shown in CollectionText.
        Click("TerminalSubmit");
        Assert.Equal("[FAIL]", Shown("TerminalResult"));
        Do(() => Find<InputField>("TerminalInput").text = "Hello World");
        Click("TerminalSubmit");
        Assert.Equal("[PASS]", Shown("TerminalResult"));
        Assert.False(player.playerPkg.WorldItems.List[5].Enabled);
        Assert.Contains("8 1/1 done", Shown("CollectionText"));
        Click("TerminalExit");
        // Exit removes the Terminal object and clears its input field.
        Assert.Null(GameObject.Find("Terminal"));
        Assert.Equal("", GameObject.FindWithTag("ComputerUI").GetComponent<ComputerUIManager>().Terminal.InputText.text);
        Do(() => Find<InputField>("LoginPassword").text = "guess");
        Click("LoginSubmit");
        // A wrong password leaves entry 4 enabled; "letmein" is accepted below even though this
        // test never picked it up.
        Assert.True(player.playerPkg.WorldItems.List[4].Enabled);
        Do(() => Find<InputField>("LoginPassword").text = "letmein");
        Click("LoginSubmit");
        Assert.False(player.playerPkg.WorldItems.List[4].Enabled);
        Click("EmailReport");
        Assert.False(player.playerPkg.WorldItems.List[6].Enabled);
    }

    [Fact]
    public void QuestionAndPhoneTriggersOpenTheirMenusUntilDone()
    {
        NewGameInOffice();
        Enter(10);
        Assert.Equal("What is a fake email asking for your password called?", Shown("QuestionText"));
        Do(() => Find<InputField>("QuestionAnswer").text = "spam");
        Click("QuestionSubmit");
        Assert.Equal("[FAIL]", Shown("QuestionResult"));
        // "spam" fails and "Phishing" passes, which disables entry 2.
        Do(() => Find<InputField>("QuestionAnswer").text = "Phishing");
        Click("QuestionSubmit");
        Assert.False(player.playerPkg.WorldItems.List[2].Enabled);
        Click("QuestionExit");
        // After the question is done, leaving and entering the trigger again shows QuestionDone
        // instead of the question; the phone below works the same way.
        Leave();
        Enter(10);
        Assert.NotNull(GameObject.Find("QuestionDone"));
        Enter(12);
        Assert.Equal("Never tell your password on the phone.", Shown("PhoneMessage"));
        Click("PhoneAnswer");
        Assert.False(player.playerPkg.WorldItems.List[3].Enabled);
        Leave();
        Enter(12);
        Assert.NotNull(GameObject.Find("PhoneDone"));
    }

    [Fact]
    public void SaveAndLoadRestoreTheGameOnANewHost()
    {
        string id = Guid.NewGuid().ToString();
        Host("Ann", id);
        List<bool> saves = new List<bool>();
        List<byte[]> loads = new List<byte[]>();
        Player.OnSaveGame += (from, saved) => saves.Add(saved);
        Player.OnLoadGame += data => loads.Add(data);
        // LoadGame and SaveGame run before any game exists; the save is expected to fail and
        // record false.
        Do(() => player.LoadGame());
        Do(() => player.SaveGame("Menu", Vector3.zero));
        Do(() => player.CreateNewGame());
        // Set without Do; the following SaveGame stores these values together with the Office
        // position.
        player.UpdateInventory(new List<long> { 0, -3 });
        Do(() => player.SaveGame("Office", new Vector3(1, 0, 2)));
        // Ends the first host so the second one, with the same id, has to load from the server.
        Dispose();
        Host("Ann", id);
        Do(() => player.LoadGame());
        Assert.Equal(new[] { false, true }, saves);
        PlayerData loaded = Utils.ProtoDeserialize<PlayerData>(Assert.Single(loads));
        Assert.Equal("Office", loaded.Transform.CurrentScene);
        Assert.Equal(new List<double> { 1, 0, 2 }, loaded.Transform.Position);
        // Loading is expected to restore four item states and show inventory values 0 and -3 as
        // "Items 2/6: 1, 3".
        Assert.Equal(4, WorldItemManager.Instance.worldItemStates.Count);
        Assert.Equal("Items 2/6: 1, 3", Shown("InventoryText"));
    }

    [Fact]
    public void HackatronShowsTheServersCollections()
    {
        NewGameInOffice();
        List<byte[]> received = new List<byte[]>();
        Player.OnCheckCollections += data => received.Add(data);
        Do(() => player.UpdateHackatron());
        // The server is expected to return seven collections, and HackatronText to list them one
        // per line.
        Assert.Equal(7, Utils.ProtoDeserialize<Collections>(Assert.Single(received)).List.Count);
        Assert.StartsWith("1 0/1\n7 0/1", Shown("HackatronText"));
    }

    [Fact]
    public void AvatarMovesJumpsWavesAndTypes()
    {
        NewGameInOffice();
        ThirdPersonMovement avatar = ThirdPersonMovement.Instance;
        // With the camera turned 90 degrees about y, forward input should move the avatar along +x
        // while z stays near zero.
        GameObject.FindWithTag("MainCamera").transform.rotation = Quaternion.Euler(0, 90, 0);
        Do(() => EngineHost.SetAxis("Vertical", 1));
        Assert.True(avatar.transform.position.x > 0.01f && Math.Abs(avatar.transform.position.z) < 0.01f);
        // The 0.02 second step after Space gives the jump time to lift the avatar above y = 0.
        Do(() => { EngineHost.Press(KeyCode.Space); EngineHost.Step(0.02f); });
        Assert.True(avatar.transform.position.y > 0);
        Press(KeyCode.Z);
        Assert.Contains("Avatar(Clone): PlayerWave", output.ToString());
        List<string> events = new List<string>();
        avatar.DeskEvent += () => events.Add("desk");
        avatar.HackatronEvent += () => events.Add("hackatron");
        // The two flags pick which event Return fires: the keyboard gives DeskEvent and the
        // hackatron gives HackatronEvent.
        avatar.isAtKeyboard = true;
        Press(KeyCode.Return);
        avatar.isAtKeyboard = false;
        avatar.isAtHackatron = true;
        Press(KeyCode.Return);
        Assert.Equal(new[] { "desk", "hackatron" }, events);
        // The skybox rotation is expected to equal Time.time at a rate of 1.
        Assert.Equal(Time.time * 1f, RenderSettings.skybox.GetFloat("_Rotation"));
    }

    [Fact]
    public void OnlyThePinnedCertificatePasses()
    {
        // The handler type is internal, so it is found by name and its private method, constructor
        // and PUB_KEY field are reached through reflection.
        Type handler = typeof(Player).Assembly.GetType("AcceptAllCertificatesSignedWithASpecificPublicKey");
        MethodInfo validate = handler.GetMethod("ValidateCertificate", BindingFlags.Instance | BindingFlags.NonPublic);
        object instance = Activator.CreateInstance(handler, true);
        byte[] pinned = Convert.FromBase64String((string)handler.GetField("PUB_KEY", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
        using RSA key = RSA.Create(2048);
        CertificateRequest request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        byte[] other = request.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1)).RawData;
        // The pinned key bytes must pass, while a certificate self-signed with a fresh RSA key
        // must fail.
        Assert.True((bool)validate.Invoke(instance, new object[] { pinned }));
        Assert.False((bool)validate.Invoke(instance, new object[] { other }));
    }

    [Fact]
    public void ResetRespawnsTheAvatarWithItsLabel()
    {
        Host("Ann", "1");
        GameObject old = player.gamePlayer;
        // The old avatar is moved away from the start so the check below proves the new one
        // spawned at InitPlayerPosition; positions are compared as strings.
        old.transform.position = new Vector3(5, 0, 5);
        Do(() => player.SendReset());
        Assert.True(old == null);
        Assert.Equal(player.InitPlayerPosition.ToString(), player.gamePlayer.transform.position.ToString());
        Assert.Equal("Ann", player.gamePlayer.GetComponentInChildren<TextMeshPro>().text);
    }
}
