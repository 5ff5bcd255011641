using System.Collections;
using System.Collections.Generic;
using Cinemachine.Utility;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

///Photon/PUN integrated version: Connect, Join Random or Create Room
///Version of the game and Client. Two players can not connect to the same room if they have different game versions.

public class GameLauncher : MonoBehaviourPunCallbacks
{
    #region Public Variables
    public CloudRegion cloudRegion;
    public enum CloudRegion
    {
        USEast,
        USWest,
        Europe,
        CanadaEast,
    }

    /// <summary>
    /// Sent as the Photon AppVersion. Only clients with the same string can see each other's rooms,
    /// so Submit and QuickplaySubmit overwrite it to split players into groups.
    /// </summary>
    private string _gameVersion = "1.1";

    public GameObject testPlayer;
    public bool testPlay;

    /// <summary>
    /// Room capacity is racers plus spectators, 8 + 1 = 9, and the byte cast means the sum must
    /// stay at or below 255.
    /// </summary>
    public int maxPlayersPerRoom = 8;
    public int maxSpectatorsPerRoom = 1;
    public bool joinAsSpectator = false;

    public SpectatorController spectatorController;

    public int totalPlayers;
    public int totalSpectators;

    public TMP_InputField classIDField;
    public TMP_InputField spectateIDField;
    public TMP_Text joinErrorMessage;

    public LobbyCanvasHandler handler;
    public TrackManagerScript manager;

    public RacerLobbyUI racerLobbyUI;

    /// <summary>
    /// -1 means no countdown is scheduled; SetMatchStartTime treats that value as a cancel.
    /// </summary>
    public float matchStartTime = -1;

    /// <summary>
    /// Short Photon region codes; Awake uses them to pin the fixed region.
    /// </summary>
    public Dictionary<CloudRegion, string> cloudRegionTokens = new Dictionary<CloudRegion, string>
        {
            { CloudRegion.USEast, "us" },
            { CloudRegion.USWest, "usw" },
            { CloudRegion.Europe, "eu" },
            { CloudRegion.CanadaEast, "cae" },
        };
    #endregion Public Variables

    #region MonoBehaviour Callbacks
    void Awake()
    {
        //Make sure the client and Master Client are loading into the same scene.
        if (!handler)
        {
            handler = FindObjectOfType<LobbyCanvasHandler>();
        }
        // With this set, a scene the master client loads is loaded by everyone else in the room
        // too.
        PhotonNetwork.AutomaticallySyncScene = true;

        string tokenValue;
        if (this.cloudRegionTokens.TryGetValue(this.cloudRegion, out tokenValue))
        {
            // Changes the loaded settings asset itself, so the value holds for every later connect
            // in the session.
            ServerSettings serverSettings = (ServerSettings)Resources.Load("PhotonServerSettings", typeof(ServerSettings));
            serverSettings.AppSettings.FixedRegion = tokenValue;
        }
    }

    private void Start()
    {
        if (!handler)
        {
            handler = FindObjectOfType<LobbyCanvasHandler>();
        }
    }
    #endregion MonoBehaviour CallBack

