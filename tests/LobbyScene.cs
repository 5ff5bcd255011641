/*
 * Builds the lobby objects and wires them together: a GameLauncher with a PhotonView, three
 * canvases with only the join canvas shown, a track of eight spaced racer spots, the racer lobby
 * UI, a disabled spectator with its camera, and the Base Racer prefab registered as a resource.
 * The parts are switched on together at the end. The static helpers build an island initializer
 * and room options with slot flags, find the spawned racer, and read the Photon app version.
 */
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The lobby scene as it holds the launcher, its canvases, the track's spots and the spectator.
/// </summary>
public class LobbyScene
{
    public GameLauncher launcher;
    public LobbyCanvasHandler canvases;
    public TrackManagerScript track;
    public RacerLobbyUI lobbyUI;
    public SpectatorController spectator;
    public GameObject basePrefab;

    public LobbyScene()
    {
        launcher = HostTest.Make<GameLauncher>("Launcher");
        launcher.gameObject.AddComponent<PhotonView>();
        canvases = HostTest.Make<LobbyCanvasHandler>("Canvases");
        canvases.joinCanvas = new GameObject("Join Canvas");
        canvases.racerCanvas = new GameObject("Racer Canvas");
        canvases.racerCanvas.SetActive(false);
        canvases.lobbyCanvas = new GameObject("Lobby Canvas");
        canvases.lobbyCanvas.SetActive(false);
        track = HostTest.Make<TrackManagerScript>("Track");
        track.racerSpots = new GameObject("Racer Spots").transform;
        // Spot i is placed at (4i, 0, 0), from the origin for spot 0 to (28, 0, 0) for spot 7, so
        // a test can tell from a position which spot a racer took.
        for (int i = 0; i < 8; i++)
        {
            new GameObject("Spot " + i).transform.SetParent(track.racerSpots);
            track.racerSpots.GetChild(i).position = new Vector3(4 * i, 0, 0);
        }
        track.trackStart = new GameObject("Track Start").transform;
        // Turned 90 degrees about y, its forward is +x rather than the default +z, so a spawn that
        // copies its rotation can be seen.
        track.trackStart.rotation = Quaternion.Euler(0, 90, 0);
        track.selectedLevel = "Island";
        lobbyUI = HostTest.Make<RacerLobbyUI>("Racer Lobby UI");
        lobbyUI.launcher = launcher;
        lobbyUI.countdownText = HostTest.Make<TextMeshProUGUI>("Countdown");
        spectator = HostTest.Make<SpectatorController>("Spectator");
        spectator.spectatorCamera = new GameObject("Spectator Camera").AddComponent<Camera>();
        spectator.enabled = false;
        launcher.classIDField = HostTest.Make<TMP_InputField>("Class ID");
        launcher.spectateIDField = HostTest.Make<TMP_InputField>("Spectate ID");
        launcher.joinErrorMessage = HostTest.Make<TextMeshProUGUI>("Join Error");
        launcher.manager = track;
        launcher.racerLobbyUI = lobbyUI;
        basePrefab = Host.CreatePrefab("Base Racer");
        // Registered as a resource so it can be spawned by name; Racer finds the spawned copy by
        // the (Clone) suffix Unity adds to instantiated objects.
        Host.AddResource("Base Racer", basePrefab);
        // The launcher comes last so the other parts are active before it. The join error text is
        // left out of this list, so it stays hidden until a failed submit shows it.
        foreach (Component part in new Component[] { canvases, track, lobbyUI, spectator, launcher.classIDField, launcher.spectateIDField, launcher })
        {
            part.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Types a class code and presses the racer's join button, then waits for the join.
    /// </summary>
    public void JoinAsRacer()
    {
        launcher.classIDField.text = "abc1234";
        launcher.Submit(false);
        Host.Run(0.1f);
    }

    /// <summary>
    /// An island initializer, built inactive, with that many levels and one of each other asset.
    /// </summary>
    public static GameInitializer Island(int levels)
    {
        GameInitializer island = HostTest.Make<GameInitializer>("Island");
        for (int i = 0; i < levels; i++)
        {
            island.generator.levels.Add(Host.CreatePrefab("Level " + i));
        }
        island.generator.wands.Add(Host.CreatePrefab("Wand"));
        island.generator.hairStyles.Add(Host.CreatePrefab("Hair"));
        island.generator.hairColors.Add(new Material());
        island.generator.playerTextures.Add(new Texture());
        return island;
    }

    /// <summary>
    /// Lists both flags among the lobby properties, so a room's racer and spectator slots can be
    /// seen before joining, and sets them from the two arguments.
    /// </summary>
    public static RoomOptions SlotOptions(bool racerSlot, bool spectatorSlot) => new RoomOptions
    {
        MaxPlayers = 9,
        CustomRoomPropertiesForLobby = new[] { "player_slots_availabile", "spectator_slots_availabile" },
        CustomRoomProperties = new Hashtable { { "player_slots_availabile", racerSlot }, { "spectator_slots_availabile", spectatorSlot } },
    };

    /// <summary>
    /// Only root objects of the active scene are searched. If none has that name, Find returns null
    /// and reading its transform throws.
    /// </summary>
    public static Transform Racer() => System.Array.Find(SceneManager.GetActiveScene().GetRootGameObjects(), g => g.name == "Base Racer(Clone)").transform;

    /// <summary>
    /// Read from the PhotonServerSettings resource on every call, so it reflects any version
    /// written there since the last read.
    /// </summary>
    public static string AppVersion => ((ServerSettings)Resources.Load("PhotonServerSettings")).AppSettings.AppVersion;
}
