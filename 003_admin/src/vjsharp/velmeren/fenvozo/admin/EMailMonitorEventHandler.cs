namespace velmeren.fenvozo.admin
{
    public sealed class EMailMonitorEventHandler : MonitorEventHandler
    {
        public EMailMonitorEventHandler() : base()
        {
        }
    }
}
