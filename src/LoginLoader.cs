using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.Networking;

/// <summary>
/// Players who are already logged in skip the version check and load their stats. Everyone else
/// sees the login screen only if their version is not older than the server's, or the server's
/// version cannot be fetched.
/// </summary>
public class LoginLoader : MonoBehaviour
{
    #region Game Version Checker

    public GameObject loadingCanvas;
    public GameObject loginCanvas;
    public GameObject oldVersionCanvas;
    public PlayerStats playerStats;

    double version = 1.1;

    private void Awake()
    {
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            playerStats.GetPlayerStats();
        }
        else
        {
            StartCoroutine(CheckGameVersion());
        }
    }

    IEnumerator CheckGameVersion()
    {
        using UnityWebRequest www = UnityWebRequest.Get("https://updates.example/files/rocket-kart-racers-version.json");
        yield return www.SendWebRequest();

        // A version that cannot be fetched does not hold the player back from logging in.
        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("Version check failed: " + www.error);
            SetActiveCanvas(loginCanvas);
            yield break;
        }

        string JSON = www.downloadHandler.text;
        GameVersion gameVer = JsonUtility.FromJson<GameVersion>(JSON);
        // The version is parsed with the invariant culture, so "1.2" reads the same under every
        // locale.
        double serverVersion = System.Convert.ToDouble(gameVer.version, CultureInfo.InvariantCulture);

        Debug.LogError("Client version: " + version);
        Debug.LogError("Server version: " + serverVersion);
        // Only a strictly newer server version blocks the player, so an equal version counts as up
        // to date.
        if (serverVersion > version)

        {
            Debug.LogError("Client version: " + version);
            Debug.LogError("Version is out of date! Please update to the latest version.");
            SetActiveCanvas(oldVersionCanvas);
        }
        else
        {
            Debug.LogError("Version is up to date!");
            SetActiveCanvas(loginCanvas);
        }
    }

    /// <summary>
    /// Exactly one canvas is shown and the other two are hidden.
    /// </summary>
    private void SetActiveCanvas(GameObject canvas)
    {
        loadingCanvas.SetActive(canvas == loadingCanvas);
        loginCanvas.SetActive(canvas == loginCanvas);
        oldVersionCanvas.SetActive(canvas == oldVersionCanvas);
    }

    public void GoToDownloadPage()
    {
        Application.OpenURL("https://www.updates.example/esports");
    }
    #endregion
}
[System.Serializable]
public class GameVersion
{
    public string version;
}
