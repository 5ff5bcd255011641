using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Stores the player's records in their PlayFab user data.
/// </summary>
public static class PlayfabCloudScriptAPI
{
    /// <summary>
    /// Stores the track's best lap and race times under the keys PlayerStats reads back.
    /// </summary>
    public static void UpdateBestTimes(string trackName, float lapTime, float raceTime)
    {
        UpdateUserData(new Dictionary<string, string>
        {
            { trackName + "_bestLapTime", lapTime.ToString() },
            { trackName + "_bestRaceTime", raceTime.ToString() },
        });
    }

    public static void UpdatePlayerMoodleData(string username)
    {
        UpdateUserData(new Dictionary<string, string> { { "moodleUsername", username } });
    }

    static void UpdateUserData(Dictionary<string, string> data)
    {
        PlayFabClientAPI.UpdateUserData(
            new UpdateUserDataRequest { Data = data },
            (UpdateUserDataResult result) => { Debug.Log("Player data updated"); },
            (PlayFabError error) => { Debug.LogError(error.GenerateErrorReport()); }
            );
    }
}
