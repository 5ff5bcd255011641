/*
 * Exercises the menu components. Each is built with only the fields it reads, PlayFab players and
 * stats are seeded through Services, and the results are read back from text fields, canvases and
 * audio sources. The internal builders StatsSheet, Loader, UserData, MoodleOptions and Leaderboard
 * are shared with MenuRulesTests. UserData reads a stored key through PlayFabClientAPI.GetUserData
 * and returns after one frame, so tests check what was written rather than what the UI shows.
 */
using System;
using System.IO;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menus, the options, the PlayFab records, the error log, the page and the editor hiding.
/// </summary>
public class MenuTests : HostTest
{
    /// <summary>
    /// A stats sheet with the four text fields that the statistics fill.
    /// </summary>
    internal static PlayerStats StatsSheet()
    {
        PlayerStats stats = new GameObject("Stats").AddComponent<PlayerStats>();
        stats.firstPlaceWins = Make<TextMeshProUGUI>();
        stats.secondPlaceWins = Make<TextMeshProUGUI>();
        stats.thirdPlaceWins = Make<TextMeshProUGUI>();
        stats.totalRaces = Make<TextMeshProUGUI>();
        return stats;
    }

    [Fact]
    public void MenuButtonsShowOnePanelAndLoggedInPlayersStartOnTheMain()
    {
        // A logged-in player with three first-place wins, which the main menu is expected to show
        // on start.
        Services.PlayFabPlayer("Ada", ("1st Place Wins", 3));
        MenuNavigationController menu = Make<MenuNavigationController>();
        menu.mainPanel = new GameObject("Main");
        menu.playPanel = new GameObject("Play");
        menu.loginPanel = new GameObject("Login");
        menu.controlsPanel = new GameObject("Controls");
        menu.playerControlsPanel = new GameObject("Player Controls");
        menu.spectatorControlsPanel = new GameObject("Spectator Controls");
        menu.swapControlsButton = Make<Button>("Swap").gameObject;
        menu.swapControlsButton.AddComponent<Image>();
        // The label is active so that GetComponentInChildren, which skips inactive children by
        // default, finds the text the swap relabels.
        Make<TextMeshProUGUI>("Label", menu.swapControlsButton.transform).gameObject.SetActive(true);
        menu.swapControlsButton.SetActive(true);
        menu.customizePanel = new GameObject("Customize");
        menu.customizePanel.SetActive(false);
        menu.playerStats = StatsSheet();

        menu.gameObject.SetActive(true);
        Host.Frame();
        Assert.True(menu.mainPanel.activeSelf);
        Assert.False(menu.loginPanel.activeSelf);
        Assert.True(menu.customizePanel.activeSelf);
        Assert.Equal("3", menu.playerStats.firstPlaceWins.text);

        menu.PlayButton();
        Assert.True(menu.playPanel.activeSelf);
        Assert.False(menu.mainPanel.activeSelf);

        menu.ControlsButton();
        menu.SwapControlsButton();
        Assert.False(menu.playerControlsPanel.activeSelf);
        Assert.True(menu.spectatorControlsPanel.activeSelf);
        Assert.Equal("Player Controls", menu.swapControlsButton.GetComponentInChildren<TextMeshProUGUI>().text);
        // The swap is expected to set the button's green channel to 135 of 255.
        Assert.Equal(135 / 255f, menu.swapControlsButton.GetComponent<Button>().image.color.g);
    }

    /// <summary>
    /// Activating the returned loader starts its load, so tests set up their services first.
    /// </summary>
    internal static LoginLoader Loader()
    {
        LoginLoader loader = Make<LoginLoader>();
        loader.loadingCanvas = new GameObject("Loading");
        loader.loginCanvas = new GameObject("Login");
        loader.oldVersionCanvas = new GameObject("Old Version");
        loader.playerStats = StatsSheet();
        return loader;
    }

