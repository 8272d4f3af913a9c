/*
 * Counts up from a set number of seconds by adding the whole seconds of UTC time passed since the
 * setter ran, and formats the total as HH:MM:SS.
 */
using System;
using UnityEngine;
public class DeltaTimer
{
    private int mSeconds;

    private System.DateTime date = System.DateTime.UtcNow;

    public int seconds
    {
        get
        {

            // For example, a value of 10 read 5.9 s later gives 10 + 5 = 15, shown as 00:00:15.
            return mSeconds + (int)((System.DateTime.UtcNow - date).TotalSeconds);
        }
        set
        {
            mSeconds = value;
            date = System.DateTime.UtcNow;
        }
    }

    public override  string ToString()
    {
        return TransformSecToTime(this.seconds);
    }
	
	
	
    /// <summary>
    /// Formats the same way as CountdownTimer.TransformSecToTime, so hours above 99 simply take
    /// more digits.
    /// </summary>
    public static string TransformSecToTime(int sec)
    {
        string s;
        int h = sec / 3600;
        if (h < 10)
        {
            s = "0" + h.ToString() + ":";
        }
        else
        {
            s = h.ToString() + ":";
        }

        int min = (sec % 3600) / 60;
        if (min < 10)
        {
            s = s + "0" + min.ToString() + ":";
        }
        else
        {
            s = s + min.ToString() + ":";
        }

        int msec = (sec % 60);
        if (msec < 10)
        {
            s = s + "0" + msec.ToString();

        }
        else
        {
            s = s + msec.ToString();
        }

        return s;

    }



}
