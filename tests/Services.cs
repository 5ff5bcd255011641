using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// The services around the menus: PlayFab players made through the PlayFab calls, the version server on this
/// machine, and the page's query.
/// </summary>
public static class Services
{
    /// <summary>
    /// Logs in as a new player with that name and those statistics; the last one made stays logged in.
    /// </summary>
    public static void PlayFabPlayer(string name, params (string statistic, int value)[] statistics)
    {
        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = name, CreateAccount = true }, null, null);
        Host.Frame();
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = name }, null, null);
        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest
        {
            Statistics = statistics.Select(s => new StatisticUpdate { StatisticName = s.statistic, Value = s.value }).ToList(),
        }, null, null);
        Host.Frame();
    }

    /// <summary>
    /// Serves the body to one request on 127.0.0.1, which UNITY_WEB_ORIGIN points at, and answers the path asked.
    /// </summary>
    public static Task<string> ServeOnce(string body)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Environment.SetEnvironmentVariable("UNITY_WEB_ORIGIN", "http://127.0.0.1:" + port);
        return Task.Run(async () =>
        {
            HttpListenerContext context = await listener.GetContextAsync();
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            context.Response.Close();
            listener.Stop();
            return context.Request.Url.AbsolutePath;
        });
    }

    /// <summary>
    /// Frames, with the web given time to answer, until the condition holds or five seconds have gone.
    /// </summary>
    public static void FramesUntil(Func<bool> condition)
    {
        for (int i = 0; i < 500 && !condition(); i++)
        {
            Thread.Sleep(10);
            Host.Frame();
        }
    }

    [DllImport("libc", EntryPoint = "setenv")]
    static extern int SetNativeEnvironment(string name, string value, int overwrite);

    /// <summary>
    /// The page's query, in the process environment that the page library reads.
    /// </summary>
    public static void PageQuery(string name, string value) => SetNativeEnvironment(name, value, 1);
}
