using System;
using System.Globalization;
using TorvaRa.Networking;

namespace Utils
{
    public static class Date
    {
        // Now by the server's clock (MKNet keeps its offset from this device's clock), in local
        // time like DateTime.Now.
        public static DateTime GetServerTime()
        {
            return MKNetTime.GetServerUTCNow().ToLocalTime();
        }

        // A date from the server's config, such as "Halloween_EventStartDate", in local time;
        // null when the config has not arrived, has no such key or the value is not a date.
        public static DateTime? ServerDateTime(string key)
        {
            if (MKConfig.Config == null)
            {
                return null;
            }

            DateTime result;
            string value = MKConfig.Config.TryGetValue<string>(key, null);
            if (value == null || !DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return null;
            }

            return result;
        }

        // A countdown as hours:minutes:seconds, e.g. 1 h 30 min gives "01:30:00"; time past zero
        // shows as "00:00:00".
        public static string TimeFormat(TimeSpan time)
        {
            if (time < TimeSpan.Zero)
            {
                time = TimeSpan.Zero;
            }

            return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        // True once cooldownMinutes have passed since lastTime (by this device's clock, which is
        // what the callers stamp lastTime with).
        public static bool HasCooldownExpired(DateTime lastTime, int cooldownMinutes)
        {
            return (DateTime.Now - lastTime).TotalMinutes >= cooldownMinutes;
        }
    }
}
