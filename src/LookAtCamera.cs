using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs in edit mode too; ColorSelect picks colorVal from testColors in the inspector.
/// </summary>
[ExecuteAlways]
public class LookAtCamera : MonoBehaviour
{
    public Color[] testColors;
    public Color myColor;
    public Color myOtherColor;

    [ColorSelect("colorVal", "testColors")]
    public int colorVal;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
