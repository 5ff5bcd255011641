/*
 * Checks edge cases of the menu code against the Services helper. Services serves one version file
 * or points the web origin where nothing answers, and seeds PlayFab players and stats. The tests
 * then drive LoginLoader, PlayerStats, OptionsController, PlayerLeaderboard and
 * HideChildGameObjects through the builders in MenuTests. They assert on canvases, stored user
 * data and list text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The rules the menus rest on: the version compare, the first best times, the empty Moodle name, the
/// leaderboard asked once and again after a failure, and the scenes whose children stay shown.
/// </summary>
public class MenuRulesTests : HostTest
{
    [Fact]
    public void EqualServerVersionIsUpToDate()
    {
        // The served version is not newer, so the login canvas shows and the old-version canvas
        // stays hidden; MenuTests serves 1.2 for the opposite case.
        Services.ServeOnce("{\"version\":\"1.1\"}");
        LoginLoader loader = MenuTests.Loader();

        loader.gameObject.SetActive(true);
        // Frames run until the loader hides its loading canvas, whatever the outcome.
        Services.FramesUntil(() => !loader.loadingCanvas.activeSelf);

        Assert.True(loader.loginCanvas.activeSelf);
        Assert.False(loader.oldVersionCanvas.activeSelf);
    }

    [Fact]
    public void UnreachableVersionServerShowsTheLogin()
    {
        // The web origin points where nothing answers, and the failed check is still expected to
        // end on the login canvas without an exception.
        System.Environment.SetEnvironmentVariable("UNITY_WEB_ORIGIN", "http://127.0.0.1:9");
        LoginLoader loader = MenuTests.Loader();

        loader.gameObject.SetActive(true);
        Services.FramesUntil(() => !loader.loadingCanvas.activeSelf);

        Assert.True(loader.loginCanvas.activeSelf);
        AssertNoExceptions();
    }

    [Fact]
    public void LoggedInPlayerLoadsStatsWithoutAVersionCheck()
    {
        Services.PlayFabPlayer("Ada", ("Total Races", 6));
        System.Environment.SetEnvironmentVariable("UNITY_WEB_ORIGIN", "http://127.0.0.1:9");
        LoginLoader loader = MenuTests.Loader();

        loader.gameObject.SetActive(true);
        Host.Run(0.1f);

        Assert.Equal("6", loader.playerStats.totalRaces.text);
        // The loading canvas is expected to be still showing after 0.1 s, with the stats already
        // filled, so no version check closed it.
        Assert.True(loader.loadingCanvas.activeSelf);
        AssertNoExceptions();
    }

    [Fact]
    public void FirstTimesOnATrackAreStored()
    {
        Services.PlayFabPlayer("Ada");

        // The player has no stored times, so both new ones, 61 and 240, are expected to be
        // written; 0.3 s covers the read and the write.
        MenuTests.StatsSheet().ComparePlayerTimes("Island", 61, 240);
        Host.Run(0.3f);

        Assert.Equal("61", MenuTests.UserData("Island_bestLapTime"));
        Assert.Equal("240", MenuTests.UserData("Island_bestRaceTime"));
    }

    [Fact]
    public void EmptyMoodleUsernameIsNotSent()
    {
        Services.PlayFabPlayer("Ada");
        MenuTests.MoodleOptions("ada.lovelace").UpdateMoodleUsername();
        Host.Frame();

        // The second, empty update is expected to leave the stored name unchanged.
        MenuTests.MoodleOptions("").UpdateMoodleUsername();
        Host.Frame();

        Assert.Equal("ada.lovelace", MenuTests.UserData("moodleUsername"));
    }

    [Fact]
    public void SameLeaderboardIsNotAskedTwice()
    {
        Services.PlayFabPlayer("Ada", ("Total Races", 5));
        PlayerLeaderboard board = MenuTests.Leaderboard();
        board.GetLeaderboardAroundPlayer("Total Races");
        Host.Frame();
        // Clearing the list shows whether a refill happens: asking again for the all-time board
        // already shown is expected to leave it empty.
        board.playerList.text = "";

        board.SwitchToAllTime();
        Host.Frame();

        Assert.Equal("", board.playerList.text);
    }

    [Fact]
    public void FailedLeaderboardIsAskedAgain()
    {
        PlayerLeaderboard board = MenuTests.Leaderboard();
        // No player is logged in yet, so this first request fails. Once a player is seeded, the
        // same request is sent again and is expected to fill the list.
        board.GetLeaderboardAroundPlayer("Total Races");
        Host.Frame();
        Services.PlayFabPlayer("Ada", ("Total Races", 5));

        board.GetLeaderboardAroundPlayer("Total Races");
        Host.Frame();

        Assert.Equal("Ada\n", board.playerList.text);
    }

    [Theory]
    [InlineData("Launcher")]
    [InlineData("GameIsland")]
    [InlineData("Esports Launcher")]
    public void ChildrenStayShownInTheNamedScenes(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Frame();
        var level = new GameObject("Level");
        new GameObject("Pivot").transform.SetParent(level.transform);
        level.AddComponent<HideChildGameObjects>();

        // OnValidate is sent by hand, as an inspector edit would call it; in these scenes the
        // child is expected to keep no hide flags.
        level.SendMessage("OnValidate");

        Assert.Equal(HideFlags.None, level.transform.GetChild(0).hideFlags);
    }
}
