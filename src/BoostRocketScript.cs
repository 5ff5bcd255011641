/*
 * Pressing either Shift key starts a boost if none is running. It marks the racer's item as used,
 * calls the kart's blur if a kart is assigned, and raises the racer's kart acceleration to 220 for
 * three seconds. It then restores 120, clears called and clears the racer's active item.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoostRocketScript : MonoBehaviour
{
    public RacerScript racer;
    public KartController kart;
    public bool called;
    private Coroutine boostKart;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.LeftShift)|| Input.GetKeyDown(KeyCode.RightShift))
        {
            if (!called)
            {
                called = true;
                racer.itemCanvas.itemActivated = true;
                if (kart)
                {
                    kart.CallBlur();
                }
                boostKart = StartCoroutine(BoostKart());
            }
        }
    }

    IEnumerator BoostKart()
    {
        racer.kart.acceleration = 220;
        yield return new WaitForSeconds(3);
        racer.kart.acceleration = 120;
        called = false;
        racer.SetActiveItem(-1);
    }

    /// <summary>
    /// Stops a running boost before it can restore acceleration or clear called. Callers must reset
    /// both themselves, as the mine and rocket hit coroutines do.
    /// </summary>
    public void CullBoost()
    {
        if (boostKart != null) 
        {
            StopCoroutine(boostKart);
            boostKart = null;
        }
    }
}