    [Fact]
    public async System.Threading.Tasks.Task NewerServerVersionShowsTheOldVersionCanvas()
    {
        // Version 1.2 is expected to be newer than the client's, so the old-version canvas shows
        // and the login canvas stays hidden.
        var request = Services.ServeOnce("{\"version\":\"1.2\"}");
        LoginLoader loader = Loader();

        loader.gameObject.SetActive(true);
        Services.FramesUntil(() => !loader.loadingCanvas.activeSelf);

        Assert.EndsWith("-version.json", await request);
        Assert.True(loader.oldVersionCanvas.activeSelf);
        Assert.False(loader.loginCanvas.activeSelf);

        // The download page is expected to be printed to the console, so Console.Out is swapped
        // for a writer around the call and restored right after.
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        loader.GoToDownloadPage();
        Console.SetOut(console);
        Assert.Contains("https://www.updates.example/esports", output.ToString());
    }

    [Fact]
    public void AudioVolumesAreSavedAndTheSlidersSetThem()
    {
        AudioManager audio = Make<AudioManager>();
        audio.musicSource = new GameObject("Music").AddComponent<AudioSource>();
        audio.lapSoundsSource = new GameObject("Laps").AddComponent<AudioSource>();
        audio.engineSource = new GameObject("Engine").AddComponent<AudioSource>();
        audio.gameObject.SetActive(true);
        OptionsController options = Make<OptionsController>();
        options.audioManager = audio;
        options.volumeSliders = new[] { Make<Slider>(), Make<Slider>() };
        options.gameObject.SetActive(true);
        Host.Frame();
        // With nothing saved, the first slider is expected to start at 0.2.
        Assert.Equal(0.2f, options.volumeSliders[0].value);

        options.volumeSliders[1].value = 0.8f;
        options.SetAudioVolume(1);
        Assert.Equal(0.8f, audio.lapSoundsSource.volume);
        // Setting the effects slider to 0.8 is expected to set the lap sounds to 0.8 and the
        // engine to half that, 0.4. A fresh manager reading 0.8 shows the value was saved.
        Assert.Equal(0.4f, audio.engineSource.volume);
        Assert.Equal(0.8f, new GameObject("Reloaded").AddComponent<AudioManager>().GetVolume(AudioManager.AudioChannel.SoundEffects));

        audio.PlayMusic();
        Assert.True(audio.musicSource.isPlaying && audio.musicSource.loop);
        audio.StopMusic();
        Assert.False(audio.musicSource.isPlaying);
        audio.PlaySound(new AudioClip(), Vector3.one);
        // A null clip is expected to add nothing, so exactly one One shot audio source is found,
        // playing at the 0.8 effects volume.
        audio.PlaySound(null, Vector3.one);
        AudioSource oneShot = Array.Find(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.name == "One shot audio");
        Assert.True(oneShot.isPlaying);
        Assert.Equal(0.8f, oneShot.volume);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.name == "One shot audio");
    }

    /// <summary>
    /// The callback fills value only on success and leaves null for a missing key or a failed call;
    /// one frame lets the call complete before value is returned.
    /// </summary>
    internal static string UserData(string key)
    {
        string value = null;
        PlayFabClientAPI.GetUserData(new GetUserDataRequest(), result => value = result.Data.TryGetValue(key, out UserDataRecord record) ? record.Value : null, null);
        Host.Frame();
        return value;
    }

    /// <summary>
    /// Not activated here; the tests call UpdateMoodleUsername directly, and it reads the name
    /// typed into the field.
    /// </summary>
    internal static OptionsController MoodleOptions(string username)
    {
        OptionsController options = Make<OptionsController>();
        options.moodleUsernameInput = Make<TMP_InputField>();
        options.moodleUsernameInput.text = username;
        return options;
    }

    [Fact]
    public void MoodleUsernameIsStoredInPlayFab()
    {
        Services.PlayFabPlayer("Ada");

        MoodleOptions("ada.lovelace").UpdateMoodleUsername();
        Host.Frame();

        Assert.Equal("ada.lovelace", UserData("moodleUsername"));
    }

    [Fact]
    public void StatsSheetShowsTheFourStatistics()
    {
        // Five statistics are stored, but only the four with a text field are expected to be
        // shown; Laps has none.
        Services.PlayFabPlayer("Ada", ("1st Place Wins", 4), ("2nd Place Wins", 3), ("3rd Place Wins", 2), ("Total Races", 12), ("Laps", 99));
        PlayerStats stats = StatsSheet();

        stats.GetPlayerStats();
        Host.Frame();

        Assert.Equal(new[] { "4", "3", "2", "12" }, new[] { stats.firstPlaceWins.text, stats.secondPlaceWins.text, stats.thirdPlaceWins.text, stats.totalRaces.text });
    }

    [Fact]
    public void BestTimesKeepTheFasterOfStoredAndNew()
    {
        Services.PlayFabPlayer("Ada");
        // Stored times are 50 and 200.5, new ones 45.5 and 210. The faster lap is the new 45.5 and
        // the faster race is the stored 200.5, so each time is kept on its own.
        PlayfabCloudScriptAPI.UpdateBestTimes("Island", 50, 200.5f);
        Host.Frame();

        StatsSheet().ComparePlayerTimes("Island", 45.5f, 210);
        Host.Run(0.3f);

        // Times are expected in the float's ToString form, so the expected values are formatted
        // the same way.
        Assert.Equal(45.5f.ToString(), UserData("Island_bestLapTime"));
        Assert.Equal(200.5f.ToString(), UserData("Island_bestRaceTime"));
    }

    internal static PlayerLeaderboard Leaderboard()
    {
        PlayerLeaderboard board = new GameObject("Leaderboard").AddComponent<PlayerLeaderboard>();
        board.rankList = Make<TextMeshProUGUI>();
        board.playerList = Make<TextMeshProUGUI>();
        board.statList = Make<TextMeshProUGUI>();
        board.statName = Make<TextMeshProUGUI>();
        board.allTimeButtonImage = Make<Image>();
        board.yearlyButtonImage = Make<Image>();
        // The active button color, which switching to yearly is expected to give the yearly
        // button.
        board.activeLeaderboardColor = Color.white;
        return board;
    }

    [Fact]
    public void LeaderboardShowsThePlayersAroundTheLoggedInOne()
    {
        // Three players with all-time wins 9, 1 and 5 are expected to be listed from most wins
        // down, ranked 1 to 3. Only two have a yearly stat, 1 and 2, so the yearly board has two
        // rows with 2 first.
        Services.PlayFabPlayer("Bea", ("1st Place Wins", 9), ("Yearly 1st Place Wins", 1));
        Services.PlayFabPlayer("Cy", ("1st Place Wins", 1));
        Services.PlayFabPlayer("Ada", ("1st Place Wins", 5), ("Yearly 1st Place Wins", 2));
        PlayerLeaderboard board = Leaderboard();

        board.GetLeaderboardAroundPlayer("1st Place Wins");
        Host.Frame();
        Assert.Equal(("1\n2\n3\n", "Bea\nAda\nCy\n", "9\n5\n1\n"), (board.rankList.text, board.playerList.text, board.statList.text));

        board.SwitchToYearly();
        Host.Frame();
        Assert.Equal(("Ada\nBea\n", "2\n1\n"), (board.playerList.text, board.statList.text));
        Assert.Equal(Color.white, board.yearlyButtonImage.color);

        board.SwitchToAllTime();
        Host.Frame();
        Assert.Equal("9\n5\n1\n", board.statList.text);
    }

    [Theory]
    [InlineData(typeof(ErrorLogger))]
    [InlineData(typeof(GameErrorLogger))]
    public void ErrorLoggerWritesErrorsToLogTxt(Type loggerType)
    {
        // A fresh temp folder becomes the current directory so that log.txt is written there. The
        // finally block restores the directory and deletes the folder even when an assert fails.
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        string previous = Environment.CurrentDirectory;
        Environment.CurrentDirectory = folder;
        try
        {
            var logger = (Behaviour)new GameObject("Logger").AddComponent(loggerType);
            // Reflection lets one test drive both logger types through the same field name and the
            // same static method name.
            loggerType.GetField("logException").SetValue(logger, true);
            Debug.LogError("kart lost");
            Debug.Log("plain note");
            loggerType.GetMethod("WriteToLog").Invoke(null, new object[] { "written directly" });
            Host.Frame();
            // Quit is expected to append the END OF EXECUTION footer that the last assert checks.
            Application.Quit();

            string text = File.ReadAllText(Path.Combine(folder, "log.txt"));
            Assert.StartsWith("Welcome to the error log!", text);
            Assert.Contains("kart lost", text);
            Assert.Contains("written directly", text);
            Assert.Contains("testing exception handling", text);
            // Plain Debug.Log messages are expected to be left out of the file.
            Assert.DoesNotContain("plain note", text);
            Assert.EndsWith("END OF EXECUTION" + Environment.NewLine + "////////////////" + Environment.NewLine + Environment.NewLine, text);
        }
        finally
        {
            Environment.CurrentDirectory = previous;
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void PageValuesComeFromThePageFunctions()
    {
        Services.PageQuery("PAGE_CREATOR_CORPS", "true");
        Services.PageQuery("PAGE_MOODLE_DETAILS", "{\"username\":\"ada.lovelace\",\"course\":7}");

        Assert.True(QueryParamsHandler.IsCreatorCorps());
        Assert.Equal("ada.lovelace", QueryParamsHandler.GetMoodleData()["username"].Value);
        // The course, a number in the JSON, is expected to be read back as the text 7.
        Assert.Equal("7", QueryParamsHandler.GetMoodleData()["course"].Value);

        // Only lowercase true counts: TRUE is expected to be read as false.
        Services.PageQuery("PAGE_CREATOR_CORPS", "TRUE");
        Assert.False(QueryParamsHandler.IsCreatorCorps());
    }

    [Fact]
    public void EditorHidingOnAnInspectorEdit()
    {
        var track = new GameObject("Track") { tag = "TrackManager" };
        HideTransforms transforms = track.AddComponent<HideTransforms>();
        new GameObject("Spot").transform.SetParent(track.transform);
        var level = new GameObject("Level");
        new GameObject("Pivot").transform.SetParent(level.transform);
        level.transform.SetParent(track.transform);
        HideChildGameObjects children = level.AddComponent<HideChildGameObjects>();
        HideLayers layers = new GameObject("Layers").AddComponent<HideLayers>();

        // OnValidate is sent by hand to each object, as an inspector edit would call it.
        track.SendMessage("OnValidate");
        level.SendMessage("OnValidate");
        layers.SendMessage("OnValidate");

        // The track's first child is Spot, added before the level.
        Assert.Equal(HideFlags.HideInHierarchy, track.transform.GetChild(0).hideFlags);
        Assert.Equal(HideFlags.HideInHierarchy, level.transform.GetChild(0).hideFlags);
        // The Level Editor layer's bit: HideLayers is expected to set it in the locked layers and
        // clear it in the visible ones.
        int levelEditor = 1 << LayerMask.NameToLayer("Level Editor");
        Assert.Equal(levelEditor, UnityEditor.Tools.lockedLayers & levelEditor);
        Assert.Equal(0, UnityEditor.Tools.visibleLayers & levelEditor);

        // With the hide switches off, validating again is expected to clear both children's flags.
        transforms.hideChildObjects = false;
        children.hidden = false;
        track.SendMessage("OnValidate");
        level.SendMessage("OnValidate");
        Assert.Equal(HideFlags.None, track.transform.GetChild(0).hideFlags);
        Assert.Equal(HideFlags.None, level.transform.GetChild(0).hideFlags);
    }
}
