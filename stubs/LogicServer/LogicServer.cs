// Stand-in for the game logic server: the routes CommonUtils.Utils calls, protobuf bodies,
// packages kept in memory by PlayerData.Id. Usage: LogicServer [prefix], default http://localhost:8123/
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using gameProtobuf;
using ProtoBuf;

public class LogicServer
{
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, PlayerPackage> packages = new Dictionary<string, PlayerPackage>();

    public static void Main(string[] args)
    {
        string prefix = args.Length > 0 ? args[0] : "http://localhost:8123/";
        new LogicServer().Start(prefix);
        Console.WriteLine("Logic server listening on " + prefix);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start(string prefix)
    {
        listener.Prefixes.Add(prefix);
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop() { listener.Close(); }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            try { Handle(context.Request.Url.AbsolutePath, context); }
            catch (Exception e) { Console.WriteLine(e.Message); context.Response.StatusCode = 400; }
            context.Response.Close();
        }
    }

    void Handle(string path, HttpListenerContext context)
    {
        object reply = null;
        switch (path)
        {
            case "/player/check":
                context.Response.StatusCode = packages.ContainsKey(Serializer.Deserialize<PlayerData>(context.Request.InputStream).Id) ? 200 : 404;
                break;
            case "/game/new":
                PlayerData player = Serializer.Deserialize<PlayerData>(context.Request.InputStream);
                reply = packages[player.Id] = NewGame(player);
                break;
            case "/game/load":
                reply = packages.GetValueOrDefault(Serializer.Deserialize<PlayerData>(context.Request.InputStream).Id);
                if (reply == null) context.Response.StatusCode = 404;
                break;
            case "/game/save":
            case "/collections":
                PlayerPackage package = Serializer.Deserialize<PlayerPackage>(context.Request.InputStream);
                packages[package.PlayerData.Id] = package;
                if (path == "/collections") reply = package.Collections;
                break;
            default:
                context.Response.StatusCode = 404;
                break;
        }
        if (reply != null) Serializer.NonGeneric.Serialize(context.Response.OutputStream, reply);
    }

    // The new game's content: placed items for the Office floor, desk items, one collection per item type.
    static PlayerPackage NewGame(PlayerData player)
    {
        List<WorldItem> items = new List<WorldItem>
        {
            Item(1, "USB stick", "InternalZones_Floor"),
            Item(7, "Password note", "InternalZones_Floor", "password", "letmein"),
            Item(10, "Question", "InternalZones_Floor", "answer", "phishing"),
            Item(12, "Phone call", "InternalZones_Floor", "message", "Never tell your password on the phone."),
            Item(6, "Desk login", null, "password", "letmein"),
            Item(8, "Encrypted file", null, "cipher", "uryyb jbeyq", "plaintext", "hello world"),
            Item(11, "Suspicious email", null, "body", "Your account is locked: reply with your password.")
        };
        items[2].Question = "What is a fake email asking for your password called?";
        PlayerPackage package = new PlayerPackage
        {
            PlayerData = new PlayerData { Id = player.Id, Name = player.Name, Transform = new TransformData { CurrentScene = "Office", Position = { 0, 0, 0 } } },
            WorldItems = new WorldItems { List = items },
            Collections = new Collections()
        };
        foreach (IGrouping<ulong, WorldItem> kind in items.GroupBy(item => item.Type))
        {
            package.Collections.List.Add(new Collection { Type = kind.Key, Total = (ulong)kind.Count(), Enabled = true });
        }
        return package;
    }

    static WorldItem Item(ulong type, string name, string targetName, params string[] dialog)
    {
        WorldItem item = new WorldItem { Type = type, Name = name, TargetName = targetName, Enabled = true, Transform = new TransformData { CurrentScene = "Office" } };
        for (int i = 0; i < dialog.Length; i += 2) item.Dialog[dialog[i]] = dialog[i + 1];
        return item;
    }
}
