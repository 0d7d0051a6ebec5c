/*
 * Drives the admin pages for the hosts table, where each host name maps to a root directory string
 * kept in session data under "hosts". The list page sends add and edit on to the entry form.
 * verifyHostEntry checks the submitted fields into context.data, and only after it passes does
 * updateHostEntry write them back. getHostEntry turns a stored key/entry pair into the hostname
 * and root_directory fields used by the edit form.
 */
namespace velmeren.fenvozo.admin
{
	
	/// <summary>
	/// Title:        AdminHosts
	/// Description:  Class for setting up servlet admininstration gui.
	/// </summary>
	
	using DString = velmeren.lang.DString;

	public sealed class AdminHosts
	{
		private static System.String escapeHtml(System.String value)
		{
			return System.Security.SecurityElement.Escape(value);
		}

		public static void  displayHosts(AdminContext context)
		{
			context.setForm("hosts");
			AdminUtils.displayList(context);
		}
		
		/// <summary>
		/// Shared list actions from AdminUtils.doListAction come first. After that, only add and
		/// edit are handled here, and anything else redisplays the list.
		/// </summary>
		public static void  doHosts(AdminContext context)
		{
			context.setForm("hosts");
			if (AdminUtils.doListAction(context))
				return ;
			
			if (StringSupport.Equals(context.action, "add"))
			{
				displayHostEntry(context);
			}
			else if (StringSupport.Equals(context.action, "edit"))
			{
				if (AdminUtils.doEdit(context))
				{
					parseHostEntry(context);
					displayHostEntry(context);
				}
			}
			else
			{
				AdminUtils.displayList(context);
			}
		}
		
		/// <summary>
		/// Fills the host_entry template from context.data. Missing fields become empty text, and
		/// every value is HTML-escaped.
		/// </summary>
		public static void  displayHostEntry(AdminContext context)
		{
			context.setForm("host_entry");
			java.util.Hashtable data = context.data;
			
			System.String html = AdminUtils.getTemplate(context.template);
			System.String temp;
			
			html = DString.replace(html, "%error_message%", context.error_message.ToString());
			
			System.Object obj;
			if (null == (obj = data.get("hostname")))
				obj = "";
			temp = (System.String) obj;
			html = DString.replace(html, "%hostname%", escapeHtml(temp));
			if (null == (obj = data.get("root_directory")))
				obj = "";
			temp = (System.String) obj;
			html = DString.replace(html, "%root_directory%", escapeHtml(temp));
			if (null == (obj = data.get("key")))
				obj = "";
			temp = (System.String) obj;
			html = DString.replace(html, "%key%", escapeHtml(temp));
			
			AdminUtils.sendItem(context, html);
		}

		public static void  doHostEntry(AdminContext context)
		{
			context.setForm("host_entry");
			System.String action = AdminUtils.getAction(context);
			// A request without an action is treated as "ok", so a plain submit tries to save.
			if (action == null)
				action = "ok";
			
			if (StringSupport.Equals(action, "help"))
			{
				AdminUtils.help(context, "hosts", "#entry");
			}
			else if (StringSupport.Equals(action, "ok"))
			{
				if (verifyHostEntry(context))
				{
					updateHostEntry(context);
					displayHosts(context);
				}
				else
				{
					displayHostEntry(context);
				}
			}
			else if (StringSupport.Equals(action, "cancel"))
			{
				displayHosts(context);
			}
			else
			{
				displayHostEntry(context);
			}
		}
		
