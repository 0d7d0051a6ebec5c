/*
 * Renders and processes a servlet logger settings form, with the session hashtable as shared
 * state. displayLogger fills a template from session data: three y/n choices, the "service" string
 * split at its first '?' into a class file and parameter lines, and a comma list of ignored
 * exceptions shown as lines. verifyLogger reads the submitted form and writes accepted values back
 * into that hashtable, joining lines again with '&' and ','. doLogger picks a path from the action
 * and decides whether to save, discard, show help, follow the toolbar or redisplay the form.
 */
using System;

using DString = velmeren.lang.DString;
using Hashtable = java.util.Hashtable;


namespace velmeren.fenvozo.admin
{
	/// <summary> Servlet administration logger for the iPlanet Web Server, Enterprise Edition;
	/// version 4.0  (General Class)
	/// RESERVED keywords:
	/// %error_message%
	/// ACTION(after cgi parsing)= action
	/// </summary>
	sealed public class AdminLogger
	{
		/// <summary>
		/// Every placeholder is replaced in both branches of each choice, so no raw %...% marker is
		/// left for the flag and service fields.
		/// </summary>
		public static void  displayLogger(AdminContext context)
		{
			context.setForm("logger");
			Hashtable session_data = AdminUtils.getSessionData(context);
			
			//Get template
			string template = AdminUtils.getTemplate(context.template);
			
			template = DString.replace(template, "%error_message%", context.error_message.ToString());

			// A missing flag counts as "y", so a fresh session shows the yes option checked.
			object temp = session_data.get("log_access");
			if (temp == null)
			{
				temp = "y";
			}
			// The comparison ignores case, and any value that is not "y" checks the no option.
			if (String.Compare((string) temp, "y", StringComparison.OrdinalIgnoreCase) == 0)
			{
				template = DString.replace(template, "%log_access_n%", "");
				template = DString.replace(template, "%log_access_y%", "CHECKED");
			}
			else
			{
				template = DString.replace(template, "%log_access_y%", "");
				template = DString.replace(template, "%log_access_n%", "CHECKED");
			}

			temp = session_data.get("log_events");
			if (temp == null)
			{
				temp = "y";
			}
			if (String.Compare((string) temp, "y", StringComparison.OrdinalIgnoreCase) == 0)
			{
				template = DString.replace(template, "%log_events_n%", "");
				template = DString.replace(template, "%log_events_y%", "CHECKED");
			}
			else
			{
				template = DString.replace(template, "%log_events_y%", "");
				template = DString.replace(template, "%log_events_n%", "CHECKED");
			}

			temp = session_data.get("log_errors");
			if (temp == null)
			{
				temp = "y";
			}
			if (String.Compare((string) temp, "y", StringComparison.OrdinalIgnoreCase) == 0)
			{
				template = DString.replace(template, "%log_errors_n%", "");
				template = DString.replace(template, "%log_errors_y%", "CHECKED");
			}
			else
			{
				template = DString.replace(template, "%log_errors_y%", "");
				template = DString.replace(template, "%log_errors_n%", "CHECKED");
			}
			
			temp = session_data.get("service");
			if (temp == null)
			{
				temp = "";
			}
			string service = (string) temp;
			// Example: "Foo?a=1&b=2" gives class file "Foo" and parameters "a=1" and "b=2" on
			// separate lines. Any later '?' stays inside the parameters.
			int index = service.IndexOf('?');
			if (index == - 1)
			{
				template = DString.replace(template, "%class_file%", System.Net.WebUtility.HtmlEncode(service));
				template = DString.replace(template, "%parameters%", "");
			}
			else
			{
				template = DString.replace(template, "%class_file%", System.Net.WebUtility.HtmlEncode(service.Substring(0, index)));
				string s = service.Substring(index + 1);
				// Turns each '&' into a newline so the text area shows one parameter per line.
				// verifyLogger turns newlines back into '&'.
				s = DString.replace(s, "&", "\n");
				template = DString.replace(template, "%parameters%", System.Net.WebUtility.HtmlEncode(s));
			}

			temp = session_data.get("ignore_exceptions");
			if (temp == null)
			{
				temp = "";
			}
			service = (string) temp;
			service = DString.replace(service, ",", "\n");
			template = DString.replace(template, "%ignore_exceptions%", System.Net.WebUtility.HtmlEncode(service));
			
			AdminUtils.sendItem(context, template);
		}
		
		
		/// <summary>
		/// A missing or invalid field adds to error_message and leaves the stored value unchanged.
		/// Accepted fields are still saved, so a redisplay keeps them.
		/// </summary>
		public static bool  verifyLogger(AdminContext context)
		{
			//request.getParameter returns null if param name not in query
			//OR if the name has no associated value (http://?abc)
			//These are special situations and are verified below on a case by case basis
			//  Any parameter that the user submits as null will be ignored, previously saved
			//  information will be preserved.
			
			string value;
			Hashtable session_data = AdminUtils.getSessionData(context);
			// Verify "log_access"
			object temp = context.request.getParameter("log_access");
			if (temp == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Log Access"));
			}
			else
			{
				value = (string) temp;
				if (String.Compare(value, "y", StringComparison.OrdinalIgnoreCase) == 0)
				{
					session_data.put("log_access", "y");
				}
				else if (String.Compare(value, "n", StringComparison.OrdinalIgnoreCase) == 0)
				{
					session_data.put("log_access", "n");
				}
				else
				{
					// The rejected input is HTML-encoded before it is echoed in the message.
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_not_valid", "Log Access", System.Net.WebUtility.HtmlEncode((string) temp)));
				}
			}
			
			
			// Verify "log_events" 
			temp = context.request.getParameter("log_events");
			if (temp == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Log Events"));
			}
			else
			{
				value = (string) temp;
				if (String.Compare(value, "y", StringComparison.OrdinalIgnoreCase) == 0)
				{
					session_data.put("log_events", "y");
				}
				else if (String.Compare(value, "n", StringComparison.OrdinalIgnoreCase) == 0)
				{
					session_data.put("log_events", "n");
				}
				else
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_not_valid", "Log Events", System.Net.WebUtility.HtmlEncode((string) temp)));
				}
			}
			
			
			// Verify "log_errors" 
			temp = context.request.getParameter("log_errors");
			if (temp == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Log Errors"));
			}
			else
			{
				value = (string) temp;
				
				if (String.Compare(value, "y", StringComparison.OrdinalIgnoreCase) == 0)
				{
					session_data.put("log_errors", "y");
				}
				else if (String.Compare(value, "n", StringComparison.OrdinalIgnoreCase) == 0)
				{
					session_data.put("log_errors", "n");
				}
				else
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_not_valid", "Log Errors", System.Net.WebUtility.HtmlEncode((string) temp)));
				}
			}
			
			
			// Verify servlet  service
			temp = session_data.get("service");
			if (temp == null)
			{
				temp = "";
			}
			string service = (string) temp;
			// The position of '?' in the stored service is kept, so old parameters can be
			// re-attached later if none are submitted.
			int index = service.IndexOf('?');
			
