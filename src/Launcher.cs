/*
 * Gets the local client into a Photon room as either a racer or a spectator, counts each kind in
 * the room, and moves the whole room into the race scene. Submit or QuickplaySubmit set the app
 * version string, and Photon only matches clients with the same version. Connect then joins a
 * random room at once, or connects first and lets OnConnectedToMaster run the same join. The join
 * asks for a room whose racer or spectator slot flag is true, and OnJoinRandomFailed creates such
 * a room when none matches. Each time someone enters or leaves, the counts are rebuilt from each
 * player's IsSpectator property, and the master client rewrites the slot flags from them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon.StructWrapping;
using UnityEngine.SceneManagement;
using TMPro;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Launcher : MonoBehaviourPunCallbacks
{

	/// <summary>
	/// Chosen in the Inspector; Awake looks it up in cloudRegionTokens to pin the Photon region.
	/// </summary>
	public CloudRegion cloudRegion;

	/// <summary>
	/// Optional object with a Rotate component; its spin stops once the local racer spawns.
	/// </summary>
	public GameObject rotCamera;
	
	/// <summary>
	/// Sent as the Photon AppVersion; Submit and QuickplaySubmit overwrite it before connecting.
	/// </summary>
	string _gameVersion = "1.0";

	public GameObject testPlayer;
	/// <summary>
	/// With testPlayer also set, OnJoinedRoom spawns that prefab locally instead of a networked
	/// player, and skips counting.
	/// </summary>
	public bool testPlay;
	/// <summary>
	/// Room capacity is this plus maxSpectatorsPerRoom, cast to byte, so the defaults give 8 + 1 =
	/// 9; the two separate limits act only through the slot flags in UpdateRoomSlotProperties.
	/// </summary>
	public int maxPlayersPerRoom = 8;
	public int maxSpectatorsPerRoom = 1;
	public bool joinAsSpectator;
	/// <summary>
	/// Rebuilt from zero in CountPeopleInRoom; anyone without an IsSpectator property is in neither
	/// count.
	/// </summary>
	private int totalPlayers = 0;
	private int totalSpectators = 0;
	
	public enum CloudRegion
	{
		USEast,
		USWest,
		Europe,
		CanadaEast
	}

	public TMP_InputField classIDField;
	public TMP_Text joinErrorMessage;
	public LobbyPanelHandler handler;

	/// <summary>
	/// Codes written to FixedRegion; a region missing from this map leaves the settings asset
	/// unchanged.
	/// </summary>
	public Dictionary<CloudRegion, string> cloudRegionTokens = new Dictionary<CloudRegion, string>
	{
		{CloudRegion.USEast, "us"},
		{CloudRegion.USWest, "usw"},
		{CloudRegion.Europe, "eu"},
		{CloudRegion.CanadaEast, "cae"}
	};
	
	void Awake()
	{
		totalPlayers = 0;
		totalSpectators = 0;
		joinAsSpectator = false;
		// Lets PhotonNetwork.LoadLevel on the master client in StartMatch move every client in the
		// room to the same scene.
		PhotonNetwork.AutomaticallySyncScene = true;
		string regionToken = "us";
		// Only a region found in the map is written; on a miss the asset keeps the FixedRegion it
		// already had.
		if (cloudRegionTokens.TryGetValue(cloudRegion, out regionToken))
		{
			// Edits the loaded PhotonServerSettings asset, which ConnectUsingSettings later
			// connects with.
			ServerSettings serverSettings = (ServerSettings) Resources.Load("PhotonServerSettings", typeof(ServerSettings));
			serverSettings.AppSettings.FixedRegion = regionToken;
		}
	}
	
	public void Connect()
	{
		
		// When already connected, the join happens here; otherwise the client connects first and
		// OnConnectedToMaster makes the join.
		if(PhotonNetwork.IsConnected)
		{
			if(joinAsSpectator)
			{
			
				var customHashtable = new Hashtable() {
					{"IsSpectator", true},
					{"DisplayName", PersistentData.localPlayerData.username}
				};
				// Set before the join so the properties travel with this player into the room,
				// where CountPeopleInRoom reads IsSpectator.
				PhotonNetwork.LocalPlayer.SetCustomProperties(customHashtable);

				// Matches only rooms whose lobby-visible spectator flag is true and whose
				// MaxPlayers equals the capacity passed below, as rooms from OnJoinRandomFailed
				// have.
				var expectedCustomHashtable = new Hashtable() {
					{"spectator_slots_availabile", true}
				};

				PhotonNetwork.JoinRandomRoom(expectedCustomHashtable, (byte) (maxPlayersPerRoom + maxSpectatorsPerRoom));
			}
			else
			{
				var customHashtable = new Hashtable() {
					{"IsSpectator", false},
					{"DisplayName", PersistentData.localPlayerData.username}
				};
				PhotonNetwork.LocalPlayer.SetCustomProperties(customHashtable);

				// Same join as the spectator branch, but filtered on the racer slot flag.
				var expectedCustomHashtable = new Hashtable() {
					{"player_slots_availabile", true}
				};

				PhotonNetwork.JoinRandomRoom(expectedCustomHashtable, (byte) (maxPlayersPerRoom + maxSpectatorsPerRoom));
			}
		}
		else
		{
			// First connection: the current version string is written before connecting.
			ServerSettings serverSettings = (ServerSettings) Resources.Load("PhotonServerSettings", typeof(ServerSettings));
			serverSettings.AppSettings.AppVersion = _gameVersion;
			PhotonNetwork.ConnectUsingSettings();
		}
	}

	
	
	/// <summary>
	/// MonoBehaviourPunCallbacks Callback
	/// </summary>
	public override void OnConnectedToMaster()
	{
		Debug.Log("OnConnectedToMaster() was called by PUN");
		// Repeats the join from Connect, so a Connect made while offline ends in the same join
		// once the master server is reached.
		if(joinAsSpectator)
		{
			
			var customHashtable = new Hashtable() {
				{"IsSpectator", true},
				{"DisplayName", PersistentData.localPlayerData.username}
			};
			PhotonNetwork.LocalPlayer.SetCustomProperties(customHashtable);

			var expectedCustomHashtable = new Hashtable() {
				{"spectator_slots_availabile", true}
			};

			PhotonNetwork.JoinRandomRoom(expectedCustomHashtable, (byte) (maxPlayersPerRoom + maxSpectatorsPerRoom));
		}
		else
		{
			var customHashtable = new Hashtable() {
				{"IsSpectator", false},
				{"DisplayName", PersistentData.localPlayerData.username}
			};
			PhotonNetwork.LocalPlayer.SetCustomProperties(customHashtable);

			var expectedCustomHashtable = new Hashtable() {
				{"player_slots_availabile", true}
			};

			PhotonNetwork.JoinRandomRoom(expectedCustomHashtable, (byte) (maxPlayersPerRoom + maxSpectatorsPerRoom));
		}
	}


	/// <summary>
	/// MonoBehaviourPunCallbacks Callback
	/// </summary>
	public override void OnDisconnected(DisconnectCause cause)
	{
		Debug.LogWarningFormat("OnDisconnected() was called by PUN with reason {0}", cause);
	}

	/// <summary>
	/// MonoBehaviourPunCallbacks Callback
	/// </summary>
	public override void OnJoinRandomFailed(short returnCode, string message)
	{
		Debug.Log("OnJoinRandomFailed() was called by PUN. No random room available, so we create one.\nCalling: PhotonNetwork.CreateRoom");
		
		
		// No room matched, so one is created with a server-chosen name (null below), both slot
		// flags true and both listed for the lobby so random joins can filter on them.
		RoomOptions roomOptions = new RoomOptions
		{
			CustomRoomPropertiesForLobby = new[] { "player_slots_availabile", "spectator_slots_availabile"},
			CustomRoomProperties = new Hashtable{{ "player_slots_availabile", true }, { "spectator_slots_availabile", true }},
			MaxPlayers = (byte) (maxPlayersPerRoom + maxSpectatorsPerRoom)
		};
		PhotonNetwork.CreateRoom(null, roomOptions);
	}

	public override void OnJoinedRoom()
	{
		
		Debug.Log("Region: " + PhotonNetwork.CloudRegion);
		Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room.");
        // Test mode spawns a plain local prefab at height 200 with no network object, and leaves
        // the counts and slot flags alone.
        if(testPlay && testPlayer != null)
        {
			GameObject localPlayer = Instantiate(testPlayer, new Vector3(0f, 200, 0f), Quaternion.identity);
			if(rotCamera)
				rotCamera.GetComponent<Rotate>().canRot = false;
		} else
        {
			if (PhotonNetwork.IsMasterClient)
			{
				Debug.Log("isMaster");
			}
			
			if (!joinAsSpectator)
			{
				// Networked spawn from the Resources prefab named "player" at the same height;
				// racers send at 7 per second, spectators at 10.
				GameObject player = PhotonNetwork.Instantiate("player", new Vector3(0f, 200, 0f), Quaternion.identity, 0);
				PhotonNetwork.SendRate = 7;
				
				if(rotCamera)
					rotCamera.GetComponent<Rotate>().canRot = false;
			}
			else
			{
				// Spectators spawn nothing; the coroutine checks each frame until at least one
				// object tagged Player exists.
				StartCoroutine(SpectatePlayersAfterTheyLoad());
				PhotonNetwork.SendRate = 10;
			}

			// The joining client counts itself too; if it is the master, as a room's creator is,
			// it publishes the slot flags.
			CountPeopleInRoom();
		}
	}

	/// <summary>
	/// Counts are rebuilt on every enter and leave rather than changed by one.
	/// </summary>
	public override void OnPlayerEnteredRoom(Player other)
	{
		CountPeopleInRoom();
	}
	
	public override void OnPlayerLeftRoom(Player other)
	{
		CountPeopleInRoom();
	}
	
	/// <summary>
	/// Only the master client writes the room flags, so its counts decide what matchmaking sees.
	/// </summary>
	private void CountPeopleInRoom()
	{
		totalPlayers = 0;
		totalSpectators = 0;
		foreach (var player in PhotonNetwork.CurrentRoom.Players)
		{
			if (player.Value.CustomProperties.TryGetValue("IsSpectator", out var result))
			{
				if ((bool) result)
				{
					totalSpectators++;
				}
				else
				{
					totalPlayers++;
				}
			}
		}

		if (PhotonNetwork.IsMasterClient)
		{
			UpdateRoomSlotProperties();
		}
	}

	private void UpdateRoomSlotProperties()
	{
		// Example: with maxPlayersPerRoom 8, the eighth racer makes the racer flag false, and the
		// spectator flag stays true until one spectator is present.
		var setValues = new Hashtable() {
			{"player_slots_availabile", totalPlayers < maxPlayersPerRoom},
			{"spectator_slots_availabile", totalSpectators < maxSpectatorsPerRoom},
		};
		
		PhotonNetwork.CurrentRoom.SetCustomProperties(setValues);
	}

	/// <summary>
	/// The class ID becomes part of the version string in upper case, so "ab12cd3" gives "ESPORTS
	/// AB12CD3" and only clients entering the same ID, in any letter case, share rooms. An ID
	/// shorter than 7 characters shows joinErrorMessage and stops before connecting.
	/// </summary>
	public void Submit(bool joinAsSpectator)
	{
		// Set before Connect, since both Connect and OnConnectedToMaster read it.
		ToggleJoinAsSpectator(joinAsSpectator);
		_gameVersion = "ESPORTS " + classIDField.text.ToUpper();
		if (classIDField.text.Length < 7)
		{
			joinErrorMessage.gameObject.SetActive(true);
			return;
		}
		joinErrorMessage.gameObject.SetActive(false);
		ServerSettings serverSettings = (ServerSettings) Resources.Load("PhotonServerSettings", typeof(ServerSettings));
		serverSettings.AppSettings.AppVersion = _gameVersion;
		Connect();
		// The panel switches as soon as Connect returns, before any join result.
		if (joinAsSpectator)
		{
			handler.SetSpectatorPanelActive();
		}
		else
		{
			handler.SetInLobbyPanelActive();
		}
	}

	public void QuickplaySubmit()
	{
		// One fixed version string puts every quickplay client in a pool apart from class-ID
		// games.
		_gameVersion = "ESPORTS Random Match";
		joinErrorMessage.gameObject.SetActive(false);
		ServerSettings serverSettings = (ServerSettings) Resources.Load("PhotonServerSettings", typeof(ServerSettings));
		serverSettings.AppSettings.AppVersion = _gameVersion;
		Connect();
		handler.SetInLobbyPanelActive();
	}

	/// <summary>
	/// -1 means no start time is set; ResetMatchStartTime returns to it.
	/// </summary>
	public float matchStartTime = -1f;

	public float GetMatchStartTime()
	{
		return matchStartTime;
	}

	public void StartMatch()
	{
		if (PhotonNetwork.IsMasterClient)
		{
			// Only the master loads; AutomaticallySyncScene, set in Awake, carries the other
			// clients along.
			PhotonNetwork.LoadLevel("GameIsland");
		}
	}

	/// <summary>
	/// Called over the network through photonView, so this object needs a PhotonView.
	/// </summary>
	[PunRPC]
	public void SetMatchStartTime(float startTime)
	{
		matchStartTime = startTime;
	}

	public void ResetMatchStartTime()
	{
		matchStartTime = -1f;
		PhotonDebugger.IncrementNumberOfMessages("match start time");
		// OthersBuffered stores the call so clients who join later also get -1; the local value is
		// set directly above, and the count feeds PhotonDebugger's per-second log.
		photonView.RPC("SetMatchStartTime", RpcTarget.OthersBuffered, -1f);
	}

	public void ToggleJoinAsSpectator(bool _joinAsSpectator)
	{
		joinAsSpectator = _joinAsSpectator;
	}

	public int GetTotalPlayers()
	{
		return totalPlayers;
	}
	
	public int GetTotalSpectators()
	{
		return totalSpectators;
	}

	IEnumerator SpectatePlayersAfterTheyLoad()
	{
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		while(players.Length == 0)
		{
			players = GameObject.FindGameObjectsWithTag("Player");
			yield return null;
		}
	}

	public void ReturnToLobby()
    {
        StartCoroutine(TotalDisconnect());
    }

	IEnumerator TotalDisconnect()
    {
        if(PhotonNetwork.InRoom)
            PhotonNetwork.LeaveRoom(true);
		PhotonNetwork.Disconnect();
		while(PhotonNetwork.IsConnected)
        {
			Debug.Log("waiting");
			yield return null;
		}
        // The scene loads only once the disconnect has finished, so the first scene starts with no
        // live connection.
        SceneManager.LoadScene(0);
    }


}
