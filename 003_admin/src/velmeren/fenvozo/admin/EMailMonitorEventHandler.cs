namespace velmeren.fenvozo.admin
{
    public sealed class EMailMonitorEventHandler : MonitorEventHandler
    {
        public EMailMonitorEventHandler() : base()
        {
        }

        /// <summary>Mails "[date] server: message" through velmeren.net.Mailer to the SMTP server smtp_host (default
        /// localhost) at smtp_port (default 25), from from (default fenvozo@localhost) to to, cc (addresses split by ';'),
        /// with the subject subject.</summary>
        public override void processEvent(long timestamp, string server, string message)
        {
            // A non-numeric smtp_port fails in int.Parse before any connection is made. The
            // constructor connects and completes the greeting, so by the try block the session is
            // ready for send.
            velmeren.net.Mailer mailer = new velmeren.net.Mailer(getParameter("smtp_host", "localhost"), int.Parse(getParameter("smtp_port", "25")));
            try
            {
                mailer.send(new velmeren.net.Message(getParameter("from", "fenvozo@localhost"), getParameter("to", null), getParameter("cc", null), getParameter("subject", "fenvozo monitor"), "[" + new java.util.Date(timestamp).ToString() + "] " + server + ": " + message));
            }
            finally
            {
                // close ignores its own I/O errors, so an exception from send is the one that
                // propagates.
                mailer.close();
            }
        }
    }
}
