namespace velmeren.fenvozo.admin
{
	
	/// <summary>
	/// Title:        AdminLocales
	/// Description:  Class for setting up servlet admininstration gui.
	/// </summary>
	
	using System.Text;
	using DString = velmeren.lang.DString;
	
	public sealed class AdminLocales
	{
		private static System.String escapeHtml(System.String value)
		{
			return System.Security.SecurityElement.Escape(value);
		}

		public static void  displayLocales(AdminContext context)
		{
			context.setForm("locales");
			AdminUtils.displayList(context);
		}
		
		public static void  doLocales(AdminContext context)
		{
			context.setForm("locales");
			if (AdminUtils.doListAction(context))
				return ;
			
			if (StringSupport.Equals(context.action, "add"))
			{
				displayLocaleEntry(context);
			}
			else if (StringSupport.Equals(context.action, "edit"))
			{
				if (AdminUtils.doEdit(context))
				{
					parseLocaleEntry(context);
					displayLocaleEntry(context);
				}
			}
			else
			{
				AdminUtils.displayList(context);
			}
		}
		
		public static void  displayLocaleEntry(AdminContext context)
		{
			context.setForm("locale_entry");
			java.util.Hashtable data = context.data;
			
			System.String html = AdminUtils.getTemplate(context.template);
			System.String temp;
			
			html = DString.replace(html, "%error_message%", context.error_message.ToString());
			System.Object obj;
			if (null == (obj = data.get("locale")))
				obj = "";
			temp = (System.String) obj;
			html = DString.replace(html, "%locale%", escapeHtml(temp));
			if (null == (obj = data.get("encoding")))
				obj = "";
			temp = (System.String) obj;
			html = DString.replace(html, "%encoding%", escapeHtml(temp));
			if (null == (obj = data.get("key")))
				obj = "";
			temp = (System.String) obj;
			html = DString.replace(html, "%key%", escapeHtml(temp));
			
			AdminUtils.sendItem(context, html);
		}
		
		public static void  doLocaleEntry(AdminContext context)
		{
			context.setForm("locale_entry");
			System.String action = AdminUtils.getAction(context);
			if (action == null)
				action = "ok";
			
			if (StringSupport.Equals(action, "help"))
			{
				AdminUtils.help(context, "locales", "#entry");
			}
			else if (StringSupport.Equals(action, "ok"))
			{
				if (verifyLocaleEntry(context))
				{
					updateLocaleEntry(context);
					displayLocales(context);
				}
				else
				{
					displayLocaleEntry(context);
				}
			}
			else if (StringSupport.Equals(action, "cancel"))
			{
				displayLocales(context);
			}
			else
			{
				displayLocaleEntry(context);
			}
		}
		
		public static bool verifyLocaleEntry(AdminContext context)
		{
			java.util.Hashtable data = getLocaleEntry(context, AdminUtils.getFormData(context, "locales"));
			
			context.error_message.setLength(0);
			
			java.util.Hashtable Values = context.data;
			System.String FieldValue;
			System.String TempValue;
            System.String ExistingKey;
			
            ExistingKey = "";
			// Preexisting Key
            if ((FieldValue = context.request.getParameter("key")) != null)
			{
                ExistingKey = FieldValue;
				Values.put("key", ExistingKey);
			}
			
			// Locale
            if ((FieldValue = context.request.getParameter("locale")) == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Locale"));
                if ((FieldValue = (System.String)data.get("locale")) != null)
				{
                    Values.put("locale", FieldValue);
				}
			}
			else
			{
                TempValue = StringSupport.Trim(FieldValue);
                if (StringSupport.Length(TempValue) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Locale"));
                    if ((FieldValue = (System.String)data.get("locale")) != null)
					{
                        Values.put("locale", FieldValue);
					}
				}
				else
				{
                    if (StringSupport.Equals(ExistingKey, TempValue))
					{
                        Values.put("locale", TempValue);
					}
                    else if (AdminUtils.getFormEntry(context, "locales", TempValue) != null)
					{
                        context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Locale", escapeHtml(TempValue)));
                        if ((FieldValue = (System.String)data.get("locale")) != null)
						{
                            Values.put("locale", FieldValue);
						}
					}
					else
					{
                        Values.put("locale", TempValue);
					}
				}
			}
			
			// Encoding
            if ((FieldValue = context.request.getParameter("encoding")) == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Encoding"));
                if ((FieldValue = (System.String)data.get("encoding")) != null)
				{
                    Values.put("encoding", FieldValue);
				}
			}
			else
			{
                TempValue = StringSupport.Trim(FieldValue);
                if (StringSupport.Length(TempValue) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Encoding"));
                    if ((FieldValue = (System.String)data.get("encoding")) != null)
					{
                        Values.put("encoding", FieldValue);
					}
				}
				else
				{
                    Values.put("encoding", FieldValue);
				}
			}
			if (context.error_message.length() > 0)
				return false;
			
			
			return true;
		}
		
		public static void  updateLocaleEntry(AdminContext context)
		{
			java.util.Hashtable Values = context.data;
			System.Object orig_locale = Values.get("key");
			System.String locale = (System.String) Values.get("locale");
			System.String encoding = (System.String) Values.get("encoding");
			
			Values = AdminUtils.getSessionData(context, "locales");
			if (orig_locale != null)
				Values.remove(orig_locale);
			
			Values.put(locale, encoding);
			AdminUtils.putSessionData(context, "locales", Values);
		}
		
		public static void  parseLocaleEntry(AdminContext context)
		{
			java.util.Hashtable Values = context.data;
			getLocaleEntry(context, Values);
		}
		
		public static java.util.Hashtable getLocaleEntry(AdminContext context, java.util.Hashtable ht)
		{
			System.Object preExistingKey = ht.get("key");
			if (preExistingKey == null)
				return ht;
			
			System.String key = (System.String) preExistingKey;
			
			ht.put("key", key);
			ht.put("locale", key);
			System.String entry = (System.String) ht.get("entry");
			
			ht.put("encoding", entry);
			
			return ht;
		}
    }
}
