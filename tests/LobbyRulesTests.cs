/*
 * Checks the lobby's edge rules. Each test builds a LobbyScene or a bare launcher and seeds rooms
 * and players through PhotonCloud before the submit, so matchmaking can see them. It then drives a
 * join, a countdown or an island build, steps time with Host, and asserts on Photon state, the
 * canvases and the log.
 */
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The rules the lobby rests on: the code length, the slot flags, the cancel and the island's assets.
/// </summary>
public class LobbyRulesTests : HostTest
{
    /// <summary>
    /// Each row fills the field that is not submitted with a seven-character code, so only the
    /// submitted code is short: an empty class code for a racer, or the six-character abc123 for a
    /// spectator.
    /// </summary>
    [Theory]
    [InlineData("", false)]
    [InlineData("abc123", true)]
    public void ShortClassCodeShowsTheErrorAndConnectsNowhere(string code, bool spectating)
    {
        var lobby = new LobbyScene();
        lobby.launcher.classIDField.text = spectating ? "abc1234" : code;
        lobby.launcher.spectateIDField.text = spectating ? code : "abc1234";

        lobby.launcher.Submit(spectating);
        // A tenth of a second gives any connection the submit had started time to show up in the
        // IsConnected check.
        Host.Run(0.1f);

        Assert.True(lobby.launcher.joinErrorMessage.gameObject.activeSelf);
        Assert.False(PhotonNetwork.IsConnected);
        Assert.True(lobby.canvases.joinCanvas.activeSelf);
    }

    [Fact]
    public void EsportsLauncherShortCodeShowsTheError()
    {
        var launcher = Make<Launcher>();
        launcher.classIDField = Make<TMP_InputField>();
        launcher.classIDField.text = "abc123";
        launcher.joinErrorMessage = Make<TextMeshProUGUI>();
        // Activated only after its fields are set, so whatever the launcher does on enable already
        // finds them.
        launcher.gameObject.SetActive(true);

        launcher.Submit(false);
        Host.Run(0.1f);

        Assert.True(launcher.joinErrorMessage.gameObject.activeSelf);
        Assert.False(PhotonNetwork.IsConnected);
    }

    [Fact]
    public void RacerJoinsOnlyARoomWithARacerSlot()
    {
        var lobby = new LobbyScene();
        // Both rooms are listed under the same version and region. The first has a racer but no
        // racer slot, and the second has one racer and an open slot, so only the second can take
        // the join.
        Room full = PhotonCloud.AddRoom("ABC1234_Esports", "us", LobbyScene.SlotOptions(false, true));
        PhotonCloud.AddPlayer(full, new Hashtable { { "IsSpectator", false } });
        Room open = PhotonCloud.AddRoom("ABC1234_Esports", "us", LobbyScene.SlotOptions(true, false));
        PhotonCloud.AddPlayer(open, new Hashtable { { "IsSpectator", false } });
        lobby.launcher.classIDField.text = "abc1234";

        lobby.launcher.Submit(false);
        Host.Run(0.1f);

        Assert.Same(open, PhotonNetwork.CurrentRoom);
        // The local player is the room's second racer, so it is expected on spot 1, at (4, 0, 0).
        Assert.Equal(lobby.track.racerSpots.GetChild(1).position, LobbyScene.Racer().position);
        Assert.False(PhotonNetwork.IsMasterClient);
        Assert.Equal(false, open.CustomProperties["spectator_slots_availabile"]);
    }

    [Fact]
    public void RacerWhoseActorNumberIsPastTheSpotsIsSpawned()
    {
        var lobby = new LobbyScene();
        Room room = PhotonCloud.AddRoom("ABC1234_Esports", "us", LobbyScene.SlotOptions(true, true));
        // Eight racers join and the first seven leave, which uses up actor numbers 1 to 8 and
        // leaves one racer. The local join therefore gets actor 9 in a room of two.
        for (int i = 0; i < 8; i++)
        {
            Player racer = PhotonCloud.AddPlayer(room, new Hashtable { { "IsSpectator", false } });
            if (i < 7) PhotonCloud.RemovePlayer(room, racer);
        }

        lobby.JoinAsRacer();

        Assert.Equal(9, PhotonNetwork.LocalPlayer.ActorNumber);
        // There are only eight spots, and actor 9 is expected on spot 0, at the origin.
        Assert.Equal(lobby.track.racerSpots.GetChild(0).position, LobbyScene.Racer().position);
        Assert.Equal(2, lobby.launcher.totalPlayers);
    }

    [Fact]
    public void MasterClosesTheRacerSlotsWhenEightRace()
    {
        var lobby = new LobbyScene();
        lobby.JoinAsRacer();

        for (int i = 0; i < 7; i++)
        {
            PhotonCloud.AddPlayer(PhotonNetwork.CurrentRoom, new Hashtable { { "IsSpectator", false } });
        }

        Assert.Equal(8, lobby.launcher.totalPlayers);
        Assert.Equal(false, PhotonNetwork.CurrentRoom.CustomProperties["player_slots_availabile"]);
        Assert.Equal(true, PhotonNetwork.CurrentRoom.CustomProperties["spectator_slots_availabile"]);
    }

    [Fact]
    public void StartTimeOfMinusOneCancelsTheCountdown()
    {
        var lobby = new LobbyScene();
        JoinNewRoom();
        PhotonDebugger debugger = Make<PhotonDebugger>();
        debugger.enableDebug = debugger.enableDebugName = true;
        debugger.gameObject.SetActive(true);
        Host.Frame();
        float now = (float)PhotonNetwork.Time;
        lobby.launcher.photonView.RPC("SetMatchStartTime", RpcTarget.All, now, now + 1, false);
        Host.Frame();

        lobby.launcher.ResetMatchStartTime();
        // Two seconds runs past the start time, and the empty active scene name shows that no
        // level was loaded after the cancel.
        Host.Run(2);

        Assert.Equal(-1, lobby.launcher.GetMatchStartTime());
        Assert.True(lobby.lobbyUI.cancelCountdown);
        Assert.Equal("", SceneManager.GetActiveScene().name);
        Assert.True(Logged("match start time"));
    }

    [Fact]
    public void IslandWithoutNineLevelsLogsAndBuildsNothing()
    {
        GameInitializer island = LobbyScene.Island(8);

        island.gameObject.SetActive(true);

        Assert.Equal(0, island.transform.childCount);
        Assert.True(Logged("You need at least nine (9) levels to generate a map. Please add more levels (Prefab) to the Assets/Levels folder."));
    }

    [Fact]
    public void IslandTakesTestLevelsButNeedsEveryAsset()
    {
        GameInitializer island = LobbyScene.Island(8);
        // The test level is expected to count among the levels, eight plus one giving the nine
        // needed, so the cleared player textures are the only reason nothing is built.
        island.generator.testLevels.Add(Host.CreatePrefab("Test Level"));
        island.generator.playerTextures.Clear();

        island.gameObject.SetActive(true);

        Assert.Equal(9, island.generator.levels.Count);
        Assert.Equal(0, island.transform.childCount);
        Assert.Contains(log, entry => entry.message.StartsWith("You need at least one (1) player texture"));
    }
}
