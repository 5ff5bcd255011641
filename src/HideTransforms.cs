/*
 * Hides or shows chosen descendants in the Hierarchy window on each inspector change, following
 * hideChildren Objects. Both walks start at this transform and recurse; they change only children
 * whose flags are exactly None or exactly HideInHierarchy, leaving other flag combinations
 * untouched.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteAlways]
public class HideTransforms : MonoBehaviour
{
    public bool hideChildObjects = true;

    private void OnValidate()
    {
        if (hideChildObjects)
        {
            HideChildren(transform);
        }
        else
        {
            UnhideChildren(transform);
        }
    }

    void HideChildren(Transform sourceObj)
    {
        foreach (Transform child in sourceObj)
        {
            // Each direct child of a StartFinish or TrackManager object is hidden, and its subtree
            // is then skipped.
            if (sourceObj.tag == "StartFinish" || sourceObj.tag == "TrackManager")
            {
                if (child.hideFlags == HideFlags.None)
                {
                    child.hideFlags = HideFlags.HideInHierarchy;
                    continue;
                }
            }
            // Pivot and Icon children at any depth are hidden and not descended into.
            if (child.name == "Pivot" || child.name == "Icon")
            {
                if (child.hideFlags == HideFlags.None)
                {
                    child.hideFlags = HideFlags.HideInHierarchy;
                    continue;
                }
            }
            // The walk does not go into Pivot and Icon children that were already hidden.
            if (child.name != "Pivot" && child.name != "Icon")
            {
                if (child.childCount > 0)
                {
                    HideChildren(child);
                }
            }
        }
    }

    void UnhideChildren(Transform sourceObj)
    {
        foreach (Transform child in sourceObj)
        {
            if (sourceObj.tag == "StartFinish" || sourceObj.tag == "TrackManager")
            {
                // Only flags of exactly HideInHierarchy are cleared, reversing HideChildren, so
                // such objects hidden by other code are shown too.
                if (child.hideFlags == HideFlags.HideInHierarchy)
                {
                    child.hideFlags = HideFlags.None;
                    continue;
                }
            }
            if (child.name == "Pivot" || child.name == "Icon")
            {
                if (child.hideFlags == HideFlags.HideInHierarchy)
                {
                    child.hideFlags = HideFlags.None;
                    continue;
                }
            }
            // Recursing here lets Pivot and Icon objects at any depth be reached.
            if (child.name != "Pivot" && child.name != "Icon")
            {
                if (child.childCount > 0)
                {
                    UnhideChildren(child);
                }
            }
        }
    }
}
