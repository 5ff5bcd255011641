/*
 * Shows a PlayFab leaderboard slice around the local player in three parallel text columns: rank,
 * display name and score. The statistic requested is an optional period prefix plus the chosen
 * name, so "Wins" becomes "Yearly Wins" after SwitchToYearly. The switch buttons recolour
 * themselves and request the current statistic again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab;
using UnityEngine.UI;
public class PlayerLeaderboard : MonoBehaviour
{
    public TMP_Text rankList;
    public TMP_Text playerList;
    public TMP_Text statList;
    public TMP_Text statName;
    public int maxResults = 6;
    /// <summary>
    /// The bare name is kept so a period switch can rebuild the full name; the full name is what is
    /// requested and matched against each profile's statistics.
    /// </summary>
    string currentStatisticShown;
    string currentStatisticFullShown;
    private string statisticPrefix = "";

    public Color activeLeaderboardColor;
    public Color inactiveLeaderboardColor;
    public Image allTimeButtonImage, yearlyButtonImage;



    public void GetLeaderboardAroundPlayer(string statisticName)
    {
        // Asking again for the same full statistic name does nothing, so switching to the period
        // already shown sends no request; a failed request is forgotten, so it can be asked again.
        if(statisticPrefix + statisticName == currentStatisticFullShown)
        {
            return;
        }
        currentStatisticShown = statisticName;
        currentStatisticFullShown = statisticPrefix + statisticName;
        statName.SetText(statisticName);
        if(statisticName == "1st Place Wins")
        {
            statName.SetText("1st Place Wins");
        }
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest
        {
            StatisticName = currentStatisticFullShown,
            MaxResultsCount = maxResults,
            ProfileConstraints = new PlayerProfileViewConstraints()
            {
                ShowDisplayName = true,
                ShowStatistics = true
            }
        }, UpdateLeaderboardAroundPlayer, (PlayFabError error) => { Debug.LogError(error.GenerateErrorReport()); currentStatisticFullShown = null; return; });
    }

    void UpdateLeaderboardAroundPlayer(GetLeaderboardAroundPlayerResult obj)
    {
        List<PlayerLeaderboardEntry> LbList = obj.Leaderboard;
        string ranks = "";
        string playerNames = "";
        string stats = "";
        foreach(PlayerLeaderboardEntry item in LbList)
        {
            // PlayFab positions start at 0, so 1 is added for display and position 0 shows as rank
            // 1; the integer sum is taken before the newline is appended.
            ranks += 1 + item.Position + "\n";
            playerNames += item.Profile.DisplayName + "\n";
            // Only the statistic with the full requested name is printed; a profile without it
            // adds no line to the stat column.
            foreach(StatisticModel stat in item.Profile.Statistics)
            {
                if(stat.Name == currentStatisticFullShown)
                {
                    stats += stat.Value + "\n";
                    break;
                }
            }
        }
        rankList.SetText(ranks);
        playerList.SetText(playerNames);
        statList.SetText(stats);
    }
    
    public void SwitchToYearly()
    {
        statisticPrefix = "Yearly ";
        allTimeButtonImage.color = inactiveLeaderboardColor;
        yearlyButtonImage.color = activeLeaderboardColor;
        // Asks again with the stored bare name; the prefix set above changes the full name, so a
        // request goes out unless that period is already shown.
        GetLeaderboardAroundPlayer(currentStatisticShown);
    }
    
    public void SwitchToAllTime()
    {
        statisticPrefix = "";
        allTimeButtonImage.color = activeLeaderboardColor;
        yearlyButtonImage.color = inactiveLeaderboardColor;
        GetLeaderboardAroundPlayer(currentStatisticShown);
    }



}
