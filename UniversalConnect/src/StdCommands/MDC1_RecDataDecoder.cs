/*
 * LogDateTime turns a 5-byte timestamp into a DateTime, and LogLinesPayload splits its own frame
 * bytes into records of type T.
 */
using System;
using System.Collections.Generic;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    class LogDateTime
    {
        /// <summary>
        /// Bytes are hour, minute, day, month, and year past 2000, with seconds fixed at 0. An
        /// invalid value such as month 13 makes the constructor throw, and the catch returns the
        /// default DateTime.
        /// </summary>
        public static DateTime Decode(byte[] input)
        {
            int hour = input[0];
            int min = input[1];
            int day = input[2];
            int month = input[3];
            int year = 2000 + input[4];

            DateTime opt;
            try
            {
                opt = new DateTime(year, month, day, hour, min, 0);
            }
            catch
            {
                opt = new DateTime();
            }

            return opt;
        }

    }

    class LogLinesPayload<T> : StdPayload
            where T : IFrameable, ILogRecord, new()
    {
        public List<T> GetLines()
        {
            List<T> list = new List<T>();
            // Each Extract must shrink Frame, or this loop never ends. Fewer than 32 leftover
            // bytes stay unread.
            while (Frame.Count >= 0x20)
            {
                T l = new T();
                l.Extract(Frame);
                list.Add(l);
            }
            return list;
        }
    }
}
