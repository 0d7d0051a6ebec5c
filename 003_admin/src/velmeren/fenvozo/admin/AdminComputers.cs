using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.util;
using velmeren.lang;
namespace velmeren.fenvozo.admin
{
	public sealed partial class AdminComputers
	{
		private const int FIELD_COUNT = 2;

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
			string text = AdminUtils.getAction(context);
			if (text == null)
			{
				text = "ok";
			}
			if (text.Equals("help"))
			{
				AdminUtils.help(context, "computers", "#entry");
				return;
			}
			if (text.Equals("ok"))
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
				if (text.Equals("cancel"))
				{
					AdminComputers.displayComputers(context);
					return;
				}
			}
			AdminComputers.displayComputerEntry(context);
		}

		[JavaFlags(28), JavaThrownExceptions(new string[]
		{
			"2;java/io/IOException;javax/servlet/ServletException;"
		})]
		public static bool verifyComputerEntry(AdminContext context)
		{
			Hashtable computerEntry = AdminComputers.getComputerEntry(context, AdminUtils.getFormData(context, "computers"));
			context.error_message.setLength(0);
			Hashtable data = context.data;
			string text = "";
			object parameter = context.request.getParameter("key");
			if (parameter != null)
			{
				text = (string)parameter;
				data.put("key", text);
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
				string text2 = StringImpl.trim((string)parameter);
				if (text2.Length == 0)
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
					if (!text.Equals(text2) && AdminUtils.getFormEntry(context, "computers", text2) != null)
					{
						context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Computer", AdminComputers.htmlEncode(text2)));
						parameter = computerEntry.get("computer");
						if (parameter != null)
						{
							data.put("computer", parameter);
						}
					}
					else
					{
						string text3 = AdminComputers.getType(context, computerEntry);
						bool flag;
						if (text3.Equals("ip_address"))
						{
							flag = AdminComputers.isIPAddress(text2);
						}
						else
						{
							if (text3.Equals("ip_range"))
							{
								flag = AdminComputers.isIPRange(text2);
							}
							else
							{
								flag = true;
							}
						}
						if (flag)
						{
							data.put("computer", text2);
						}
						else
						{
							context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_not_valid", "Computer", AdminComputers.htmlEncode(text2)));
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
				string text2 = StringImpl.trim((string)parameter);
				if (text2.Length == 0)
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
					data.put("type", StringImpl.equalsIgnoreCase(text2, "host_name") ? "hostname" : text2);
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
			object obj = data.get("key");
			string text = (string)data.get("computer");
			string type = "";
			object obj2 = data.get("type");
			if (obj2 != null)
			{
				type = (string)obj2;
			}
			data = AdminUtils.getSessionData(context, "computers");
			if (obj != null)
			{
				data.remove(obj);
			}
			data.put(text, type);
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
			object obj = ht.get("key");
			if (obj == null)
			{
				return ht;
			}
			string text = (string)obj;
			ht.put("key", text);
			ht.put("computer", text);
			string text2 = (string)ht.get("entry");
			ht.put("type", text2);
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
			java.io.File file = new java.io.File(new java.io.File(pathname).getCanonicalPath());
			file.mkdirs();
			file = new java.io.File(file, "computers.txt");
			java.io.PrintWriter writer = new java.io.PrintWriter(new java.io.OutputStreamWriter(new java.io.BufferedOutputStream(new java.io.FileOutputStream(file)), fenvozo.getFileEncoding()));
			int result;
			try
			{
				int[] array = new int[2];
				array[0] = 128;
				array[1] = 15;
				string[] array2 = new string[2];
				if (headers)
				{
					array2[0] = "Computer";
					array2[1] = "Type";
					string str = AdminRealms.buildLine(file_format, array2, array);
					writer.println(str);
				}
				Hashtable sessionData = AdminUtils.getSessionData(context);
				Hashtable hashtable = new Hashtable();
				int num2 = 0;
				Enumeration enumerator = sessionData.keys();
				while (enumerator.hasMoreElements())
				{
					string text = (string)enumerator.nextElement();
					hashtable.put("key", text);
					string text2 = (string)sessionData.get(text);
					hashtable.put("entry", text2);
					hashtable = AdminComputers.getComputerEntry(context, hashtable);
					array2[0] = (string)hashtable.get("computer");
					array2[1] = (string)hashtable.get("type");
					string str2 = AdminRealms.buildLine(file_format, array2, array);
					writer.println(str2);
					num2++;
					hashtable.clear();
				}
				result = num2;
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
			string[] array = new string[2];
			array[0] = "computer";
			array[1] = "type";
			int[] array2 = new int[2];
			array2[0] = 128;
			array2[1] = 15;
			if (!AdminRealms.parseLine(context, file_format, line, array, array2))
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
