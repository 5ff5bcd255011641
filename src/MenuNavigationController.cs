/*
 * Switches a menu scene between submenu panels so that at most one of the eleven panels handled in
 * SetActivePanel is active at a time. The public button methods, meant for UI events, each choose
 * the target panel, and a few also toggle other objects. On Awake, if a PlayFab client is already
 * logged in, the menu goes straight to the main panel, requests the player's stats and shows the
 * customize panel; otherwise panels keep their scene state.
 */
using System.Collections.Generic;

using UnityEngine;
using PlayFab;

using Photon.Pun;
using Photon.Realtime;

using UnityEngine.UI;
using TMPro;


//creates an easy to use set of submenus and panels for any main menu-esque scene
public class MenuNavigationController : MonoBehaviour
{
    //managed submenu panels
    [Header("Canvas Panels")]
    public GameObject mainPanel;
    public GameObject playPanel, creditsPanel, optionsPanel, spectatePanel;
    public GameObject statsPanel;
    public GameObject leaderboardPanel;
    public GameObject loginPanel;
    public GameObject signupPanel;
    public GameObject loadingPanel;
    public GameObject controlsPanel, playerControlsPanel, spectatorControlsPanel, swapControlsButton;
    /// <summary>
    /// The customize panel is not handled by SetActivePanel, so once shown it stays visible through
    /// panel switches.
    /// </summary>
    public GameObject customizePanel;

    [Header("Player Stats")]
    public PlayerStats playerStats; //stats of player where the is logged in is the owner

    public List<Color> controlButtonColors;

    /// <summary>
    /// Resets the cursor so that one hidden or locked by an earlier scene can be used here.
    /// </summary>
    void Awake()
    {
        //set the cursor visiblty just in case
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            //set to main menu
            GoToTeacherMainMenu();

            playerStats.GetPlayerStats();

            customizePanel.SetActive(true);
        }
    }

    #region Panels
    public void PlayButton()
    {
        SetActivePanel(playPanel);
    }

    public void CreditsButton()
    {
        SetActivePanel(creditsPanel);
    }

    public void OptionsButton()
    {
        SetActivePanel(optionsPanel);
    }

    public void SpectateButton()
    {
        SetActivePanel(spectatePanel);
    }

    public void CreateAccountButton()
    {
        SetActivePanel(signupPanel);
    }

    public void StatsButton()
    {
        SetActivePanel(statsPanel);
    }

    /// <summary>
    /// Unlike BackButton, this also shows the customize panel, which SetActivePanel never touches.
    /// </summary>
    public void LoginToMenu()
    {
        SetActivePanel(mainPanel);

        customizePanel.SetActive(true);
    }

    public void LeaderboardButton()
    {
        SetActivePanel(leaderboardPanel);
    }

    public void BackToLogin()
    {
        SetActivePanel(loginPanel);
    }

    public void BackButton()
    {
        SetActivePanel(mainPanel);
    }

    /// <summary>
    /// Each time the controls open, they reset to the player view and the swap button gets a fixed
    /// colour.
    /// </summary>
    public void ControlsButton()
    {
        SetActivePanel(controlsPanel);

        playerControlsPanel.SetActive(true);
        spectatorControlsPanel.SetActive(false);

        swapControlsButton.GetComponent<Button>().image.color = new Color32(255, 135, 0, 255);
    }

    public void SwapControlsButton()
    {
        // Each subpanel is flipped on its own, so they stay opposite only if they started
        // opposite, as ControlsButton sets them.
        playerControlsPanel.SetActive(!playerControlsPanel.activeInHierarchy);
        spectatorControlsPanel.SetActive(!spectatorControlsPanel.activeInHierarchy);

        TextMeshProUGUI text = swapControlsButton.transform.GetComponentInChildren<TextMeshProUGUI>();

        if (!text)
        {
            Debug.LogError("Text not found!");
            return;
        }

        // The label names the view the button will switch to, not the one now shown.
        if (playerControlsPanel.activeInHierarchy)
        {
            text.text = "Spectator Controls";
        }

        else
        {
            text.text = "Player Controls";
        }
    }

    /// <summary>
    /// Each non-null panel field is set active only if it is the target; unassigned fields are
    /// skipped. Passing null, or an object not in this list, hides every managed panel. For
    /// example, SetActivePanel(statsPanel) shows stats and hides the other ten.
    /// </summary>
    void SetActivePanel(GameObject panel)
    {
        if (mainPanel)
        {
            mainPanel.SetActive(panel == mainPanel);
        }

        if (playPanel)
        {
            playPanel.SetActive(panel == playPanel);
        }

        if (creditsPanel)
        {
            creditsPanel.SetActive(panel == creditsPanel);
        }

        if (optionsPanel)
        {
            optionsPanel.SetActive(panel == optionsPanel);
        }

        if (statsPanel)
        {
            statsPanel.SetActive(panel == statsPanel);
        }

        if (spectatePanel)
        {
            spectatePanel.SetActive(panel == spectatePanel);
        }

        if (controlsPanel)
        {
            controlsPanel.SetActive(panel == controlsPanel);
        }

        if (loginPanel)
        {
            loginPanel.SetActive(panel == loginPanel);
        }

        if (signupPanel)
        {
            signupPanel.SetActive(panel == signupPanel);
        }

        if (leaderboardPanel)
        {
            leaderboardPanel.SetActive(panel == leaderboardPanel);
        }

        if (loadingPanel)
        {
            loadingPanel.SetActive(panel == loadingPanel);
        }
    }

    #endregion

    #region LabManager Specific Code

    /// <summary>
    /// Has the same effect as BackButton: shows only the main panel.
    /// </summary>
    public void GoToTeacherMainMenu()
    {
        SetActivePanel(mainPanel);
    }
    #endregion
}
