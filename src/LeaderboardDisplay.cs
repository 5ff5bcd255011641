using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Photon.Pun;

using TMPro;

using UnityEngine.SceneManagement;

/// <summary>
/// Per-slot state for one leaderboard button; mutable class so the click lambda and coroutines
/// share the same instance.
/// </summary>
public class ButtonInfo
{
    public TextMeshProUGUI name, placeNumber;

    public Vector3 goalPosition;

    public RectTransform rectTransform;

    public KartController kart;

    public int position;

    public bool active, moving, completed;

    /// <summary>
    /// Only the text, goal and rect are required; a new slot starts with no kart, place 0 and
    /// inactive.
    /// </summary>
    public ButtonInfo(TextMeshProUGUI name, TextMeshProUGUI placeNumber, Vector3 goalPosition, RectTransform rectTransform, KartController kart = null, int position = 0, bool active = false, bool moving = false, bool completed = false)
    {
        this.name = name;
        this.placeNumber = placeNumber;
        this.goalPosition = goalPosition;
        this.rectTransform = rectTransform;
        this.kart = kart;
        this.position = position;
        this.active = active;
        this.moving = moving;
        this.completed = completed;
    }
}

/// <summary>
/// Drives the standings panel from its child buttons, one button per child, polling karts every
/// updateFrequency seconds.
/// </summary>
public class LeaderboardDisplay : MonoBehaviour
{
    [Header("Leaderboard Settings")]
    public bool allowLeaderboardUpdates = true;

    [Range(0.01f, 5)]
    public float updateFrequency = 0.5f;

    [Range(0.2f, 1)]
    public float buttonMoveTime = 0.2f;

    /// <summary>
    /// buttonSpacing is the vertical gap per place and verticalScreenOffset the gap above first
    /// place, both in anchored UI units.
    /// </summary>
    [ReadOnly]
    public float buttonSpacing = 28, verticalScreenOffset = 140;
    public float horizontalScreenOffset = 72.4f;

    //used to hold information for this button (mainly the position to move to)
    Dictionary<Button, ButtonInfo> buttonList = new Dictionary<Button, ButtonInfo>();

    [Header("Spectator Info")]
    [ReadOnly]
    public SpectatorController spectatorController;

    [Header("Leaderboard Data")]
    [ReadOnly]
    public bool LeaderboardActive;

    [ReadOnly]
    public bool RaceActive;

    [ReadOnly]
    public List<KartController> kartIndex;

    [ReadOnly]
    public List<Button> buttonIndex;

    public List<Color> placeColors;

    #region MonoBehaviours

    /// <summary>
    /// Buttons must exist before the kart list is cleared so later lookups by button always find an
    /// entry.
    /// </summary>
    private void Start()
    {
        InitializeButtons();
        InitializeKartList();

        LeaderboardActive = false;
    }

