using System.Collections;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// The kart's drive values that the items change, its race standing, and the speed blur of a boost.
/// </summary>
public class KartController : MonoBehaviourPun
{
    public float acceleration = 120;
    public Transform kartNormal;
    public GameObject speedBlur;

    public int positionInRace;
    public bool complete;

    /// <summary>
    /// Shows the speed blur for the 3 s that a boost lasts.
    /// </summary>
    public void CallBlur()
    {
        StartCoroutine(Blur());
    }

    IEnumerator Blur()
    {
        speedBlur.SetActive(true);
        yield return new WaitForSeconds(3);
        speedBlur.SetActive(false);
    }
}
