// Stand-in for the PlayFab client SDK and service (PlayFab): an in-memory title whose players, statistics and
// user data live for one run of the host. Nobody is logged in until a call logs in; answers come on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;

        public string GenerateErrorReport() => "PlayFab error: " + ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        class Account
        {
            public string customId, displayName;
            public readonly Dictionary<string, int> statistics = new Dictionary<string, int>();
            public readonly Dictionary<string, string> data = new Dictionary<string, string>();
        }

        static readonly List<Account> accounts = new List<Account>();
        static Account player;

        internal static void Reset()
        {
            accounts.Clear();
            player = null;
        }

        public static bool IsClientLoggedIn() => player != null;

        /// <summary>
        /// A call that needs a login fails here, on the next frame, through the error callback; the
        /// real SDK throws a PlayFabException at the time of the call instead.
        /// </summary>
        static void Answer<TResult>(Func<TResult> answer, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, bool needsLogin = true)
        {
            Host.Later(() =>
            {
                if (needsLogin && player == null)
                {
                    errorCallback?.Invoke(new PlayFabError { ErrorMessage = "Must be logged in to call this method" });
                    return;
                }
                TResult result;
                try { result = answer(); }
                catch (ArgumentException e)
                {
                    errorCallback?.Invoke(new PlayFabError { ErrorMessage = e.Message });
                    return;
                }
                resultCallback?.Invoke(result);
            });
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                Account account = accounts.FirstOrDefault(a => a.customId == request.CustomId);
                if (account == null)
                {
                    if (request.CreateAccount != true) throw new ArgumentException("User not found");
                    account = new Account { customId = request.CustomId };
                    accounts.Add(account);
                }
                player = account;
                return new LoginResult();
            }, resultCallback, errorCallback, false);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                player.displayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult();
            }, resultCallback, errorCallback);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                request.Statistics.ForEach(s => player.statistics[s.StatisticName] = s.Value);
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() => new GetPlayerStatisticsResult
            {
                Statistics = player.statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList(),
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                foreach (var entry in request.Data) player.data[entry.Key] = entry.Value;
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() => new GetUserDataResult
            {
                Data = player.data.ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value }),
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// The players who have that statistic, highest first, in a window of MaxResultsCount around the logged-in player.
        /// </summary>
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(() =>
            {
                List<Account> ranked = accounts.Where(a => a.statistics.ContainsKey(request.StatisticName))
                    .OrderByDescending(a => a.statistics[request.StatisticName]).ToList();
                int count = request.MaxResultsCount ?? 10;
                int start = Math.Max(0, Math.Min(ranked.IndexOf(player) - count / 2, ranked.Count - count));
                PlayerProfileViewConstraints show = request.ProfileConstraints ?? new PlayerProfileViewConstraints();
                return new GetLeaderboardAroundPlayerResult
                {
                    Leaderboard = ranked.Skip(start).Take(count).Select(a => new PlayerLeaderboardEntry
                    {
                        Position = ranked.IndexOf(a),
                        Profile = new PlayerProfileModel
                        {
                            DisplayName = show.ShowDisplayName ? a.displayName : null,
                            Statistics = show.ShowStatistics ? a.statistics.Select(s => new StatisticModel { Name = s.Key, Value = s.Value }).ToList() : new List<StatisticModel>(),
                        },
                    }).ToList(),
                };
            }, resultCallback, errorCallback);
        }
    }
}
