/*
 * Reports how long the user has been idle by subtracting the tick of the last input event, from
 * GetLastInputInfo, from Environment.TickCount. For example, an uptime of 100000 ms and last input
 * at 95000 give 5000 ms idle and a LastInputTime five seconds before now. If the call fails, idle
 * time is 0 and LastInputTime is now.
 */
using System;
using System.Runtime.InteropServices;

namespace Brivevex.Helpers
{
    public class IdleTimeInfo
    {
        public DateTime LastInputTime { get; internal set; }
        public TimeSpan IdleTime { get; internal set; }
        public int SystemUptimeMilliseconds { get; internal set; }
    }

    public static class IdleTimeDetector
    {
        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);
        public static IdleTimeInfo GetIdleTimeInfo()
        {
            int systemUptime = Environment.TickCount;
            int lastInputTicks = 0;
            int idleTicks = 0;
            LASTINPUTINFO lastInputInfo = new LASTINPUTINFO();
            // cbSize must hold the structure size before the call.
            lastInputInfo.cbSize = (uint)Marshal.SizeOf(lastInputInfo);
            lastInputInfo.dwTime = 0;
            if (GetLastInputInfo(ref lastInputInfo))
            {
                lastInputTicks = (int)lastInputInfo.dwTime;
                idleTicks = systemUptime - lastInputTicks;
            }
            return new IdleTimeInfo
            {
                LastInputTime = DateTime.Now.AddMilliseconds(-1 * idleTicks),
                IdleTime = new TimeSpan(0, 0, 0, 0, idleTicks),
                SystemUptimeMilliseconds = systemUptime,
            };
        }
    }
}
