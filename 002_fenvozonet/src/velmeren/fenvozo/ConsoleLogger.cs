/*
 * Logs to the console: access and event entries go to standard output, and error entries, with
 * their stack trace, go to standard error. Each entry is flushed as it is written. The access
 * header line is printed once at init when a template is set.
 */
using java.io;
using java.util;

namespace velmeren.fenvozo
{
  public sealed class ConsoleLogger : OutputStreamLogger
  {
    public sealed override void init(Hashtable _parameters)
    {
      base.init(_parameters);
      accesslog = java.lang.System.@out;
      eventslog = java.lang.System.@out;
      errorslog = java.lang.System.err;
      if (accessLogHeaderTemplate != null)
      {
        accesslog.println(convertHeaderToString());
        accesslog.flush();
      }
    }

    public sealed override void output(AccessLogEntry entry)
    {
      accesslog.println(convertToString(entry));
      accesslog.flush();
    }

    public sealed override void output(EventLogEntry entry)
    {
      eventslog.print("[");
      eventslog.print(new Date(entry.timestamp).ToString());
      eventslog.print("] ");
      eventslog.println(entry.message);
      eventslog.flush();
    }

    public sealed override void output(ErrorLogEntry entry)
    {
      errorslog.print("[");
      errorslog.print(new Date(entry.timestamp).ToString());
      errorslog.print("] ");
      errorslog.println(entry.message);

      // The stack trace is gathered in memory, then written with one println.
      CharArrayWriter writer = new CharArrayWriter();
      PrintWriter printer = new PrintWriter(writer);

      Utils.printStackTrace(printer, entry.error);
      errorslog.println(writer.ToString());
      errorslog.flush();
    }
  }
}
