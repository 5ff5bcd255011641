/*
 * Counts network messages reported through IncrementNumberOfMessages and, when debugging is on,
 * logs the count about once per second of unscaled time, then resets it.
 */
using UnityEngine;

public class PhotonDebugger : MonoBehaviour
{
    private static int numberOfMessages;
    private float nextTimeToDebug;
    public bool enableDebug;
    public bool enableDebugName;
    public static bool debug;
    public static bool debugName;
    private void Start()
    {
        debug = enableDebug;
        debugName = enableDebugName;
    }

    private void Update()
    {
        // Copied each frame so Inspector toggles take effect during play;
        // IncrementNumberOfMessages reads these static copies.
        debug = enableDebug;
        debugName = enableDebugName;
        if(Time.unscaledTime > nextTimeToDebug)
        {
            if(debug)
                Debug.LogError($"Messages sent this second: {numberOfMessages}");
            nextTimeToDebug = Time.unscaledTime + 1;
            numberOfMessages = 0;
        }
    }

    public static void IncrementNumberOfMessages(string name = "")
    {
        if(name != "" && debug && debugName)
        {
            Debug.LogError(name);
        }
        numberOfMessages++;
    }
}
