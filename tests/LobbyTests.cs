/*
 * Drives the lobby end to end. It joins as a racer, as a spectator or by quickplay through
 * LobbyScene, runs match countdowns by RPC, builds the esports Launcher from a registered scene,
 * rebuilds the island from a seed, and checks the loading screen's fade, scene swap and in-room
 * displays. Tests arrange rooms and players with PhotonCloud, advance with Host.Frame or Host.Run,
 * and assert on PhotonNetwork, scene and UI state.
 */
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The lobby, the rooms and the scenes around them.
/// </summary>
public class LobbyTests : HostTest
{
    /// <summary>
    /// With no room seeded, the racer becomes master of a new room. It spawns on spot 0 facing the
    /// track start, the racer slot is open, and the join canvas is swapped for the lobby and racer
    /// canvases.
    /// </summary>
    [Fact]
    public void SubmitJoinsByClassCodeAsRacer()
    {
        var lobby = new LobbyScene();
        lobby.launcher.classIDField.text = "abc1234";

        lobby.launcher.Submit(false);
        Host.Run(0.1f);

        // The typed code abc1234 is expected to become the app version ABC1234_Esports in region
        // us.
        Assert.Equal("ABC1234_Esports", LobbyScene.AppVersion);
        Assert.Equal("us", PhotonNetwork.CloudRegion);
        Assert.True(PhotonNetwork.IsMasterClient);
        Assert.Equal(lobby.track.racerSpots.GetChild(0).position, LobbyScene.Racer().position);
        // The track start faces +x, so this checks that the racer took its rotation.
        Assert.Equal(lobby.track.trackStart.forward, LobbyScene.Racer().forward);
        Assert.Equal(true, PhotonNetwork.CurrentRoom.CustomProperties["player_slots_availabile"]);
        Assert.Equal(1, lobby.launcher.totalPlayers);
        Assert.False(lobby.canvases.joinCanvas.activeSelf);
        Assert.True(lobby.canvases.lobbyCanvas.activeSelf);
        Assert.True(lobby.canvases.racerCanvas.activeSelf);
        Assert.True(lobby.track.guiActive);
        AssertNoExceptions();
    }

    [Fact]
    public void SubmitSpectatesAndFollowsAKart()
    {
        var lobby = new LobbyScene();
        // This room has a racer slot but no spectator slot, so the spectator must not join it.
        Room racersOnly = PhotonCloud.AddRoom("ABC1234_Esports", "us", LobbyScene.SlotOptions(true, false));
        lobby.launcher.spectateIDField.text = "abc1234";

        lobby.launcher.Submit(true);
        Host.Run(0.1f);
        // The kart appears only after the join; the second run gives the spectator time to find it
        // and move the camera to its position plus the follow offset.
        var kart = new GameObject("Kart").AddComponent<KartController>();
        kart.transform.position = new Vector3(10, 0, 30);
        Host.Run(0.1f);

        Assert.NotSame(racersOnly, PhotonNetwork.CurrentRoom);
        Assert.True(lobby.spectator.enabled);
        Assert.Equal(1, lobby.launcher.totalSpectators);
        Assert.False(lobby.canvases.racerCanvas.activeSelf);
        Assert.Equal(kart.transform.position + lobby.spectator.followOffset, lobby.spectator.spectatorCamera.transform.position);
        AssertNoExceptions();
    }

    [Fact]
    public void QuickplayJoinsTheSharedVersion()
    {
        var lobby = new LobbyScene();

        lobby.launcher.QuickplaySubmit();
        // Seeded after QuickplaySubmit, so AppVersion already holds the version quickplay set. It
        // is seeded before the run, so the room and its one racer exist when matchmaking runs.
        Room shared = PhotonCloud.AddRoom(LobbyScene.AppVersion, "us", LobbyScene.SlotOptions(true, true));
        PhotonCloud.AddPlayer(shared, new Hashtable { { "IsSpectator", false } });
        Host.Run(0.1f);

        Assert.Same(shared, PhotonNetwork.CurrentRoom);
        // The local player joins second, as actor 2.
        Assert.Equal(2, PhotonNetwork.LocalPlayer.ActorNumber);
        Assert.Equal(2, lobby.launcher.totalPlayers);
    }

