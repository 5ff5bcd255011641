using UnityEngine;

/// <summary>
/// The lobby track: the spawn spot of each racer, one child per actor number, and the start they face.
/// </summary>
public class TrackManagerScript : MonoBehaviour
{
    public Transform racerSpots;
    public Transform trackStart;
    public bool guiActive;

    /// <summary>
    /// The scene name of the level the match loads.
    /// </summary>
    public string selectedLevel;
}
