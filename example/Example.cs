// The start: does Unity's part. It builds the objects the game's scene would hold, loads scene Menu,
// starts the host, then reads one command a line and steps frames until the pending work is done.
using System;
using System.Collections.Generic;
using System.Threading;
using CommonUtils;
using gameProtobuf;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Example
{
    /// <summary>
    /// Parentless objects from Make wait here, inactive, until BuildScene keeps and activates them
    /// all together and then clears the list.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>
    /// Handlers attach before StartHost so that start-up replies print. Each line then runs as one
    /// command and is followed by Settle, so its coroutines finish before the next read.
    /// </summary>
    public static void Main()
    {
        LogonNetworkManager manager = BuildScene();
        // GetArg returns null when the flag is missing, so a run without "-NAME x" leaves
        // PlayerName null.
        manager.PlayerName = Utils.GetArg("NAME");
        manager.PlayerId = Utils.GetArg("ID");
        Player.OnMessage += (player, message) => Console.WriteLine("OnMessage: " + message);
        Player.OnCheck += (player, exists) => Console.WriteLine("OnCheck: " + exists);
        Player.OnNewGameCreate += player => Console.WriteLine("OnNewGameCreate");
        Player.OnLoadGame += data =>
        {
            // The event carries protobuf bytes. The print needs Transform set and joins its
            // Position, giving for example "Office (0, 0, 0)".
            PlayerData loaded = Utils.ProtoDeserialize<PlayerData>(data);
            Console.WriteLine("OnLoadGame: " + loaded.Transform.CurrentScene + " (" + string.Join(", ", loaded.Transform.Position) + ")");
        };
        Player.OnSaveGame += (player, saved) => Console.WriteLine("OnSaveGame: " + saved);
        Player.OnCheckCollections += data => Console.WriteLine("OnCheckCollections: " + Utils.ProtoDeserialize<Collections>(data).List.Count);
        manager.StartHost();
        Settle();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                if (!Run(manager, line.Trim())) return;
            }
            catch (Exception e)
            {
                // A failing command, such as an unknown KeyCode or a number that won't parse, is
                // logged and the loop goes on.
                Debug.Log(e);
            }
            Settle();
        }
    }

    /// <summary>
    /// "at 1 2.5 3" splits once into command "at" and rest "1 2.5 3", and rest then splits into
    /// args "1", "2.5" and "3". Only quit returns false.
    /// </summary>
    static bool Run(LogonNetworkManager manager, string line)
    {
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        string[] args = rest.Split(' ');
        // The player is fetched before the switch, so any command, even a blank one, throws while
        // the connection or its identity is missing.
        Player player = NetworkClient.connection.identity.GetComponent<Player>();
        switch (words[0])
        {
            case "check": player.CheckPlayerExists(); break;
            case "new": player.CreateNewGame(); break;
            case "load": player.LoadGame(); break;
            case "save": player.SaveGame(SceneManager.GetActiveScene().name, ThirdPersonMovement.Instance.transform.position); break;
            case "say": player.CmdSend(rest); break;
            case "desk": player.DeskTrigger(SceneManager.GetActiveScene().name, "Desk"); break;
            case "hackatron": player.UpdateHackatron(); break;
            case "reset": player.SendReset(); break;
            // The spawn point is the origin. The changer is found by the tag BuildScene gave it.
            case "scene": GameObject.FindWithTag("SceneChanger").GetComponent<SceneChanger>().ChangeScene(rest, Vector3.zero); break;
            // This needs three numbers after at: fewer throw an index error, and extra ones are
            // ignored.
            case "at": ThirdPersonMovement.Instance.transform.position = new Vector3(float.Parse(args[0]), float.Parse(args[1]), float.Parse(args[2])); break;
            // rest must be a KeyCode member name, matched case-sensitively, or Enum.Parse throws.
            case "key": EngineHost.Press(Enum.Parse<KeyCode>(rest)); break;
            // The first word is the object and the trimmed rest is its text, so "input
            // QuestionAnswer phishing" sets the text to "phishing".
            case "input": GameObject.Find(args[0]).GetComponent<InputField>().text = rest.Substring(args[0].Length).Trim(); break;
            // rest is the whole name, spaces allowed. Invoke runs only listeners already added, so
            // a menu whose Start has not run ignores clicks.
            case "click": GameObject.Find(rest).GetComponent<Button>().onClick.Invoke(); break;
            case "quit":
                // The host stops and its disconnect work settles before EngineHost.Quit, and
                // returning false ends Main.
                manager.StopHost();
                Settle();
                EngineHost.Quit();
                return false;
            case "": break;
            default: Console.WriteLine("Unknown command: " + line); break;
        }
        return true;
    }

    // Steps frames until no coroutine (a request, a delay) is pending.
    public static void Settle()
    {
        // The 10-second cap stops an endless coroutine from hanging the prompt, and the do-while
        // always steps at least one 0.02 s frame.
        DateTime deadline = DateTime.Now.AddSeconds(10);
        do
        {
            EngineHost.Step(0.02f);
            Thread.Sleep(1);
        }
        while (EngineHost.Pending && DateTime.Now < deadline);
    }

    // The objects the game's scene file would hold; the per-scene ones are built on each LoadScene.
    public static LogonNetworkManager BuildScene()
    {
        GameObject network = Make("NetworkManager", null, "NetworkManager");
        LogonNetworkManager manager = network.AddComponent<LogonNetworkManager>();
        manager.m_ClientText = Add<Text>("ClientText", network);
        // The Office zone hangs under the NetworkManager root, so it wakes and persists with it.
        GameObject office = Make("InternalZones_Office", Make("InternalZones", network));
        BoxCollider floor = Add<BoxCollider>("Floor", office);
        // A flat box centred at (60, 0, 60) with size 100 by 100 spans 10 to 110 on both x and z.
        floor.transform.position = new Vector3(60, 0, 60);
        floor.size = new Vector3(100, 0, 100);
        manager.InternalZones = new List<GameObject> { office };

        // Prefabs are built with new GameObject rather than Make, so roots never holds them and
        // the loop below neither keeps nor activates them.
        manager.playerPrefab = EngineHost.MakePrefab(new GameObject("Player"));
        Player player = manager.playerPrefab.AddComponent<Player>();
        // QuestionTrigger and PhoneTrigger react only to objects tagged Player, as this avatar is.
        GameObject avatar = EngineHost.MakePrefab(new GameObject("Avatar") { tag = "Player" });
        avatar.AddComponent<Animator>();
        ThirdPersonMovement movement = avatar.AddComponent<ThirdPersonMovement>();
        movement.controller = avatar.AddComponent<CharacterController>();
        movement.playerText = Add<TextMeshPro>("PlayerText", avatar).gameObject;
        movement.playerText.transform.position = new Vector3(0, 2, 0);
        Add<Camera>("AvatarCamera", avatar).transform.position = new Vector3(0, 3, -5);
        player.playerPrefab = avatar;

        WorldItemManager items = Make("WorldItemManager", null, "WorldItemManager").AddComponent<WorldItemManager>();
        // Each prefab carries its kind number. Only Question and PhoneTrigger also get a component
        // that reacts to the avatar entering.
        items.prefabUsbObject = ItemPrefab("Usb", 1);
        items.prefabCloudObject = ItemPrefab("Cloud", 2);
        items.prefabWifiObject = ItemPrefab("Wifi", 3);
        items.prefabPwdObject = ItemPrefab("Password", 7);
        items.prefabQuestObject = ItemPrefab("Question", 10);
        items.prefabQuestObject.AddComponent<QuestionTrigger>();
        items.prefabPhoneTriggerObject = ItemPrefab("PhoneTrigger", 12);
        items.prefabPhoneTriggerObject.AddComponent<PhoneTrigger>();
        items.prefabBadgeObject = ItemPrefab("Badge", 16);
        items.prefabPhoneObject = ItemPrefab("Phone", 17);

        GameObject ui = Make("GameUI", null, "GameUI");
        GameUIManager gameUI = ui.AddComponent<GameUIManager>();
        ui.AddComponent<CollectionManager>().CollectionText = Add<Text>("CollectionText", ui);
        gameUI.InventoryMenu = Make("InventoryMenu", ui, "Inventory");
        gameUI.InventoryMenu.AddComponent<InventoryManager>().InventoryText = Add<Text>("InventoryText", gameUI.InventoryMenu);
        QuestionUIManager question = gameUI.QuestionBox = Add<QuestionUIManager>("QuestionBox", ui);
        question.QuestionText = Add<Text>("QuestionText", question.gameObject);
        question.AnswerInput = Add<InputField>("QuestionAnswer", question.gameObject);
        question.AnswerBtn = Add<Button>("QuestionSubmit", question.gameObject);
        question.ResultContent = Add<Text>("QuestionResult", question.gameObject);
        // Panel makes a child Text with fixed wording and returns its object. SetContent hides it
        // and DisplayDialog shows it.
        question.DialogPanel = Panel("QuestionDone", question.gameObject, "You have answered this one already.");
        question.ExitBtn = Add<Button>("QuestionExit", question.gameObject);
        PhoneUIManager phone = gameUI.PhoneMenu = Add<PhoneUIManager>("PhoneMenu", ui);
        phone.MessageText = Add<Text>("PhoneMessage", phone.gameObject);
        phone.AnswerBtn = Add<Button>("PhoneAnswer", phone.gameObject);
        phone.DialogPanel = Panel("PhoneDone", phone.gameObject, "You have taken this call already.");
        phone.ExitBtn = Add<Button>("PhoneExit", phone.gameObject);
        gameUI.HackatronMenu = Make("HackatronMenu", ui);
        gameUI.HackatronMenu.AddComponent<HackatronUIManager>().CollectionText = Add<Text>("HackatronText", gameUI.HackatronMenu);

        ComputerUIManager computer = Make("ComputerUI", null, "ComputerUI").AddComponent<ComputerUIManager>();
        computer.PasswordText = Add<Text>("PasswordManager", computer.gameObject);
        computer.LoginText = Add<Text>("LoginText", computer.gameObject);
        computer.PasswordInput = Add<InputField>("LoginPassword", computer.gameObject);
        computer.LoginBtn = Add<Button>("LoginSubmit", computer.gameObject);
        computer.EmailText = Add<Text>("EmailText", computer.gameObject);
        computer.ReportBtn = Add<Button>("EmailReport", computer.gameObject);
        TerminalUIManager terminal = computer.Terminal = Add<TerminalUIManager>("Terminal", computer.gameObject);
        terminal.BodyText = Add<Text>("TerminalBody", terminal.gameObject);
        terminal.InputText = Add<InputField>("TerminalInput", terminal.gameObject);
        terminal.ReportBtn = Add<Button>("TerminalSubmit", terminal.gameObject);
        terminal.ExitBtn = Add<Button>("TerminalExit", terminal.gameObject);
        terminal.ResultContent = Add<Text>("TerminalResult", terminal.gameObject);
        // These stay off when their roots activate. Their Start, which adds the button listeners,
        // first runs once OpenMenu, DisplayDialog or SetCryptoContent turns them on.
        foreach (GameObject menu in new[] { question.gameObject, phone.gameObject, gameUI.HackatronMenu, terminal.gameObject }) menu.SetActive(false);

        Make("SceneChanger", null, "SceneChanger").AddComponent<SceneChanger>();
        Make("Skybox").AddComponent<SkyboxManager>().Skybox = new Material();
        foreach (GameObject root in roots)
        {
            // Each root is kept through every LoadScene, and activating it now runs Awake with all
            // fields already set.
            UnityEngine.Object.DontDestroyOnLoad(root);
            root.SetActive(true);
        }
        roots.Clear();

        // This runs on each load and rebuilds the per-scene objects: a tagged InstanceWorldItems
        // holder and a tagged main camera. sceneName is ignored.
        EngineHost.SceneBuilder = sceneName =>
        {
            new GameObject("InstanceWorldItems") { tag = "InstanceWorldItems" };
            new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
        };
        SceneManager.LoadScene("Menu");
        return manager;
    }

    // A root is built inactive, so that its fields are set before Awake, as a scene file's are.
    static GameObject Make(string name, GameObject parent = null, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        // A child follows its root's active state, and setting transform.parent keeps the child's
        // world position.
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        else go.transform.parent = parent.transform;
        return go;
    }

    static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    static GameObject Panel(string name, GameObject parent, string text)
    {
        Text panel = Add<Text>(name, parent);
        panel.text = text;
        return panel.gameObject;
    }

    static GameObject ItemPrefab(string name, int kind)
    {
        GameObject prefab = EngineHost.MakePrefab(new GameObject(name));
        // A 1 by 2 by 1 trigger box lets the avatar pass through and fire OnTriggerEnter instead
        // of colliding.
        prefab.AddComponent<WorldItem>().ItemKind = kind;
        BoxCollider trigger = prefab.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(1, 2, 1);
        return prefab;
    }
}
