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
        private java.util.Calendar monitorEventHandlerLogCalendar;

        [JavaFlags(18)]
        private string getBaseFileName(java.util.Calendar cal)
        {
            string name;
            if (rolloverInterval == 0)
            {
                name = "";
            }
            else
            {
                java.text.SimpleDateFormat simpleDateFormat = new java.text.SimpleDateFormat("yyyyMMdd", java.util.Locale.US);
                name = new java.lang.StringBuffer().append(((java.text.DateFormat) simpleDateFormat).format(cal.getTime())).append("_").ToString();
            }
            return name;
        }

        [JavaFlags(18)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/io/IOException;")]
        private void openMonitorEventHandlerLog(java.util.Calendar cal)
        {
            FileMonitorEventHandler handler = this;
            handler.monitorEventHandlerLogCalendar = cal;
            string baseName = handler.getBaseFileName(handler.monitorEventHandlerLogCalendar);
            if (handler.writer != null)
            {
                handler.writer.close();
            }
            handler.writer = new java.io.PrintStream(new java.io.BufferedOutputStream(new java.io.FileOutputStream(Utils.getCanonicalPath(Utils.concatPaths(handler.basedir, new java.lang.StringBuffer().append(baseName).append("monitor.log").ToString())), true)));
        }

        [JavaFlags(18)]
        private java.util.Calendar getCalendar()
        {
            java.util.Calendar calendar = java.util.Calendar.getInstance();
            if (rolloverInterval == 1)
            {
                calendar.@set(calendar.@get(1), calendar.@get(2), calendar.@get(5), 0, 0, 0);
            }
            else
            {
                if (rolloverInterval == 3)
                {
                    calendar.@set(calendar.@get(1), calendar.@get(2), 1, 0, 0, 0);
                }
                else
                {
                    calendar.@set(calendar.@get(1), calendar.@get(2), calendar.@get(5) - calendar.@get(7) + 1, 0, 0, 0);
                }
            }
            return calendar;
        }

        [JavaFlags(18)]
        private bool rollover(java.util.Calendar ocal, java.util.Calendar ncal)
        {
            if (ncal.@get(1) != ocal.@get(1))
            {
                return true;
            }
            if (ncal.@get(2) != ocal.@get(2))
            {
                return true;
            }
            if (ncal.@get(5) != ocal.@get(5))
            {
                return true;
            }
            return false;
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        [JavaFlags(17)]
        public sealed override void processEvent(long _timestamp, string _server, string _message)
        {
            FileMonitorEventHandler handler = this;
            java.util.Calendar calendar = handler.getCalendar();
            if (handler.rollover(handler.monitorEventHandlerLogCalendar, calendar))
            {
                handler.openMonitorEventHandlerLog(calendar);
            }
            handler.writer.print("[");
            handler.writer.print(new java.util.Date(_timestamp).ToString());
            handler.writer.print("] ");
            handler.writer.print(_server);
            handler.writer.print(": ");
            handler.writer.println(_message);
            handler.writer.flush();
        }

        /// <summary>Opens monitor.log (yyyyMMdd_monitor.log when it rolls over) under directory (default ./logs);
        /// rollover = none | daily | weekly | monthly (default weekly).</summary>
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        [JavaFlags(17)]
        public sealed override void init(java.util.Hashtable _parameters)
        {
            base.init(_parameters);
            basedir = Utils.getCanonicalPath(getParameter("directory", DEFAULT_MONITOR_DIR));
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
            writer = null;
        }

        public FileMonitorEventHandler() : base()
        {
            writer = null;
        }
    }
}
