using System;

/// <summary>
/// 时间工具
/// </summary>
public class DateUtils
{
    /// <summary>
    /// Unix 时间戳 inSeconds 为 true 时单位为秒 否则为毫秒
    /// </summary>
    public static long GetTimeStamp(bool inSeconds = false)
    {
        long ms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        return inSeconds ? ms / 1000 : ms;
    }
}
