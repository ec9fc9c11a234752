using System;
using System.Collections;
using System.IO;
using gameProtobuf;
using ProtoBuf;
using UnityEngine;
using UnityEngine.Networking;

namespace CommonUtils
{
    public class Utils
    {
        public static string GameLogicServer;

        public static string GetArg(string name)
        {
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "-" + name)
                {
                    return args[i + 1];
                }
            }
            return null;
        }

        public static byte[] ProtoSerialize<T>(T obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                Serializer.Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public static T ProtoDeserialize<T>(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                return Serializer.Deserialize<T>(stream);
            }
        }

        public void CheckPlayer(Player player, PlayerData data)
        {
            player.StartCoroutine(Post("/player/check", ProtoSerialize(data), request =>
            {
                player.playerExists = request.result == UnityWebRequest.Result.Success;
                player.CheckReceive(player.playerExists);
            }));
        }

        public void NewGame(Player player, PlayerData data)
        {
            player.StartCoroutine(Post("/game/new", ProtoSerialize(data), request =>
            {
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log("NewGame: " + request.error);
                    return;
                }
                player.playerPkg = ProtoDeserialize<PlayerPackage>(request.downloadHandler.data);
                player.InitNewGame();
                player.CreateNewGameReceive();
            }));
        }

        public void LoadGame(Player player, PlayerData data)
        {
            player.StartCoroutine(Post("/game/load", ProtoSerialize(data), request =>
            {
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log("LoadGame: " + request.error);
                    return;
                }
                player.playerPkg = ProtoDeserialize<PlayerPackage>(request.downloadHandler.data);
                player.InitLoadGame();
                player.LoadGameReceive(ProtoSerialize(player.playerPkg.PlayerData));
            }));
        }

        public void SaveGame(Player player)
        {
            if (player.playerPkg == null)
            {
                player.SaveGameReceive(false);
                return;
            }
            player.StartCoroutine(Post("/game/save", ProtoSerialize(player.playerPkg), request =>
            {
                player.SaveGameReceive(request.result == UnityWebRequest.Result.Success);
            }));
        }

        public void CheckCollections(Player player)
        {
            player.StartCoroutine(Post("/collections", ProtoSerialize(player.playerPkg), request =>
            {
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log("CheckCollections: " + request.error);
                    return;
                }
                player.CheckCollectionsReceive(request.downloadHandler.data);
            }));
        }

        private IEnumerator Post(string path, byte[] body, Action<UnityWebRequest> onDone)
        {
            UnityWebRequest request = new UnityWebRequest(GameLogicServer + path, "POST");
            request.uploadHandler = new UploadHandlerRaw(body);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.certificateHandler = new AcceptAllCertificatesSignedWithASpecificPublicKey();
            yield return request.SendWebRequest();
            onDone(request);
        }
    }
}
