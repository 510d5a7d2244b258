/*
 * Stores DateTime values in PlayerPrefs as the decimal text of DateTime.ToBinary, because
 * PlayerPrefs has no 64-bit slot, and reads them back with a fallback. The key constants name the
 * current records. update_legacy_timestamps converts older records, kept as separate integer
 * fields per date part, into this form and deletes the old keys so each conversion happens once.
 * It must run before the new keys are read, or those reads fall back to their defaults.
 */
using UnityEngine;

public class TimeUtility
{
    /// <summary>
    /// Key names for the binary-encoded dates written by save_date_with_key and read by
    /// get_date_from_key.
    /// </summary>
    public const string INSTALL_TIME = "install_time";
    public const string TIER_POPUP_TIME = "tier_popup_time";
    public const string LOGOFF_TIME = "logoff_time";
    public const string SALE_01_ACTIVATION_TIME = "sale_01_activation_time";
    public const string SALE_01_START_TIME = "sale_01_start_time";

    // Fetches the datetime from a prefs key, or a default value if not set
    public static System.DateTime get_date_from_key(string key, System.DateTime default_date)
    {
        // The default is encoded the same way as stored values, so a missing key yields text that
        // parses straight back to default_date; default_long is then reused as the parse output.
        long default_long = default_date.ToBinary();
        string long_text = PlayerPrefs.GetString(key, default_long.ToString());
        // Text that is not a valid long falls through to default_date rather than throwing.
        if (System.Int64.TryParse(long_text, out default_long))
        {
            return System.DateTime.FromBinary(default_long);
        }
        else
        {
            return default_date;
        }
    }

    public static void save_date_with_key(string key, System.DateTime date)
    {
        // ToBinary keeps both the ticks and the DateTime Kind, so a local time comes back as local
        // from FromBinary.
        PlayerPrefs.SetString(key, date.ToBinary().ToString());
    }

