/*
 * Manages the servlet list and the editor for one servlet entry, and loads, unloads or reloads
 * servlets in the root servlet context on request. A stored entry maps an alias to a class file,
 * optionally followed by "?" and parameters joined with "&". getServletEntry splits an entry into
 * editor fields, and updateServletEntry rebuilds it from context.data into the "servlets" session
 * data. Preload status is kept apart from the entry, through AdminUtils.isPreloaded and
 * AdminUtils.updatePreloaded.
 */
namespace velmeren.fenvozo.admin
{
using System;
using System.IO;
using velmeren.lang;
using java.util;

using javax.servlet;
using javax.servlet.http;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;

public sealed class AdminServlets
{
    public static void  displayServlets(AdminContext context) 
		{
			context.setForm("servlets");
			AdminUtils.displayList(context);
		}
    public static void  displayServletEntry(AdminContext context) 
		{
			context.setForm("servlet_entry");
			Hashtable ht = context.data;
			String str = AdminUtils.getTemplate(context.template);

			str = DString.replace(str, "%error_message%", context.error_message.ToString());

			Object o = ht.get("alias");
			if (o == null) o = "";
			str = DString.replace(str, "%alias%", escapeMarkup((String)o));

			o = ht.get("class_file");
			if (o == null) o = "";
			str = DString.replace(str, "%class_file%", escapeMarkup((String)o));

			o = ht.get("parameters");
			if (o == null) o = "";
			str = DString.replace(str, "%parameters%", escapeMarkup((String)o));

			o = ht.get("preload");
			if (o == null) o = "n";
			if (((String)o).Equals("y", StringComparison.OrdinalIgnoreCase)) {
				str = DString.replace(str, "%preload_n%", "");
				str = DString.replace(str, "%preload_y%", "CHECKED");
			}
			else {
				str = DString.replace(str, "%preload_y%", "");
				str = DString.replace(str, "%preload_n%", "CHECKED");
			}

			o = ht.get("key");
			if (o == null) o = "";
			str = DString.replace(str, "%key%", escapeMarkup((String)o));

			AdminUtils.sendItem(context, str);
		}
    /// <summary>
    /// A missing action counts as ok. Failed verification and unrecognized actions redisplay the
    /// editor with its errors.
    /// </summary>
    public static void  doServletEntry(AdminContext context) 
		{
			context.setForm("servlet_entry");
			AdminUtils.getSessionData(context, "server");
			String action = AdminUtils.getAction(context);
			if (action == null) action = "ok";

			if (action.Equals("help")) {
				AdminUtils.help(context, "servlets", "#entry");
				return;
			}
			else if (action.Equals("ok")) {
				if (verifyServletEntry(context)) {
					updateServletEntry(context);
					displayServlets(context);
					return;
				}
			}
			else if (action.Equals("cancel")) {
				displayServlets(context);
				return;
			}
			displayServletEntry(context);
		}
    /// <summary>
    /// Clears the error buffer, then applies the same alias rules as the servlet context editor.
    /// The alias is required, and a duplicate is rejected unless it equals the key being edited. On
    /// rejection, the last stored alias from by_form is put back. The class file is also required.
    /// </summary>
    public static bool  verifyServletEntry(AdminContext context) 
		{
			Hashtable by_form = getServletEntry(context, AdminUtils.getFormData(context, "servlets"));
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
				else if (AdminUtils.getFormEntry(context, "servlets", str) != null) {
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Servlet", escapeMarkup(str)));
					o = by_form.get("alias");
					if (o != null) ht.put("alias", o);
				}
				else
					ht.put("alias", str);
			}
			o = context.request.getParameter("class_file");
			if (o == null) {
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Class File"));
				o = by_form.get("class_file");
				if (o != null) ht.put("class_file", o);
			}
			else {
				str = ((String)o).Trim();
				if (str.Length == 0) {
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Class File"));
					o = by_form.get("class_file");
					if (o != null) ht.put("class_file", o);
				}
				else
					ht.put("class_file", o);
			}
			o = context.request.getParameter("parameters");
			if (o != null) {
				ht.put("parameters", o);
			}
			// A missing preload parameter is stored as "n", so updateServletEntry always finds a
			// value to compare.
			o = context.request.getParameter("preload");
			if (o == null) {
				o = "n";
			}
			ht.put("preload", o);
			if (context.error_message.length() > 0)
				return false;
			return true;
		}
    /// <summary>
    /// Rebuilds the stored value as the class file, plus "?" and the parameter lines joined by
    /// "&amp;" when any are given. For example, class Foo with lines a=1 and b=2 becomes
    /// "Foo?a=1&amp;b=2". Preload is recorded under the new alias. Removing the old key before the
    /// put makes a changed alias a rename.
    /// </summary>
    public static void  updateServletEntry(AdminContext context) 
		{
			Hashtable ht = context.data;
			Object key = ht.get("key");
			String alias = (String)ht.get("alias");
			String class_file = (String)ht.get("class_file");
			Object o = ht.get("parameters");
			if (o != null) {
				String parameters = ((String)o).Trim();
				if (parameters.Length > 0) {
					parameters = DString.replace(parameters, "\n", "&");
					parameters = DString.replace(parameters, "\r", "");
					class_file = class_file + "?" + parameters;
				}
			}
			String preload = (String)ht.get("preload");
			AdminUtils.updatePreloaded(context.session, "servlets", alias, preload.Equals("y", StringComparison.OrdinalIgnoreCase));
			ht = AdminUtils.getSessionData(context, "servlets");
			if (key != null) ht.remove(key);
			ht.put(alias, class_file);
			AdminUtils.putSessionData(context, "servlets", ht);
		}
    public static void  parseServletEntry(AdminContext context) 
		{
			Hashtable ht = context.data;
			getServletEntry(context, ht);
		}
    /// <summary>
    /// Splits the stored entry at its first "?". The part before it is the class file, and the rest
    /// becomes parameters with "&amp;" turned into line breaks, so "Foo?a=1&amp;b=2" yields
    /// class_file "Foo" and two parameter lines. Without a "?", the whole entry is the class file
    /// and parameters is left as it was. Preload comes from AdminUtils.isPreloaded, not from the
    /// entry.
    /// </summary>
    public static Hashtable getServletEntry(AdminContext context, Hashtable ht) 
		{
			Object o = ht.get("key");
			if (o == null) return ht;
			String alias = (String)o;
			ht.put("key", alias);
			ht.put("alias", alias);

			String entry = (String)ht.get("entry");
			int index = entry.IndexOf('?');
			if (index == -1)
				ht.put("class_file", entry);
			else {
				ht.put("class_file", entry.Substring(0, index));
				String parameters = entry.Substring(index + 1);
				parameters = DString.replace(parameters, "&", "\n");
				ht.put("parameters", parameters);
			}

			if (AdminUtils.isPreloaded(context.session, "servlets", alias)) ht.put("preload", "y");
			else ht.put("preload", "n");

			return ht;
		}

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

