using System;
using System.Text;
using iw=velmeren.fenvozo;

namespace velmeren.fenvozo.admin
{
	/// <summary>
	/// AdminMonitor
	/// </summary>
	public sealed partial class AdminMonitor
	{
		public static int interval;
		public static int timeout;
		public static MonitorEventHandler handler;

		public static void destroy()
		{
			if (handler != null) {
				handler.destroy();
				handler = null;
			}
		}
		public static void doMonitor(AdminContext context)
		{
			context.setForm("monitor");
			String action = AdminUtils.getAction(context);
			if (action == null)
				refresh(context);
			else if (action.Equals("help"))
				AdminUtils.help(context);
			else if (action.Equals("refresh"))
				refresh(context);
			else if (action.Equals("select"))
				AdminCPanel.displayCPanel(context);
			else if (action.Equals("log out"))
				AdminLogin.displayLogin(context);
			else
				refresh(context);
		}
		private static String get_start_time(long start_time)
		{
			long diff = (DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks) / TimeSpan.TicksPerMillisecond - start_time;
			StringBuilder ret = new StringBuilder();
			long day = diff / (24 * 60 * 60 * 1000);
			long hour = (diff - day*24*60*60*1000) / (60 * 60 * 1000);
			long minutes = (diff - day*24*60*60*1000 - hour*60*60*1000) / 60000;
			long seconds = (diff - day*24*60*60*1000 - hour*60*60*1000 - minutes*60000) / 1000;
			ret.Append(day);
			ret.Append(' ');
			ret.Append(hour);
			ret.Append(':');
			ret.Append(minutes);
			ret.Append(':');
			ret.Append(seconds);
			return ret.ToString();
		}

		public static void displayMonitor(AdminContext context)
		{
			refresh(context);
		}
		public static void refresh(AdminContext context)
		{
			context.setForm("monitor");
			String text = AdminUtils.getTemplate(context.template);
			text = velmeren.lang.DString.replace(text, "%error_message%", context.error_message.ToString());
			int length = AdminConstants.STATUS_DELIMITER.Length;
			int start = text.IndexOf(AdminConstants.STATUS_DELIMITER);
			int end = start == -1 ? -1 : text.IndexOf(AdminConstants.STATUS_DELIMITER, start + length);
			if (end != -1) {
				String row = text.Substring(start + length, end - start - length);
				row = velmeren.lang.DString.replace(row, "%server%", "local");
				row = velmeren.lang.DString.replace(row, "%state%", "running");
				row = velmeren.lang.DString.replace(row, "%connections%", iw.fenvozo.connections.ToString());
				row = velmeren.lang.DString.replace(row, "%max_connections%", iw.fenvozo.maxConnections.ToString());
				row = velmeren.lang.DString.replace(row, "%actual_connections%", iw.fenvozo.actualConnections.ToString());
				row = velmeren.lang.DString.replace(row, "%used_connections%", iw.fenvozo.usedConnections.ToString());
				row = velmeren.lang.DString.replace(row, "%start_time%", get_start_time(iw.fenvozo.start_time));
				text = text.Substring(0, start) + row + text.Substring(end + length);
			}
			AdminUtils.sendItem(context, text);
		}
	}
}
