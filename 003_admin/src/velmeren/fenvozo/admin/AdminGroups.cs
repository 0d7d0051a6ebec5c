/*
 * Drives the admin pages for the groups table, where each group name maps to a comma-separated
 * string of user names kept in session data under "groups". The list page sends add, edit and
 * realm-change actions on to the entry form. verifyGroupEntry checks the submitted form and copies
 * accepted values into context.data, and only after it passes does updateGroupEntry write them
 * back to session data. getGroupEntry turns a stored key/entry pair into the group and users
 * fields that the form and the export use. Import runs one line at a time through importGroup, and
 * importLastGroup must be called at the end to store the last group.
 */
namespace velmeren.fenvozo.admin
{
	
	/// <summary>
	/// Title:        AdminGroups
	/// Description:  Class for setting up servlet admininstration gui.
	/// </summary>
	
	using DString = velmeren.lang.DString;

	public sealed class AdminGroups
	{
		/// <summary>
		/// Number of columns in each exported or imported line: the group name, then one user name.
		/// </summary>
		private const int FIELD_COUNT = 2; // Group, Users

		/// <summary>
		/// Column widths passed with every line to AdminRealms.buildLine and parseLine, in the same
		/// order as the fields.
		/// </summary>
		private const int GROUPNAME_LENGTH = 15;
		private const int USERNAME_LENGTH = 15;

		/// <summary>
		/// Replaces XML special characters (&amp;, &lt;, &gt;, quotes, apostrophe) so stored names
		/// can go inside HTML text and attribute values in the templates.
		/// </summary>
		private static System.String escapeHtml(System.String value)
		{
			return System.Security.SecurityElement.Escape(value);
		}

		public static void  displayGroups(AdminContext context)
		{
			context.setForm("groups");
			AdminUtils.displayList(context);
		}
		
		/// <summary>
		/// The shared list actions are tried first. Only when AdminUtils.doListAction reports that
		/// it did not handle the request are add, edit and change checked here, and any other
		/// action redisplays the list.
		/// </summary>
		public static void  doGroups(AdminContext context)
		{
			context.setForm("groups");
			if (AdminUtils.doListAction(context))
				return ;
			
			if (StringSupport.Equals(context.action, "add"))
			{
				displayGroupEntry(context);
			}
			else if (StringSupport.Equals(context.action, "edit"))
			{
				if (AdminUtils.doEdit(context))
				{
					// Runs only when doEdit succeeds, turning the chosen key and entry in
					// context.data into the group and users fields before the form is shown.
					parseGroupEntry(context);
					displayGroupEntry(context);
				}
			}
			else if (StringSupport.Equals(context.action, "change"))
			{
				AdminUtils.changeRealm(context);
				AdminUtils.displayList(context);
			}
			else
			{
				AdminUtils.displayList(context);
			}
		}
		
