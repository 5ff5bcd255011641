// The start: does the host's part for the lobby scene and no more. It builds the scene as it holds its objects,
// types the class code from the command line, presses the join button and prints what the player now sees.
using System;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.Reset();
        Host.AddScene("Lobby", BuildLobby);
        // The racer looked up at the end must be a copy of this prefab, so it is registered under
        // the resource name that PhotonNetwork.Instantiate loads, and the copy gets Unity's
        // "(Clone)" suffix.
        Host.AddResource("Base Racer", Host.CreatePrefab("Base Racer"));
        SceneManager.LoadScene("Lobby");
        // Work queued with Host.Later, such as every Photon answer, runs only when a frame is run.
        Host.Frame();

        GameLauncher launcher = UnityEngine.Object.FindObjectOfType<GameLauncher>();
        // With no argument an empty code is entered; the only error text set in BuildLobby is
        // about codes shorter than 7 characters.
        launcher.classIDField.text = args.Length > 0 ? args[0] : "";
        launcher.Submit(false);
        // Connecting and joining each answer one frame later, so several frames are needed. The
        // loop stops once the error text is shown or the client is in a room, or after 50 frames;
        // in that last case the state is printed anyway.
        for (int i = 0; i < 50 && !launcher.joinErrorMessage.gameObject.activeSelf && !PhotonNetwork.InRoom; i++)
        {
            Host.Frame();
        }

        // The error text is shown only when something has activated it, because BuildLobby starts
        // it hidden. When it is shown, only the message is printed.
        if (launcher.joinErrorMessage.gameObject.activeSelf)
        {
            Console.WriteLine("Join error: " + launcher.joinErrorMessage.text);
            return;
        }
        LobbyCanvasHandler canvases = launcher.handler;
        Console.WriteLine("Canvases: join " + Shown(canvases.joinCanvas) + ", lobby " + Shown(canvases.lobbyCanvas) + ", racer " + Shown(canvases.racerCanvas));
        // This is the same resource that ConnectUsingSettings reads, so the version and region
        // printed are the ones rooms are matched on.
        var settings = (ServerSettings)Resources.Load("PhotonServerSettings");
        Console.WriteLine("Room: version " + settings.AppSettings.AppVersion + ", region " + PhotonNetwork.CloudRegion
            + ", racers " + launcher.totalPlayers + ", spectators " + launcher.totalSpectators + ", master " + PhotonNetwork.IsMasterClient);
        // Only the scene's root objects are searched, so the racer must have been spawned at the
        // root.
        GameObject racer = Array.Find(SceneManager.GetActiveScene().GetRootGameObjects(), g => g.name == "Base Racer(Clone)");
        Console.WriteLine("Racer: actor " + PhotonNetwork.LocalPlayer.ActorNumber + " at " + racer.transform.position + ", facing " + racer.transform.forward);
    }

    /// <summary>
    /// activeSelf is the object's own flag, so a canvas under an inactive parent still counts as
    /// shown.
    /// </summary>
    static string Shown(GameObject canvas) => canvas.activeSelf ? "shown" : "hidden";

    /// <summary>
    /// The lobby scene: the launcher, its canvases and fields, the track's racer spots and the lobby UI.
    /// </summary>
    static void BuildLobby()
    {
        var launcher = new GameObject("Launcher");
        launcher.AddComponent<PhotonView>();
        GameLauncher gameLauncher = launcher.AddComponent<GameLauncher>();

        LobbyCanvasHandler canvases = new GameObject("Canvases").AddComponent<LobbyCanvasHandler>();
        canvases.joinCanvas = new GameObject("Join Canvas");
        canvases.racerCanvas = new GameObject("Racer Canvas");
        // Only the join canvas starts shown, so any other canvas printed as shown was switched on
        // by the join.
        canvases.racerCanvas.SetActive(false);
        canvases.lobbyCanvas = new GameObject("Lobby Canvas");
        canvases.lobbyCanvas.SetActive(false);

        TrackManagerScript track = new GameObject("Track Manager").AddComponent<TrackManagerScript>();
        track.racerSpots = new GameObject("Racer Spots").transform;
        // Spot n lies at x = 4(n-1): Spot 1 at the origin, Spot 3 at (8, 0, 0), Spot 8 at (28, 0,
        // 0).
        for (int i = 0; i < 8; i++)
        {
            var spot = new GameObject("Spot " + (i + 1));
            spot.transform.SetParent(track.racerSpots);
            spot.transform.position = new Vector3(4 * i, 0, 0);
        }
        track.trackStart = new GameObject("Track Start").transform;
        // A yaw of 90 degrees turns the start's forward from +z to +x.
        track.trackStart.rotation = Quaternion.Euler(0, 90, 0);
        track.selectedLevel = "GameIsland";

        RacerLobbyUI lobbyUI = new GameObject("Racer Lobby UI").AddComponent<RacerLobbyUI>();
        lobbyUI.launcher = gameLauncher;
        lobbyUI.countdownText = new GameObject("Countdown").AddComponent<TextMeshProUGUI>();

        gameLauncher.classIDField = new GameObject("Class ID Field").AddComponent<TMP_InputField>();
        gameLauncher.spectateIDField = new GameObject("Spectate ID Field").AddComponent<TMP_InputField>();
        gameLauncher.joinErrorMessage = new GameObject("Join Error").AddComponent<TextMeshProUGUI>();
        gameLauncher.joinErrorMessage.text = "Class codes are at least 7 characters long.";
        // The error starts hidden, so Main can read it being active as a sign that the join
        // failed.
        gameLauncher.joinErrorMessage.gameObject.SetActive(false);
        gameLauncher.manager = track;
        gameLauncher.racerLobbyUI = lobbyUI;
    }
}