    [Fact]
    public void PlayersEnteringAndLeavingUpdateTheSlots()
    {
        var lobby = new LobbyScene();
        lobby.JoinAsRacer();
        Room room = PhotonNetwork.CurrentRoom;

        // No frame runs between a change and its asserts, so the counts and the spectator flag
        // must already be updated once the player has entered or left.
        Player watcher = PhotonCloud.AddPlayer(room, new Hashtable { { "IsSpectator", true } });
        Assert.Equal(1, lobby.launcher.totalSpectators);
        Assert.Equal(false, room.CustomProperties["spectator_slots_availabile"]);

        PhotonCloud.RemovePlayer(room, watcher);
        Assert.Equal(0, lobby.launcher.totalSpectators);
        Assert.Equal(true, room.CustomProperties["spectator_slots_availabile"]);
    }

    [Fact]
    public void MatchCountdownStartsTheSelectedLevelAcrossTheRoom()
    {
        var lobby = new LobbyScene();
        lobby.JoinAsRacer();

        float now = (float)PhotonNetwork.Time;
        // The countdown ends 2.5 s from now, and AllBuffered also keeps the call for later
        // joiners. One frame later about 2.5 s remain, and the text is expected to read 3.
        lobby.launcher.photonView.RPC("SetMatchStartTime", RpcTarget.AllBuffered, now, now + 2.5f, false);
        Host.Frame();
        Assert.Equal("3", lobby.lobbyUI.countdownText.text);
        // Running 2.6 s passes the start, so the selected Island level is expected to be loaded
        // and named in the room's curScn property.
        Host.Run(2.6f);

        Assert.Equal("Island", SceneManager.GetActiveScene().name);
        Assert.Equal("Island", PhotonNetwork.CurrentRoom.CustomProperties["curScn"]);
    }

