/*
 * Drives the admin pages for the locales table, where each locale name maps to an encoding string
 * kept in session data under "locales". The list page sends add and edit on to the entry form.
 * verifyLocaleEntry checks the submitted fields into context.data, and only after it passes does
 * updateLocaleEntry write them back. getLocaleEntry turns a stored key/entry pair into the locale
 * and encoding fields shown when editing.
 */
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
		
		/// <summary>
		/// AdminUtils.doListAction handles the shared list actions first. Only add and edit reach
		/// the entry form, and anything else redisplays the list.
		/// </summary>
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
		
		/// <summary>
		/// Fills the locale_entry template from context.data. Missing fields become empty text, and
		/// every value is HTML-escaped.
		/// </summary>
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
			// A request without an action is treated as "ok", so a plain submit tries to save.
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
		
		/// <summary>
		/// Returns true only when no error text was added. The locale is trimmed and required, and
		/// it must not match another stored locale unless it equals the original key. When a field
		/// is rejected, the stored value from localeEntry is put back so the form shows it.
		/// </summary>
		public static bool verifyLocaleEntry(AdminContext context)
		{
			java.util.Hashtable localeEntry = getLocaleEntry(context, AdminUtils.getFormData(context, "locales"));
			
			context.error_message.setLength(0);
			
			java.util.Hashtable data = context.data;
			System.String FieldValue;
			System.String TempValue;
            System.String key;
			
            key = "";
			// Preexisting Key
            if ((FieldValue = context.request.getParameter("key")) != null)
			{
                key = FieldValue;
				data.put("key", key);
			}
			
			// Locale
            if ((FieldValue = context.request.getParameter("locale")) == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Locale"));
                if ((FieldValue = (System.String)localeEntry.get("locale")) != null)
				{
                    data.put("locale", FieldValue);
				}
			}
			else
			{
                TempValue = StringSupport.Trim(FieldValue);
                if (StringSupport.Length(TempValue) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Locale"));
                    if ((FieldValue = (System.String)localeEntry.get("locale")) != null)
					{
                        data.put("locale", FieldValue);
					}
				}
				else
				{
                    // An unchanged locale name skips the duplicate check. Otherwise the entry
                    // would be reported as already existing.
                    if (StringSupport.Equals(key, TempValue))
					{
                        data.put("locale", TempValue);
					}
                    else if (AdminUtils.getFormEntry(context, "locales", TempValue) != null)
					{
                        context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Locale", escapeHtml(TempValue)));
                        if ((FieldValue = (System.String)localeEntry.get("locale")) != null)
						{
                            data.put("locale", FieldValue);
						}
					}
					else
					{
                        data.put("locale", TempValue);
					}
				}
			}
			
			// Encoding
            if ((FieldValue = context.request.getParameter("encoding")) == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Encoding"));
                if ((FieldValue = (System.String)localeEntry.get("encoding")) != null)
				{
                    data.put("encoding", FieldValue);
				}
			}
			else
			{
                TempValue = StringSupport.Trim(FieldValue);
                // The encoding must not be blank after trimming. No duplicate or other check is
                // made on it.
                if (StringSupport.Length(TempValue) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Encoding"));
                    if ((FieldValue = (System.String)localeEntry.get("encoding")) != null)
					{
                        data.put("encoding", FieldValue);
					}
				}
				else
				{
                    // The value stored is the submitted text, not the trimmed text, so surrounding
                    // spaces are kept.
                    data.put("encoding", FieldValue);
				}
			}
			if (context.error_message.length() > 0)
				return false;
			
			
			return true;
		}
		
		/// <summary>
		/// Removes the entry under the original key before storing locale to encoding, so renaming
		/// a locale drops the old name. An unchanged name just replaces the value.
		/// </summary>
		public static void  updateLocaleEntry(AdminContext context)
		{
			java.util.Hashtable data = context.data;
			System.Object orig_locale = data.get("key");
			System.String locale = (System.String) data.get("locale");
			System.String encoding = (System.String) data.get("encoding");
			
			data = AdminUtils.getSessionData(context, "locales");
			if (orig_locale != null)
				data.remove(orig_locale);
			
			data.put(locale, encoding);
			AdminUtils.putSessionData(context, "locales", data);
		}
		
		public static void  parseLocaleEntry(AdminContext context)
		{
			java.util.Hashtable data = context.data;
			getLocaleEntry(context, data);
		}
		
		/// <summary>
		/// Changes ht in place. When "key" is present, the key becomes "locale" and "entry" becomes
		/// "encoding". Without "key", ht is returned unchanged.
		/// </summary>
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