			// separate the parameters
			if (index != - 1)
			{
				// From here service holds the old class file, which is kept if class_file is
				// missing or blank.
				service = service.Substring(0, index);
			}
			
			// verify the class_file parameter
			temp = context.request.getParameter("class_file");
			if (temp == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Class File"));
			}
			else
			{
				value = ((string) temp).Trim();
				if (value.Length == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Class File"));
				}
				else
				{
					service = ((string) temp);
				}
			}
			
			
			// Verify parameters
			temp = context.request.getParameter("parameters");
			// A present but blank field drops all parameters. A missing field keeps the old ones.
			// Example: stored "Foo?a=1", class_file "Bar" and no parameters field give "Bar?a=1".
			if (temp != null) // Else don't save new paraemters (optional)
			{
				value = ((string) temp).Trim();
				if (value.Length > 0)
				{
					// Example: "a=1\r\nb=2" becomes "a=1\r&b=2" and then "a=1&b=2".
					value = DString.replace(value, "\n", "&");
					value = DString.replace(value, "\r", "");
					service += "?" + value;
				}
			}
			else if (index != - 1)
			{
				service += ((string) session_data.get("service")).Substring(index);
			}
			session_data.put("service", service);
			
			
			//Verify ignore_exceptions
			temp = context.request.getParameter("ignore_exceptions");
			// A blank but present field stores the empty string, which clears the list.
			if (temp != null) // Else don't save new ignore_exceptions (optional)
			{
				value = ((string) temp).Trim();
				if (value.Length > 0)
				{
					value = DString.replace(value, "\n", ",");
					value = DString.replace(value, "\r", "");
				}
				session_data.put("ignore_exceptions", value);
			}
			
			// The hashtable is written back even when errors were found.
			AdminUtils.putSessionData(context, session_data);
			
			// The result depends only on error_message, so text placed there before this call also
			// makes it fail.
			if (context.error_message.length() > 0)
			{
				return false;
			}
			return true;
		}
		
		public static void  doLogger(AdminContext context)
		{
			
			context.setForm("logger");
			
			context.action = AdminUtils.getAction(context);
			// With no action given, the request is treated as a save.
			if (context.action == null)
			{
				context.action = "save";
			}
			
			if (context.action.Equals("help"))
			{
				AdminUtils.help(context);
			}
			else if (context.action.Equals("save"))
			{
				if (verifyLogger(context))
				{
					AdminUtils.updateAll(context);
					// Session data is cleared only after updateAll has used it.
					AdminUtils.removeAll(context.session);
					AdminCPanel.displayCPanel(context);
				}
				else
				{
					displayLogger(context);
				}
			}
			else if (context.action.Equals("cancel"))
			{
				AdminUtils.removeAll(context.session);
				AdminCPanel.displayCPanel(context);
			}
			else
			{
				// Other actions reach the toolbar only if verification passes and doToolbar
				// reports it handled the request. Otherwise the form is shown again with its
				// errors.
				if (verifyLogger(context))
				{
					if (AdminUtils.doToolbar(context))
					{
						return ;
					}
				}
				displayLogger(context);
			}
		}
	}
}
