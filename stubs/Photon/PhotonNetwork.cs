// Stand-in for Photon PUN and the Photon Cloud (Photon.Pun): an in-process cloud with one local client. Rooms are
// kept per AppVersion and region; answers come on the next frame, to every active MonoBehaviourPunCallbacks.
// PhotonCloud is not part of PUN: the tests call it for the room's other clients.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public class ServerSettings : ScriptableObject
    {
        public AppSettings AppSettings = new AppSettings();
    }

    public static class PhotonNetwork
    {
        internal static readonly List<Room> rooms = new List<Room>();
        static string appVersion, region;

        public static Player LocalPlayer { get; private set; } = new Player();
        public static bool IsConnected { get; private set; }
        public static Room CurrentRoom { get; private set; }
        public static bool InRoom => CurrentRoom != null;
        public static bool IsMasterClient => InRoom && CurrentRoom.masterClientId == LocalPlayer.ActorNumber;
        public static string CloudRegion => IsConnected ? region : null;
        public static double Time => Host.time;
        public static int SendRate { get; set; } = 30;
        public static bool AutomaticallySyncScene { get; set; }

        /// <summary>
        /// Any scene that the master client loads while AutomaticallySyncScene is on is written to the room, for the
        /// room's other clients to follow.
        /// </summary>
        static PhotonNetwork()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (AutomaticallySyncScene && IsMasterClient) CurrentRoom.SetCustomProperties(new Hashtable { { "curScn", scene.name } });
            };
        }

        internal static void Reset()
        {
            rooms.Clear();
            LocalPlayer = new Player();
            IsConnected = false;
            CurrentRoom = null;
            SendRate = 30;
            AutomaticallySyncScene = false;
            Host.AddResource("PhotonServerSettings", new ServerSettings { name = "PhotonServerSettings" });
        }

        internal static void Callbacks(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (MonoBehaviourPunCallbacks target in Object.FindObjectsOfType<MonoBehaviourPunCallbacks>().Where(t => t.isActiveAndEnabled))
            {
                try { callback(target); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>
        /// Connects with the AppVersion and FixedRegion of the PhotonServerSettings resource.
        /// </summary>
        public static bool ConnectUsingSettings()
        {
            var settings = (ServerSettings)Resources.Load("PhotonServerSettings");
            appVersion = settings.AppSettings.AppVersion;
            region = settings.AppSettings.FixedRegion;
            Host.Later(() =>
            {
                IsConnected = true;
                Callbacks(c => c.OnConnectedToMaster());
            });
            return true;
        }

        public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
        {
            Host.Later(() =>
            {
                Room room = rooms.FirstOrDefault(r => r.appVersion == appVersion && r.region == region && r.Matches(expectedCustomRoomProperties, expectedMaxPlayers));
                if (room == null)
                {
                    Callbacks(c => c.OnJoinRandomFailed(32760, "No match found"));
                    return;
                }
                Join(room);
            });
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null)
        {
            Host.Later(() =>
            {
                var room = new Room(roomName ?? Guid.NewGuid().ToString(), appVersion, region, roomOptions ?? new RoomOptions());
                rooms.Add(room);
                Join(room);
            });
            return true;
        }

        static void Join(Room room)
        {
            room.Add(LocalPlayer);
            CurrentRoom = room;
            Callbacks(c => c.OnJoinedRoom());
        }

        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom) return false;
            CurrentRoom.Remove(LocalPlayer);
            if (CurrentRoom.PlayerCount == 0) rooms.Remove(CurrentRoom);
            CurrentRoom = null;
            LocalPlayer.ActorNumber = -1;
            return true;
        }

        public static void Disconnect()
        {
            Host.Later(() =>
            {
                LeaveRoom();
                IsConnected = false;
                Callbacks(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            });
        }

        /// <summary>
        /// Loads the scene; the room hears of it through SceneManager.sceneLoaded.
        /// </summary>
        public static void LoadLevel(string levelName)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
        }

        /// <summary>
        /// Copies the prefab added under that resource name; the local player owns its views.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            var prefab = Resources.Load(prefabName) as GameObject;
            if (!InRoom || !prefab)
            {
                Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room and the prefab in a Resources folder.");
                return null;
            }
            GameObject copy = Object.Instantiate(prefab, position, rotation);
            foreach (PhotonView view in Host.Hierarchy(copy).SelectMany(g => g.GetComponents<PhotonView>()))
            {
                view.owner = LocalPlayer;
            }
            return copy;
        }
    }

    /// <summary>
    /// Not part of PUN: the room's other clients, for the tests.
    /// </summary>
    public static class PhotonCloud
    {
        /// <summary>
        /// A room that another client made.
        /// </summary>
        public static Room AddRoom(string appVersion, string region, RoomOptions options)
        {
            var room = new Room(Guid.NewGuid().ToString(), appVersion, region, options);
            PhotonNetwork.rooms.Add(room);
            return room;
        }

        /// <summary>
        /// Another client joins the room with these player properties.
        /// </summary>
        public static Player AddPlayer(Room room, Hashtable properties)
        {
            var player = new Player();
            player.SetCustomProperties(properties ?? new Hashtable());
            room.Add(player);
            if (room == PhotonNetwork.CurrentRoom) PhotonNetwork.Callbacks(c => c.OnPlayerEnteredRoom(player));
            return player;
        }

        /// <summary>
        /// Another client leaves the room.
        /// </summary>
        public static void RemovePlayer(Room room, Player player)
        {
            room.Remove(player);
            if (room == PhotonNetwork.CurrentRoom) PhotonNetwork.Callbacks(c => c.OnPlayerLeftRoom(player));
        }
    }

    public class PhotonView : MonoBehaviour
    {
        internal Player owner;

        /// <summary>
        /// A view nobody instantiated belongs to the room's master client, or to the local player outside a room.
        /// </summary>
        public Player Owner => owner ?? (PhotonNetwork.InRoom ? PhotonNetwork.CurrentRoom.Players[PhotonNetwork.CurrentRoom.masterClientId] : PhotonNetwork.LocalPlayer);
        public bool IsMine => Owner == PhotonNetwork.LocalPlayer;

        /// <summary>
        /// Calls the [PunRPC] method of that name on this view's components when the target includes this client.
        /// </summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!PhotonNetwork.InRoom)
            {
                Debug.LogWarning("RPCs can only be sent and received by clients in a room!");
                return;
            }
            if (target == RpcTarget.Others || target == RpcTarget.OthersBuffered || target == RpcTarget.MasterClient && !PhotonNetwork.IsMasterClient)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                var method = Host.FindMethod(behaviour.GetType(), methodName, parameters.Length);
                if (method != null && method.IsDefined(typeof(PunRPC), false)) method.Invoke(behaviour, parameters);
            }
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null) pvCache = GetComponentInParent<PhotonView>();
                return pvCache;
            }
        }
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
    }
}
