using System;

/// <summary>
/// 服务器时间以1970-01-01起的毫秒数计, 转成本地时间时以此为起点
/// </summary>
public class ServerTime
{
    public static DateTime BaseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();
}
