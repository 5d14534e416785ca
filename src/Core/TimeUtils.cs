using System;

/// <summary>
/// Wall-clock times in whole seconds.
/// </summary>
public static class TimeUtils
{
    /// <summary>
    /// Unix time: seconds since 1970-01-01 UTC.
    /// </summary>
    public static long GetCurrentUTSeconds()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// Seconds since 1970-01-01 counted on the local clock, so a local day starts at a multiple of
    /// 86400.
    /// </summary>
    public static long GetCurrentLocalSeconds()
    {
        return (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    /// <summary>
    /// Calendar days from the day of fromSeconds to the day of toSeconds, both local seconds.
    /// </summary>
    public static int DiffNaturalDay(long toSeconds, long fromSeconds)
    {
        return (int)(toSeconds / 86400 - fromSeconds / 86400);
    }
}
