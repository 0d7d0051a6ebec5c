/*
 * Serves the admin pages for the mime type list and its entry form, keeping the table in session
 * data under "mimetypes", where each extension maps to a "content_type&icon&type" string.
 * doMimeTypes routes list actions: add shows a blank entry form, and edit first loads the chosen
 * row into context.data through parseMimeTypeEntry. doMimeTypeEntry handles the posted form, and
 * on ok verifyMimeTypeEntry copies the request values into context.data and collects errors.
 * updateMimeTypeEntry writes the row back only when no errors were found.
 */
using System;
using System.Collections;
using Hashtable = java.util.Hashtable;
using System.Text;
using velmeren.lang;

namespace velmeren.fenvozo.admin
{
	/// <summary>
	/// AdminMimeTypes
	/// </summary>
	public sealed class AdminMimeTypes
	{
		public static void displayMimeTypes(AdminContext context)
		{
			context.setForm("mimetypes");
			AdminUtils.displayList(context);
		}
		public static void doMimeTypes(AdminContext context)
		{
			context.setForm("mimetypes");
			// When the generic list helper has already handled the action it returns true and
			// nothing more is done here; otherwise context.action chooses between add, edit and
			// relisting.
			if (AdminUtils.doListAction(context))
				return;
			if (context.action.Equals("add")) {
				displayMimeTypeEntry(context);
			}
			else if (context.action.Equals("edit")) {
				if (AdminUtils.doEdit(context)) {
					parseMimeTypeEntry(context);
					displayMimeTypeEntry(context);
				}
			}
			else {
				AdminUtils.displayList(context);
			}
		}
		public static void displayMimeTypeEntry(AdminContext context)
		{
			context.setForm("mimetype_entry");
			// Each placeholder is filled from context.data, and a missing value is shown as an
			// empty field.
			Hashtable ht = context.data;

			String sHtml = AdminUtils.getTemplate(context.template);
			sHtml = DString.replace(sHtml, "%error_message%", context.error_message.ToString());

			Object o = ht["extension"];
			if (o == null)
				o = "";
			sHtml = DString.replace(sHtml, "%extension%", htmlEncodeValue((String)o));

			o = ht["content_type"];
			if (o == null)
				o = "";
			sHtml = DString.replace(sHtml, "%content_type%", htmlEncodeValue((String)o));

			o = ht["icon"];
			if (o == null)
				o = "";
			sHtml = DString.replace(sHtml, "%icon%", htmlEncodeValue((String)o));

			o = ht["type"];
			if (o == null)
				o = "";
			sHtml = DString.replace(sHtml, "%type%", htmlEncodeValue((String)o));

			o = ht["key"];
			if (o == null)
				o = "";
			sHtml = DString.replace(sHtml, "%key%", htmlEncodeValue((String)o));

			AdminUtils.sendItem(context, sHtml);
		}
		/// <summary>
		/// Escapes &amp;, &lt;, &gt;, double and single quotes as entities, so a&lt;b&amp;"c"
		/// becomes a&amp;lt;b&amp;amp;&amp;quot;c&amp;quot;. s must not be null, which is why
		/// callers substitute "" for missing values.
		/// </summary>
		private static String htmlEncodeValue(String s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s) {
				switch (c) {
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
		public static void doMimeTypeEntry(AdminContext context)
		{
			context.setForm("mimetype_entry");
			String action = AdminUtils.getAction(context);
			if (action == null)
				action = "ok";

			if (action.Equals("help"))
				AdminUtils.help(context, "mimetypes", "#entry");
			else if (action.Equals("ok")) {
				// A failed check shows the form again with the collected messages and the values
				// kept in context.data, and nothing is written to the session.
				if (verifyMimeTypeEntry(context)) {
					updateMimeTypeEntry(context);
					displayMimeTypes(context);
				}
				else {
					displayMimeTypeEntry(context);
				}
			}
			else if (action.Equals("cancel")) {
				displayMimeTypes(context);
			}
			else {
				displayMimeTypeEntry(context);
			}
		}
		public static Boolean verifyMimeTypeEntry(AdminContext context)
		{
			// db is the stored version of the edited row, used to put the old extension or content
			// type back into the form when the new one is rejected. For a new row it has no key,
			// and getMimeTypeEntry returns it unparsed.
			Hashtable db = getMimeTypeEntry(context, AdminUtils.getFormData(context, "mimetypes"));

			context.error_message.Length = 0;
			Hashtable ht = context.data;
			String s;
			String old_extension = "";
			// The hidden key carries the extension being edited; updateMimeTypeEntry uses it to
			// remove the old row when the extension is renamed.
			Object o = context.request.getParameter("key");
			if (o != null) {
				old_extension = (String)o;
				ht["key"] = old_extension;
			}
			String extension = context.request.getParameter("extension");
			if (extension == null) {
				context.error_message.Append(AdminServlet.local_strings.getLocalString(
						"html_err.is_required", "Extension"));
				o = db["extension"];
				if (o != null)
					ht["extension"] = o;
				extension = "";
			}
			else {
				extension = extension.Trim();
				if (extension.Length == 0) {
					context.error_message.Append(AdminServlet.local_strings.getLocalString(
							"html_err.is_required", "Extension"));
					o = db["extension"];
					if (o != null)
						ht["extension"] = o;
				}
				else if (old_extension.Equals(extension)) {
					// Keeping the same extension skips the duplicate check, which would otherwise
					// find the row being edited.
					ht["extension"] = extension;
				}
				else if (AdminUtils.getFormEntry(context, "mimetypes", extension) != null) {
					context.error_message.Append(AdminServlet.local_strings.getLocalString(
							"html_err.already_exists", "Mime Type", htmlEncodeValue(extension)));
					o = db["extension"];
					if (o != null)
						ht["extension"] = o;
				}
				else {
					ht["extension"] = extension;
				}
			}
			// An extension starting with '_' marks a rule entry, which may omit the content type
			// but needs an icon and a type. An absent extension counts as empty here, so it is not
			// a rule entry.
			if (!(extension.Length > 0 && extension[0] == '_')) {
				// not rule entry, so the content type is required
				o = context.request.getParameter("content_type");
				if (o == null) {
					context.error_message.Append(AdminServlet.local_strings.getLocalString(
							"html_err.is_required", "Content Type"));
					o = db["content_type"];
					if (o != null)
						ht["content_type"] = o;
				}
				else {
					s = ((String)o).Trim();
					if (s.Length == 0) {
						context.error_message.Append(AdminServlet.local_strings.getLocalString(
								"html_err.is_required", "Content Type"));
						o = db["content_type"];
						if (o != null)
							ht["content_type"] = o;
					}
					else
						ht["content_type"] = (String)o;
				}
			}
			else {
				// rule entry, the content type is optional
				o = context.request.getParameter("content_type");
				if (o != null)
					ht["content_type"] = o;
			}

			o = context.request.getParameter("icon");
			if (extension.Length > 0 && extension[0] == '_') {
				// this is a rule entry, so the icon is required
				if (o == null) {
					context.error_message.Append(AdminServlet.local_strings.getLocalString(
							"html_err.is_required", "Icon"));
				}
				else if (((String)o).Trim().Length == 0) {
					context.error_message.Append(AdminServlet.local_strings.getLocalString(
							"html_err.is_required", "Icon"));
				}
				else
					ht["icon"] = (String)o;
			}
			else {
				// not a rule entry and the icon is not required
				if (o != null)
					ht["icon"] = (String)o;
			}

			o = context.request.getParameter("type");
			if (extension.Length > 0 && extension[0] == '_') {
				// this is a rule entry, so the type is required
				if (o == null) {
					context.error_message.Append(AdminServlet.local_strings.getLocalString(
							"html_err.is_required", "Type"));
				}
				else if (((String)o).Trim().Length == 0) {
					context.error_message.Append(AdminServlet.local_strings.getLocalString(
							"html_err.is_required", "Type"));
				}
				else
					ht["type"] = (String)o;
			}
			else {
				// not a rule entry and the type is not required
				if (o != null)
					ht["type"] = (String)o;
			}

			if (context.error_message.Length > 0)
				return false;
			return true;
		}

		/// <summary>
		/// Stores the row in the session table under its extension as
		/// content_type&amp;icon&amp;type, with icon and type trimmed. Removing the old key first
		/// makes a rename replace the row instead of adding a second one.
		/// </summary>
		public static void updateMimeTypeEntry(AdminContext context)
		{
			Hashtable ht = context.data;

			Object key = ht["key"];

			String extension = (String)ht["extension"];

			StringBuilder entry = new StringBuilder();
			entry.Append((String)ht["content_type"]);
			entry.Append('&');
			Object o = ht["icon"];
			if (o != null) {
				entry.Append(((String)o).Trim());
			}
			entry.Append('&');
			o = ht["type"];
			if (o != null) {
				entry.Append(((String)o).Trim());
			}
			// trim trailing '&'s, in case type isn't specified
			if (entry[entry.Length-1] == '&')
				entry.Length = entry.Length - 1;
			// Two checks cover both cases: with no icon and no type, text/html&& loses both
			// separators; with only an icon, text/html&a.gif& loses one, and the second check then
			// sees 'f'. A type without an icon leaves text/html&&t alone, so each field keeps its
			// position.
			if (entry[entry.Length-1] == '&')
				entry.Length = entry.Length - 1;

			ht = AdminUtils.getSessionData(context, "mimetypes");
			if (key != null) {
				ht.Remove(key);
			}
			ht[extension] = entry.ToString();
			AdminUtils.putSessionData(context, "mimetypes", ht);
		}
		public static void parseMimeTypeEntry(AdminContext context)
		{
			Hashtable ht = context.data;
			getMimeTypeEntry(context, ht);
		}

		/// <summary>
		/// Fills ht in place from its "key" and "entry" values, reading fields 0, 1 and 2 as
		/// content type, icon and type to match the layout updateMimeTypeEntry writes. Empty fields
		/// are left unset. Without a key, as for a new row, ht comes back unchanged.
		/// </summary>
		public static Hashtable getMimeTypeEntry(AdminContext context, Hashtable ht)
		{
			Object o =  ht["key"];
			if (o == null)
				return ht;
			String s = (String)o;
			ht["key"] = s;
			ht["extension"] = s;

			String entry = (String)ht["entry"];

			s = DString.extract(entry, '&', 0);
			if (s != null) {
				s = s.Trim();
				if (s.Length > 0) {
					ht["content_type"] = s.Trim();
				}
			}
			s = DString.extract(entry, '&', 1);
			if (s != null) {
				s = s.Trim();
				if (s.Length > 0) {
					ht["icon"] = s;
				}
			}
			s = DString.extract(entry, '&', 2);
			if (s != null) {
				s = s.Trim();
				if (s.Length > 0) {
					ht["type"] = s;
				}
			}
			return ht;
		}
	}
}
