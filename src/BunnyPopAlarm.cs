/*
 * Schedules local notifications through the alarm service. These cover daily play reminders, a
 * daily-reward reminder, a spin-ready reminder and two countdown warnings each for a special offer
 * and a holiday pack. RegisterAlarm is the full reschedule: it clears all alarms and then calls
 * each register method in turn. Each register method reads the stored notice flag and returns
 * without scheduling when notifications are off. Fire times come from PlayerPrefs strings, the
 * saved record or today's date. The offer warnings are only set while their deadline is at least
 * one hour away.
 */
using UnityEngine;
using System;
using Data;

public static class BunnyPopAlarm
{
    /// <summary>
    /// Hour of day, on the 24-hour clock, at which each daily reminder fires.
    /// </summary>
    private const int DAILY_ALARM_HOUR = 19;

    public static void RegisterAlarm()
    {
        // Clearing first keeps alarms from an earlier call, or ones the current state no longer
        // wants, from surviving, since the register methods below only add.
        AllUnRegister();
        RegisterDailyAlarm();
        RegisterRewardDailyAlarm();
        RegisterSpinAlarm();
        RegisterSpecialOfferAlarm();
        RegisterXmasPackAlarm();
    }

    public static void RegisterDailyAlarm()
    {
        if (!DataContainer<Root>.Data.userdata.record.notice)
            return;

        string title = "Bubble Pop";
        string[] bodys = new string[]
        {
            "⭐ Bubble Pop! is the best way to pass time.⭐",
            "⏰ Let's have a BUBBLE TIME! ⏰",
            "⏰ It's time to play Bubble Pop! ⏰",
            "⏰ It's time to train your brain with us! ⏰",
            "⭐ Come back and pop more bubbles! ⭐"
        };
        // One reminder for today plus each of the next 30 days. Each has its own numbered ID so
        // the alarms don't replace each other. Day 0 is today at 19:00, which can already be past
        // when this runs in the evening.
        for (int i = 0; i < 31; ++i)
        {
            int idx = UnityEngine.Random.Range(0, bodys.Length);
           
            PriveLio.Alarm.Register(
                "DailyAlarm"+i,
                title,
                bodys[UnityEngine.Random.Range(0, 5)],
                GetFireTickAfterDays(i));
        }
    }

