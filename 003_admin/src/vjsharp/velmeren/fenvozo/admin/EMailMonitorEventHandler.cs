namespace velmeren.fenvozo.admin
{
    public sealed class EMailMonitorEventHandler : MonitorEventHandler
    {
        public EMailMonitorEventHandler() : base()
        {
        }

        public override void processEvent(long timestamp, string server, string message)
        {
            string port = (string)parameters.get("port");
            velmeren.net.Mailer mailer = new velmeren.net.Mailer((string)parameters.get("host"), port == null ? 25 : int.Parse(port));
            try
            {
                mailer.send(new velmeren.net.Message((string)parameters.get("from"), (string)parameters.get("to"), (string)parameters.get("cc"), (string)parameters.get("subject"), message));
            }
            finally
            {
                mailer.close();
            }
        }
    }
}
