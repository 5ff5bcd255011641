using UnityEngine;

public class LobbyCanvasHandler : MonoBehaviour
{
    public GameObject joinCanvas;
    public GameObject racerCanvas;
    public GameObject lobbyCanvas;

    /// <summary>
    /// Swaps the join panel for the lobby panel; racerCanvas is left unchanged.
    /// </summary>
    public void SetInLobbyCanvasActive()
    {
        joinCanvas.SetActive(false);
        lobbyCanvas.SetActive(true);
    }
}
