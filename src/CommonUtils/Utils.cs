/*
 * Wraps the logic server's routes for Player. A request serializes its argument with protobuf, is
 * POSTed by a coroutine started on that Player, and calls back into the Player when the reply
 * arrives, so results appear only after later frames step the coroutine. The other helpers read
 * command-line flags and convert between objects and protobuf bytes.
 */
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
            // A flag needs a following value, so the last argument is never matched. For "-ID 42",
            // GetArg("ID") gives "42", while a trailing "-ID" gives null. The first match wins.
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
            // A successful reply means the player exists, whatever its body holds. A 404 and a
            // network error both mean it does not.
            player.StartCoroutine(Post("/player/check", ProtoSerialize(data), reply =>
            {
                player.playerExists = true;
                player.CheckReceive(true);
            }, () =>
            {
                player.playerExists = false;
                player.CheckReceive(false);
            }));
        }

        public void NewGame(Player player, PlayerData data)
        {
            // With no failure action, a failed new game only logs, and the Player gets no
            // callback.
            player.StartCoroutine(Post("/game/new", ProtoSerialize(data), reply =>
            {
                // playerPkg is replaced before InitNewGame and the receive call run.
                player.playerPkg = ProtoDeserialize<PlayerPackage>(reply);
                player.InitNewGame();
                player.CreateNewGameReceive();
            }));
        }

        public void LoadGame(Player player, PlayerData data)
        {
            player.StartCoroutine(Post("/game/load", ProtoSerialize(data), reply =>
            {
                player.playerPkg = ProtoDeserialize<PlayerPackage>(reply);
                player.InitLoadGame();
                // Only the PlayerData part of the package is serialized for LoadGameReceive.
                player.LoadGameReceive(ProtoSerialize(player.playerPkg.PlayerData));
            }));
        }

        public void SaveGame(Player player)
        {
            // A null package reports false at once, with no request.
            if (player.playerPkg == null)
            {
                player.SaveGameReceive(false);
                return;
            }
            player.StartCoroutine(Post("/game/save", ProtoSerialize(player.playerPkg), reply => player.SaveGameReceive(true), () => player.SaveGameReceive(false)));
        }

        public void CheckCollections(Player player)
        {
            // The reply bytes go on undecoded, and a failure only logs.
            player.StartCoroutine(Post("/collections", ProtoSerialize(player.playerPkg), reply => player.CheckCollectionsReceive(reply)));
        }

        // POSTs a protobuf body to the logic server; a failed request (an error or a status other than 2xx) is logged.
        private IEnumerator Post(string path, byte[] body, Action<byte[]> onSuccess, Action onFailure = null)
        {
            UnityWebRequest request = new UnityWebRequest(GameLogicServer + path, "POST");
            request.uploadHandler = new UploadHandlerRaw(body);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.certificateHandler = new AcceptAllCertificatesSignedWithASpecificPublicKey();
            // The coroutine waits here until the request finishes, and the callbacks run in a
            // later frame.
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                onSuccess(request.downloadHandler.data);
            }
            else
            {
                Debug.Log(path + ": " + request.error);
                onFailure?.Invoke();
            }
        }
    }
}
