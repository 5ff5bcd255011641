using UnityEngine;

public class LobbyCanvasHandler : MonoBehaviour
{
    public GameObject joinCanvas;
    public GameObject racerCanvas;
    public GameObject lobbyCanvas;

    /// <summary>
    /// Swaps the join panel for the lobby panel; racerCanvas is shown to racers only.
    /// </summary>
    public void SetInLobbyCanvasActive(bool spectating)
    {
        joinCanvas.SetActive(false);
        lobbyCanvas.SetActive(true);
        racerCanvas.SetActive(!spectating);
    }
}
