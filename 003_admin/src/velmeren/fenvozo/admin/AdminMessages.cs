using System;

using Hashtable = java.util.Hashtable;
using DString = velmeren.lang.DString;

namespace velmeren.fenvozo.admin
{
	
	/// <summary> Servlet administration Messages for the iPlanet Web Server, Enterprise Edition;
	/// version 4.0  (General Class)
	/// RESERVED keywords:
	/// %error_message%
	/// %error_code%
	/// ACTION(after cgi parsing)= action
	/// 
	/// Messages keeps a list of name value pairs in the header associated with stati codes and messages.
	/// 
	/// Add/Edit  A new entry.
	/// </summary>
	public sealed class AdminMessages
	{
		public static void  displayMessages(AdminContext context)
		{
			context.setForm("messages");
			AdminUtils.displayList(context);
		}
		
		public static void  doMessages(AdminContext context)
		{
			context.setForm("messages");
			
			// A true result means the list action was handled and its response sent.
			if (AdminUtils.doListAction(context))
				return ;

			if (context.action.Equals("add"))
			{
				displayMessageEntry(context);
			}
			else if (context.action.Equals("edit"))
			{
				if (AdminUtils.doEdit(context))
				{
					parseMessageEntry(context);
					displayMessageEntry(context);
				}
			}
			else
			{
				AdminUtils.displayList(context);
			}

		}
		
		
		public static void  displayMessageEntry(AdminContext context)
		{
			context.setForm("message_entry");
			
			//Get template
			string template = AdminUtils.getTemplate(context.template);
			
			Hashtable session_data = context.data;
			
			// Set up some special reserved keys
			template = DString.replace(template, "%error_message%", context.error_message.ToString());
			
			// Save parameters
			object temp = session_data.get("error_code");
			if (temp == null)
			{
				temp = "";
			}
			template = DString.replace(template, "%error_code%", (string) temp);
			
			
			temp = session_data.get("title");
			if (temp == null)
			{
				temp = "";
			}
			template = DString.replace(template, "%title%", (string) temp);


			temp = session_data.get("message");
			if (temp == null)
			{
				temp = "";
			}
			template = DString.replace(template, "%message%", (string) temp);

			temp = session_data.get("key");
			if (temp == null)
			{
				temp = "";
			}
			template = DString.replace(template, "%key%", (string) temp);
			
			AdminUtils.sendItem(context, template);
		}
		
