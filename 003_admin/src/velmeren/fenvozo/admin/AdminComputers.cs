/*
 * Manages an admin list of computers, each stored in the "computers" session data as a map from
 * the computer string to a type string ("hostname", "ip_address" or "ip_range"). doComputers and
 * doComputerEntry dispatch form actions, and edit loads a stored row into context.data through
 * getComputerEntry before displayComputerEntry renders it. On submit, verifyComputerEntry copies
 * the checked request values into context.data and collects errors in context.error_message.
 * updateComputerEntry then writes from context.data, so it must run only after verification, or
 * after importComputer's parsing has filled the same keys. exportComputers and importComputer move
 * the same two fields to and from text lines.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.util;
using velmeren.lang;
namespace velmeren.fenvozo.admin
{
	public sealed partial class AdminComputers
	{
		/// <summary>
		/// Sizes the field name, value and width arrays used by export and import, one slot each
		/// for computer and type.
		/// </summary>
		private const int FIELD_COUNT = 2;

		/// <summary>
		/// Width given to buildLine and parseLine for the computer column; TYPE_LENGTH plays the
		/// same role for the type column.
		/// </summary>
		private const int COMPUTER_LENGTH = 128;

		private const int TYPE_LENGTH = 15;

		[JavaFlags(28), JavaThrownExceptions(new string[]
		{
			"2;java/io/IOException;javax/servlet/ServletException;"
		})]
		public static void displayComputers(AdminContext context)
		{
			context.setForm("computers");
			AdminUtils.displayList(context);
		}

		[JavaFlags(28), JavaThrownExceptions(new string[]
		{
			"2;java/io/IOException;javax/servlet/ServletException;"
		})]
		public static void doComputers(AdminContext context)
		{
			// Generic list actions handled by AdminUtils end the request here; only add, edit and
			// change fall through to the computer-specific branches.
			context.setForm("computers");
			if (AdminUtils.doListAction(context))
			{
				return;
			}
			if (context.action.Equals("add"))
			{
				AdminComputers.displayComputerEntry(context);
				return;
			}
			if (context.action.Equals("edit"))
			{
				// The entry form is shown only when doEdit returns true; the stored row is then
				// turned into computer/type/key values by parseComputerEntry.
				if (AdminUtils.doEdit(context))
				{
					AdminComputers.parseComputerEntry(context);
					AdminComputers.displayComputerEntry(context);
				}
				return;
			}
			if (context.action.Equals("change"))
			{
				AdminUtils.changeRealm(context);
				AdminUtils.displayList(context);
				return;
			}
			AdminUtils.displayList(context);
		}

		[JavaFlags(28), JavaThrownExceptions(new string[]
		{
			"2;java/io/IOException;javax/servlet/ServletException;"
		})]
		public static void displayComputerEntry(AdminContext context)
		{
			context.setForm("computer_entry");
			Hashtable data = context.data;
			// Each placeholder below is filled in turn; text values go through htmlEncode, while
			// the type picks exactly one radio placeholder to receive "CHECKED".
			string text = AdminUtils.getTemplate(context.template);
			text = DString.replace(text, "%error_message%", context.error_message.ToString());
			object obj = data.get("computer");
			if (obj == null)
			{
				obj = "";
			}
			text = DString.replace(text, "%computer%", AdminComputers.htmlEncode((string)obj));
			obj = data.get("type");
			if (obj == null)
			{
				// A missing type, or any value not matched below, checks the host-name option, so
				// a new entry defaults to hostname.
				obj = "hostname";
			}
			if (StringImpl.equalsIgnoreCase((string)obj, "hostname"))
			{
				text = DString.replace(text, "%type_host_name%", "CHECKED");
				text = DString.replace(text, "%type_ip_address%", "");
				text = DString.replace(text, "%type_ip_range%", "");
			}
			else if (StringImpl.equalsIgnoreCase((string)obj, "ip_address"))
			{
				text = DString.replace(text, "%type_host_name%", "");
				text = DString.replace(text, "%type_ip_address%", "CHECKED");
				text = DString.replace(text, "%type_ip_range%", "");
			}
			else if (StringImpl.equalsIgnoreCase((string)obj, "ip_range"))
			{
				text = DString.replace(text, "%type_host_name%", "");
				text = DString.replace(text, "%type_ip_address%", "");
				text = DString.replace(text, "%type_ip_range%", "CHECKED");
			}
			else
			{
				text = DString.replace(text, "%type_host_name%", "CHECKED");
				text = DString.replace(text, "%type_ip_address%", "");
				text = DString.replace(text, "%type_ip_range%", "");
			}
			obj = data.get("key");
			if (obj == null)
			{
				obj = "";
			}
			// The key holds the computer's name before editing; it is empty for a new entry, and
			// updateComputerEntry uses it to remove the old row on rename.
			text = DString.replace(text, "%key%", AdminComputers.htmlEncode((string)obj));
			AdminUtils.sendItem(context, text);
		}

		[JavaFlags(28), JavaThrownExceptions(new string[]
		{
			"2;java/io/IOException;javax/servlet/ServletException;"
		})]
		public static void doComputerEntry(AdminContext context)
		{
			context.setForm("computer_entry");
			string action = AdminUtils.getAction(context);
			if (action == null)
			{
				action = "ok";
			}
			if (action.Equals("help"))
			{
				AdminUtils.help(context, "computers", "#entry");
				return;
			}
			if (action.Equals("ok"))
			{
				if (AdminComputers.verifyComputerEntry(context))
				{
					AdminComputers.updateComputerEntry(context);
					AdminComputers.displayComputers(context);
					return;
				}
			}
			else
			{
				if (action.Equals("cancel"))
				{
					AdminComputers.displayComputers(context);
					return;
				}
			}
			// Reached after failed verification or an unknown action, so the form is shown again
			// with the error messages and the values verify left in context.data.
			AdminComputers.displayComputerEntry(context);
		}

		[JavaFlags(28), JavaThrownExceptions(new string[]
		{
			"2;java/io/IOException;javax/servlet/ServletException;"
		})]
		public static bool verifyComputerEntry(AdminContext context)
		{
			// The stored entry supplies fallback values: on any computer or type error, the old
			// stored value is put back into context.data for redisplay.
			Hashtable computerEntry = AdminComputers.getComputerEntry(context, AdminUtils.getFormData(context, "computers"));
			// Errors are collected rather than returned early, so every problem in one submit
			// appears together; the result depends only on whether anything was appended.
			context.error_message.setLength(0);
			Hashtable data = context.data;
			string key = "";
			object parameter = context.request.getParameter("key");
			if (parameter != null)
			{
				key = (string)parameter;
				data.put("key", key);
			}
			parameter = context.request.getParameter("computer");
			if (parameter == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Computer"));
				parameter = computerEntry.get("computer");
				if (parameter != null)
				{
					data.put("computer", parameter);
				}
			}
			else
			{
				string computer = StringImpl.trim((string)parameter);
				if (computer.Length == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Computer"));
					parameter = computerEntry.get("computer");
					if (parameter != null)
					{
						data.put("computer", parameter);
					}
				}
				else
				{
					// An unchanged name equals the key, so editing an entry without renaming it is
					// not reported as a duplicate.
					if (!key.Equals(computer) && AdminUtils.getFormEntry(context, "computers", computer) != null)
					{
						context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Computer", AdminComputers.htmlEncode(computer)));
						parameter = computerEntry.get("computer");
						if (parameter != null)
						{
							data.put("computer", parameter);
						}
					}
					else
					{
						// The format check uses the submitted type, falling back to the stored
						// one, before that type field has itself been validated. Hostnames, and
						// any type other than the two IP kinds, accept any non-empty text.
						string type = AdminComputers.getType(context, computerEntry);
						bool valid;
						if (type.Equals("ip_address"))
						{
							valid = AdminComputers.isIPAddress(computer);
						}
						else
						{
							if (type.Equals("ip_range"))
							{
								valid = AdminComputers.isIPRange(computer);
							}
							else
							{
								valid = true;
							}
						}
						if (valid)
						{
							data.put("computer", computer);
						}
						else
						{
							context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_not_valid", "Computer", AdminComputers.htmlEncode(computer)));
							parameter = computerEntry.get("computer");
							if (parameter != null)
							{
								data.put("computer", parameter);
							}
						}
					}
				}
			}
			parameter = context.request.getParameter("type");
			if (parameter == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Type"));
				parameter = computerEntry.get("type");
				if (parameter != null)
				{
					data.put("type", parameter);
				}
			}
			else
			{
				string type = StringImpl.trim((string)parameter);
				if (type.Length == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Type"));
					parameter = computerEntry.get("type");
					if (parameter != null)
					{
						data.put("type", parameter);
					}
				}
				else
				{
					// A submitted "host_name" in any letter case is stored as "hostname", the
					// spelling the display and getType default to; other values are kept as
					// trimmed.
					data.put("type", StringImpl.equalsIgnoreCase(type, "host_name") ? "hostname" : type);
				}
			}
			if (context.error_message.length() > 0)
			{
				return false;
			}
			return true;
		}

		[JavaFlags(28), JavaThrownExceptions(new string[]
		{
			"2;java/io/IOException;javax/servlet/ServletException;"
		})]
		public static void updateComputerEntry(AdminContext context)
		{
			Hashtable data = context.data;
			object key = data.get("key");
			string computer = (string)data.get("computer");
			string type = "";
			object value = data.get("type");
			if (value != null)
			{
				type = (string)value;
			}
			// The session map is read, changed and stored back. Removing the key before the put
			// handles renames: key "a" with computer "b" drops "a" and adds "b". When the key
			// equals the computer, the put simply replaces its type.
			data = AdminUtils.getSessionData(context, "computers");
			if (key != null)
			{
				data.remove(key);
			}
			data.put(computer, type);
			AdminUtils.putSessionData(context, "computers", data);
		}

		[JavaFlags(28)]
		public static void parseComputerEntry(AdminContext context)
		{
			Hashtable data = context.data;
			AdminComputers.getComputerEntry(context, data);
		}

		[JavaFlags(28)]
		public static Hashtable getComputerEntry(AdminContext context, Hashtable ht)
		{
			// Without a "key" value, the table is returned unchanged, so a new-entry form keeps
			// whatever context.data already holds.
			object obj = ht.get("key");
			if (obj == null)
			{
				return ht;
			}
			string key = (string)obj;
			ht.put("key", key);
			// A stored row is a pair: the map key is the computer and its value (passed in as
			// "entry") is the type. For key "srv1" with entry "ip_address", this sets computer
			// "srv1" and type "ip_address".
			ht.put("computer", key);
			string entry = (string)ht.get("entry");
			ht.put("type", entry);
			return ht;
		}

		[JavaFlags(28), JavaThrownExceptions(new string[]
		{
			"2;java/io/IOException;javax/servlet/ServletException;"
		})]
		public static int exportComputers(AdminContext context, string file_format, bool headers)
		{
			context.setForm("computers");
			string exportPath = Utils.concatPaths(AdminServlet.tempdir, "./exports");
			string pathname = fenvozo.getWorkDirectory(exportPath);
			// The export folder is resolved to a canonical path and created if absent. The file is
			// always named computers.txt, so each export replaces the previous one.
			java.io.File file = new java.io.File(new java.io.File(pathname).getCanonicalPath());
			file.mkdirs();
			file = new java.io.File(file, "computers.txt");
			java.io.PrintWriter writer = new java.io.PrintWriter(new java.io.OutputStreamWriter(new java.io.BufferedOutputStream(new java.io.FileOutputStream(file)), fenvozo.getFileEncoding()));
			int result;
			try
			{
				int[] field_lengths = new int[FIELD_COUNT];
				field_lengths[0] = COMPUTER_LENGTH;
				field_lengths[1] = TYPE_LENGTH;
				string[] fields = new string[FIELD_COUNT];
				if (headers)
				{
					fields[0] = "Computer";
					fields[1] = "Type";
					string line = AdminRealms.buildLine(file_format, fields, field_lengths);
					writer.println(line);
				}
				// Each map pair is rebuilt through getComputerEntry, the same way an edit loads a
				// row. Clearing ht after each line stops values from one row carrying into the
				// next.
				Hashtable sessionData = AdminUtils.getSessionData(context);
				Hashtable ht = new Hashtable();
				int count = 0;
				Enumeration enumerator = sessionData.keys();
				while (enumerator.hasMoreElements())
				{
					string key = (string)enumerator.nextElement();
					ht.put("key", key);
					string entry = (string)sessionData.get(key);
					ht.put("entry", entry);
					ht = AdminComputers.getComputerEntry(context, ht);
					fields[0] = (string)ht.get("computer");
					fields[1] = (string)ht.get("type");
					string line = AdminRealms.buildLine(file_format, fields, field_lengths);
					writer.println(line);
					count++;
					ht.clear();
				}
				// Returns the number of data rows written, not counting the header line.
				result = count;
			}
			finally
			{
				writer.close();
			}
			return result;
		}

		[JavaFlags(28), JavaThrownExceptions(new string[]
		{
			"2;java/io/IOException;javax/servlet/ServletException;"
		})]
		public static bool importComputer(AdminContext context, string file_format, string line, bool overwrite)
		{
			string[] field_names = new string[FIELD_COUNT];
			field_names[0] = "computer";
			field_names[1] = "type";
			int[] field_lengths = new int[FIELD_COUNT];
			field_lengths[0] = COMPUTER_LENGTH;
			field_lengths[1] = TYPE_LENGTH;
			// parseLine is expected to put the parsed fields into context.data under the names in
			// field_names; a false result rejects the line without further checks.
			if (!AdminRealms.parseLine(context, file_format, line, field_names, field_lengths))
			{
				return false;
			}
			object obj = context.data.get("computer");
			if (obj == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "computer", line));
				return false;
			}
			string text = StringImpl.trim((string)obj);
			if (text.Length == 0)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "computer", line));
				return false;
			}
			// An existing computer is rejected unless overwrite is set; with overwrite, the put in
			// updateComputerEntry replaces its type.
			if (AdminUtils.getFormEntry(context, "computers", text) != null && !overwrite)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "computer", line));
				return false;
			}
			obj = context.data.get("type");
			if (obj == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "type", line));
				return false;
			}
			// The trimmed values are used only for these checks; updateComputerEntry stores the
			// computer and type as parseLine left them in context.data.
			text = StringImpl.trim((string)obj);
			if (text.Length == 0)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "type", line));
				return false;
			}
			AdminComputers.updateComputerEntry(context);
			return true;
		}

		[JavaFlags(26)]
		private static string htmlEncode(string value)
		{
			if (value == null)
			{
				return "";
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
			foreach (char c in value)
			{
				switch (c)
				{
				case '&': sb.Append("&amp;"); break;
				case '<': sb.Append("&lt;"); break;
				case '>': sb.Append("&gt;"); break;
				case '"': sb.Append("&quot;"); break;
				case '\'': sb.Append("&#39;"); break;
				default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		[JavaFlags(26)]
		private static string getType(AdminContext context, Hashtable oht)
		{
			object obj = context.request.getParameter("type");
			if (obj == null)
			{
				obj = oht.get("type");
			}
			else
			{
				string text = StringImpl.trim((string)obj);
				if (text.Length == 0)
				{
					obj = oht.get("type");
				}
				else
				{
					obj = text;
				}
			}
			if (obj == null)
			{
				obj = "hostname";
			}
			return (string)obj;
		}

		[JavaFlags(4227076), JavaThrownExceptions(new string[]
		{
			"1;java/lang/CloneNotSupportedException;"
		})]
		public new object MemberwiseClone()
		{
			// The clone call goes first so that any refusal it raises stops the copy before the
			// shallow memberwise copy is made.
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		public static bool isIPAddress(string text)
		{
			System.Net.IPAddress address;
			return System.Net.IPAddress.TryParse(text, out address);
		}

		public static bool isIPRange(string text)
		{
			int i = StringImpl.indexOf(text, '-');
			if (i == -1)
				return isIPAddress(StringImpl.trim(text));
			return isIPAddress(StringImpl.trim(StringImpl.substring(text, 0, i))) && isIPAddress(StringImpl.trim(StringImpl.substring(text, i + 1)));
		}
	}
}
