/*
 * Spins its object 5 degrees per second about its local up axis while canRot is true; Launcher
 * clears canRot once the local racer spawns.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    Vector3 rot;
    public bool canRot = true;

    void Start()
    {
        canRot = true;
    }

    void Update()
    {
        if (canRot)
        transform.Rotate(Vector3.up * 5 * Time.deltaTime);
    }
}
