/*
 * Appends monitor events to a log file and starts a new file when the period set by the rollover
 * parameter changes. init creates the directory and opens the file for the current period.
 * processEvent compares the current period start with the stored one, reopens the file when they
 * differ, then writes and flushes one line. monitorEventHandlerLogCalendar and writer are the
 * state these steps share.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace velmeren.fenvozo.admin
{
    public sealed class FileMonitorEventHandler : MonitorEventHandler
    {
        private const string DEFAULT_MONITOR_DIR = "./logs";
        private java.io.PrintStream writer;
        private int rolloverInterval;
        private string basedir;
        /// <summary>
        /// Start of the period for which writer is open; set only by openMonitorEventHandlerLog.
        /// </summary>
        private java.util.Calendar monitorEventHandlerLogCalendar;

        [JavaFlags(18)]
        private string getBaseFileName(java.util.Calendar cal)
        {
            string name;
            if (rolloverInterval == Constants.NO_LOG_ROLLOVER_INTERVAL)
            {
                // Without rollover there is no prefix, so all events go to plain "monitor.log".
                name = "";
            }
            else
            {
                java.text.SimpleDateFormat simpleDateFormat = new java.text.SimpleDateFormat("yyyyMMdd", java.util.Locale.US);
                name = new java.lang.StringBuffer().append(simpleDateFormat.format(cal.getTime())).append("_").ToString();
            }
            return name;
        }

        [JavaFlags(18)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/io/IOException;")]
        private void openMonitorEventHandlerLog(java.util.Calendar cal)
        {
            monitorEventHandlerLogCalendar = cal;
            string baseName = getBaseFileName(monitorEventHandlerLogCalendar);
            if (writer != null)
            {
                writer.close();
            }
            // The file opens in append mode, so a restart or a reopen under the same name adds to
            // the existing file. Output is buffered, which is why processEvent flushes after each
            // line.
            writer = new java.io.PrintStream(new java.io.BufferedOutputStream(new java.io.FileOutputStream(Utils.getCanonicalPath(Utils.concatPaths(basedir, new java.lang.StringBuffer().append(baseName).append("monitor.log").ToString())), true)));
        }

        [JavaFlags(18)]
        private java.util.Calendar getCalendar()
        {
            java.util.Calendar calendar = java.util.Calendar.getInstance();
            if (rolloverInterval == Constants.DAILY_LOG_ROLLOVER_INTERVAL)
            {
                // Daily: the calendar is cut back to midnight of the current day.
                calendar.@set(calendar.@get(java.util.Calendar.YEAR), calendar.@get(java.util.Calendar.MONTH), calendar.@get(java.util.Calendar.DATE), 0, 0, 0);
            }
            else
            {
                if (rolloverInterval == Constants.MONTHLY_LOG_ROLLOVER_INTERVAL)
                {
                    calendar.@set(calendar.@get(java.util.Calendar.YEAR), calendar.@get(java.util.Calendar.MONTH), 1, 0, 0, 0);
                }
                else
                {
                    // Any other interval, weekly and none alike, goes back to the first day of the
                    // week. DAY_OF_WEEK is 1 on Sunday, so a Wednesday (4) on the 10th gives the
                    // 7th, and the lenient calendar carries a day below 1 into the previous month.
                    // With no rollover the name stays the same, so a new week only reopens the
                    // same file.
                    calendar.@set(calendar.@get(java.util.Calendar.YEAR), calendar.@get(java.util.Calendar.MONTH), calendar.@get(java.util.Calendar.DATE) - calendar.@get(java.util.Calendar.DAY_OF_WEEK) + 1, 0, 0, 0);
                }
            }
            return calendar;
        }

        [JavaFlags(18)]
        private bool rollover(java.util.Calendar ocal, java.util.Calendar ncal)
        {
            // Only year, month and day are compared, since period starts fall at midnight; the
            // hours and the milliseconds, which set() leaves unreset, play no part.
            if (ncal.@get(java.util.Calendar.YEAR) != ocal.@get(java.util.Calendar.YEAR))
            {
                return true;
            }
            if (ncal.@get(java.util.Calendar.MONTH) != ocal.@get(java.util.Calendar.MONTH))
            {
                return true;
            }
            if (ncal.@get(java.util.Calendar.DATE) != ocal.@get(java.util.Calendar.DATE))
            {
                return true;
            }
            return false;
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        [JavaFlags(17)]
        public sealed override void processEvent(long _timestamp, string _server, string _message)
        {
            java.util.Calendar calendar = getCalendar();
            if (rollover(monitorEventHandlerLogCalendar, calendar))
            {
                openMonitorEventHandlerLog(calendar);
            }
            writer.print("[");
            writer.print(new java.util.Date(_timestamp).ToString());
            writer.print("] ");
            writer.print(_server);
            writer.print(": ");
            writer.println(_message);
            writer.flush();
        }

        /// <summary>Opens monitor.log (yyyyMMdd_monitor.log when it rolls over) under directory (default ./logs);
        /// rollover = none | daily | weekly | monthly (default weekly).</summary>
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        [JavaFlags(17)]
        public sealed override void init(java.util.Hashtable _parameters)
        {
            base.init(_parameters);
            basedir = Utils.getCanonicalPath(getParameter("directory", DEFAULT_MONITOR_DIR));
            // The directory is created if needed before the first file is opened in it.
            new java.io.File(basedir).mkdirs();
            rolloverInterval = FileLogger.parseRollover(getParameter("rollover", null));
            openMonitorEventHandlerLog(getCalendar());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        [JavaFlags(17)]
        public sealed override void destroy()
        {
            if (writer != null)
            {
                writer.close();
            }
            // Cleared so that a later destroy does not close the stream again.
            writer = null;
        }

        public FileMonitorEventHandler() : base()
        {
            writer = null;
        }
    }
}
