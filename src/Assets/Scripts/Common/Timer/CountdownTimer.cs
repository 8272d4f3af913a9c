/*
 * Counts down from a set number of seconds by comparing against the UTC time when the setter ran.
 * Static helpers format seconds as text.
 */
using System;
using UnityEngine;

public class CountdownTimer
{
    private int seconds;
    private System.DateTime date = System.DateTime.UtcNow;

    public int Seconds
    {
        get
        {
            // Elapsed time is cut to whole seconds and the result never goes below zero. For
            // example, a value of 90 read 30.7 s later gives 90 - 30 = 60.
            int delta = seconds - (int)((System.DateTime.UtcNow - date).TotalSeconds);
            return Math.Max(delta, 0);
        }
        set
        {
            seconds = value;
            date = System.DateTime.UtcNow;
        }
    }

    public override string ToString()
    {
        return TransformSecToTime(this.Seconds);
    }
	
	/// <summary>
	/// Takes milliseconds and shows days, hours and minutes, each padded to two digits, with
	/// seconds dropped. For example, 90061000 gives 01天01时01分.
	/// </summary>
	public static string TransformSecToTimeDay(long millssec)
	{
		string s;
		int sec = (int) (millssec/1000);
		
		int day = sec/(24*3600);
		if (day < 10)
		{
			s = "0" + day.ToString()+ "天";
		}
		else
		{
			s = day.ToString () + "天";
		}
		
		int h = (sec % (24 * 3600)) / 3600;
		if (h < 10)
		{
			s = s + "0" + h.ToString() + "时";
		}
		else
		{
			s = s + h.ToString () + "时";
		}
		
		int min = (sec % (3600)) / 60;
		if (min < 10)
		{
			s = s + "0" + min.ToString() + "分";
		}
		else
		{
			s = s + min.ToString () + "分";
		}
		
		return s;
	}
	
    /// <summary>
    /// Formats as HH:MM:SS without wrapping hours, so 90000 gives 25:00:00.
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
