/*
 * Holds inspector state for a level editor: boolean fields drawn through BoolToButton attributes,
 * and auto-save settings. ExecuteInEditMode makes Unity run its callbacks in the editor too. The
 * class declares only fields, with no behaviour of its own.
 */
using System.Linq; // Allows operations on lists


using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;

using Photon.Pun;

[ExecuteInEditMode]
public class LevelEditor : MonoBehaviour
{
    #region Variables
    [HideInInspector]
    public bool levelError;

    [BoolToButton("savePrefab", "Save Prefab")]
    public bool savePrefab;
    [BoolToButton("", "")]
    public bool emptyBool;

    [BoolToButton("exportLevel", "Export Prefab")]
    public bool exportLevel;
    [BoolToButton("", "")]
    public bool emptyBool2;

    private string myLevelName = "";

    public bool autoSaveLevel = true;
    [VariableToggle("autoSaveLevel", false)]
    public float autoSaveTimeValue = 60;

    float autoSaveTimer;

    bool initialSave;

    [HideInInspector]
    public bool holdUpdate = true;

    #endregion
}
