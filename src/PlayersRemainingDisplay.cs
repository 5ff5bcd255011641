/*
 * Each frame while in a room, counts the players whose custom property remaining is true and
 * writes that number into whichever of the two texts are assigned.
 */
using System.Collections.Generic;
using Photon.Pun;
using TMPro;
using UnityEngine;

public class PlayersRemainingDisplay : MonoBehaviour
{
    public TMP_Text playersRemainingGameplayText;
    public TMP_Text playersRemainingSpectatorText;
    /// <summary>
    /// Stays -1 until the first frame in a room; after that it holds the last count, even after
    /// leaving the room.
    /// </summary>
    private int remainingPlayers = -1;
    
    void Update()
    {
        if (PhotonNetwork.IsConnected && PhotonNetwork.CurrentRoom != null)
        {
            Dictionary<int, Photon.Realtime.Player> players = PhotonNetwork.CurrentRoom.Players;
            remainingPlayers = 0;
            foreach (var player in players)
            {
                // Players without the property, or with it set to false, are not counted.
                if (player.Value.CustomProperties.TryGetValue("remaining", out var result))
                {
                    if ((bool) result)
                    {
                        remainingPlayers++;
                    }
                }
            }
            
            if(playersRemainingGameplayText)
                playersRemainingGameplayText.SetText(remainingPlayers.ToString());
            if(playersRemainingSpectatorText)
                playersRemainingSpectatorText.SetText(remainingPlayers.ToString());
        }
    }

    public int GetRemainingPlayers()
    {
        return remainingPlayers;
    }
}