    /// <summary>
    /// Each legacy group is detected by one field (the year, or the month for logoff); if that
    /// field exists, the rest are read with defaults, deleted, and replaced by one binary record.
    /// The groups are independent, and once the old keys are gone a repeat call changes nothing.
    /// </summary>
    public static void update_legacy_timestamps()
    {
        if (PlayerPrefs.HasKey("install_year"))
        {
            // The install record holds a date only, so the result is midnight of that day; a
            // missing month or day falls back to today's.
            System.DateTime install_date = new System.DateTime(PlayerPrefs.GetInt("install_year", System.DateTime.Now.Year),
                                                         PlayerPrefs.GetInt("install_month", System.DateTime.Now.Month),
                                                         PlayerPrefs.GetInt("install_day", System.DateTime.Now.Day));

            PlayerPrefs.DeleteKey("install_year");
            PlayerPrefs.DeleteKey("install_month");
            PlayerPrefs.DeleteKey("install_day");

            save_date_with_key(INSTALL_TIME, install_date);
        }

        if (PlayerPrefs.HasKey("tier_popup_year"))
        {
            // The old popup record kept no time of day, so the current hour, minute and second are
            // attached to the stored date.
            System.DateTime popup_date = new System.DateTime(PlayerPrefs.GetInt("tier_popup_year", 1970),
                                                             PlayerPrefs.GetInt("tier_popup_month", 1),
                                                             PlayerPrefs.GetInt("tier_popup_day", 1),
                                                             System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);

            PlayerPrefs.DeleteKey("tier_popup_year");
            PlayerPrefs.DeleteKey("tier_popup_month");
            PlayerPrefs.DeleteKey("tier_popup_day");

            save_date_with_key(TIER_POPUP_TIME, popup_date);
        }

        if (PlayerPrefs.HasKey("logoff_month"))
        {
            // The old logoff record had no year, so the current year is assumed and then corrected
            // below. A day past the month's end in this year (February 29) becomes its last day.
            System.DateTime logoff_time = new System.DateTime(System.DateTime.Now.Year,
                                                              PlayerPrefs.GetInt("logoff_month", System.DateTime.Now.Month),
                                                              Mathf.Min(PlayerPrefs.GetInt("logoff_day", System.DateTime.Now.Day), System.DateTime.DaysInMonth(System.DateTime.Now.Year, PlayerPrefs.GetInt("logoff_month", System.DateTime.Now.Month))),
                                                              PlayerPrefs.GetInt("logoff_hour", System.DateTime.Now.Hour),
                                                              PlayerPrefs.GetInt("logoff_minute", System.DateTime.Now.Minute),
                                                              System.DateTime.Now.Second);

            PlayerPrefs.DeleteKey("logoff_month");
            PlayerPrefs.DeleteKey("logoff_day");
            PlayerPrefs.DeleteKey("logoff_hour");
            PlayerPrefs.DeleteKey("logoff_minute");

            // Worked case: run on 10 March, a stored logoff of 20 November is first built as 20
            // November this year, which lies ahead of now, so it moves back one year. Month, then
            // day, hour and minute are compared, so only a time later than now is shifted; an
            // equal minute stays in this year.
            bool one_year_ago = false;
            if (logoff_time.Month > System.DateTime.Now.Month)
            {
                one_year_ago = true;
            }
            else if (logoff_time.Month == System.DateTime.Now.Month)
            {
                if (logoff_time.Day > System.DateTime.Now.Day)
                {
                    one_year_ago = true;
                }
                else if (logoff_time.Day == System.DateTime.Now.Day)
                {
                    if (logoff_time.Hour > System.DateTime.Now.Hour)
                    {
                        one_year_ago = true;
                    }
                    else if (logoff_time.Hour == System.DateTime.Now.Hour)
                    {
                        if (logoff_time.Minute > System.DateTime.Now.Minute)
                        {
                            one_year_ago = true;
                        }
                    }
                }
            }

            if (one_year_ago)
            {
                // AddYears keeps the month and day, except that 29 February becomes 28 February
                // when the earlier year is not a leap year.
                logoff_time = logoff_time.AddYears(-1);
            }

            save_date_with_key(LOGOFF_TIME, logoff_time);
        }

        if (PlayerPrefs.HasKey("sale_01_activation_year"))
        {
            // A missing sale field falls back to the matching part of DateTime.MaxValue, so a
            // record with only a year keeps that year and lands on 31 December at 23:59:59.
            System.DateTime sale_01_activation_time = new System.DateTime(PlayerPrefs.GetInt("sale_01_activation_year", System.DateTime.MaxValue.Year),
                                                                          PlayerPrefs.GetInt("sale_01_activation_month", System.DateTime.MaxValue.Month),
                                                                          PlayerPrefs.GetInt("sale_01_activation_day", System.DateTime.MaxValue.Day),
                                                                          PlayerPrefs.GetInt("sale_01_activation_hour", System.DateTime.MaxValue.Hour),
                                                                          PlayerPrefs.GetInt("sale_01_activation_minute", System.DateTime.MaxValue.Minute),
                                                                          PlayerPrefs.GetInt("sale_01_activation_second", System.DateTime.MaxValue.Second));

            PlayerPrefs.DeleteKey("sale_01_activation_year");
            PlayerPrefs.DeleteKey("sale_01_activation_month");
            PlayerPrefs.DeleteKey("sale_01_activation_day");
            PlayerPrefs.DeleteKey("sale_01_activation_hour");
            PlayerPrefs.DeleteKey("sale_01_activation_minute");
            PlayerPrefs.DeleteKey("sale_01_activation_second");

            save_date_with_key(SALE_01_ACTIVATION_TIME, sale_01_activation_time);
        }

        if (PlayerPrefs.HasKey("sale_01_start_year"))
        {
            // Same conversion as the activation record, under the sale start keys.
            System.DateTime sale_01_start_time = new System.DateTime(PlayerPrefs.GetInt("sale_01_start_year", System.DateTime.MaxValue.Year),
                                                                     PlayerPrefs.GetInt("sale_01_start_month", System.DateTime.MaxValue.Month),
                                                                     PlayerPrefs.GetInt("sale_01_start_day", System.DateTime.MaxValue.Day),
                                                                     PlayerPrefs.GetInt("sale_01_start_hour", System.DateTime.MaxValue.Hour),
                                                                     PlayerPrefs.GetInt("sale_01_start_minute", System.DateTime.MaxValue.Minute),
                                                                     PlayerPrefs.GetInt("sale_01_start_second", System.DateTime.MaxValue.Second));

            PlayerPrefs.DeleteKey("sale_01_start_year");
            PlayerPrefs.DeleteKey("sale_01_start_month");
            PlayerPrefs.DeleteKey("sale_01_start_day");
            PlayerPrefs.DeleteKey("sale_01_start_hour");
            PlayerPrefs.DeleteKey("sale_01_start_minute");
            PlayerPrefs.DeleteKey("sale_01_start_second");

            save_date_with_key(SALE_01_START_TIME, sale_01_start_time);
        }
    }
}
