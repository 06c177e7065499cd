/*
 * Keeps a static in-memory message log: print splits each message on '█' into segments, timestamps
 * it and appends it, and readers fetch the newest entries or the last print time.
 */
using System;
using System.Collections.Generic;

using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.gui;
namespace welleren.soulsrescue.roguelike
{
    class Log
    {

        public class LogInfo
        {
            public DateTime date = DateTime.Now;
            public string[] text = null;
        }

        static List<LogInfo> logs = new List<LogInfo>();
        static DateTime last_log_date = DateTime.MinValue;
        public static void print(string text, bool error_sound = false)
        {
            LogInfo info = new LogInfo();
            info.date = DateTime.Now;
            info.text = text.Split('█');
            logs.Add(info);
            last_log_date = info.date;
            if(error_sound)SoundLibrary.play("error", 1f, 0f, 0f);
        }
        public static DateTime get_last_date()
        {
            return last_log_date;
        }
        public static List<LogInfo> get_last(int count)
        {
            List<LogInfo> ret = new List<LogInfo>();
            // Index of the oldest entry to return, clamped at 0; with 5 logs and count 3 it copies
            // entries 2 to 4, and with count 10 all 5.
            int start = logs.Count - count;
            if (start < 0) start = 0;
            for (int i = start; i < logs.Count; i++) ret.Add(logs[i]);
            return ret;
        }
    }
}
