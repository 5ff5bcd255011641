/*
 * Hides this object's direct children from the Hierarchy window, in the editor too, on Start and
 * every inspector change; in three named scenes the children always stay visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class HideChildGameObjects : MonoBehaviour
{
    public List<Transform> objectsToHide;
    public bool hidden = true;

    void Start()
    {
        // Forcing the flag here means children are hidden again on each start, whatever the
        // inspector held.
        hidden = true;
        HideYoKids();
    }
    private void OnValidate()
    {
        HideYoKids();
    }

    void HideYoKids()
    {
        transform.hideFlags = HideFlags.None;
        if (hidden)
        {
            if (SceneManager.GetActiveScene().name != "Launcher")
            {
                if (SceneManager.GetActiveScene().name != "GameIsland")
                {
                    if (SceneManager.GetActiveScene().name != "Esports Launcher")
                    {
                        for (int i = 0; i < transform.childCount; i++)
                        {
                            transform.GetChild(i).hideFlags = HideFlags.HideInHierarchy;
                        }
                        return;
                    }
                }
            }
        }
                    // Reached when hidden is false or the scene is excluded.
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        transform.GetChild(i).hideFlags = HideFlags.None;
                    }   
    }
}
