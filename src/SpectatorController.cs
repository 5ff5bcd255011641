using UnityEngine;

/// <summary>
/// Moves the spectator's camera behind the kart being watched while enabled.
/// </summary>
public class SpectatorController : MonoBehaviour
{
    public Camera spectatorCamera;
    public Vector3 followOffset = new Vector3(0, 5, -10);

    Transform currentTarget;

    void LateUpdate()
    {
        if (currentTarget && spectatorCamera)
        {
            spectatorCamera.transform.position = currentTarget.position + currentTarget.rotation * followOffset;
            spectatorCamera.transform.LookAt(currentTarget);
        }
    }

    /// <summary>
    /// False, with an error logged, while the camera is not set.
    /// </summary>
    public bool VerifyDefaults()
    {
        if (!spectatorCamera)
        {
            Debug.LogError("The spectator controller has no camera set.");
            return false;
        }
        return true;
    }

    public void SpectateAnyPlayer()
    {
        KartController kart = FindObjectOfType<KartController>();
        if (kart)
        {
            SetCurrentTarget(kart.transform);
        }
    }

    public void SetCurrentTarget(Transform target)
    {
        currentTarget = target;
    }
}