		/// <summary>
		/// Fills the group_entry template from context.data, using empty text for any missing
		/// field. The user choice list is built from the keys of the "users" session data.
		/// </summary>
		public static void  displayGroupEntry(AdminContext context)
		{
			context.setForm("group_entry");
			java.util.Hashtable data = context.data;
			
			System.String html = AdminUtils.getTemplate(context.template);
			System.String temp;
			
			html = DString.replace(html, "%error_message%", context.error_message.ToString());
			System.Object obj;
			if (null == (obj = data.get("group")))
				obj = "";
			temp = (System.String) obj;
			html = DString.replace(html, "%group%", escapeHtml(temp));
			if (null == (obj = data.get("users")))
				obj = "";
			System.String users = (System.String) obj;
			
			int i, index;
			System.Text.StringBuilder option = new System.Text.StringBuilder();
			// A separate context on the same request and response reads the users session data
			// through setForm("users") without changing the caller's form.
			AdminContext ac = new AdminContext(context.request, context.response);
			ac.setForm("users");
			java.util.Hashtable ht = AdminUtils.getSessionData(ac);
			System.String[] entries = new System.String[ht.size()];
			
			System.String key;
			java.util.Enumeration keyEnum = ht.keys();
			while (keyEnum.hasMoreElements())
			{
				key = (System.String) keyEnum.nextElement();
				temp = key;
				// Only the visible text is cut to 50 characters. The option value keeps the full
				// key, so a 60-character name shows its first 50 characters but submits all 60.
				if (temp.Length > 50)
					temp = StringSupport.Substring(temp, 0, 50);
				
				// A user is marked SELECTED when DString.find locates the key among the
				// comma-separated items of the group's users string. A result of -1 means it was
				// not found.
				index = DString.find(users,',', key);
				option.Append("<option value = \"");
				option.Append(escapeHtml(key));
				if (index == - 1)
				{
					option.Append("\">");
				}
				else
				{
					option.Append("\" SELECTED>");
				}
				option.Append(escapeHtml(temp));
				entries = AdminUtils.insert(entries, option.ToString());
				// The builder is emptied after each option so it can be reused, and then it
				// collects the final list with one entry per line.
				option.Remove(0, option.Length);
			}
			
			int entries_count = entries.Length;
			for (i = 0; i < entries_count; i++)
			{
				option.Append(entries[i]);
				option.Append('\n');
			}
			
			html = DString.replace(html, "%users%", option.ToString());
			if (null == (obj = data.get("key")))
				obj = "";
			temp = (System.String) obj;
			html = DString.replace(html, "%key%", escapeHtml(temp));
			
			AdminUtils.sendItem(context, html);
		}
		
		public static void  doGroupEntry(AdminContext context)
		{
			context.setForm("group_entry");
			System.String action = AdminUtils.getAction(context);
			// A request without an action is treated as "ok", so a plain submit tries to save.
			if (action == null)
				action = "ok";
			
			if (StringSupport.Equals(action, "help"))
			{
				AdminUtils.help(context, "groups", "#entry");
			}
			else if (StringSupport.Equals(action, "ok"))
			{
				// On success the data is saved and the list is shown. On failure the entry form is
				// shown again with the error text and whatever values verifyGroupEntry put into
				// context.data.
				if (verifyGroupEntry(context))
				{
					updateGroupEntry(context);
					displayGroups(context);
				}
				else
				{
					displayGroupEntry(context);
				}
			}
			else if (StringSupport.Equals(action, "cancel"))
			{
				displayGroups(context);
			}
			else
			{
				displayGroupEntry(context);
			}
		}
		
		/// <summary>
		/// Returns true only when no error text was added. The group name is trimmed and required,
		/// and it must not match another stored group. Users need at least one selected value, and
		/// the values are joined by array_to_string. When a field is rejected, its value from the
		/// stored entry (groupEntry) is put into context.data, so the form shows the earlier value
		/// again.
		/// </summary>
		public static bool verifyGroupEntry(AdminContext context)
		{
			java.util.Hashtable groupEntry = getGroupEntry(context, AdminUtils.getFormData(context, "groups"));
			
			// The error text is cleared first, so the length check at the end counts only errors
			// from this call.
			context.error_message.setLength(0);
			
			java.util.Hashtable data = context.data;

            System.Object obj;
            System.String key;

            obj = "";
            key = "";

            System.String group;
			
			// Preexisting Key
			if ((obj = context.request.getParameter("key")) != null)
			{
				key = (System.String) obj;
				data.put("key", key);
			}
			
			// Group Name
			if ((obj = context.request.getParameter("group")) == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Group"));
				if ((obj = groupEntry.get("group")) != null)
				{
					data.put("group", obj);
				}
			}
			else
			{
				group = StringSupport.Trim((System.String) obj);
				if (StringSupport.Length(group) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Group"));
					if ((obj = groupEntry.get("group")) != null)
					{
						data.put("group", obj);
					}
				}
				else
				{
					// When the submitted name equals the original key, the group is not being
					// renamed, so the duplicate check is skipped. Without this, the group's own
					// stored entry would be reported as already existing.
					if (StringSupport.Equals(key, group))
					{
						data.put("group", group);
					}
					else if (AdminUtils.getFormEntry(context, "groups", group) != null)
					{
						context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Group", escapeHtml(group)));
						if ((obj = groupEntry.get("group")) != null)
						{
							data.put("group", obj);
						}
					}
					else
					{
						data.put("group", group);
					}
				}
			}
			// Users
			if ((obj = context.request.getParameterValues("users")) == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.are_required", "Users"));
				if ((obj = groupEntry.get("users")) != null)
				{
					data.put("users", obj);
				}
			}
			else
			{
				System.String[] temp = (System.String[]) obj;
				if (temp.Length == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.are_required", "Users"));
					if ((obj = groupEntry.get("users")) != null)
					{
						data.put("users", obj);
					}
				}
				else
				{
					data.put("users", AdminUtils.array_to_string(temp));
				}
			}
			if (context.error_message.length() > 0)
				return false;
			
			
			return true;
		}
		
