/*
 * Prints each monitor event to standard output as one line, "[date] server: message", with the
 * timestamp shown through java.util.Date.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace velmeren.fenvozo.admin
{
    public sealed class ConsoleMonitorEventHandler : MonitorEventHandler
    {
        [JavaFlags(17)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        public sealed override void processEvent(long _timestamp, string _server, string _message)
        {
            java.lang.System.@out.print("[");
            java.lang.System.@out.print(new java.util.Date(_timestamp).ToString());
            java.lang.System.@out.print("] ");
            java.lang.System.@out.print(_server);
            java.lang.System.@out.print(": ");
            // Only the message ends the line, so a message containing line breaks spans several
            // output lines.
            java.lang.System.@out.println(_message);
        }

        public ConsoleMonitorEventHandler() : base()
        {
        }
    }
}
