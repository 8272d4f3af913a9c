/*
 * Drops messages whose level is below MinLevel and appends the context object's text in brackets
 * when one is given. ERROR and WARNING go to Unity's matching Debug calls, and every other level
 * goes to Debug.Log.
 */
using System;
using UnityEngine;

public enum LogLevel
{
    DEBUG = 0,
    INFO,
    WARNING,
    ERROR,
}

/// <summary>
/// 日志输出, 按级别转给 Debug
/// </summary>
public class Logger
{
    public static LogLevel MinLevel = LogLevel.DEBUG;

    public static void Out(string msg, LogLevel level = LogLevel.DEBUG, object ctx = null)
    {
        if (level < MinLevel)
        {
            return;
        }

        if (ctx != null)
        {
            msg = msg + " (" + ctx.ToString() + ")";
        }

        switch (level)
        {
            case LogLevel.ERROR:
                Debug.LogError(msg);
                break;
            case LogLevel.WARNING:
                Debug.LogWarning(msg);
                break;
            default:
                Debug.Log(msg);
                break;
        }
    }

    public static void Out(Type type, LogLevel level, string msg, object ctx)
    {
        // For example, typeof(ResManager), WARNING, "x" and 5 log the warning "[ResManager] x
        // (5)".
        Out("[" + type.Name + "] " + msg, level, ctx);
    }
}