    #region Public Methods
    /// <summary>
    /// Connect To The masterserver
    /// Connect to the photon masterserver. Once we are connected we check if we are in a room if not Photon auto create one
    /// </summary>
    public void Connect()
    {
        //we check if we are connected or not, we join if we are , else we initiate the connection to the server.
        if (PhotonNetwork.IsConnected)
        {
            // #Critical we need at this point to attempt joining a Random Room.
            // If it fails, we'll get notified in OnJoinRandomFailed() and we'll create one.

            if (joinAsSpectator)
            {
                // DisplayName and IsSpectator are set before joining so that CountPeopleInRoom on
                // other clients can sort this player.
                Hashtable playerProps = new Hashtable
                {
                    { "IsSpectator", true },
                    { "DisplayName", PersistentData.localPlayerData.username },
                };
                PhotonNetwork.LocalPlayer.SetCustomProperties(playerProps);

                Hashtable roomProperties = new Hashtable();
                roomProperties.Add("spectator_slots_availabile", true);

                // Matches only rooms whose lobby property says a spectator seat is free; a miss
                // leads to OnJoinRandomFailed.
                PhotonNetwork.JoinRandomRoom(roomProperties, (byte)(maxPlayersPerRoom + maxSpectatorsPerRoom));
            }
            else
            {
                Hashtable playerProps = new Hashtable
                {
                    { "IsSpectator", false },
                    { "DisplayName", PersistentData.localPlayerData.username },
                };
                PhotonNetwork.LocalPlayer.SetCustomProperties(playerProps);

                Hashtable roomProperties = new Hashtable();
                roomProperties.Add("player_slots_availabile", true);


                // The expected max player count must equal the one used in OnJoinRandomFailed, or
                // no room will match.
                PhotonNetwork.JoinRandomRoom(roomProperties, (byte)(maxPlayersPerRoom + maxSpectatorsPerRoom));
            }
        }
        else
        {
            ServerSettings serverSettings = (ServerSettings)Resources.Load("PhotonServerSettings", typeof(ServerSettings));
            serverSettings.AppSettings.AppVersion = this._gameVersion;

            // This only connects; the join happens later in OnConnectedToMaster with the same role
            // logic.
            PhotonNetwork.ConnectUsingSettings(); //Only logs in to Photon, without joining a room or lobby.
        }
    }
    #endregion Public Methods

    #region Photon Callbacks

    /// <summary>
    /// Called after the connection to the master is established and authenticated
    /// </summary>
    public override void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster() was called by PUN");

