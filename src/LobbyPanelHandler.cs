/*
 * Switches the lobby UI between two layouts by toggling five holders: racers get the gameplay and
 * lobby holders, spectators get the lobby and spectator holders, and both hide the join panel and
 * the esports lobby.
 */
using UnityEngine;

public class LobbyPanelHandler : MonoBehaviour
{
    public GameObject joinPanelHolder;
    public GameObject gameplayHolder;
    public GameObject lobbyHolder;
    public GameObject esportsLobby;
    public GameObject spectatorHolder;

    public void SetInLobbyPanelActive()
    {
        joinPanelHolder.SetActive(false);
        gameplayHolder.SetActive(true);
        lobbyHolder.SetActive(true);
        spectatorHolder.SetActive(false);
        esportsLobby.SetActive(false);
    }
    public void SetSpectatorPanelActive()
    {
        joinPanelHolder.SetActive(false);
        gameplayHolder.SetActive(false);
        lobbyHolder.SetActive(true);
        spectatorHolder.SetActive(true);
        esportsLobby.SetActive(false);
    }
}
