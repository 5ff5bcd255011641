using UnityEngine;

public class HideLayers : MonoBehaviour
{
    [HideInInspector] public bool hideLayers = true;

    /// <summary>
    /// Runs on inspector changes in the editor.
    /// </summary>
    private void OnValidate()
    {
        if (hideLayers)
        {
            LockAndHide();
        }
    }

    /// <summary>
    /// Locks and hides the "Level Editor" layer, on which GameInitializer keeps editor objects.
    /// </summary>
    void LockAndHide()
    {
#if UNITY_EDITOR
        int levelEditorLayer = 1 << LayerMask.NameToLayer("Level Editor");
        UnityEditor.Tools.lockedLayers |= levelEditorLayer;
        UnityEditor.Tools.visibleLayers &= ~levelEditorLayer;
#endif
    }
}