        if (joinAsSpectator)
        {
            Hashtable playerProps = new Hashtable
            {
                { "IsSpectator", true },
                { "DisplayName", PersistentData.localPlayerData.username },
            };
            PhotonNetwork.LocalPlayer.SetCustomProperties(playerProps);

            Hashtable roomProperties = new Hashtable();
            roomProperties.Add("spectator_slots_availabile", true);

            PhotonNetwork.JoinRandomRoom(roomProperties, (byte)(maxPlayersPerRoom + maxSpectatorsPerRoom));
        }
        else
        {

            Hashtable playerProps = new Hashtable
            {
                { "IsSpectator", false },
                { "DisplayName", PersistentData.localPlayerData.username },
            };
            PhotonNetwork.LocalPlayer.SetCustomProperties(playerProps);

            Hashtable roomProperties = new Hashtable();
            roomProperties.Add("player_slots_availabile", true);


            PhotonNetwork.JoinRandomRoom(roomProperties, (byte)(maxPlayersPerRoom + maxSpectatorsPerRoom));

        }


    }

    /// <summary>
    /// Called when something causes the connection to fail (after it was established), followed by a call to OnDisconnected(). 
    /// </summary>
    /// <remarks>
    /// If the server could not be reached in the first place, OnConnectFailed is called instead.
    /// The reason for the error is provided as DisconnectCause.
    /// </remarks>
    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.LogWarningFormat("OnDisconnected() was called by PUN with reason {0}", cause);
        GameErrorLogger.WriteToLog("OnDisconnected() was called by PUN with reason " + cause);
    }

    /// <summary>
    /// Called when a JoinRandom() call failed. The parameter provides ErrorCode and message.
    /// </summary>
    /// <remarks>
    /// Most likely all rooms are full or no rooms are available. <br/>
    /// </remarks>
    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        Debug.Log("OnJoinRandomFailed() was called by PUN. No random room available, so we create one.\nCalling: PhotonNetwork.CreateRoom");
        
        // The slot flags must be listed for the lobby, or JoinRandomRoom cannot filter on them.
        RoomOptions roomOptions = new RoomOptions() { CustomRoomPropertiesForLobby = new string[] { "player_slots_availabile", "spectator_slots_availabile" }};
        Hashtable roomProperties = new Hashtable();
        roomProperties.Add("player_slots_availabile", true);
        roomProperties.Add("spectator_slots_availabile", true);
        roomOptions.CustomRoomProperties = roomProperties;
        roomOptions.MaxPlayers = (byte)(maxPlayersPerRoom + maxSpectatorsPerRoom);

        // A null name lets the server name the room, so rooms are reached only by matchmaking.
        PhotonNetwork.CreateRoom(null, roomOptions, null, null);
    }

    /// <summary>
    /// Called when entering a room (by creating or joining it). Called on all clients (including the Master Client).
    /// </summary>
    /// <remarks>
    /// This method is commonly used to instantiate player characters. <br/>
    /// If a match has to be started "actively", you can call an [PunRPC](@ref PhotonView.RPC) triggered by a user's button-press or a timer. <br/>
    ///
    /// When this is called, you can usually already access the existing players in the room via PhotonNetwork.PlayerList. <br/>
    /// Also, all custom properties should be already available as Room.customProperties. Check Room..PlayerCount to find out if
    /// enough players are in the room to start playing.
    ///
    /// </remarks>
    ///
    public override void OnJoinedRoom()
    {
        UnityEngine.Debug.Log("Region: " + PhotonNetwork.CloudRegion);
        UnityEngine.Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room.");

        if (!testPlay || testPlayer == null)
        {
            if (PhotonNetwork.IsMasterClient)
            {
                UnityEngine.Debug.Log("Player is Master Client");
            }
            if (!joinAsSpectator)
            {
                UnityEngine.Debug.Log("Player is Racer");
                // ActorNumber starts at 1, so actor n takes spawn child n-1. Actor numbers above
                // the number of spots, for example after people rejoin, wrap round to the first.
                PhotonNetwork.Instantiate("Base Racer", manager.racerSpots.GetChild((PhotonNetwork.LocalPlayer.ActorNumber - 1) % manager.racerSpots.childCount).position, manager.trackStart.rotation, 0);
            }
            else
            {
                if (spectatorController)
                {
                    spectatorController.enabled = true;
                    if (!spectatorController.VerifyDefaults())
                    {
                        // A spectator with bad defaults leaves early, skipping the count and the
                        // GUI enable.
                        return;
                    }
                    UnityEngine.Debug.Log("Player is Spectator");
                    StartCoroutine("SetSpectatorTarget");
                }
            }

            CountPeopleInRoom();
            UnityEngine.Debug.Log("Player Joined Room");
            manager.guiActive = true;
        }
    }

    public override void OnPlayerEnteredRoom(Player other)
    {
        CountPeopleInRoom();
    }

    public override void OnPlayerLeftRoom(Player other)
    {
        CountPeopleInRoom();
    }

    #endregion

    #region Private Methods
    private void CountPeopleInRoom()
    {
        totalPlayers = 0;
        totalSpectators = 0;
        foreach (KeyValuePair<int, Player> kvp in PhotonNetwork.CurrentRoom.Players)
        {
            // Players who have not set IsSpectator yet are counted in neither total.
            if (kvp.Value.CustomProperties.TryGetValue("IsSpectator", out object isSpectator))
            {
                if ((bool)isSpectator) totalSpectators++;
                else totalPlayers++;
            }
        }

        // Only the master writes the slot flags, so clients do not race to set them.
        if (PhotonNetwork.IsMasterClient)
        {
            UpdateRoomSlotProperties();
        }
    }

    private void UpdateRoomSlotProperties()
    {
        Hashtable roomProperties = new Hashtable();
        // Sets the flag to false once the room is full, which hides the room from JoinRandomRoom
        // for that role.
        roomProperties.Add("player_slots_availabile", totalPlayers < maxPlayersPerRoom);
        roomProperties.Add("spectator_slots_availabile", totalSpectators < maxSpectatorsPerRoom);
        PhotonNetwork.CurrentRoom.SetCustomProperties(roomProperties);
        Debug.LogError("players count: " + totalPlayers);
        Debug.LogError("spectators count: " + totalSpectators);
        Debug.LogError("total in room: " + (totalSpectators + totalPlayers));
    }
    #endregion Private Methods

    public void Submit(bool joinAsSpectator)
    {
        ToggleJoinAsSpectator(joinAsSpectator);
        if (joinAsSpectator)
        {
            // The class code becomes part of the version, so only players who typed the same code
            // meet. Upper-casing makes the code case-insensitive.
            _gameVersion = spectateIDField.text.ToUpper() + "_Esports"; //Version # (Photon) 

            if (!spectatorController)
            {
                spectatorController = FindObjectOfType<SpectatorController>();
            }
            if (spectatorController)
            {
                Debug.Log("Spectating!");
            }
        }
        else
        {
            _gameVersion = classIDField.text.ToUpper() + "_Esports"; //Version # (Photon) 
        }
        print(_gameVersion);
        // A typed code of 6 characters or fewer only shows the error and does not connect.
        if ((joinAsSpectator ? spectateIDField : classIDField).text.Length < 7)
        {
            joinErrorMessage.gameObject.SetActive(true);
        }
        else
        {
            joinErrorMessage.gameObject.SetActive(false);
            ServerSettings serverSettings = (ServerSettings)Resources.Load("PhotonServerSettings", typeof(ServerSettings));
            serverSettings.AppSettings.AppVersion = this._gameVersion;
            Connect();
            if (joinAsSpectator)
            {
                handler.SetInLobbyCanvasActive(true);
            }
            else
            {
                handler.SetInLobbyCanvasActive(false);
            }
        }
    }

    public void QuickplaySubmit()
    {
        // A fixed version groups every quick play user into one shared matchmaking pool.
        _gameVersion = "RKR Random Match"; //Version # (Photon) 
        joinErrorMessage.gameObject.SetActive(false);
        ServerSettings serverSettings = (ServerSettings)Resources.Load("PhotonServerSettings", typeof(ServerSettings));
        serverSettings.AppSettings.AppVersion = this._gameVersion;
        Connect();
        handler.SetInLobbyCanvasActive(false);
    }

    public float GetMatchStartTime()
    {
        return matchStartTime;
    }

    public void StartMatch()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            // Needs AutomaticallySyncScene, set in Awake, to carry the other clients into the same
            // scene.
            SceneManager.LoadScene(manager.selectedLevel);
        }
    }

    public void ResetMatchStartTime()
    {
        matchStartTime = -1;
        PhotonDebugger.IncrementNumberOfMessages("match start time");
        // AllBuffered replays the cancel to players who join later. PhotonNetwork.Time is a
        // double, cast to float here.
        base.photonView.RPC("SetMatchStartTime", RpcTarget.AllBuffered, (float)PhotonNetwork.Time, -1f, false);
        Debug.LogError("hit reset");
    }

    [PunRPC]
    public void SetMatchStartTime(float sendTime, float startTime, bool addTime)
    {
        Debug.LogError("Photon Time: " + PhotonNetwork.Time + ", Start Time: " + startTime);
        matchStartTime = startTime;
        // The -1 sentinel cancels the countdown whatever sendTime is.
        if (startTime == -1)
        {
            racerLobbyUI.cancelCountdown = true;
            Debug.LogError("Canceled 01");
            return;
        }

        // When addTime is set, the new start time is stored without starting another countdown
        // coroutine.
        if (addTime)
        {
            Debug.LogError("Adding time");
            return;
        }

        // A countdown starts only if the start time is still ahead of the sender's clock.
        if (sendTime < startTime)
        {
            Debug.LogError("Run Countdown 01");
            StartCoroutine(racerLobbyUI.CountdownToStart());
        }
        else if (sendTime >= startTime)
        {
            Debug.LogError("Failed");
        }
    }

    [PunRPC]
    public void BeginMatch(float beginTime)
    {
        matchStartTime = beginTime;
        // Clients whose network time is already past beginTime skip the countdown.
        if (PhotonNetwork.Time < beginTime)
        {
            Debug.LogError("Run Countdown 02");
            StartCoroutine(racerLobbyUI.BeginMatchCountdown());
        }
    }

    public void ToggleJoinAsSpectator(bool _joinAsSpectator)
    {
        joinAsSpectator = _joinAsSpectator;
    }

    IEnumerator SetSpectatorTarget()
    {
        KartController[] karts = FindObjectsOfType<KartController>();
        // Polls once per frame until a kart exists, because racers spawn over the network after
        // the spectator joins.
        while (karts.Length == 0)
        {
            yield return null;
            karts = FindObjectsOfType<KartController>();
        }
        if (spectatorController)
        {
            spectatorController.SpectateAnyPlayer();
        }
    }
}
