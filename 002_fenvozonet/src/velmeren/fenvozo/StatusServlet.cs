/*
 * Writes a plain-text status report straight to the output stream, after setting the response's
 * headersSent flag and turning off keep-alive on its handler. The first line is the milliseconds
 * since the handler's start time. When any report parameter is present, it adds connection counts
 * and the server start time.
 */
namespace velmeren.fenvozo
{
	using System;
	using javax.servlet;
	using javax.servlet.http;

	public sealed class StatusServlet : HttpServlet
	{
		public sealed override void service(HttpServletRequest _request, HttpServletResponse _response)
		{
			((Response) _response).headersSent = true;
			((Response) _response).handler.keepAlive = false;

			ServletOutputStream output = _response.getOutputStream();
			output.println((java.lang.System.currentTimeMillis() - ((Response) _response).handler.startTime).ToString());

			String report = _request.getParameter("report");

			if (report != null)
			{
				output.println(fenvozo.connections.ToString());
				// The set of counters depends on socket_source: one in-use count when it is zero,
				// otherwise three connection counters.
				if (fenvozo.socket_source == 0)
					output.println(fenvozo.get_inuse().ToString());
				else
				{
					output.println(fenvozo.maxConnections.ToString());
					output.println(fenvozo.actualConnections.ToString());
					output.println(fenvozo.usedConnections.ToString());
				}

				output.println(fenvozo.start_time.ToString());
			}
		}
	}
}