    /// <summary>
    /// Any slot whose kart was destroyed is blanked here every frame, independent of the slower
    /// polling loop.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < buttonIndex.Count; i++)
        {
            // Children without a Button, or whose Button failed to initialize, have no entry.
            if (!buttonIndex[i] || !buttonList.TryGetValue(buttonIndex[i], out ButtonInfo thisButtonInfo))
            {
                continue;
            }

            if (!thisButtonInfo.kart)
            {
                if (thisButtonInfo.active)
                {
                    SetButtonToInactive(buttonIndex[i]);
                }
            }

        }

    }
    /// <summary>
    /// If no SpectatorController exists the polling coroutine is never started, so the panel stays
    /// idle while enabled.
    /// </summary>
    private void OnEnable()
    {
        if (!spectatorController)
        {
            spectatorController = FindObjectOfType<SpectatorController>();

            if (!spectatorController)
            {
                Debug.LogError("Clicked on a button, but can't find the spectator controller!");

                return;
            }
        }

        // Started by name so OnDisable can stop it by the same name.
        StartCoroutine("UpdateLeaderboard");
    }

    private void OnDisable()
    {
        // Clearing the flag lets UpdateLeaderboard start again on the next enable instead of
        // bailing out.
        StopCoroutine("UpdateLeaderboard");

        LeaderboardActive = false;
    }

    #endregion

    #region Code

    #region Setup

    void InitializeButtons()
    {
        //clear both lists to ensure they're blank
        buttonIndex.Clear();
        buttonList.Clear();

        //set each button child in the list
        for (int i = 0; i < transform.childCount; i++)
        {
            // Every child is added even without a Button, keeping buttonIndex aligned with child
            // order; such entries get no dictionary entry.
            buttonIndex.Add(transform.GetChild(i).GetComponent<Button>());

            if (buttonIndex[i])
            {
                //get the two text elements for each
                var name = transform.GetChild(i).Find("Name")?.GetComponent<TextMeshProUGUI>();
                var place = transform.GetChild(i).Find("Place")?.GetComponent<TextMeshProUGUI>();
                var rect = buttonIndex[i].GetComponent<RectTransform>();

                // A button missing either text or its rect is left out of buttonList, and the later
                // passes skip it.
                if (name && place && rect)
                {
                    //set the text to blank to start
                    name.text = "No Racer";
                    place.text = "-";

                    //set the default position for each button
                    Vector3 goalPosition = new Vector3(72.4f, 471);

                    //create a new struct to hold all info about this button
                    ButtonInfo newButton = new ButtonInfo(name, place, goalPosition, rect);

                    //add the button to the dictionary with the info struct as part of it
                    buttonList.Add(buttonIndex[i], newButton);

                    //set to non-interactable
                    buttonIndex[i].interactable = false;
                }

                else
                {
                    Debug.LogError("Button #" + i + " failed to initialize. Does it have a Name and Place?");
                }
            }
        }
    }
    #endregion

    #region Leaderboard Behaviors

    #region Button Handlers

    /// <summary>
    /// Assumes the slot has a kart; only wired as a listener after a kart is assigned.
    /// </summary>
    void ButtonClick(ButtonInfo thisButtonInfo)
    {
        if (!spectatorController)
        {
            spectatorController = FindObjectOfType<SpectatorController>();

            if (!spectatorController)
            {
                Debug.LogError("Clicked on a button, but can't find the spectator controller!");

                return;
            }
        }

        spectatorController.SetCurrentTarget(thisButtonInfo.kart.transform);
    }
    /// <summary>
    /// Walks slots in child order, enables those with a kart, and moves a button only when its
    /// place changes.
    /// </summary>
    void CheckButtons()
    {
        int currentPlacement = 0;
        for (int i = 0; i < buttonIndex.Count; i++)
        {
            int realCount = i + 1;
            Button thisButton = buttonIndex[i];
            ButtonInfo thisButtonInfo = thisButton ? buttonList.GetValueOrDefault(thisButton) : null;

            if (thisButtonInfo == null)
            {
                Debug.LogError("No button info found for button #" + realCount);
            }

            else if (!thisButtonInfo.completed)
            {
                if (thisButtonInfo.kart)
                {
                    if (!thisButton.interactable)
                    {
                        thisButton.interactable = true;
                    }

                    if (SceneManager.GetActiveScene().name == "RKR-Lobby" || SceneManager.GetActiveScene().name == "Esports-Lobby")
                    {
                        if (!thisButtonInfo.active)
                        {
                            SetButtonToDefault(thisButton, i);
                        }

                        continue;
                    }

                    if (!thisButtonInfo.active)
                    {
                        thisButtonInfo.active = true;
                    }

                    // A kart reporting a place below 1 gets a fallback place counted down from the
                    // kart total, e.g. 4 karts give 4, then 3.
                    if (thisButtonInfo.position != thisButtonInfo.kart.positionInRace)
                    {
                        if (thisButtonInfo.kart.positionInRace < 1)
                        {
                            thisButtonInfo.position = kartIndex.Count - currentPlacement++;
                        }

                        else
                        {
                            thisButtonInfo.position = thisButtonInfo.kart.positionInRace;
                        }

                        thisButtonInfo.goalPosition = GetCorrectScreenPosition(thisButton);
                        thisButtonInfo.placeNumber.text = thisButtonInfo.position.ToString();
                        StartCoroutine(MoveButton(thisButton, thisButtonInfo.goalPosition));
                    }

                    // Once completed, a slot is skipped by later passes and keeps its last place until
                    // its kart is gone.
                    if (thisButtonInfo.kart.complete)
                    {
                        thisButtonInfo.completed = true;
                    }
                }
            }

        }
    }
    /// <summary>
    /// Place 0 parks the button at the base height 471; otherwise each place moves it down, e.g.
    /// place 2 gives 471 - 140 - 2*28 = 275.
    /// </summary>
    Vector3 GetCorrectScreenPosition(Button button)
    {
        ButtonInfo thisButtonInfo = buttonList[button];
        float yPosition;

        if (thisButtonInfo.position != 0)
        {
            yPosition = 471 - verticalScreenOffset - (thisButtonInfo.position * buttonSpacing);
        }

        else
        {
            yPosition = 471;
        }

        Vector3 finalPosition = new Vector3(horizontalScreenOffset, yPosition);

        return finalPosition;
    }
    /// <summary>
    /// Resets a slot whose kart is gone and slides it back to the parked position.
    /// </summary>
    void SetButtonToInactive(Button button)
    {
        ButtonInfo thisButtonInfo = buttonList[button];

        //set button interactability
        button.interactable = false;

        //set button elements to blank
        thisButtonInfo.position = 0;
        thisButtonInfo.name.text = "No Racer";
        thisButtonInfo.placeNumber.text = "-";
        thisButtonInfo.active = false;
        thisButtonInfo.completed = false;

        thisButtonInfo.goalPosition = GetCorrectScreenPosition(button);

        StartCoroutine(MoveButton(button, thisButtonInfo.goalPosition));
    }

    /// <param name="i">iterator through checkbutton loop</param>
    void SetButtonToDefault(Button button, int i)
    {
        ButtonInfo thisButtonInfo = buttonList[button];

        thisButtonInfo.active = true;

        // Place counts down by slot index, e.g. with 5 karts slot 0 gets 5 and slot 1 gets 4.
        if (thisButtonInfo.position != kartIndex.Count - i)
        {
            thisButtonInfo.position = kartIndex.Count - i;

            thisButtonInfo.goalPosition = GetCorrectScreenPosition(button);

            thisButtonInfo.placeNumber.text = buttonList[button].position.ToString();

            StartCoroutine(MoveButton(button, thisButtonInfo.goalPosition));
        }
    }
    #endregion

    #region Button Updates
    void InitializeKartList()
    {
        kartIndex.Clear();
    }

    /// <summary>
    /// Drops destroyed karts, then fills empty slots with karts not yet listed, in slot order.
    /// </summary>
    void UpdateKarts()
    {
        int currentPlacement = 0;

        //go through all of the current karts in the list (in reverse) and check if the kart is still there
        List<KartController> reorderedList = new List<KartController>();

        //start at the end and work your way down so you don't have to worry about the position in the list changing after deletion
        for (int i = kartIndex.Count - 1; i >= 0; --i)
        {
            // Destroyed Unity objects compare false here, so this removes karts whose objects are
            // gone.
            if (!kartIndex[i])
            {
                kartIndex.RemoveAt(i);
            }

            else
            {
                reorderedList.Add(kartIndex[i]);
            }
        }

        // The rebuilt list holds the surviving karts in reverse of their previous order.
        kartIndex = reorderedList;

        //go through each button
        for (int i = 0; i < buttonIndex.Count; i++)
        {
            // Incremented once per slot, so each slot shows its own place number.
            currentPlacement++;
            //get the info for this button
            Button thisButton = buttonIndex[i];
            if (!thisButton || !buttonList.TryGetValue(thisButton, out ButtonInfo thisButtonInfo))
            {
                continue;
            }

            //is there already a kart assigned?
            if (thisButtonInfo.kart)
            {
                //we've already done all the checking for this, so just update the place number
                thisButtonInfo.placeNumber.text = currentPlacement.ToString();

                continue;
            }

            //assign a new kart
            KartController newKart = FindNewKart();

            //check if empty
            if (!newKart)
            {
                //remove from the dictionary
                thisButtonInfo.kart = null;

                //set the position to nothing
                thisButtonInfo.position = 0;

                continue;
            }

            //assign the kart
            thisButtonInfo.kart = newKart;

            //add to the dicitonary of karts
            kartIndex.Add(newKart);

            //assign the name of this karts owner
            string myName = "Racer";

            if (thisButtonInfo.kart.photonView)
            {
                PhotonView pv = thisButtonInfo.kart.photonView;

                // DisplayName comes from the owner's Photon custom properties; without it the slot
                // keeps "Racer".
                pv.Owner.CustomProperties.TryGetValue("DisplayName", out object _name);

                if (_name != null)
                {
                    myName = _name as string;
                }
            }
            
            thisButtonInfo.name.text = myName;

            //assign the place number
            thisButtonInfo.placeNumber.text = currentPlacement.ToString();

            //assign the button event
            thisButton.onClick.RemoveAllListeners();

            // The lambda captures this slot's info, so a click follows whatever kart the slot
            // holds at that time.
            thisButton.onClick.AddListener(() => ButtonClick(thisButtonInfo));

            //move it to the bottom of the screen
            thisButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(72.4f, 471);
        }
    }
    /// <summary>
    /// Returns the first scene kart not already tracked, or null when all are listed.
    /// </summary>
    KartController FindNewKart()
    {
        KartController[] karts = FindObjectsOfType<KartController>();

        foreach (KartController k in karts)
        {
            if (!kartIndex.Contains(k))
            {
                return k;
            }
        }

        return null;
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// Guards against a second copy running; the flag is only reset in OnDisable.
    /// </summary>
    IEnumerator UpdateLeaderboard()
    {
        if (LeaderboardActive)
        {
            Debug.LogError("Leaderboard is already active!");

            yield break;
        }

        LeaderboardActive = true;

        while (true)
        {
            //first, check if any new karts have entered the session
            if (allowLeaderboardUpdates)
            {
                KartController[] karts = FindObjectsOfType<KartController>();

                // Karts are only re-scanned when the count changes, so a swap with an equal count
                // goes unnoticed here.
                if (karts.Length != kartIndex.Count)
                {
                    if (karts.Length < kartIndex.Count)
                    {
                        Debug.Log("Player has left the game...");
                    }

                    else
                    {
                        Debug.Log("Player has joined the game!");
                    }

                    UpdateKarts();
                }

                //go through other buttons, which will already have a kart assigned
                CheckButtons();
            }

            yield return new WaitForSeconds(updateFrequency);

        }
    }

    /// <summary>
    /// A move requested while one is running is dropped; the running one then moves on to the
    /// slot's latest goal.
    /// </summary>
    IEnumerator MoveButton(Button button, Vector3 endPosition)
    {
        //set it to moving
        ButtonInfo buttonInfo = buttonList[button];

        if (buttonInfo.moving)
        {
            //if we're already moving, then stop
            yield break;
        }

        buttonInfo.moving = true;

        float currentTime = 0;
        Vector3 startPosition = buttonInfo.rectTransform.anchoredPosition;

        while (currentTime <= buttonMoveTime)
        {
            currentTime += Time.deltaTime;

            // percent can exceed 1 on the last frame; the final assignment below snaps to the
            // exact target.
            float percent = currentTime / buttonMoveTime;

            Mathf.Clamp(percent, 0, buttonMoveTime);

            buttonInfo.rectTransform.anchoredPosition = Vector3.Lerp(startPosition, endPosition, percent);

            yield return null;
        }

        buttonInfo.rectTransform.anchoredPosition = endPosition;

        buttonInfo.moving = false;

        if (buttonInfo.goalPosition != endPosition)
        {
            StartCoroutine(MoveButton(button, buttonInfo.goalPosition));
        }

        yield return null;
    }
    #endregion

    #endregion
    #endregion
}
