using System;

/// <summary>
/// 时间工具
/// </summary>
public class DateUtils
{
    /// <summary>
    /// Unix 时间戳 bflag 为 true 时单位为秒 否则为毫秒
    /// </summary>
    public static long GetTimeStamp(bool bflag = false)
    {
        long ms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        return bflag ? ms / 1000 : ms;
    }
}
