// Stand-in for the PlayFab client SDK's models (PlayFab.ClientModels): the requests and results of the calls in
// PlayFabClientAPI.cs, with only the members those calls use.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    /// <summary>
    /// The real LoginResult carries the session's player details, such as PlayFabId and
    /// SessionTicket; this one is empty, so login results here carry nothing.
    /// </summary>
    public class LoginResult { }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { }

    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }

    public class StatisticValue { public string StatisticName; public int Value; }
    public class GetPlayerStatisticsRequest { }
    public class GetPlayerStatisticsResult { public List<StatisticValue> Statistics; }

    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }

    public class UserDataRecord { public string Value; }
    public class GetUserDataRequest { }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }

    public class PlayerProfileViewConstraints { public bool ShowDisplayName; public bool ShowStatistics; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; }
    public class StatisticModel { public string Name; public int Value; }
    public class PlayerProfileModel { public string DisplayName; public List<StatisticModel> Statistics; }
    public class PlayerLeaderboardEntry { public int Position; public PlayerProfileModel Profile; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
}
