/*
 * Renders the monitor page, with a status row for this server and then one for each server in the
 * workgroup table, each remote one polled over a raw socket. init must run before refresh, because
 * the static interval, timeout and handler it sets are read on every refresh and poll. init calls
 * destroy first, so a reload drops the previous handler. A server that cannot be polled is shown
 * as not responding and is passed to the handler.
 */
using System;
using System.Text;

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
		/// <summary>
		/// No action and any unknown action both simply redraw the page.
		/// </summary>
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
		/// <summary>
		/// Formats the time elapsed since start_time, in milliseconds since the Unix epoch, as days
		/// h:m:s without zero padding; a difference of 90061000 ms gives "1 1:1:1".
		/// </summary>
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

		/// <summary>Reads the monitor settings from the admin servlet's init parameters: monitor_interval (seconds
		/// between two refreshes of the monitor page), monitor_timeout (ms to wait for a server's status) and
		/// monitor_event_handler (the class told of each server that does not answer; it gets all the parameters).</summary>
		public static void init(javax.servlet.GenericServlet servlet)
		{
			destroy();
			// Missing or non-numeric values fall back to the defaults, and values are trimmed
			// first, so " 30 " parses as 30.
			interval = getInteger(servlet.getInitParameter("monitor_interval"), AdminConstants.DEFAULT_INTERVAL);
			timeout = getInteger(servlet.getInitParameter("monitor_timeout"), AdminConstants.DEFAULT_MONITOR_TIMEOUT);
			String name = servlet.getInitParameter("monitor_event_handler");
			if (name == null || name.Trim().Length == 0)
				return;
			// A failure to create or initialise the named class propagates, and handler stays null
			// because destroy has already cleared it.
			MonitorEventHandler h = (MonitorEventHandler)java.lang.Class.forName(name.Trim()).newInstance();
			h.init(((ServletConfigImpl)servlet.getServletConfig()).getInitParameters());
			handler = h;
		}

		private static int getInteger(String value, int default_value)
		{
			int i;
			if (value == null || !int.TryParse(value.Trim(), out i))
				return default_value;
			return i;
		}

		public static void displayMonitor(AdminContext context)
		{
			refresh(context);
		}

		/// <summary>Shows this server and each work group server of workgroup.ini (protocol://host:port = user,password)
		/// with the state its /status?report=y gives; a server that does not answer goes to the event handler.</summary>
		public static void refresh(AdminContext context)
		{
			context.setForm("monitor");
			String text = AdminUtils.getTemplate(context.template);
			text = velmeren.lang.DString.replace(text, "%interval%", interval.ToString());
			// The template text between the first two STATUS_DELIMITER marks is the row pattern,
			// which is repeated once per server and spliced back in place of the marked block.
			// Without a second mark no rows are produced.
			int length = AdminConstants.STATUS_DELIMITER.Length;
			int start = text.IndexOf(AdminConstants.STATUS_DELIMITER);
			int end = start == -1 ? -1 : text.IndexOf(AdminConstants.STATUS_DELIMITER, start + length);
			if (end != -1) {
				String row = text.Substring(start + length, end - start - length);
				StringBuilder rows = new StringBuilder();
				// The local row takes its figures from the fenvozo statics rather than from a
				// poll, and counts as pooled when socket_source is non-zero.
				context.responseTime = 0;
				context.actualTime = 0;
				context.connections = fenvozo.connections;
				context.maxConnections = fenvozo.maxConnections;
				context.actualConnections = fenvozo.actualConnections;
				context.usedConnections = fenvozo.usedConnections;
				context.startTime = fenvozo.start_time;
				context.inuse = fenvozo.get_inuse();
				rows.Append(getRow(context, row, "local", "running", fenvozo.socket_source != 0));
				java.util.Hashtable servers = AdminUtils.load(context, "workgroup");
				String[] keys = new String[servers.size()];
				java.util.Enumeration e = servers.keys();
				for (int i = 0; e.hasMoreElements(); i++)
					keys[i] = (String)e.nextElement();
				Array.Sort(keys, StringComparer.OrdinalIgnoreCase);
				foreach (String server in keys) {
					String state;
					int count = 0;
					try {
						// After a failed poll the context keeps the figures of the previous
						// server, but getRow prints "-" for every figure of a row that is not
						// running.
						count = poll(context, server);
						state = "running";
					}
					catch (Exception ex) {
						state = "not responding";
						if (handler != null) {
							try {
								handler.@event(server, state + ": " + ex.GetBaseException().Message);
							}
							catch (Exception ex2) {
								context.error_message.append(encodeHtml(ex2.Message));
								context.error_message.append("<br>");
							}
						}
					}
					// A four-line report has no pool figures, so any other line count marks the
					// row as pooled. A failed poll leaves count at 0, which only matters for rows
					// that show dashes anyway.
					rows.Append(getRow(context, row, server, state, count != 4));
				}
				text = text.Substring(0, start) + rows.ToString() + text.Substring(end + length);
			}
			text = velmeren.lang.DString.replace(text, "%error_message%", context.error_message.ToString());
			AdminUtils.sendItem(context, text);
		}

		private static String getRow(AdminContext context, String row, String server, String state, bool pooled)
		{
			bool up = state.Equals("running");
			row = velmeren.lang.DString.replace(row, "%server%", encodeHtml(server));
			row = velmeren.lang.DString.replace(row, "%state%", state);
			row = velmeren.lang.DString.replace(row, "%response_time%", up ? context.actualTime.ToString() : "-");
			row = velmeren.lang.DString.replace(row, "%connections%", up ? context.connections.ToString() : "-");
			row = velmeren.lang.DString.replace(row, "%max_connections%", up && pooled ? context.maxConnections.ToString() : "-");
			row = velmeren.lang.DString.replace(row, "%actual_connections%", up && pooled ? context.actualConnections.ToString() : "-");
			row = velmeren.lang.DString.replace(row, "%used_connections%", up ? (pooled ? context.usedConnections : context.inuse).ToString() : "-");
			row = velmeren.lang.DString.replace(row, "%start_time%", up ? get_start_time(context.startTime) : "-");
			return row;
		}

		/// <summary>Asks a server for GET /status?report=y and puts its figures into the context; returns the number of lines.</summary>
		private static int poll(AdminContext context, String server)
		{
			// Connect waits up to timeout ms, and the same limit then applies to each send and
			// receive. The whole reply is read, split on '\n' and parsed by position, so a parse
			// error or too few lines throws and the caller reports the server as not responding.
			Uri uri = new Uri(server);
			long time = java.lang.System.currentTimeMillis();
			using (System.Net.Sockets.TcpClient socket = new System.Net.Sockets.TcpClient()) {
				if (!socket.ConnectAsync(uri.Host, uri.Port).Wait(timeout))
					throw new TimeoutException(uri.Host + ":" + uri.Port);
				socket.SendTimeout = socket.ReceiveTimeout = timeout;
				System.IO.Stream stream = socket.GetStream();
				byte[] request = Encoding.ASCII.GetBytes("GET /status?report=y HTTP/1.0\r\nHost: " + uri.Authority + "\r\n\r\n");
				stream.Write(request, 0, request.Length);
				String[] lines = new System.IO.StreamReader(stream, Encoding.ASCII).ReadToEnd().Trim().Split('\n');
				context.actualTime = java.lang.System.currentTimeMillis() - time;
				context.responseTime = long.Parse(lines[0].Trim());
				context.connections = int.Parse(lines[1].Trim());
				if (lines.Length == 4) {
					context.inuse = int.Parse(lines[2].Trim());
				} else {
					context.maxConnections = int.Parse(lines[2].Trim());
					context.actualConnections = int.Parse(lines[3].Trim());
					context.usedConnections = int.Parse(lines[4].Trim());
				}
				context.startTime = long.Parse(lines[lines.Length - 1].Trim());
				return lines.Length;
			}
		}

		private static String encodeHtml(String s)
		{
			return System.Security.SecurityElement.Escape(s);
		}
	}
}