		/// <summary>
		/// Removes the entry under the original key before storing group to users, so a renamed
		/// group does not keep its old name. With an unchanged name, the remove and put simply
		/// replace the value. Without a "key", only the put runs, which replaces any entry of the
		/// same name.
		/// </summary>
		public static void  updateGroupEntry(AdminContext context)
		{
			java.util.Hashtable data = context.data;
			System.Object orig_group = data.get("key");
			System.String group = (System.String) data.get("group");
			System.String users = (System.String) data.get("users");
			
			data = AdminUtils.getSessionData(context, "groups");
			if (orig_group != null)
				data.remove(orig_group);
			
			data.put(group, users);
			AdminUtils.putSessionData(context, "groups", data);
		}
		
		public static void  parseGroupEntry(AdminContext context)
		{
			java.util.Hashtable data = context.data;
			getGroupEntry(context, data);
		}
		
		/// <summary>
		/// Changes ht in place and returns it. When ht has "key", the key is copied to "group" and
		/// "entry" to "users". Without "key", ht comes back unchanged.
		/// </summary>
		public static java.util.Hashtable getGroupEntry(AdminContext context, java.util.Hashtable ht)
		{
			System.Object preExistingKey = ht.get("key");
			if (preExistingKey == null)
				return ht;
			
			System.String key = (System.String) preExistingKey;
			
			ht.put("key", key);
			ht.put("group", key);
			System.String entry = (System.String) ht.get("entry");
			
			ht.put("users", entry);
			
			return ht;
		}
		
		/// <summary>
		/// Writes groups.txt in the exports work directory, with an optional header first and then
		/// one line per group/user pair. Returns the number of pairs written, not counting the
		/// header. For example, "admins" with users "a, b" writes the lines admins/a and admins/b
		/// and returns 2.
		/// </summary>
		public static int exportGroups(AdminContext context, System.String file_format, bool headers)
		{
			context.setForm("groups");
			
			System.String temp = fenvozo.getWorkDirectory(Utils.concatPaths(AdminServlet.tempdir, "./exports"));
			java.io.File outFile = new java.io.File(new java.io.File(temp).getCanonicalPath());
			outFile.mkdirs();
			outFile = new java.io.File(outFile, "groups.txt");

			java.io.PrintWriter pw = new java.io.PrintWriter(new java.io.OutputStreamWriter(new java.io.BufferedOutputStream(new java.io.FileOutputStream(outFile)), fenvozo.getFileEncoding()));
			
			try
			{
				int[] maxLength = new int[]{GROUPNAME_LENGTH, USERNAME_LENGTH};
				System.String[] items = new System.String[FIELD_COUNT];
				System.String line = null;
				System.String key = null;
				if (headers)
				{
					items = new System.String[]{"Groupname", "Username"};
					line = AdminRealms.buildLine(file_format, items, maxLength);
					pw.println(line);
				}
				java.util.Hashtable sessionData = AdminUtils.getSessionData(context, context.form);
				
				java.util.Hashtable ht = new java.util.Hashtable();
				int count = 0;
				System.String users;
				java.util.Enumeration keyEnum = sessionData.keys();
				while (keyEnum.hasMoreElements())
				{
					key = (System.String)keyEnum.nextElement();
					
					ht.put("key", key);
					
					System.String entry = (System.String) sessionData.get(key);
					ht.put("entry", entry);
					ht = getGroupEntry(context, ht);
					items[0] = (System.String) ht.get("group");
					
					users = (System.String) ht.get("users");
					
					int count_i;
					
					// dcount counts the comma-separated items, and each item is trimmed before it
					// is written.
					count_i = DString.dcount(users, ',');
					
					for (int i = 0; i < count_i; i++)
					{
						items[1] = StringSupport.Trim(DString.extract(users, ',', i));
						line = AdminRealms.buildLine(file_format, items, maxLength);
						pw.println(line);
						count += 1;
					}
					// ht is cleared after each group so no field from one group carries over to
					// the next.
					ht.clear();
				}
				return count;
			}
			finally
			{
				pw.close();
			}
		}
		
