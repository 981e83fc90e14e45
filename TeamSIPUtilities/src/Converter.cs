/*
 * Turns a count of seconds since the Unix epoch into the machine's local date and time.
 */
using System;

namespace TeamSIPUtilities
{
    public static class Converter
    {
        public static DateTime UnixTimeSecondsUtcToLocalTime(long seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
        }
    }
}
