/*
 * Exposes two functions bound through DllImport("__Internal"), as WebGL builds use for
 * browser-side code: a flag that is true only for the exact string "true", and a JSON string
 * parsed with SimpleJSON.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using SimpleJSON;

public class QueryParamsHandler : MonoBehaviour
{
    [DllImport("__Internal")]
    private static extern string CheckIfCreatorCorps();

    public static bool IsCreatorCorps()
    {
        if (CheckIfCreatorCorps() != "true")
        {
            return false;
        }
        return true;
    }

    [DllImport("__Internal")]
    private static extern string GetMoodleDetails();

    public static JSONNode GetMoodleData()
    {
        return JSON.Parse(GetMoodleDetails());
    }
}
