/*
 * Serves the administrator control panel. displayCPanel selects the cpanel form, fills the
 * %error_message% slot of its template from the context and sends the page. doCPanel dispatches on
 * the request action: a null or unrecognised action redisplays the panel, and help, manage and
 * about hand off to other admin pages. For stop, restart and monitor, a URL in the request leads
 * to a redirect that carries the session cookie, followed by a session clear. Without a URL, stop
 * and restart show the login page and monitor shows the monitor page.
 */
using System;
using System.IO;
using System.Net;
using javax.servlet;






namespace velmeren.fenvozo.admin
{
	public sealed class AdminCPanel 
	{
		public static void displayCPanel(AdminContext context) //throws IOException, ServletException
		{
			context.setForm("cpanel");

			String buffer = AdminUtils.getTemplate(context.template);
			buffer = velmeren.lang.DString.replace(buffer, "%error_message%", context.error_message.ToString());
			AdminUtils.sendItem(context, buffer);
		}

		public static void doCPanel(AdminContext context) //throws IOException, ServletException
		{
			context.setForm("cpanel");

			String action = AdminUtils.getAction(context);
			if (action == null)
			{
				displayCPanel(context);
			}
			else
			if (String.Equals(action, "help"))
			{
				AdminUtils.help(context);
			}
			else
			if (String.Equals(action, "stop"))
			{
				String url = AdminUtils.getURL(context);
				if (url == null)
					AdminLogin.displayLogin(context);
				else
				{
					context.response.sendSessionID(false);
					String sessionID = AdminUtils.getSessionID(context);
					context.response.addHeader("Set-Cookie", fenvozo.getSessionName() + "=" + sessionID);
					context.response.sendRedirect(url);
					((Session)context.session).clear();
				}
				// Both branches end here, after the login page or the redirect has been issued;
				// the response is shut down and then the whole server is shut down.
				context.response.shutdown();
				fenvozo.shutdown(Constants.STOP);
			}
			else
			if (String.Equals(action, "restart"))
			{
				String url = AdminUtils.getURL(context);
				if (url == null)
					AdminLogin.displayLogin(context);
				else
				{
					context.response.sendSessionID(false);
					String sessionID = AdminUtils.getSessionID(context);
					context.response.addHeader("Set-Cookie", fenvozo.getSessionName() + "=" + sessionID);
					context.response.sendRedirect(url);
					((Session)context.session).clear();
				}
				context.response.shutdown();
				fenvozo.shutdown(Constants.RESTART);
			}
			else
			if (String.Equals(action, "manage"))
			{
				AdminServer.displayServer(context);
			}
			else
			if (String.Equals(action, "monitor"))
			{
				// Unlike stop and restart, this branch shuts nothing down, so the server keeps
				// running whichever path is taken.
				String url = AdminUtils.getURL(context);
				if (url == null)
					AdminMonitor.displayMonitor(context);
				else
				{
					context.response.sendSessionID(false);
					String sessionID = AdminUtils.getSessionID(context);
					context.response.addHeader("Set-Cookie", fenvozo.getSessionName() + "=" + sessionID);
					context.response.sendRedirect(url);
					((Session)context.session).clear();
				}
			}
			else
			if (String.Equals(action, "about"))
			{
				AdminAbout.displayAbout(context);
			}
			else
				displayCPanel(context);
		}
	}
}