		/// <summary>
		/// Joins consecutive lines that share a group name. context.data "key" holds the pending
		/// group name and "value" its comma-joined users, and a new group name flushes the pending
		/// one to session data. For the lines admins,a / admins,b / ops,c, the second line makes
		/// value "a,b". The third stores admins as "a,b" and leaves ops with "c" pending. Returns
		/// false with error text when a field is missing or blank, or when the group exists and
		/// overwrite is false.
		/// </summary>
		public static bool importGroup(AdminContext context, System.String file_format, System.String line, bool overwrite)
		{
			System.String[] items = new System.String[FIELD_COUNT];
			items[0] = "groupname";
			items[1] = "username";
			
			int[] maxLength = new int[]{GROUPNAME_LENGTH, USERNAME_LENGTH};
			
			
			if (!AdminRealms.parseLine(context, file_format, line, items, maxLength))
				return false;
			
			System.Object obj = context.data.get("groupname");
			if (obj == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "groupname", line));
				return false;
			}
			
			System.String groupname = StringSupport.Trim((System.String) obj);
			if (StringSupport.Length(groupname) == 0)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "groupname", line));
				return false;
			}
			
			obj = context.data.get("username");
			if (obj == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "username", line));
				return false;
			}
			
			System.String username = StringSupport.Trim((System.String) obj);
			if (StringSupport.Length(username) == 0)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "username", line));
				return false;
			}
			
			// This checks only groups already stored in session data. The pending group has not
			// been stored yet.
			if ((AdminUtils.getFormEntry(context, "groups", groupname) != null) && !overwrite)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "groupname", groupname));
				return false;
			}
			
			System.String key = (System.String) context.data.get("key");
			System.String value = (System.String) context.data.get("value");
			
			if (StringSupport.Equals(groupname, key))
			{
				username = value + "," + username;
			}
			else if (StringSupport.Length(key) > 0)
			{
				context.data.put("group", key);
				context.data.put("users", value);
				// Because "key" still holds the pending group, updateGroupEntry first removes any
				// stored entry with that name, so the imported user list replaces it rather than
				// merging with it.
				updateGroupEntry(context);
			}
			
			context.data.put("key", groupname);
			context.data.put("value", username);
			
			return true;
		}
		
		/// <summary>
		/// Call once after the last importGroup line. It stores the pending group, and does nothing
		/// if no group is pending.
		/// </summary>
		public static void  importLastGroup(AdminContext context, System.String file_format)
		{
			System.Object obj = context.data.get("key");
			if (obj == null)
				return;
			
			System.String key = StringSupport.Trim((System.String) obj);
			if (StringSupport.Length(key) == 0)
				return ;
			
			context.data.put("group", key);
			context.data.put("users", context.data.get("value"));
			updateGroupEntry(context);
		}
    }
	
	#region Support Method for Lame Issues
	/// <summary>
	/// Helpers used across the admin classes. Length treats null as 0, and Equals uses string
	/// equality, which accepts nulls. Substring and Trim call straight through and throw on null.
	/// </summary>
	static class StringSupport
	{
		public static int Length(string value)
		{
			if (value == null)
				return 0;
			
			return value.Length;
		}
		
		public static bool Equals(string left, string right)
		{
			return left == right;
		}

		public static string Substring(string value, int startIndex, int count)
		{
			return value.Substring(startIndex, count);
		}
		
		public static string Trim(string value)
		{
			return value.Trim();
		}
	}
	#endregion // Support method for lame issues
}
