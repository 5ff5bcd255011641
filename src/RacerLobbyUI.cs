using System.Collections;
using Photon.Pun;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the countdown to the match start that the launcher holds, and starts the match at zero.
/// </summary>
public class RacerLobbyUI : MonoBehaviour
{
    public GameLauncher launcher;
    public TMP_Text countdownText;
    public bool cancelCountdown;

    public IEnumerator CountdownToStart()
    {
        cancelCountdown = false;
        float timeLeft = launcher.GetMatchStartTime() - (float)PhotonNetwork.Time;
        while (timeLeft > 0)
        {
            countdownText.SetText(Mathf.CeilToInt(timeLeft).ToString());
            yield return null;
            if (cancelCountdown)
            {
                countdownText.SetText("");
                yield break;
            }
            timeLeft = launcher.GetMatchStartTime() - (float)PhotonNetwork.Time;
        }
        countdownText.SetText("0");
        launcher.StartMatch();
    }

    public IEnumerator BeginMatchCountdown()
    {
        return CountdownToStart();
    }
}
