/*
 * Drives the admin pages for aliases, each of which maps a name to a typed resource stored as one
 * string, such as "servlet:" followed by the resource. Requests enter through doAliases for the
 * list page or doAliasEntry for the entry form. From the list, the form opens either unparsed for
 * add or, on edit, filled by getAliasEntry, which splits the stored string into type and resource.
 * On submit, verifyAliasEntry checks the fields into context.data, and only when it records no
 * errors does updateAliasEntry put the recombined entry into the session's "aliases" table. The
 * methods share state through the AdminContext, mainly its data table and error_message buffer.
 */
using System;
using java.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using velmeren.lang;

namespace velmeren.fenvozo.admin
{
public sealed class AdminAliases
{
		[JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
[JavaFlags(28)]
		public static void  displayAliases(AdminContext context)
		{
			context.setForm("aliases");
			AdminUtils.displayList(context);
		}
		
        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
		public static void  doAliases(AdminContext context)
		{
			context.setForm("aliases");
			// Generic list actions handled by AdminUtils end the request here; only actions it
			// leaves unhandled reach the alias-specific branches below.
			if (AdminUtils.doListAction(context) == true)
				return ;
			
			// Add opens the entry form straight from context.data, with no stored entry parsed
			// into it.
			if (StringImpl.equals(context.action, "add"))
			{
				displayAliasEntry(context);
				return ;
			}
			
			if (StringImpl.equals(context.action, "edit"))
			{
				// The form is shown only when doEdit returns true; parseAliasEntry then turns the
				// stored entry string into the alias, type and resource fields the form reads.
				if (AdminUtils.doEdit(context) == true)
				{
					parseAliasEntry(context);
					displayAliasEntry(context);
				}
				return ;
			}
			
			// Any other action falls back to redrawing the list.
			AdminUtils.displayList(context);
		}


[JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
[JavaFlags(28)]
		public static void  displayAliasEntry(AdminContext context)
		{
			// Each placeholder in the alias_entry template is replaced in turn; user values are
			// HTML-encoded, while error_message goes in as is, the alias text inside it having
			// been encoded when verifyAliasEntry built it.
			context.setForm("alias_entry");
			Hashtable data = context.data;
			System.String html = AdminUtils.getTemplate(context.template);
			html = velmeren.lang.DString.replace(html, "%error_message%", context.error_message.ToString());
			System.Object val = data.get("alias");
			if (val == null)
				val = "";
			System.String alias = (System.String) val;
			html = velmeren.lang.DString.replace(html, "%alias%", System.Net.WebUtility.HtmlEncode(alias));
			
			val = data.get("type");
			// A missing type defaults to "file", which matches none of the prefixed cases below
			// and so lands in the final branch that checks the file button.
			if (val == null)
				val = "file";
			System.String ty = (System.String) val;
			// Exactly one of the five radio placeholders gets CHECKED; the comparison ignores
			// case, and any unrecognised type, "file:" included, selects file.
			if (StringImpl.equalsIgnoreCase(ty, "servlet:"))
			{
				html = velmeren.lang.DString.replace(html, "%type_file%", "");
				html = velmeren.lang.DString.replace(html, "%type_filter%", "");
				html = velmeren.lang.DString.replace(html, "%type_mime%", "");
				html = velmeren.lang.DString.replace(html, "%type_servlet%", "CHECKED");
				html = velmeren.lang.DString.replace(html, "%type_context%", "");
			}
			else if (StringImpl.equalsIgnoreCase(ty, "filter:"))
			{
				html = velmeren.lang.DString.replace(html, "%type_file%", "");
				html = velmeren.lang.DString.replace(html, "%type_filter%", "CHECKED");
				html = velmeren.lang.DString.replace(html, "%type_mime%", "");
				html = velmeren.lang.DString.replace(html, "%type_servlet%", "");
				html = velmeren.lang.DString.replace(html, "%type_context%", "");
			}
			else if (StringImpl.equalsIgnoreCase(ty, "context:"))
			{
				html = velmeren.lang.DString.replace(html, "%type_file%", "");
				html = velmeren.lang.DString.replace(html, "%type_filter%", "");
				html = velmeren.lang.DString.replace(html, "%type_mime%", "");
				html = velmeren.lang.DString.replace(html, "%type_servlet%", "");
				html = velmeren.lang.DString.replace(html, "%type_context%", "CHECKED");
			}
			else if (StringImpl.equalsIgnoreCase(ty, "mime:"))
			{
				html = velmeren.lang.DString.replace(html, "%type_file%", "");
				html = velmeren.lang.DString.replace(html, "%type_filter%", "");
				html = velmeren.lang.DString.replace(html, "%type_mime%", "CHECKED");
				html = velmeren.lang.DString.replace(html, "%type_servlet%", "");
				html = velmeren.lang.DString.replace(html, "%type_context%", "");
			}
			else
			{
				html = velmeren.lang.DString.replace(html, "%type_file%", "CHECKED");
				html = velmeren.lang.DString.replace(html, "%type_filter%", "");
				html = velmeren.lang.DString.replace(html, "%type_mime%", "");
				html = velmeren.lang.DString.replace(html, "%type_servlet%", "");
				html = velmeren.lang.DString.replace(html, "%type_context%", "");
			}
			
			val = data.get("resource");
			if (val == null)
				val = "";
			System.String resource = (System.String) val;
			html = velmeren.lang.DString.replace(html, "%resource%", System.Net.WebUtility.HtmlEncode(resource));
			// The original key travels through the form so a later submit can tell which stored
			// entry it replaces.
			val = data.get("key");
			if (val == null)
				val = "";
			System.String key = (System.String) val;
			html = velmeren.lang.DString.replace(html, "%key%", System.Net.WebUtility.HtmlEncode(key));
			AdminUtils.sendItem(context, html);
		}


        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
		public static void  doAliasEntry(AdminContext context)
		{
			context.setForm("alias_entry");
			// With no action given the submit counts as "ok", so a bare form post still validates
			// and saves.
			System.String action = AdminUtils.getAction(context);
			if (action == null)
				action = "ok";
			if (StringImpl.equals(action, "help"))
			{
				AdminUtils.help(context, "aliases", "#entry");
				return ;
			}
			
			if (StringImpl.equals(action, "ok"))
			{
				// On failure the form is redrawn with the errors and the values verifyAliasEntry
				// left in context.data; on success the session table is updated before the list is
				// shown.
				if (verifyAliasEntry(context) == true)
				{
					updateAliasEntry(context);
					displayAliases(context);
				} else  displayAliasEntry(context);
				return ;
			}
			
			if (StringImpl.equals(action, "cancel"))
			{
				displayAliases(context);
				return ;
			}
			
			// Unknown actions redraw the form unchanged.
			displayAliasEntry(context);
		}
		
        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
		public static bool verifyAliasEntry(AdminContext context)
		{
			// The entry stored under this form supplies fallbacks: a field that fails a check is
			// reset to its stored value, so the redrawn form does not show the rejected input.
			Hashtable orig_data = getAliasEntry(context, AdminUtils.getFormData(context, "aliases"));
			// Messages from an earlier submit are cleared so the final length test reflects only
			// this pass.
			context.error_message.setLength(0);
			Hashtable data = context.data;
			System.String value;
			System.String orig_key = "";
			System.Object val = context.request.getParameter("key");
			if (val != null)
			{
				orig_key = (System.String) val;
				data.put("key", orig_key);
			}
			val = context.request.getParameter("alias");
			if (val == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Alias"));
				val = orig_data.get("alias");
				if (val != null)
					data.put("alias", val);
			}
			else
			{
				// A trimmed alias equal to the original key skips the duplicate lookup, so saving
				// an unrenamed entry does not collide with itself; any other alias already present
				// is rejected. Editing key "docs" and sending " docs " passes, while sending "img"
				// when "img" exists fails.
				value = StringImpl.trim((System.String) val);
				if (StringImpl.length(value) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Alias"));
					val = orig_data.get("alias");
					if (val != null)
						data.put("alias", val);
				}
				else if (StringImpl.equals(orig_key, value))
					data.put("alias", value);
				else if (AdminUtils.getFormEntry(context, "aliases", value) != null)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Alias", System.Net.WebUtility.HtmlEncode(value)));
					val = orig_data.get("alias");
					if (val != null)
						data.put("alias", val);
				}
				else
					data.put("alias", value);
			}
			// Type and resource only have to be present and non-blank; their content is not
			// otherwise checked here.
			val = context.request.getParameter("type");
			if (val == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Type"));
				val = orig_data.get("type");
				if (val != null)
					data.put("type", val);
			}
			else
			{
				value = StringImpl.trim((System.String) val);
				if (StringImpl.length(value) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Type"));
					val = orig_data.get("type");
					if (val != null)
						data.put("type", val);
				}
				else
					data.put("type", val);
			}
			val = context.request.getParameter("resource");
			if (val == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Resource"));
				val = orig_data.get("resource");
				if (val != null)
					data.put("resource", val);
			}
			else
			{
				value = StringImpl.trim((System.String) val);
				if (StringImpl.length(value) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Resource"));
					val = orig_data.get("resource");
					if (val != null)
						data.put("resource", val);
				}
				else
					data.put("resource", value);
			}
			// Validity rests solely on whether a message was appended, so every failed check must
			// append one.
			if (context.error_message.length() > 0)
				return false;
			return true;
		}
		
        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
		public static void  updateAliasEntry(AdminContext context)
		{
			// Runs only after verifyAliasEntry succeeded, so alias, type and resource are in
			// context.data.
			Hashtable data = context.data;
			System.Object orig_key = data.get("key");
			System.String key = (System.String) data.get("alias");
			
			// The type already ends in a colon, so concatenation rebuilds the stored form: type
			// "mime:" with resource "text/plain" gives "mime:text/plain", which getAliasEntry
			// splits back apart.
			System.String value = ((System.String) data.get("type")) + ((System.String) data.get("resource"));
			data = AdminUtils.getSessionData(context, "aliases");
			// Removing the old key first makes a rename replace the entry rather than leave a copy
			// under the former name; a new entry has no key and nothing is removed.
			if (orig_key != null)
				data.remove(orig_key);
			data.put(key, value);
			// The change takes effect by storing the table back under "aliases" in the session.
			AdminUtils.putSessionData(context, "aliases", data);
		}


        [JavaFlags(28)]
		public static void  parseAliasEntry(AdminContext context)
		{
			Hashtable data = context.data;
			// getAliasEntry fills the table in place, so its return value is not needed.
			getAliasEntry(context, data);
		}


		[JavaFlags(28)]
		public static Hashtable getAliasEntry(AdminContext context, Hashtable ht)
		{
			// Without a key there is no stored entry to split, and the table is returned
			// untouched.
			System.Object val = ht.get("key");
			if (val == null)
				return ht;
			System.String key = (System.String) val;
			ht.put("key", key);
			ht.put("alias", key);
			// The key becomes the alias, and the entry string is split at its known prefix:
			// "context:/app" yields type "context:" and resource "/app". A string with none of the
			// five prefixes is taken as a file whose resource is the whole string.
			System.String value = (System.String) ht.get("entry");
			if (StringImpl.startsWith(value, "servlet:"))
			{
				ht.put("type", "servlet:");
				ht.put("resource", StringImpl.substring(value, StringImpl.length("servlet:")));
			}
			else if (StringImpl.startsWith(value, "context:"))
			{
				ht.put("type", "context:");
				ht.put("resource", StringImpl.substring(value, StringImpl.length("context:")));
			}
			else if (StringImpl.startsWith(value, "file:"))
			{
				ht.put("type", "file:");
				ht.put("resource", StringImpl.substring(value, StringImpl.length("file:")));
			}
			else if (StringImpl.startsWith(value, "mime:"))
			{
				ht.put("type", "mime:");
				ht.put("resource", StringImpl.substring(value, StringImpl.length("mime:")));
			}
			else if (StringImpl.startsWith(value, "filter:"))
			{
				ht.put("type", "filter:");
				ht.put("resource", StringImpl.substring(value, StringImpl.length("filter:")));
			}
			else
			{
				ht.put("type", "file:");
				ht.put("resource", value);
			}
			// The same table passed in is returned, now holding key, alias, type and resource.
			return ht;
		}
	}
}
