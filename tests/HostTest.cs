using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The stand-ins keep static state, so every test starts from a fresh player and keeps the log it wrote.
/// </summary>
public abstract class HostTest
{
    protected readonly List<(string message, LogType type)> log = new List<(string, LogType)>();

    protected HostTest()
    {
        Host.Reset();
        Application.logMessageReceived += (message, stackTrace, type) => log.Add((message, type));
    }

    /// <summary>
    /// An inactive object with the component, so that fields can be set before it wakes.
    /// </summary>
    public static T Make<T>(string name = null, Transform parent = null) where T : Component
    {
        var gameObject = new GameObject(name ?? typeof(T).Name, typeof(RectTransform));
        gameObject.SetActive(false);
        if (parent) gameObject.transform.SetParent(parent, false);
        return gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Connects and makes a room of nine, as the launchers do, with the local player as its master.
    /// </summary>
    protected static void JoinNewRoom()
    {
        PhotonNetwork.ConnectUsingSettings();
        Host.Frame();
        PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 9 });
        Host.Frame();
    }

    protected bool Logged(string message) => log.Exists(entry => entry.message == message);

    protected void AssertNoExceptions() => Assert.DoesNotContain(log, entry => entry.type == LogType.Exception);
}