    [Fact]
    public void BeginMatchRunsTheSameCountdown()
    {
        var lobby = new LobbyScene();
        JoinNewRoom();

        // BeginMatch takes only the start time, one second ahead; 1.1 s later the selected level
        // is expected to be loaded.
        lobby.launcher.photonView.RPC("BeginMatch", RpcTarget.All, (float)PhotonNetwork.Time + 1);
        Host.Run(1.1f);

        Assert.Equal("Island", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EsportsLauncherJoinsAsRacerAndAsSpectator()
    {
        Launcher launcher = BuildLauncher("abc1234");
        launcher.Submit(false);
        Host.Run(0.1f);

        // As a racer, this launcher is expected to set the version ESPORTS ABC1234, spawn the
        // player prefab's kart at (0, 200, 0), and send at rate 7.
        Assert.Equal("ESPORTS ABC1234", LobbyScene.AppVersion);
        Assert.Equal(new Vector3(0, 200, 0), Object.FindObjectOfType<KartController>().transform.position);
        Assert.Equal(7, PhotonNetwork.SendRate);
        Assert.True(launcher.handler.gameplayHolder.activeSelf);
        Assert.False(launcher.handler.spectatorHolder.activeSelf);

        launcher.ReturnToLobby();
        Host.Run(0.1f);
        Assert.False(PhotonNetwork.IsConnected);
        Assert.Equal("Esports Launcher", SceneManager.GetActiveScene().name);

        // The reload built a new launcher, so it is looked up again and its code retyped before
        // joining as a spectator, which sends at rate 10.
        launcher = Object.FindObjectOfType<Launcher>();
        launcher.classIDField.text = "abc1234";
        launcher.Submit(true);
        Host.Run(0.1f);
        Assert.Equal(10, PhotonNetwork.SendRate);
        Assert.True(launcher.handler.spectatorHolder.activeSelf);
        Assert.Equal(1, launcher.GetTotalSpectators());
    }

    [Fact]
    public void EsportsLauncherQuickplayStartAndReset()
    {
        Launcher launcher = BuildLauncher("");
        launcher.QuickplaySubmit();
        Host.Run(0.1f);
        Assert.Equal("ESPORTS Random Match", LobbyScene.AppVersion);

        // This launcher's SetMatchStartTime takes a single time. The RPC to All is expected to
        // apply at once, since the value is read without a frame, replacing 5 with 8 before the
        // reset sets -1.
        launcher.matchStartTime = 5;
        launcher.photonView.RPC("SetMatchStartTime", RpcTarget.All, 8f);
        Assert.Equal(8, launcher.GetMatchStartTime());
        launcher.ResetMatchStartTime();
        Assert.Equal(-1, launcher.GetMatchStartTime());

        launcher.StartMatch();
        Host.Frame();
        Assert.Equal("GameIsland", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Registers a builder for the Esports Launcher scene: a launcher, its view, its fields and
    /// five panel holders. It also registers the player prefab, whose child carries the
    /// KartController. It then loads build index 0, which the tests expect to be that scene, and
    /// returns the launcher after a frame.
    /// </summary>
    static Launcher BuildLauncher(string classCode)
    {
        Host.AddScene("Esports Launcher", () =>
        {
            var launcher = new GameObject("Launcher").AddComponent<Launcher>();
            launcher.gameObject.AddComponent<PhotonView>();
            launcher.classIDField = new GameObject("Class ID").AddComponent<TMP_InputField>();
            launcher.classIDField.text = classCode;
            launcher.joinErrorMessage = new GameObject("Join Error").AddComponent<TextMeshProUGUI>();
            launcher.handler = new GameObject("Panels").AddComponent<LobbyPanelHandler>();
            launcher.handler.joinPanelHolder = new GameObject("Join");
            launcher.handler.gameplayHolder = new GameObject("Gameplay");
            launcher.handler.lobbyHolder = new GameObject("Lobby");
            launcher.handler.esportsLobby = new GameObject("Esports Lobby");
            launcher.handler.spectatorHolder = new GameObject("Spectator");
        });
        GameObject player = Host.CreatePrefab("player");
        new GameObject("Kart").transform.SetParent(player.transform);
        player.transform.GetChild(0).gameObject.AddComponent<KartController>();
        Host.AddResource("player", player);
        SceneManager.LoadScene(0);
        Host.Frame();
        return Object.FindObjectOfType<Launcher>();
    }

    [Fact]
    public void IslandFromTheSameSeedIsTheSame()
    {
        // Two builds from seed 42 are expected to pick the same nine different levels out of
        // twelve, in the same order, and to keep 42 as the old seed.
        string[] first = BuildIsland(42), second = BuildIsland(42);

        Assert.Equal(9, first.Distinct().Count());
        Assert.Equal(first, second);
        Assert.Equal(42, GameInitializer.GetOldRandomSeed());
    }

    /// <summary>
    /// The island's level names in grid order, sent from the seed by the master client.
    /// </summary>
    string[] BuildIsland(int seed)
    {
        // Reset clears the first build so the second starts from nothing.
        Host.Reset();
        GameInitializer island = LobbyScene.Island(12);
        island.gameObject.AddComponent<PhotonView>();
        // Activated with generation off so that enabling it builds nothing; turning generation
        // back on lets the seed sent later do the build.
        island.generateLevels = false;
        island.gameObject.SetActive(true);
        island.generateLevels = true;
        JoinNewRoom();

        island.SendRandomSeed(seed);

        Assert.Equal(9, island.transform.childCount);
        // The nine children come in grid order: the first sits at (-400, 0, -400) and the ninth is
        // on the Environment layer.
        Assert.Equal(new Vector3(-400, 0, -400), island.transform.GetChild(0).localPosition);
        Assert.Equal(LayerMask.NameToLayer("Environment"), island.transform.GetChild(8).gameObject.layer);
        return island.transform.Cast<Transform>().Select(t => t.name).ToArray();
    }

    [Fact]
    public void LoadingScreenFadesIntoTheLoadedScene()
    {
        Host.AddScene("Loading Screen", () => new GameObject("Spinner"));
        Host.AddScene("Track", () => new GameObject("Track Root"));
        LoadingScreenController controller = Make<LoadingScreenController>();
        controller.blackScreen = controller.gameObject.AddComponent<BlackScreen>();
        SpriteRenderer black = controller.gameObject.AddComponent<SpriteRenderer>();
        // Starts fully transparent so the fade can be measured.
        black.color = new Color(0, 0, 0, 0);
        controller.gameObject.SetActive(true);
        Host.Frame();

        LoadingScreenController.LoadUsingLoadingScreen("Track");
        // After 0.7 s the black screen is expected to be nearly opaque. Three more seconds finish
        // the load and fade it back out.
        Host.Run(0.7f);
        Assert.True(black.color.a > 0.95f);
        Host.Run(3);

        Assert.Equal("Track", SceneManager.GetActiveScene().name);
        // Single also proves that only the Track Root, and nothing from the loading scene, ended
        // up in the track scene.
        Assert.True(SceneManager.GetActiveScene().GetRootGameObjects().Single().activeSelf);
        Assert.False(SceneManager.GetSceneByName("Loading Screen").isLoaded);
        Assert.Equal(0, black.color.a);
        Assert.Same(controller, LoadingScreenController.controller);
    }

    [Fact]
    public void LoadingWithoutControllerAndAcrossTheRoom()
    {
        // With no controller yet, the named scene is expected to load directly within one frame.
        LoadingScreenController.LoadUsingLoadingScreen("Menu");
        Host.Frame();
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        LoadingScreenController controller = Make<LoadingScreenController>();
        controller.blackScreen = controller.gameObject.AddComponent<BlackScreen>();
        controller.gameObject.AddComponent<SpriteRenderer>();
        controller.gameObject.SetActive(true);
        JoinNewRoom();
        // Automatic scene sync is off, yet the room's curScn property is still expected to name
        // the loaded level.
        PhotonNetwork.AutomaticallySyncScene = false;

        LoadingScreenController.LoadLevelAcrossPhotonRoom("GameIsland");
        Host.Run(2);

        Assert.Equal("GameIsland", SceneManager.GetActiveScene().name);
        Assert.Equal("GameIsland", PhotonNetwork.CurrentRoom.CustomProperties["curScn"]);
    }

    [Fact]
    public void PlayersRemainingCountsTheFlaggedMembers()
    {
        PlayersRemainingDisplay display = Make<PlayersRemainingDisplay>();
        display.playersRemainingGameplayText = Make<TextMeshProUGUI>();
        display.gameObject.SetActive(true);
        JoinNewRoom();
        // There are four members: the local one and one other flagged true, one flagged false, and
        // one with no flag, so the display is expected to count 2.
        PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { "remaining", true } });
        PhotonCloud.AddPlayer(PhotonNetwork.CurrentRoom, new Hashtable { { "remaining", true } });
        PhotonCloud.AddPlayer(PhotonNetwork.CurrentRoom, new Hashtable { { "remaining", false } });
        PhotonCloud.AddPlayer(PhotonNetwork.CurrentRoom, new Hashtable());

        Host.Frame();

        Assert.Equal("2", display.playersRemainingGameplayText.text);
        Assert.Equal(2, display.GetRemainingPlayers());
    }

    [Fact]
    public void CanvasHandlerShowsOneCanvasByRole()
    {
        JoinNewRoom();
        // Marked as a spectator before the handler is enabled, so its first frame shows the
        // spectator canvas.
        PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { "IsSpectator", true } });
        CanvasHandler handler = Make<CanvasHandler>();
        handler.gameplayCanvas = new GameObject("Gameplay");
        handler.spectatorCanvas = new GameObject("Spectator");
        handler.gameoverCanvas = new GameObject("Game Over");
        handler.gameObject.SetActive(true);
        Host.Frame();

        Assert.True(handler.spectatorCanvas.activeSelf);
        Assert.False(handler.gameplayCanvas.activeSelf);

        handler.SetCanvasAsActive(CanvasHandler.CanvasType.GameOver);
        Assert.True(handler.gameoverCanvas.activeSelf);
        Assert.False(handler.spectatorCanvas.activeSelf);
    }

    [Fact]
    public void PhotonDebuggerCountsTheMessagesOfEachSecond()
    {
        PhotonDebugger debugger = Make<PhotonDebugger>();
        debugger.enableDebug = true;
        debugger.enableDebugName = true;
        debugger.gameObject.SetActive(true);
        Host.Frame();

        // One named and one unnamed message are sent in the same second; after 1.1 s the name and
        // the count of 2 are expected in the log.
        PhotonDebugger.IncrementNumberOfMessages("seed");
        PhotonDebugger.IncrementNumberOfMessages();
        Host.Run(1.1f);

        Assert.True(Logged("seed"));
        Assert.True(Logged("Messages sent this second: 2"));
    }
}