		/// <summary>
		/// Returns true only when no error text was added. The host name is trimmed and required,
		/// and it must not match another stored host unless it equals the original key. When a
		/// field is rejected, the stored value from hostEntry is put back into context.data.
		/// </summary>
		public static bool verifyHostEntry(AdminContext context)
		{
			java.util.Hashtable hostEntry = getHostEntry(context, AdminUtils.getFormData(context, "hosts"));
			
			context.error_message.setLength(0);
			
			java.util.Hashtable data = context.data;
            System.String FieldValue;
            System.String key;
            System.String TempValue;

			// Preexisting Key
            FieldValue = "";
			key = "";

            if ((FieldValue = context.request.getParameter("key")) != null)
			{
                key = FieldValue;
				data.put("key", key);
			}

			// Hostname
            if ((FieldValue = context.request.getParameter("hostname")) == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Hostname"));
                if ((FieldValue = (System.String)hostEntry.get("hostname")) != null)
				{
                    data.put("hostname", FieldValue);
				}
			}
			else
			{
                TempValue = StringSupport.Trim(FieldValue);
                if (StringSupport.Length(TempValue) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Hostname"));
                    if ((FieldValue = (System.String)hostEntry.get("hostname")) != null)
					{
                        data.put("hostname", FieldValue);
					}
				}
				else
				{
                    // An unchanged name skips the duplicate check. Otherwise the host's own entry
                    // would be reported as already existing.
                    if (StringSupport.Equals(key, TempValue))
					{
                        data.put("hostname", TempValue);
					}
                    else if (AdminUtils.getFormEntry(context, "hosts", TempValue) != null)
					{
                        context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Hostname", escapeHtml(TempValue)));
                        if ((FieldValue = (System.String)hostEntry.get("hostname")) != null)
						{
                            data.put("hostname", FieldValue);
						}
					}
					else
					{
                        data.put("hostname", TempValue);
					}
				}
			}
			// Root Directory
			if ((FieldValue = context.request.getParameter("root_directory")) == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Root Directory"));
                if ((FieldValue = (System.String)hostEntry.get("root_directory")) != null)
				{
                    data.put("root_directory", FieldValue);
				}
			}
			else
			{
                TempValue = StringSupport.Trim(FieldValue);
                if (StringSupport.Length(TempValue) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Root Directory"));
                    if ((FieldValue = (System.String)hostEntry.get("root_directory")) != null)
					{
                        data.put("root_directory", FieldValue);
					}
				}
				else
				{
                    // The existence checks use the absolute form of the path, but the value stored
                    // is the trimmed input as typed, so a relative path stays relative in session
                    // data.
                    TempValue = Utils.getAbsolutePath(TempValue);
                    java.io.File root_dir = new java.io.File(TempValue);
					// When the directory is missing or is not a directory, no fallback
					// root_directory is placed into data.
					if (!root_dir.exists())
					{
                        context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.does_not_exist", "Root Directory", escapeHtml(TempValue)));
					}
					else if (!root_dir.isDirectory())
					{
                        context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.must_be_a_directory", "Root Directory", escapeHtml(TempValue)));
					}
					else
					{
                        data.put("root_directory", StringSupport.Trim(FieldValue));
					}
				}
			}
			if (context.error_message.length() > 0)
				return false;
			
			return true;
		}
		
		/// <summary>
		/// Removes the entry under the original key before storing hostname to root directory, so a
		/// renamed host does not keep its old name. An unchanged name just replaces the value.
		/// </summary>
		public static void  updateHostEntry(AdminContext context)
		{
			java.util.Hashtable data = context.data;
			System.Object orig_host = data.get("key");
			System.String host = (System.String) data.get("hostname");
			System.String entry = (System.String) data.get("root_directory");
			
			data = AdminUtils.getSessionData(context, "hosts");
			if (orig_host != null)
				data.remove(orig_host);
			
			data.put(host, entry);
			AdminUtils.putSessionData(context, "hosts", data);
		}

		public static void  parseHostEntry(AdminContext context)
		{
			java.util.Hashtable data = context.data;
			getHostEntry(context, data);
		}

		/// <summary>
		/// Changes ht in place. When "key" is present, the key becomes "hostname" and "entry"
		/// becomes "root_directory". Without "key", ht is returned unchanged.
		/// </summary>
		public static java.util.Hashtable getHostEntry(AdminContext context, java.util.Hashtable ht)
		{
            System.Object preExistingKey = ht.get("key");
            if (preExistingKey == null)
				return ht;

            System.String key = (System.String)preExistingKey;

			ht.put("key", key);
			ht.put("hostname", key);
            System.String entry = (System.String)ht.get("entry");

			ht.put("root_directory", entry);
			return ht;
		}
    }
}
