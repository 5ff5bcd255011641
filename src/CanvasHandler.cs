/*
 * Shows exactly one of three canvas objects. At start, the local Photon player's IsSpectator
 * custom property chooses the spectator or gameplay canvas; it counts as false when offline or
 * unset. Later, SetCanvasAsActive can switch to any of the three.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CanvasHandler : MonoBehaviour
{
    public enum CanvasType { Gameplay, Spectator, GameOver }

    public GameObject gameplayCanvas, spectatorCanvas, gameoverCanvas;

    void Start()
    {
        bool isSpectator = false;
        if(PhotonNetwork.IsConnected) 
        {
            if (PhotonNetwork.LocalPlayer.CustomProperties.TryGetValue("IsSpectator", out object s)) {
                // The property must hold a bool, since unboxing any other type throws.
                isSpectator = (bool)s;
            }
        }

        if (isSpectator)
            SetCanvasAsActive(CanvasType.Spectator);
        else
            SetCanvasAsActive(CanvasType.Gameplay);
    }

    public void SetCanvasAsActive(CanvasType type) {
        var canvasObject = GetCanvasObjectFromType(type);
        // Each canvas is compared with the chosen one, so the chosen canvas is switched on and the
        // others are switched off.
        gameplayCanvas.SetActive(canvasObject == gameplayCanvas);
        spectatorCanvas.SetActive(canvasObject == spectatorCanvas);
        gameoverCanvas.SetActive(canvasObject == gameoverCanvas);
    }

    /// <summary>
    /// Gameplay and any other value map to the gameplay canvas.
    /// </summary>
    private GameObject GetCanvasObjectFromType(CanvasType type) => type switch
    {
        CanvasType.Spectator => spectatorCanvas,
        CanvasType.GameOver => gameoverCanvas,
        _ => gameplayCanvas
    };
}
