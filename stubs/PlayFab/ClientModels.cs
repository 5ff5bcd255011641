// Stand-in for the PlayFab client SDK's models (PlayFab.ClientModels): the requests and results of the calls in
// PlayFabClientAPI.cs, with only the members those calls use.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }

    public class StatisticValue { public string StatisticName; public int Value; }
    public class GetPlayerStatisticsRequest { public List<string> StatisticNames; }
    public class GetPlayerStatisticsResult { public List<StatisticValue> Statistics; }

    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }

    public class UserDataRecord { public string Value; }
    public class GetUserDataRequest { }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }

    public class PlayerProfileViewConstraints { public bool ShowDisplayName; public bool ShowStatistics; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; }
    public class StatisticModel { public string Name; public int Value; }
    public class PlayerProfileModel { public string PlayerId; public string DisplayName; public List<StatisticModel> Statistics; }
    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int Position; public int StatValue; public PlayerProfileModel Profile; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
}