		public static void  doMessageEntry(AdminContext context)
		{
			
			context.setForm("message_entry");
			
			string action = AdminUtils.getAction(context);
			// A missing action counts as "ok", so a plain submit saves.
			if (action == null)
			{
				action = "ok";
			}
			
			if (action.Equals("help"))
			{
				AdminUtils.help(context, "messages", "#entry");
				return ;
			}
			
			
			if (action.Equals("ok"))
			{
				//If the data entered is valid, update the settings, otherwise redisplay the form with error message 
				if (verifyMessageEntry(context))
				{
					updateMessageEntry(context);
					displayMessages(context);
					return;
				}				
			}
			else if (action.Equals("cancel"))
			{
				displayMessages(context);
				return;
			}
			
			// Reached when verification fails or the action is unknown; the form is shown again
			// with error_message.
			displayMessageEntry(context);
		}
		
		
		/// <summary>
		/// Copies the submitted fields into context.data, or restores stored values where a field
		/// is rejected. Returns true only if no error was appended. error_message is cleared first,
		/// so older errors cannot block a save.
		/// </summary>
		public static bool  verifyMessageEntry(AdminContext context)
		{
			Hashtable entry = getMessageEntry(context, AdminUtils.getFormData(context, "messages"));
			
			context.error_message.setLength(0);
			
			//request.getParameter returns null if param name not in query
			//OR if the name has no associated value (http://?abc)
			//These are special situations and are verified below on a case by case basis
			//  Any parameter that the user submits as null will be ignored, previously saved
			//  information will be preserved.
			
			Hashtable session_data = context.data;
			
			string value;
			string key = "";
			
			
			object temp = context.request.getParameter("key");
			if (temp != null)
			{
				key = ((string) temp);
				session_data.put("key", key);
			}
			
			
			
			// Verify error_code
			temp = context.request.getParameter("error_code");
			
			//temp will be null UNLESS it is hidden, so this is a required field
			if (temp == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Error Code"));
				temp = entry.get("error_code");
				if (temp != null)
				{
					session_data.put("error_code", temp);
				}
			}
			else
			{
				value = ((string) temp).Trim();
				if (value.Length == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Error Code"));
					temp = entry.get("error_code");
					if (temp != null)
					{
						session_data.put("error_code", temp);
					}
				}	
				else if (key.Equals(value))
				{
					session_data.put("error_code", value);
				}
				else if (AdminUtils.getFormEntry(context, "messages", value) != null)
				{				
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Message", value));
					temp = entry.get("error_code");
					if (temp != null)
					{
						session_data.put("error_code", temp);
					}
				}
				else
				{
					session_data.put("error_code", value);
				}
			}
			
			temp = context.request.getParameter("title");
			//temp will be null UNLESS the value in the hashtable is null
			if (temp == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Title"));
				temp = entry.get("title");
				if (temp != null)
				{
					session_data.put("title", temp);
				}
			}
			else
			{
				value = ((string) temp).Trim();
				if (value.Length == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Title"));
					temp = entry.get("title");
					if (temp != null)
					{
						session_data.put("title", temp);
					}						
				}
				else
				{
					// Stored as submitted; only the emptiness check uses the trimmed value.
					session_data.put("title", temp);
				}
			}
			

			
			//Verify message, parse if provided...
			temp = context.request.getParameter("message");
			if (temp != null) // Else don't save new paraemters (optional)
			{
				value = ((string) temp).Trim();
				if (value.Length > 0)
				{
					// A blank or missing message leaves any earlier message in context.data
					// untouched.
					session_data.put("message", temp);
				}
			}
			
			
			
			if (context.error_message.length() > 0)
			{
				return false;
			}
			return true;
		}
		
		
		/// <summary>
		/// The stored value is "title;message", for example "Not Found" and "Page gone" give "Not
		/// Found;Page gone". The old key is removed first, so a changed error code does not leave
		/// the previous entry behind.
		/// </summary>
		public static void  updateMessageEntry(AdminContext context)
		{
			string value;

			Hashtable session_data = context.data;
			object key = session_data.get("key");
			string error_code = (string) session_data.get("error_code");
			string title = (string) session_data.get("title");
			object message = session_data.get("message");

			if (message != null)
			{
				value = ((string) message).Trim();
				if (value.Length > 0)
				{
					title += ";" + value;
				}
			}

			// From here session_data is the stored "messages" table rather than the form data, and
			// it is written back below.
			session_data = AdminUtils.getSessionData(context, "messages");
			
			
			if (key != null) 
			{
				session_data.remove(key);
			}
			session_data.put(error_code, title);
			
			AdminUtils.putSessionData(context, "messages", session_data);
			
		}

		public static void parseMessageEntry(AdminContext context)
		{
			Hashtable entry = context.data;
			
			getMessageEntry(context, entry);
		}
		
		
		/// <summary>
		/// Reverses updateMessageEntry by splitting at the first ';' only. For example "A;b;c"
		/// gives title "A" and message "b;c", so a title cannot contain ';'. When "key" is present,
		/// "entry" must be present too. Without a key the table is returned unchanged.
		/// </summary>
		public static Hashtable getMessageEntry(AdminContext context, Hashtable ht)
		{
			object key = ht.get("key");
			if (key == null)
			{
				return ht;
			}
			
			//Get key
			string k = (string) key;
			ht.put("key", k);
			
			ht.put("error_code", k);
			
			string s = (string) ht.get("entry");
			int index = s.IndexOf(';');
			if (index == - 1)
			{
				ht.put("title", s);
			}
			else
			{
				ht.put("title", s.Substring(0, index));
				string value = s.Substring(index + 1);
				ht.put("message", value);
			}
			
			
			return ht;
		}
	}
}
