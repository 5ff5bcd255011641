using UnityEngine;

/// <summary>
/// Vertex data for a track segment 8 units long on z, from front z=8 to back z=0. Walls sit 1 unit
/// thick on each side, from x -13 to -12 and from 12 to 13.
/// </summary>
public class AdaptiveTrack : MonoBehaviour
{
    [Header("Outer Left Positions")]
    //The shape of the outeror the left side of the track when the track is at its first checkpoint
    [ReadOnly] public Vector3 outerLeftTopFront = new Vector3(-13.0f, 1.0f, 8.0f);
    [ReadOnly] public Vector3 outerLeftTopBack = new Vector3(-13.0f, 1.0f, 0.0f);
    [ReadOnly] public Vector3 outerLeftBottomFront = new Vector3(-13.0f, -0.5f, 8.0f);
    [ReadOnly] public Vector3 outerLeftBottomBack = new Vector3(-13.0f, -0.5f, 0.0f);
    //The collider shape for the outer left side of the track
    [ReadOnly] public Vector3 outerLeftTopFrontCol = new Vector3(-13.0f, 6.0f, 8.0f);
    [ReadOnly] public Vector3 outerLeftTopBackCol = new Vector3(-13.0f, 6.0f, 0.0f);

    [Header("Inner Left Positions")]
    //The shape of the inner on the left side of the track when the track is at its first checkpoint
    [ReadOnly] public Vector3 innerLeftTopFront = new Vector3(-12.0f, 1.0f, 8.0f);
    [ReadOnly] public Vector3 innerLeftTopBack = new Vector3(-12.0f, 1.0f, 0.0f);
    [ReadOnly] public Vector3 innerLeftBottomFront = new Vector3(-12.0f, -0.5f, 8.0f);
    [ReadOnly] public Vector3 innerLeftBottomBack = new Vector3(-12.0f, -0.5f, 0.0f);
    //The collider shape for the inner on the left side of the track
    [ReadOnly] public Vector3 innerLeftTopFrontCol = new Vector3(-12.0f, 6.0f, 8.0f);
    [ReadOnly] public Vector3 innerLeftTopBackCol = new Vector3(-12.0f, 6.0f, 0.0f);

    [Header("Middle Positions")]
    ////The vertexes of the floor in the middle of the track
    [ReadOnly] public Vector3 innerLeftMidFront = new Vector3(-12.0f, 0, 8.0f);
    [ReadOnly] public Vector3 innerLeftMidBack = new Vector3(-12.0f, 0, 0);
    [ReadOnly] public Vector3 innerRightMidFront = new Vector3(12.0f, 0, 8.0f);
    [ReadOnly] public Vector3 innerRightMidBack = new Vector3(12.0f, 0, 0);

    [Header("Inner Right Positions")]
    //The shape of the inner track on the right side of the track when the track is at its first checkpoint
    [ReadOnly] public Vector3 innerRightTopFront = new Vector3(12.0f, 1.0f, 8.0f);
    [ReadOnly] public Vector3 innerRightTopBack = new Vector3(12.0f, 1.0f, 0.0f);
    [ReadOnly] public Vector3 innerRightBottomFront = new Vector3(12.0f, -0.5f, 8.0f);
    [ReadOnly] public Vector3 innerRightBottomBack = new Vector3(12.0f, -0.5f, 0.0f);
    //The collider shape for the inner track on the right side
    [ReadOnly] public Vector3 innerRightTopFrontCol = new Vector3(12.0f, 6.0f, 8.0f);
    [ReadOnly] public Vector3 innerRightTopBackCol = new Vector3(12.0f, 6.0f, 0.0f);

    [Header("Outer Right Positions")]
    //The shape of the outer on the right side of the track when the track is at its first checkpoint
    [ReadOnly] public Vector3 outerRightTopFront = new Vector3(13.0f, 1.0f, 8.0f);
    [ReadOnly] public Vector3 outerRightTopBack = new Vector3(13.0f, 1.0f, 0.0f);
    [ReadOnly] public Vector3 outerRightBottomFront = new Vector3(13.0f, -0.5f, 8.0f);
    [ReadOnly] public Vector3 outerRightBottomBack = new Vector3(13.0f, -0.5f, 0.0f);
    //The collider shape for the outer on the right side of the track
    [ReadOnly] public Vector3 outerRightTopFrontCol = new Vector3(13.0f, 6.0f, 8.0f);
    [ReadOnly] public Vector3 outerRightTopBackCol = new Vector3(13.0f, 6.0f, 0.0f);

    public Material[] mats;
}
