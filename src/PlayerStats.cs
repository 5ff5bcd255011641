/*
 * Loads PlayFab statistics into four win and race counters, and decides which best lap and race
 * times to save for a track. ComparePlayerTimes starts a coroutine that asks for the player's user
 * data and waits on recievedTimes until GetPlayerTimes has parsed the stored bests into
 * playerTimes. It then keeps the lower non-zero time for each field and sends both to
 * PlayfabCloudScriptAPI.UpdateBestTimes. tempTrackName and recievedTimes are shared between the
 * request and its callback, so a second comparison started before the first finishes overwrites
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab;
using TMPro;

public class PlayerStats : MonoBehaviour
{
    public TMP_Text firstPlaceWins, secondPlaceWins, thirdPlaceWins, totalRaces;

    /// <summary>
    /// These keep their last values across calls; a statistic missing from a result leaves its
    /// counter as it was, which is 0 at first.
    /// </summary>
    int first, second, third, total;

    public void GetPlayerStats()
    {
        PlayFabClientAPI.GetPlayerStatistics(
            new GetPlayerStatisticsRequest(),
            UpdatePlayerStatSheet,
            (PlayFabError error) => { Debug.LogError(error.GenerateErrorReport()); return; }
            );
    }

    private static string tempTrackName = "";

    /// <summary>
    /// x is the stored best lap time and y the stored best race time; 0 means none was stored or
    /// the value did not parse.
    /// </summary>
    public Vector2 playerTimes = Vector2.zero;

    public bool recievedTimes = false;
    public void ComparePlayerTimes(string trackName, float lapTime, float raceTime)
    {
        StartCoroutine(WaitForTimeResults(trackName, lapTime, raceTime));
    }

    IEnumerator WaitForTimeResults(string trackName, float lapTime, float raceTime)
    {
        CheckBestPlayerTimes(trackName);
        // If the request fails, its error callback stops this wait, and the stored times stay.
        while(!recievedTimes)
            yield return new WaitForSeconds(0.1f);
        recievedTimes = false;
        Vector2 oldTimes = playerTimes;
        playerTimes = Vector2.zero;
        // A zero on either side means no time, so zero never counts as a best.
        if(lapTime >= oldTimes.x && lapTime != 0 && oldTimes.x != 0)
        {
            Debug.Log(trackName + " Lap Time Unchanged");
            lapTime = oldTimes.x;
        }
        else
        {
            Debug.Log(trackName + " Lap Time Updated");
        }
        if(raceTime >= oldTimes.y && raceTime != 0 && oldTimes.y != 0)
        {
            Debug.Log(trackName + " Race Time Unchanged");
            raceTime = oldTimes.y;
        }
        else
        {
            Debug.Log(trackName + " Race Time Updated");
        }
        Debug.Log("New Times: " + lapTime.ToString() + ", " + raceTime.ToString());
        PlayfabCloudScriptAPI.UpdateBestTimes(trackName, lapTime, raceTime);
        yield return null;
    }


    void CheckBestPlayerTimes(string trackName)
    {
        recievedTimes = false;
        playerTimes = Vector2.zero;
        // The callback reads this name; an empty name marks the wait as done with playerTimes at
        // zero, so the new times are sent unchanged.
        tempTrackName = "";
        tempTrackName = trackName;
        if(tempTrackName == "")
        {
            Debug.Log("Track name is Empty");
            recievedTimes = true;
            return;
        }
        GetUserDataRequest request = new GetUserDataRequest();
        PlayFabClientAPI.GetUserData(
            request,
            GetPlayerTimes,
            (PlayFabError result) => { Debug.Log("Error on request: " + result.ErrorMessage); StopAllCoroutines(); return; }
            );
    }

    private void GetPlayerTimes(GetUserDataResult result)
    {
        if(tempTrackName == "")
        {
            Debug.Log("Track name is Empty");
            recievedTimes = true;
            return;
        }

        float lapTime = 0f;
        float raceTime = 0f;
        // Keys are the track name plus a suffix, so a track named Canyon reads Canyon_bestLapTime
        // and Canyon_bestRaceTime; a missing key or a value that fails to parse leaves that time
        // at 0.
        string stringLapTime = tempTrackName + "_bestLapTime";
        string stringRaceTime = tempTrackName + "_bestRaceTime";
        string scoreLapTime = "";
        string scoreRaceTime = "";
        if(result.Data.ContainsKey(stringLapTime))
        {
            scoreLapTime = result.Data[stringLapTime].Value;
            float.TryParse(scoreLapTime, out lapTime);
        }
        if(result.Data.ContainsKey(stringRaceTime))
        {
            scoreRaceTime = result.Data[stringRaceTime].Value;
            float.TryParse(scoreRaceTime, out raceTime);
        }

        playerTimes = new Vector2(lapTime, raceTime);
        Debug.Log("Current Times { " + stringLapTime + ": " + scoreLapTime + ", " + stringRaceTime + ": " + scoreRaceTime + " }");
        recievedTimes = true;
    }

    void UpdatePlayerStatSheet(GetPlayerStatisticsResult obj)
    {
        // Only the four named statistics are read; any others are ignored.
        foreach (StatisticValue statistic in obj.Statistics)
        {
            switch(statistic.StatisticName)
            {
                case "1st Place Wins":
                    first = statistic.Value;
                    break;
                case "2nd Place Wins":
                    second = statistic.Value;
                    break;
                case "3rd Place Wins":
                    third = statistic.Value;
                    break;
                case "Total Races":
                    total = statistic.Value;
                    break;
            }
        }
        firstPlaceWins.SetText(first.ToString());
        secondPlaceWins.SetText(second.ToString());
        thirdPlaceWins.SetText(third.ToString());
        totalRaces.SetText(total.ToString());

    }

}
