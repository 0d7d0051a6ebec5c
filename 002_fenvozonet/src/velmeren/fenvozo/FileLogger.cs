/*
 * Writes access, error and event log entries to files under a base directory, and starts new files
 * when the logging period changes. init reads the "directory" and "rollover" parameters, creates
 * the directory and opens all three logs for the current period. Each output call computes the
 * start of the current period with getCalendar and compares it with the calendar stored for that
 * log. When the year, month or day differs, the log is reopened under a name prefixed with the new
 * period's start date. Files are opened in append mode, so a restart within the same period keeps
 * writing to the existing file.
 */
using System;
using com.ms.vjsharp.cor;
namespace velmeren.fenvozo{
	public sealed partial class FileLogger:OutputStreamLogger	{
		private const string DEFAULT_LOGGER_DIR = "./logs";
		/// <summary>
		/// Interval code from parseRollover; it chooses both the period boundaries in getCalendar
		/// and whether file names get a date prefix.
		/// </summary>
		private int rolloverInterval;
		private string basedir;
		/// <summary>
		/// Start of the period each open log belongs to; output compares these with the current
		/// period start to decide on rollover.
		/// </summary>
		private java.util.Calendar accessLogCalendar;
		private java.util.Calendar errorLogCalendar;
		private java.util.Calendar eventLogCalendar;
		[JavaFlags(0x12)]
		private string getBaseFileName(java.util.Calendar cal)
		{
			string name;
			// An interval of 0 means no date prefix, so reopening after a rollover appends to the
			// same plain file name.
			if (rolloverInterval == 0)
			{
				name = "";
			}
			else
			{
				// Example: a period starting 3 March 2024 gives the prefix "20240303_", and so
				// "20240303_access.log".
				java.text.SimpleDateFormat format = new java.text.SimpleDateFormat("yyyyMMdd", java.util.Locale.US);
				name = new java.lang.StringBuffer().append(format.format(cal.getTime())).append("_").ToString();
			}
			return name;
		}
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(0x12)]
		private void  openAccessLog(java.util.Calendar cal)
		{
			// When access logging is off, nothing is opened and accessLogCalendar keeps its
			// current value.
			if (fenvozo.logAccess)
			{
				accessLogCalendar = cal;
				string prefix = getBaseFileName(accessLogCalendar);
				if (accesslog != null)
				{
					// Setting the field to null in finally means a failed close does not leave a
					// closed stream in place.
					try
					{
						accesslog.close();
					}
					finally
					{
						accesslog = null;
					}
				}
				accesslog = new java.io.PrintStream(new java.io.BufferedOutputStream(new java.io.FileOutputStream(Utils.getCanonicalPath(Utils.concatPaths(basedir, new java.lang.StringBuffer().append(prefix).append("access.log").ToString())), true)));
				// The header is written each time a file is opened, including when appending to an
				// existing file.
				if (accessLogHeaderTemplate != null)
				{
					accesslog.println(convertHeaderToString());
					accesslog.flush();
				}
			}
		}
		[JavaFlags(0x12)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		private void  openErrorsLog(java.util.Calendar cal)
		{
			if (fenvozo.logErrors)
			{
				errorLogCalendar = cal;
				string prefix = getBaseFileName(errorLogCalendar);
				if (errorslog != null)
				{
					try
					{
						errorslog.close();
					}
					finally
					{
						errorslog = null;
					}
				}
				errorslog = new java.io.PrintStream(new java.io.BufferedOutputStream(new java.io.FileOutputStream(Utils.getCanonicalPath(Utils.concatPaths(basedir, new java.lang.StringBuffer().append(prefix).append("errors.log").ToString())), true)));
			}
		}
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(0x12)]
		private void  openEventsLog(java.util.Calendar cal)
		{
			if (fenvozo.logEvents)
			{
				eventLogCalendar = cal;
				string prefix = getBaseFileName(eventLogCalendar);
				if (eventslog != null)
				{
					try
					{
						eventslog.close();
					}
					finally
					{
						eventslog = null;
					}
				}
				eventslog = new java.io.PrintStream(new java.io.BufferedOutputStream(new java.io.FileOutputStream(Utils.getCanonicalPath(Utils.concatPaths(basedir, new java.lang.StringBuffer().append(prefix).append("events.log").ToString())), true)));
			}
		}
		[JavaFlags(0x12)]
		private java.util.Calendar getCalendar()
		{
			java.util.Calendar cal = java.util.Calendar.getInstance();
			// Daily periods start at midnight of the current day.
			if (rolloverInterval == Constants.DAILY_LOG_ROLLOVER_INTERVAL)
			{
				cal.set(cal.get(java.util.Calendar.YEAR), cal.get(java.util.Calendar.MONTH), cal.get(java.util.Calendar.DAY_OF_MONTH), 0, 0, 0);
			}
			else if (rolloverInterval == Constants.MONTHLY_LOG_ROLLOVER_INTERVAL)
			{
				// Monthly periods start at midnight on the 1st.
				cal.set(cal.get(java.util.Calendar.YEAR), cal.get(java.util.Calendar.MONTH), 1, 0, 0, 0);
			}
			else
			{
				// Any other interval uses the week's Sunday, since DAY_OF_WEEK is 1 on Sunday.
				// Example: Wednesday the 10th (DAY_OF_WEEK 4) gives 10 - 4 + 1 = 7. A day of 0 or
				// less rolls back into the previous month because Calendar is lenient by default.
				cal.set(cal.get(java.util.Calendar.YEAR), cal.get(java.util.Calendar.MONTH), cal.get(java.util.Calendar.DAY_OF_MONTH) - cal.get(java.util.Calendar.DAY_OF_WEEK) + 1, 0, 0, 0);
			}
			return cal;
		}
		[JavaFlags(0x12)]
		private bool rollover(java.util.Calendar ocal, java.util.Calendar ncal)
		{
			// Only the year, month and day of the two period starts are compared, so the
			// milliseconds that Calendar.set leaves in place do not matter.
			if (ncal.get(java.util.Calendar.YEAR) != ocal.get(java.util.Calendar.YEAR))
			{
				return true;
			}
			if (ncal.get(java.util.Calendar.MONTH) != ocal.get(java.util.Calendar.MONTH))
			{
				return true;
			}
			if (ncal.get(java.util.Calendar.DAY_OF_MONTH) != ocal.get(java.util.Calendar.DAY_OF_MONTH))
			{
				return true;
			}
			return false;
		}
		[JavaFlags(0x11)]
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public sealed override void  output(AccessLogEntry entry)
		{
			java.util.Calendar cal = getCalendar();
			if (rollover(accessLogCalendar, cal))
			{
				openAccessLog(cal);
			}
			accesslog.println(convertToString(entry));
			accesslog.flush();
		}
		[JavaFlags(0x11)]
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public sealed override void  output(EventLogEntry entry)
		{
			java.util.Calendar cal = getCalendar();
			if (rollover(eventLogCalendar, cal))
			{
				openEventsLog(cal);
			}
			eventslog.print("[");
			eventslog.print(new java.util.Date(entry.timestamp).ToString());
			eventslog.print("] ");
			eventslog.println(entry.message);
			eventslog.flush();
		}
		[JavaThrownExceptions("1;java/lang/Exception;")]
		[JavaFlags(0x11)]
		public sealed override void  output(ErrorLogEntry entry)
		{
			// Errors are echoed to standard error before the file write, so they still show if
			// opening the file fails.
			java.lang.System.err.println(entry.message);
			Utils.printStackTrace(java.lang.System.err, entry.error);
			java.util.Calendar cal = getCalendar();
			if (rollover(errorLogCalendar, cal))
			{
				openErrorsLog(cal);
			}
			errorslog.print("[");
			errorslog.print(new java.util.Date(entry.timestamp).ToString());
			errorslog.print("] ");
			errorslog.println(entry.message);
			// The stack trace goes into an in-memory writer so it can be written as text to the
			// PrintStream log.
			java.io.CharArrayWriter writer = new java.io.CharArrayWriter();
			java.io.PrintWriter printer = new java.io.PrintWriter(writer);
			Utils.printStackTrace(printer, entry.error);
			errorslog.println(writer.ToString());
			errorslog.flush();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[JavaFlags(0x31)]
		public sealed override void  destroy()
		{
			try
			{
				base.destroy();
			}
			finally
			{
				// The streams are closed in finally, so they are released even if base cleanup
				// throws.
				_destroy();
			}
		}
		[JavaThrownExceptions("1;java/lang/Exception;")]
		[JavaFlags(0x11)]
		public sealed override void  init(java.util.Hashtable _parameters)
		{
			base.init(_parameters);
			object value = _parameters.get("directory");
			// Configuration values arrive as string arrays, and only the first element is used.
			basedir = Utils.getCanonicalPath(value == null ? DEFAULT_LOGGER_DIR : ((string[])value)[0]);
			new java.io.File(basedir).mkdirs();
			value = _parameters.get("rollover");
			// Rollover is set before getCalendar, because getCalendar depends on it.
			rolloverInterval = parseRollover(value == null ? null : ((string[])value)[0]);
			java.util.Calendar cal = getCalendar();
			openAccessLog(cal);
			openErrorsLog(cal);
			openEventsLog(cal);
		}
		/// <summary>The rollover interval a setting names: none, daily, weekly (the default) or monthly; FileMonitorEventHandler uses it too.</summary>
		internal static int parseRollover(string rollover)
		{
			// Matching is case-insensitive; any value that matches none of these gets the default
			// interval.
			if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase("none", rollover))
				return Constants.NO_LOG_ROLLOVER_INTERVAL;
			if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase("daily", rollover))
				return Constants.DAILY_LOG_ROLLOVER_INTERVAL;
			if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase("monthly", rollover))
				return Constants.MONTHLY_LOG_ROLLOVER_INTERVAL;
			return Constants.DEFAULT_LOG_ROLLOVER_INTERVAL;
		}
		[JavaFlags(0x12)]
		private void  _destroy()
		{
			if (accesslog != null)
				accesslog.close();
			if (errorslog != null)
				errorslog.close();
			if (eventslog != null)
				eventslog.close();
			// The fields are cleared so that a later output call cannot write to a closed stream.
			accesslog = errorslog = eventslog = null;
		}
		public FileLogger()
		{
		}
	}
}
