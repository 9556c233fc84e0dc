/*
 * Keeps a clock as the epoch seconds from the last sync plus the seconds counted since then in
 * SpentTime. GetTime syncs from either the device clock or a text response from url. SetTime
 * stores the result and raises IsNewTimeArrived. Update then fires TimeRefreshed with the current
 * time once a subscriber exists. The day helpers compare the synced date string with a last-play
 * date kept in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class TimeManager : Singleton<TimeManager>
{
    public delegate void OnEventDelegate();
    public delegate void OnEventDelegate<T1>(T1 arg1);
    public delegate void OnEventDelegate<T1, T2>(T1 arg1, T2 arg2);

    public float SpentTime = 0;
    public bool IsNewTimeArrived;
    string _onlineDate;

    /// <summary>
    /// -1 means no sync has happened yet, and GetCurrentTime returns -1 until one does.
    /// </summary>
    public int EpochTime = -1;

    public string CountryCode = "kr";

    public bool IsUsingLocalTime = true;

    public string url = "http://time.example/freetime";

    public event OnEventDelegate<long> TimeRefreshed;

    public void AddDay()
    {
        // This needs a prior SetTime; the time of day is dropped, so the result is midnight of the
        // next day.
        DateTime dateTime = DateTime.ParseExact(_onlineDate, "yyyy-MM-dd", CultureInfo.CurrentCulture);
        dateTime = dateTime.AddDays(1);
        SetTime(dateTime);
    }

    void SetTime(DateTime dateTime)
    {
        EpochTime = (int)ToUnixTime(dateTime);
        SpentTime = 0;
        // Only the date is kept here; AddDay and the day-count helpers read this string.
        _onlineDate = dateTime.ToString("yyyy-MM-dd");
        IsNewTimeArrived = true;
    }

    void Update()
    {
        SpentTime += Time.deltaTime;

        if (IsNewTimeArrived)
        {
            // With no subscriber the flag stays true, so the event fires on the first frame after
            // one subscribes.
            if (TimeRefreshed != null)
            {
                TimeRefreshed(GetCurrentTime());
                IsNewTimeArrived = false;
            }
        }
    }

    public int GetCurrentTime()
    {
        // For example, EpochTime 1000 and SpentTime 12.7 give 1012.
        return EpochTime > 0 ? EpochTime + (int)SpentTime : -1;
    }

    public void GetTime()
    {
        if (IsUsingLocalTime)
        {
            SetTime(DateTime.Now);
            IsNewTimeArrived = true;
        }
        else
        {
            StartCoroutine(GetTimeLater());
        }
    }

    public IEnumerator GetTimeLater()
    {
        // The flag is cleared before the request, so no refresh fires until the new time is set.
        IsNewTimeArrived = false;
        WWW www = new WWW(url);
        yield return www;
        try
        {
            // Newlines are stripped because ParseExact rejects any extra characters around the
            // expected format.
            string tempOnlineDate = www.text.Replace("\n",string.Empty);
            // The parsed value has an unspecified kind, so ToUnixTime treats it as local time.
            SetTime(DateTime.ParseExact(tempOnlineDate, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture));
        }
        catch (Exception)
        {
            // Any parse failure calls GetTime again, which starts a new request unless
            // IsUsingLocalTime is true by then.
            GetTime();
        }
    }

    /// <summary>
    /// Matches capitalized or lowercase three-letter month names; any other string returns 12.
    /// </summary>
    int GetMonthIndex(string name)
    {
        if (name.Equals("Jan")) return 1;
        if (name.Equals("Feb")) return 2;
        if (name.Equals("Mar")) return 3;
        if (name.Equals("Apr")) return 4;
        if (name.Equals("May")) return 5;
        if (name.Equals("Jun")) return 6;
        if (name.Equals("Jul")) return 7;
        if (name.Equals("Aug")) return 8;
        if (name.Equals("Sep")) return 9;
        if (name.Equals("Oct")) return 10;
        if (name.Equals("Nov")) return 11;
        if (name.Equals("Dec")) return 12;

        if (name.Equals("jan")) return 1;
        if (name.Equals("feb")) return 2;
        if (name.Equals("mar")) return 3;
        if (name.Equals("apr")) return 4;
        if (name.Equals("may")) return 5;
        if (name.Equals("jun")) return 6;
        if (name.Equals("jul")) return 7;
        if (name.Equals("aug")) return 8;
        if (name.Equals("sep")) return 9;
        if (name.Equals("oct")) return 10;
        if (name.Equals("nov")) return 11;

        return 12;
    }

    public DateTime FromUnixTime(long unixTime)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTime);
    }

    public long ToUnixTime(DateTime time)
    {
        var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return (long)(time.ToUniversalTime() - epoch).TotalSeconds;
    }

    public void SetPushNotification(int seconds, string titleKey, string msgKey)
    {

    }

    /// <summary>
    /// Returns -1 before any sync. It returns 1 and saves today when no date is stored, 1 when the
    /// stored date differs from the synced one, and 0 otherwise.
    /// </summary>
    public int getDayCountFromLastPlayDay()
    {
        if (string.IsNullOrEmpty(_onlineDate))
        {
            return -1;
        }
        string lastDatestr = PlayerPrefs.GetString(StringKeys.LastPlayDate.ToString());
        if (string.IsNullOrEmpty(lastDatestr))
        {
            saveToday();
            return 1;
        }

        // In local mode this updates _onlineDate before the comparison; in online mode the request
        // finishes later, so the older date is compared.
        GetTime();

        DateTime lastDate = DateTime.ParseExact(lastDatestr, "yyyy-MM-dd", CultureInfo.CurrentCulture);
        DateTime onlineDate = DateTime.ParseExact(_onlineDate, "yyyy-MM-dd", CultureInfo.CurrentCulture);

            // A gap of any number of days still returns 1, not the count.
            if (lastDate.Date != onlineDate.Date)
            {
                return 1;
            }
        return 0;
    }
    /// <summary>
    /// Uses the device clock, not the synced time; for example, 18:30:00 leaves 5:30:00.
    /// </summary>
    public TimeSpan getTimeLeftToNextDay()
    {
        DateTime localtime = DateTime.Now;
        TimeSpan today = new TimeSpan(24, 0, 0);
        TimeSpan local = new TimeSpan(localtime.Hour, localtime.Minute, localtime.Second);
        TimeSpan timeLeft = today - local;

        return timeLeft;
    }

    public void saveToday()
    {
        // Nothing is written until a sync has set the date.
        if (!string.IsNullOrEmpty(_onlineDate))
        {
            PlayerPrefs.SetString(StringKeys.LastPlayDate.ToString(), _onlineDate);
        }
    }
}
