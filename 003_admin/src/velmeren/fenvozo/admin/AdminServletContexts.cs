/*
 * Manages the list of servlet contexts and the editor for one entry. Each entry maps an alias to a
 * parameter string whose lines are joined with "&", and the editor shows the same parameters one
 * per line. getServletContextEntry turns a stored entry into editor fields.
 * verifyServletContextEntry checks the submitted fields into context.data.
 * updateServletContextEntry writes them into the "contexts" session data, replacing the entry
 * stored under the old key.
 */
namespace velmeren.fenvozo.admin
{
using System;
using velmeren.lang;
using java.util;

using javax.servlet;
using javax.servlet.http;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;

public sealed class AdminServletContexts
{
    public static void  displayServletContexts(AdminContext context) 
		{
			context.setForm("contexts");
			AdminUtils.displayList(context);
		}
    /// <summary>
    /// doListAction gets the first chance at the action. When it returns false, add opens an empty
    /// editor, and edit loads the selected entry only if AdminUtils.doEdit succeeds.
    /// </summary>
    public static void  doServletContexts(AdminContext context) 
		{
			context.setForm("contexts");
			if (AdminUtils.doListAction(context))
				return;
			if (context.action.Equals("add"))
				displayServletContextEntry(context);
			else if (context.action.Equals("edit")) {
				if (AdminUtils.doEdit(context)) {
					parseServletContextEntry(context);
					displayServletContextEntry(context);
				}
			}
			else
				AdminUtils.displayList(context);
		}
    public static void  displayServletContextEntry(AdminContext context) 
		{
			context.setForm("servlet_context_entry");
			Hashtable ht = context.data;
			String str = AdminUtils.getTemplate(context.template);

			str = DString.replace(str, "%error_message%", context.error_message.ToString());

			Object o = ht.get("alias");
			if (o == null) o = "";
			str = DString.replace(str, "%alias%", escapeMarkup((String)o));

			o = ht.get("parameters");
			if (o == null) o = "";
			str = DString.replace(str, "%parameters%", escapeMarkup((String)o));

			o = ht.get("key");
			if (o == null) o = "";
			str = DString.replace(str, "%key%", escapeMarkup((String)o));

			AdminUtils.sendItem(context, str);
		}
    /// <summary>
    /// A missing action counts as ok. A failed ok, and any action other than help, ok or cancel,
    /// falls through to redisplay the editor with the current data and errors.
    /// </summary>
    public static void  doServletContextEntry(AdminContext context) 
		{
			context.setForm("servlet_context_entry");
			String action = AdminUtils.getAction(context);
			if (action == null) action = "ok";

			if (action.Equals("help")) {
				AdminUtils.help(context, "contexts", "#entry");
				return;
			}
			else if (action.Equals("ok")) {
				if (verifyServletContextEntry(context)) {
					updateServletContextEntry(context);
					displayServletContexts(context);
					return;
				}
			}
			else if (action.Equals("cancel")) {
				displayServletContexts(context);
				return;
			}
			displayServletContextEntry(context);
		}
    /// <summary>
    /// by_form holds the entry as last stored, and its alias is restored when the submitted one is
    /// rejected. The error buffer is cleared first, so only this submission decides the result. key
    /// is the alias being edited and is empty for a new entry. This lets an unchanged alias skip
    /// the duplicate check: keeping "docs" while editing "docs" is accepted, but renaming it to
    /// another existing alias is an error.
    /// </summary>
    public static bool  verifyServletContextEntry(AdminContext context) 
		{
			Hashtable by_form = getServletContextEntry(context, AdminUtils.getFormData(context, "contexts"));
			context.error_message.setLength(0);
			Hashtable ht = context.data;
			String str;
			String key = "";
			Object o = context.request.getParameter("key");
			if (o != null) {
				key = (String)o;
				ht.put("key", key);
			}
			o = context.request.getParameter("alias");
			if (o == null) {
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Alias"));
				o = by_form.get("alias");
				if (o != null) ht.put("alias", o);
			}
			else {
				str = ((String)o).Trim();
				if (str.Length == 0) {
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Alias"));
					o = by_form.get("alias");
					if (o != null) ht.put("alias", o);
				}
				else if (key.Equals(str))
					ht.put("alias", str);
				else if (AdminUtils.getFormEntry(context, "contexts", str) != null) {
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Servlet Context", escapeMarkup(str)));
					o = by_form.get("alias");
					if (o != null) ht.put("alias", o);
				}
				else
					ht.put("alias", str);
			}
			// Parameters are optional and kept as submitted; they are normalized only when the
			// entry is written.
			o = context.request.getParameter("parameters");
			if (o != null) {
				ht.put("parameters", o);
			}
			if (context.error_message.length() > 0)
				return false;
			return true;
		}
    /// <summary>
    /// Joins the parameter lines with "&amp;" and drops carriage returns, so "a=1\r\nb=2" is stored
    /// as "a=1&amp;b=2", and blank parameters give an empty entry. Removing the old key before the
    /// put turns an edit with a changed alias into a rename instead of a copy.
    /// </summary>
    public static void  updateServletContextEntry(AdminContext context) 
		{
			Hashtable ht = context.data;
			Object key = ht.get("key");
			String alias = (String)ht.get("alias");
			String entry = "";
			Object o = ht.get("parameters");
			if (o != null) {
				String parameters = ((String)o).Trim();
				if (parameters.Length > 0) {
					parameters = DString.replace(parameters, "\n", "&");
					parameters = DString.replace(parameters, "\r", "");
					entry = parameters;
				}
			}
			ht = AdminUtils.getSessionData(context, "contexts");
			if (key != null) ht.remove(key);
			ht.put(alias, entry);
			AdminUtils.putSessionData(context, "contexts", ht);
		}
    
    public static void  parseServletContextEntry(AdminContext context) 
		{
			Hashtable ht = context.data;
			getServletContextEntry(context, ht);
		}
    /// <summary>
    /// Fills alias and parameters from the stored "entry" of the row named by "key", turning each
    /// "&amp;" back into a line break. Without a key, the table is returned untouched.
    /// </summary>
    public static Hashtable getServletContextEntry(AdminContext context, Hashtable ht) 
		{
			Object o = ht.get("key");
			if (o == null) return ht;
			String alias = (String)o;
			ht.put("key", alias);
			ht.put("alias", alias);

			String entry = (String)ht.get("entry");
			entry = DString.replace(entry, "&", "\n");
			ht.put("parameters", entry);

			return ht;
		}

    /// <summary>
    /// Same entity encoding as used for every template value in this class; null is returned as
    /// null.
    /// </summary>
    private static String escapeMarkup(String s)
		{
			if (s == null) return s;
			System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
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
}
}
