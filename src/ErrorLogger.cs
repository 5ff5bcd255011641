/*
 * Appends each Unity error and exception, from any thread, to log.txt in the working directory,
 * with a UTC timestamp and a stack trace per entry. It also writes an end-of-execution banner when
 * the application quits. Awake sets the static path, so the static WriteToLog needs an instance to
 * have woken first. The logError and logException flags raise one test error or exception on the
 * next frame and then clear themselves.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ErrorLogger : MonoBehaviour
{
    public bool logError;
    public bool logException;
    static string path;
    private static Dictionary<string, float> sent;
    static readonly object fileLock = new object();

    private void Awake()
    {
        path = Path.Combine(Directory.GetCurrentDirectory(), "log.txt");
        sent = new Dictionary<string, float>();
    }

    private void OnEnable()
    {
        // The threaded event fires for messages from any thread, which is why file writes go
        // through fileLock.
        Application.logMessageReceivedThreaded += HandleLog;
    }

    private void OnDisable()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    private void OnApplicationQuit()
    {
        LogEndOfExcution();
    }

    private void Update()
    {
        if (logError)
        {
            Debug.LogError("testing log error handling");
            logError = false;
        }

        if (logException)
        {
            Debug.LogException(new System.Exception("testing exception handling"));
            logException = false;
        }
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Warnings, asserts and plain logs are ignored.
        if (type == LogType.Error || type == LogType.Exception)
            LogEverywhereICan(logString, stackTrace);
    }

    public static void WriteToLog(string message)
    {
        // A direct call has no stack trace supplied by Unity, so the caller's current one is
        // captured here.
        LogEverywhereICan(message, UnityEngine.StackTraceUtility.ExtractStackTrace());
        // print raises a plain log message, which HandleLog skips, so this message is not written
        // to the file twice.
        print(message);
    }

    static void LogEverywhereICan(string logString, string stackTrace)
    {
        // Threads logging at once take turns, so no write finds the file still open.
        lock (fileLock)
        {
            LogToFileOnSystem(logString, stackTrace);
        }
    }

    static bool CanISendToServer(string stackTrace)
    {
        RemoveOldSends();

        foreach (var s in sent)
        {
            if (s.Key == stackTrace)
                return false;
        }

        return true;
    }

    static void RemoveOldSends()
    {
        var keysToRemove = new List<string>();
        foreach (var s in sent)
        {
            // Each value is an expiry time, and any entry whose time has passed is dropped.
            if (s.Value < Time.unscaledTime)
            {
                keysToRemove.Add(s.Key);
            }
        }
        // Keys are removed after the loop because a Dictionary cannot be changed while it is being
        // enumerated.
        for (int i = 0; i < keysToRemove.Count; i++)
        {
            sent.Remove(keysToRemove[i]);
        }
    }

    static void LogToFileOnSystem(string message, string stackTrace)
    {
        // A new file gets a header line and a blank line before its first entry.
        if (!File.Exists(path))
        {
            using (StreamWriter sw = File.CreateText(path))
            {
                sw.WriteLine("Welcome to the error log!");
                sw.WriteLine("");
            }
        }
        using (StreamWriter sw = File.AppendText(path))
        {
            sw.WriteLine("UTC: " + System.DateTime.UtcNow);
            sw.WriteLine(message);
            sw.WriteLine(stackTrace);
            sw.WriteLine();
        }
    }

    void LogEndOfExcution()
    {
        using (StreamWriter sw = File.AppendText(path))
        {
            sw.WriteLine("////////////////");
            sw.WriteLine("END OF EXECUTION");
            sw.WriteLine("////////////////");
            sw.WriteLine("");
        }
    }
}
