using System;
using Session = velmeren.fenvozo.Session;
using Utils = velmeren.fenvozo.Utils;
using DString = velmeren.lang.DString;
using Hashtable = java.util.Hashtable;

namespace velmeren.fenvozo.admin
{
	/// <summary> Servlet administration login for the iPlanet Web Server, Enterprise Edition;
	/// version 4.0  (General Class)
	/// RESERVED keywords:
	/// %error_message%
	/// %session_id%
	/// %url%
	/// ACTION(after cgi parsing)= action
	/// 
	/// Login must work a little differently for this servlet. Because there is no user database maintained
	/// by fenvozo or a single user tied to this servlet (like there is with AdminCPanle), we need some way to 
	/// login to adminserv with no validation (ie: using _using username, _using pw in the query string).
	/// Verification is done by calling a core method that access FENVOZO on a low level. (much the same as 
	/// EnterpriseAdminServletEngine) (velmeren.fenvozo.fenvozo.verifyAdminLogin(id, pw)
	/// 
	/// When entering a password to access the Administration servlet, it is done according to one of
	/// two ways:
	/// If "url" is NOT specified in query string, User will be directed to AdminMonitor class
	/// If "url" IS included in query string, it is assumed that FENVOZO has redirected the user
	/// here from the FENVOZO-Admin. The "url" is the FENVOZO-Admin url, and "session_id" is the ID of the
	/// FENVOZO browses' FENVOZO-Admin session. The session_id is required to redirect them back to
	/// the FENVOZO-Admin server.  In this instance of the servlet, client will be directed to 
	/// AdminCPanel when they have verified their login.
	/// 
	/// Once a user has verified they are authorized to administer the FENVOZO, they are given
	/// an administration session.  They can save it and use it later by saving the Session-ID 
	/// cookie that is returned in the headers of the next response.  They can also use
	/// http://blah/session-abc00c9274a8422380cafb75b34abf65 to invoke an anonymous session.
	/// </summary>
	sealed public class AdminLogin
	{
		/// <summary>
		/// Drops any valid session before showing the form, so a successful login from here always
		/// starts a new session. The id and pw fields are refilled from context.data, HTML-encoded,
		/// and are empty when absent.
		/// </summary>
		public static void  displayLogin(AdminContext context)
		{
			//If session is valid, invalidate it.  If client made it this far (without using a url with a valid session)
			//user must login to continue, and login should always create a new session if user logs in successfully
			if (((Session) context.session).isValid())
			{
				context.session.invalidate();
			}
			
			context.setForm("login");
			
			Hashtable session_data = context.data;
			
			//Get template
			string template = AdminUtils.getTemplate(context.template);
			
			// Set up some special reserved keys
			template = DString.replace(template, "%error_message%", context.error_message.ToString());
			
			// Save parameters
			object temp = session_data.get("id");
			if (temp == null)
			{
				temp = "";
			}
			template = DString.replace(template, "%username%", System.Net.WebUtility.HtmlEncode((string) temp));
			
			
			temp = session_data.get("pw");
			if (temp == null)
			{
				temp = "";
			}
			template = DString.replace(template, "%password%", System.Net.WebUtility.HtmlEncode((string) temp));
			
			AdminUtils.sendItem(context, template);
		}
		
		public static void  doLogin(AdminContext context)
		{
			context.setForm("login");
			
			string url = context.request.getParameter("url");
			// A url that AdminUtils.isSitePath rejects is dropped. The request then behaves as if
			// no url was given: a failed login returns to this form and a successful one goes to
			// AdminMonitor.
			if (url != null && !AdminUtils.isSitePath(url))
			{
				url = null;
			}
			
			string session_id = context.request.getParameter("session_id");
			
			string action = AdminUtils.getAction(context);
			if (action != null)
			{
				// With a url, any action other than "ok" or "help" ends the admin session and
				// sends the browser back. Without a url, such an action falls through to the
				// credential check below.
				if (url != null && !(action.Equals("ok")) && !(action.Equals("help")))
				{
					
					//client ?_action='something bad'
					//If client did not provide a 'url' (ie: the referring url) were are not really sure
					//where to send them back to.  The right thing to do is to invalidate the session.
					//If client did provide the url, likely that server side java.servlet/code/somewhere?
					//has changed the action parameter, and to be safe, invalidate their session too,
					//and let them login again.
					
					// Send client back to url (which sends back session_id to restore session), and invalidate session
					context.response.sendSessionID(false);
					// sendSessionID(false) and this cookie give the browser back the session id it
					// came with, instead of the admin session id.
					context.response.addHeader("Set-Cookie", fenvozo.getSessionName() + "=" + session_id);
					
					//Must send error message back to caller, because session is invalid.
					context.response.sendRedirect(url + "&error_message=" + Utils.encodeURL(AdminServlet.local_strings.getLocalString("err.invalid_request", action)));
					
					((Session) context.session).clear();
					return ;
				}
				else if (action.Equals("help"))
				{
					AdminUtils.help(context);
					return ;
				}
			}
			
			//pull id / pw from the query if it has them
			string id = context.request.getParameter("id");
			// A missing id or pw becomes "", so verifyAdminLogin never receives null.
			if (id == null)
			{
				id = "";
			}
			
			string pw = context.request.getParameter("pw");
			if (pw == null)
			{
				pw = "";
			}
			
			//Check username / password
			bool valid_login = fenvozo.verifyAdminLogin(id, pw);
			if (!valid_login)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.invalid_username_password"));
				
				// If client was directed here via a session url of the fenvoZo, then redirect back to the fenvoZo with
				// an error message, otherwise save the error_message to session data and send back to displayLogin.
				// MUST reset session cookie (fenvoZo doesnt know if we have invalidated the session or not..._
				// To be conservative - always reset session when we are sending em back to the fenvoZo
				if (url == null)
				{
					// Kept in context.data so that displayLogin can refill the form after the
					// error.
					context.data.put("id", id);
					context.data.put("pw", pw);
					displayLogin(context);
				}
				else
				{
					//Redirect browser back to it.
					context.response.sendSessionID(false);
					// Same cookie reset as for a bad action, so the browser always returns with
					// the session id it came with.
					context.response.addHeader("Set-Cookie", fenvozo.getSessionName() + "=" + session_id);
					context.response.sendRedirect(url + "&error_message=" + Utils.encodeURL(context.error_message.ToString()));
					
					((Session) context.session).clear();
				}
				// Both failure branches have already sent a response, so nothing below may run.
				return ;
			}
			
			
			if (url == null)
			{
				//base url = AdminMonitor
				AdminMonitor.displayMonitor(context);
			}
			else
			{
				//Retrieve hashtable from session if there is one, otherwise create one
				//Save url,and session_id for user.
				Hashtable admin_data;
				// Reuses an existing "monitor" table so its other entries survive. The url and
				// session_id stored here are what AdminCPanel can later use to send the user back.
				object attribute = context.session.getAttribute("monitor");
				if (attribute == null)
				{
					admin_data = new Hashtable();
				}
				else
				{
					admin_data = (Hashtable) attribute;
				}
				admin_data.put("url", url);
				admin_data.put("session_id", session_id);
				
				//Which class needs to run after login is based on url
				context.session.setAttribute("monitor", admin_data);
				
				AdminCPanel.displayCPanel(context);
			}
		}
	}
}
