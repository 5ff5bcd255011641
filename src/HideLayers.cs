using UnityEngine;

public class HideLayers : MonoBehaviour
{
    [HideInInspector] public bool hideLayers = true;

    /// <summary>
    /// Runs on inspector changes in the editor; LockAndHide is empty, so the flag has no effect.
    /// </summary>
    private void OnValidate()
    {
        if (hideLayers)
        {
            LockAndHide();
        }
    }

    void LockAndHide()
    {
    }
}