    public static void RegisterRewardDailyAlarm()
    {
        if (!DataContainer<Root>.Data.userdata.record.notice)
            return;

        // "NONE" is the fallback meaning no reward time was ever stored, and then no reminder is
        // set.
        string key = PlayerPrefs.GetString("REWARD_TIME", "NONE");
        if (key.Equals("NONE"))
            return;

        string reward_time = PlayerPrefs.GetString("REWARD_TIME", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
        DateTime tryReward_dt = DateTime.Parse(reward_time);

        string title = "Bubble Pop";
        string body = "✨ Claim your daily reward and pop more bubbles! ✨";

        // Fires exactly one day after the stored time, so a reward taken at 10:00 is announced at
        // 10:00 the next day.
        PriveLio.Alarm.Register("DailyRewardAlarm", title, body, tryReward_dt.AddDays(1d));
    }
    
    public static void RegisterSpinAlarm()
    {
        // Unregistered before the checks, so calling this alone still drops an old spin alarm when
        // notifications are off or no time is stored.
        PriveLio.Alarm.Unregister("SpinAlarm");

        if (!DataContainer<Root>.Data.userdata.record.notice)
            return;

        string spinRewardTime = PlayerPrefs.GetString("SPIN_REWARD_TIME", "NONE");
        if (spinRewardTime.Equals("NONE"))
            return;

        // The stored value is the time the spin becomes ready, so it is used unchanged as the fire
        // time.
        DateTime tryReward_dt = DateTime.Parse(spinRewardTime);

        string title = "Bubble Pop";
        string body = "⚡Spin to Win⚡ Your 'Lucky Spin' is ready!";

        PriveLio.Alarm.Register("SpinAlarm", title, body, tryReward_dt);
    }

    public static void RegisterSpecialOfferAlarm()
    {
        if (!DataContainer<Root>.Data.userdata.record.notice)
            return;

        if(!DataContainer<Root>.Data.userdata.record.isOpendSpecialOffer)
            return;

        if (DataContainer<Root>.Data.userdata.record.specialOfferImpressionTime.Equals("NONE"))
            return;

        // No warnings once the offer item is already in the wallet.
        if (PriveLio.Wallet.GetItemCount("specialoffer1") > 0)
            return;

        DateTime convertTime = new DateTime();
        // On a failed parse convertTime is DateTime.MinValue, so timeSpan is negative and neither
        // warning below is registered.
        DateTime.TryParse(DataContainer<Root>.Data.userdata.record.specialOfferImpressionTime, out convertTime);

        // specialOfferImpressionTime is treated as the offer's end, and the whole hours left
        // decide which warnings still lie ahead. With 30 hours left both are set, and with 5 hours
        // left only the one-hour warning is set. The (int) cast truncates, so 0.9 hours left sets
        // none.
        TimeSpan timeSpan = convertTime - DateTime.Now;
        if ((int)timeSpan.TotalHours >= 24)
        {
            DateTime dt = convertTime.AddDays(-1d); 
            string title = "Bubble Pop";
            string body = "⭐Only 1 Day Left⭐Last chance to buy a special offer!";
            PriveLio.Alarm.Register("SpecialOfferAlarm1", title, body, dt);
        }
        if((int)timeSpan.TotalHours >= 1)
        {
            DateTime dt = convertTime.AddHours(-1d);
            string title = "Bubble Pop";
            string body = "⭐Only 1 Hour left!⭐Last chance to buy a special offer!";
            PriveLio.Alarm.Register("SpecialOfferAlarm2", title, body, dt);
        }
    }

    public static void RegisterXmasPackAlarm()
    {
        if (!DataContainer<Root>.Data.userdata.record.notice)
            return;

        if (!DataContainer<Root>.Data.userdata.record.isOpendHolidayPack)
            return;

        if (DataContainer<Root>.Data.userdata.record.isBuyHolidayPack)
            return;

        // Deadline is midnight at the start of 26 December of the current year. After it passes,
        // timeSpan is negative and nothing is registered.
        DateTime endDate = DateTime.Parse(DateTime.Today.Year +"/12/26"); 

        TimeSpan timeSpan = endDate - DateTime.Now;

        // Same thresholds as the special offer: 24 or more whole hours left adds the one-day
        // warning, and 1 or more adds the one-hour warning.
        if ((int)timeSpan.TotalHours >= 24)
        {
            DateTime twenty_four_hours_left = endDate.AddDays(-1d);
            string title = "Bubble Pop";
            string body = "⭐Holiday Pack⭐ 1 Day Left. on't Miss It!";
            PriveLio.Alarm.Register("HolidayPackAlarm1", title, body, twenty_four_hours_left);
        }

        if ((int)timeSpan.TotalHours >= 1)
        {
            DateTime onehour_left = endDate.AddHours(-1d);
            string title = "Bubble Pop";
            string body = "⭐Holiday Pack⭐  1 Hour Left. Don't Miss It!";
            PriveLio.Alarm.Register("HolidayPackAlarm2", title, body, onehour_left);
        }
    }

    private static DateTime GetFireTickAfterDays(int days)
    {
        // Adds the days to now, then replaces the time of day with DAILY_ALARM_HOUR. So days = 2
        // at any hour gives the day after tomorrow at 19:00:00.
        DateTime time = DateTime.Now;
        time = time.AddDays(days);
        return new DateTime(time.Year, time.Month, time.Day, DAILY_ALARM_HOUR, 0, 0);
    }

    public static void AllUnRegister()
    {
        PriveLio.Alarm.AllUnregister();
    }
}