    /// <summary>
    /// Besides the list actions, the list page handles load, unload and reload of the selected
    /// servlet.
    /// </summary>
    public static void  doServlets(AdminContext context) 
		{
			context.setForm("servlets");
			AdminUtils.getSessionData(context, "server");
			if (AdminUtils.doListAction(context))
				return;
			if (context.action.Equals("add"))
				displayServletEntry(context);
			else if (context.action.Equals("edit")) {
				if (AdminUtils.doEdit(context)) {
					parseServletEntry(context);
					displayServletEntry(context);
				}
			}
			else if (context.action.Equals("load") || context.action.Equals("unload") || context.action.Equals("reload")) {
				String key = context.request.getParameter("key");
				// A missing or blank key records an error instead of acting on any servlet.
				if (key == null || key.Trim().Length == 0)
					context.error_message.append(AdminServlet.local_strings.getLocalString("err.an_entry_was_not_selected"));
				else {
					// Each operation acts on the context registered at "/". Load only loads,
					// unload only unloads, and reload unloads and then loads. A null result from
					// loadServlet records a not-found error, and the list is then redisplayed with
					// any error.
					ServletContextImpl servlet_context = ServletContextManager.getServletContext("/");
					if (!context.action.Equals("load"))
						ServletManager.unloadServlet(servlet_context, key.Trim());
					if (!context.action.Equals("unload") && ServletManager.loadServlet(servlet_context, key.Trim()) == null)
						context.error_message.append(AdminServlet.local_strings.getLocalString("err.was_not_found", "Servlet", key));
				}
				AdminUtils.displayList(context);
			}
			else
				AdminUtils.displayList(context);
		}
}
}
