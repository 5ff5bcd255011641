using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// This class logs debug information to file system
public class GameErrorLogger : MonoBehaviour
{
    public bool logError;
    public bool logException;

    /// <summary>
    /// Static so that WriteToLog can reach it without an instance; it stays unset until some
    /// instance has run Awake.
    /// </summary>
    private static string path;
    private static Dictionary<string, float> sent;
    private static readonly object fileLock = new object();

    /// <summary>
    /// Path and dictionary are set here, so file logging needs an enabled logger in the scene
    /// before any write.
    /// </summary>
    private void Awake()
    {
        path = Path.Combine(Environment.CurrentDirectory, "log.txt");
        sent = new Dictionary<string, float>();
    }

    void OnEnable()
    {
        // The threaded event can fire from worker threads, so HandleLog and the file writes may
        // run off the main thread.
        Application.logMessageReceivedThreaded += HandleLog;
    }

    void OnDisable()
    {
        // Unsubscribing keeps a disabled or destroyed logger from still receiving log callbacks.
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    void OnApplicationQuit()
    {
        LogEndOfExcution();
    }

    void Update()
    {
        // Inspector toggles fire one test entry each and reset at once, so every tick logs only
        // one line.
        if (logError)
        {
            Debug.LogError("testing log error handling");
            logError = false;
        }

        if (logException)
        {
            Debug.LogException(new Exception("testing exception handling"));
            logException = false;
        }
    }

    /// <summary>
    /// Determine where to send error logs
    /// </summary>
    /// <param name="logString"></param>
    /// <param name="stackTrace"></param>
    /// <param name="type"></param>
    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Only errors and exceptions reach the file; plain logs and warnings are dropped.
        if (type == LogType.Error || type == LogType.Exception)
        {
            LogEverywhereICan(logString, stackTrace);
        }
    }

    /// <summary>
    /// Write directly to the file system from an external class
    /// </summary>
    /// <param name="message"></param>
    public static void WriteToLog(string message)
    {
        // The stack trace is taken here, so it points at the caller of WriteToLog.
        LogEverywhereICan(message, UnityEngine.StackTraceUtility.ExtractStackTrace());
        // print also raises a plain log message, which HandleLog ignores, so the text is not
        // written to the file twice.
        print(message);
    }

    /// <summary>
    /// Write to file system
    /// </summary>
    /// <param name="logString"></param>
    /// <param name="stackTrace"></param>
    private static void LogEverywhereICan(string logString, string stackTrace)
    {
        // Threads logging at once take turns, so no write finds the file still open.
        lock (fileLock)
        {
            LogToFileOnSystem(logString, stackTrace);
        }
    }

    /// <summary>
    /// Returns false while the same stack trace is still stored in sent; stale entries are purged
    /// first.
    /// </summary>
    private static bool CanISendToServer(string stackTrace)
    {
        RemoveOldSends();
        foreach (var item in sent)
        {
            if (item.Key == stackTrace)
            {
                return false;
            }
        }

        return true;
    }

    private static void RemoveOldSends()
    {
        List<string> deleteLater = new List<string>();
        foreach (var item in sent)
        {
            // The stored float is an expiry time; entries whose unscaled time has passed are
            // removed.
            if (item.Value < Time.unscaledTime)
            {
                deleteLater.Add(item.Key);
            }
        }

        // Keys are removed after the loop because changing a Dictionary while enumerating it
        // throws.
        for (var i = 0; i < deleteLater.Count; i++)
        {
            sent.Remove(deleteLater[i]);
        }    
    }

    // When the app first opens, create the file. Then writes to it throughout execution
    private static void LogToFileOnSystem(string message, string stackTrace)
    {
        // The header is written only when the file is new; later runs append to the same file.
        if (!File.Exists(path))
        {
            using (var newFile = File.CreateText(path))
            {
                newFile.WriteLine("Welcome to the error log!");
                newFile.WriteLine("");
            }
        }

        // The file is opened and closed on every entry, so each entry is on disk even after a
        // crash.
        using (var outputFile = File.AppendText(path))
        {
            outputFile.WriteLine("UTC: " + DateTime.UtcNow);
            outputFile.WriteLine(message);
            outputFile.WriteLine(stackTrace);
            outputFile.WriteLine();
        }
    }

    private void LogEndOfExcution()
    {
        // Uses the path set in Awake; it marks where one run ends inside the shared file.
        using (var outputFile = File.AppendText(path))
        {
            outputFile.WriteLine("////////////////");
            outputFile.WriteLine("END OF EXECUTION");
            outputFile.WriteLine("////////////////");
            outputFile.WriteLine("");
        }
    }
}
