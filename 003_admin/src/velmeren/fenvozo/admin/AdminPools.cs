/*
 * Serves the admin pages for the connection pool list and its entry form, keeping the pools in
 * session data under "pools". Each pool name maps to a query-style string of driver, url, user,
 * password, sizes, timeout and extra parameters. doPools routes list actions and loads an edited
 * row into context.data through parsePoolEntry. doPoolEntry runs verifyPoolEntry on ok and saves
 * through updatePoolEntry only when no errors were found. getPoolEntry and updatePoolEntry convert
 * between the stored string and the form fields.
 */
using System;
using System.Collections;
using Hashtable = java.util.Hashtable;
using System.Text;
using velmeren.lang;

namespace velmeren.fenvozo.admin
{
	/// <summary>
	/// AdminPools
	/// </summary>
	public sealed partial class AdminPools
	{
		public static void displayPools(AdminContext context)
		{
			context.setForm("pools");
			AdminUtils.displayList(context);
		}
		public static void doPools(AdminContext context)
		{
			context.setForm("pools");
			if (AdminUtils.doListAction(context))
				return;
			if (context.action.Equals("add")) {
				displayPoolEntry(context);
			}
			else if (context.action.Equals("edit")) {
				if (AdminUtils.doEdit(context)) {
					parsePoolEntry(context);
					displayPoolEntry(context);
				}
			}
			else {
				AdminUtils.displayList(context);
			}
		}
		public static void displayPoolEntry(AdminContext context)
		{
			context.setForm("pool_entry");
			Hashtable ht = context.data;
			String sHtml = AdminUtils.getTemplate(context.template);
			sHtml = DString.replace(sHtml, "%error_message%",
				context.error_message.ToString());

			Object o = ht["pool"];
			if (o == null)
				o = "";
			sHtml = DString.replace(sHtml, "%pool%", htmlEncodeValue((String)o));

			o = ht["driver"];
			if (o == null)
				o = "";
			sHtml = DString.replace(sHtml, "%driver%", htmlEncodeValue((String)o));

			o = ht["url"];
			if (o == null)
				o = "";
			sHtml = DString.replace(sHtml, "%url%", htmlEncodeValue((String)o));

			o = ht["username"];
			if (o == null)
				o = "";
			sHtml = DString.replace(sHtml, "%username%", htmlEncodeValue((String)o));

			// The password fills both the password and confirmation fields, so an unchanged form
			// passes the match check in verifyPoolEntry.
			o = ht["password"];
			if (o == null)
				o = "";
			sHtml = DString.replace(sHtml, "%password%", htmlEncodeValue((String)o));
			sHtml = DString.replace(sHtml, "%vpassword%", htmlEncodeValue((String)o));

			// Absent sizes and timeout are shown with defaults of 10, 20 and 30.
			o = ht["init_size"];
			if (o == null)
				o = (10).ToString();
			sHtml = DString.replace(sHtml, "%init_size%", htmlEncodeValue((String)o));

			o = ht["max_size"];
			if (o == null)
				o = (20).ToString();
			sHtml = DString.replace(sHtml, "%max_size%", htmlEncodeValue((String)o));

			o = ht["timeout"];
			if (o == null)
				o = (30).ToString();
			sHtml = DString.replace(sHtml, "%timeout%", htmlEncodeValue((String)o));

			o = ht["parameters"];
			if (o == null)
				o = "";
			sHtml = DString.replace(sHtml, "%parameters%", htmlEncodeValue((String)o));

			o = ht["key"];
			if (o == null)
				o = "";
			sHtml = DString.replace(sHtml, "%key%", htmlEncodeValue((String)o));

			AdminUtils.sendItem(context, sHtml);
		}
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
		public static void doPoolEntry(AdminContext context)
		{
			context.setForm("pool_entry");
			String action = AdminUtils.getAction(context);
			if (action == null)
				action = "ok";

			if (action.Equals("help"))
				AdminUtils.help(context, "pools", "#entry");
			else if (action.Equals("ok")) {
				if (verifyPoolEntry(context)) {
					updatePoolEntry(context);
					displayPools(context);
				}
				else {
					displayPoolEntry(context);
				}
			}
			else if (action.Equals("cancel")) {
				displayPools(context);
			}
			else {
				displayPoolEntry(context);
			}
		}

		/// <summary>
		/// The username is stored under the name user. Driver and url are always written, and other
		/// fields only when present. Extra parameters entered one per line are joined with '&amp;'
		/// after '\r' is dropped, so "a=1\r\nb=2" ends the entry with &amp;a=1&amp;b=2.
		/// </summary>
		public static void updatePoolEntry(AdminContext context)
		{
			Hashtable ht = context.data;

			Object key = ht["key"];

			String pool = (String)ht["pool"];

			StringBuilder entry = new StringBuilder();
			entry.Append("driver=");
			entry.Append((String)ht["driver"]);
			entry.Append("&url=");
			entry.Append((String)ht["url"]);

			Object o = ht["username"];
			if (o != null) {
				entry.Append("&user=");
				entry.Append((String)o);
			}
			o = ht["password"];
			if (o != null) {
				entry.Append("&password=");
				entry.Append((String)o);
			}
			o = ht["init_size"];
			if (o != null) {
				entry.Append("&init_size=");
				entry.Append((String)o);
			}
			o = ht["max_size"];
			if (o != null) {
				entry.Append("&max_size=");
				entry.Append((String)o);
			}
			o = ht["timeout"];
			if (o != null) {
				entry.Append("&timeout=");
				entry.Append((String)o);
			}
			o = ht["parameters"];
			if (o != null) {
				String parameters = ((String)o).Trim();
				if (parameters.Length > 0) {
					parameters = DString.replace(parameters, "\n", "&");
					parameters = DString.replace(parameters, "\r", "");
					entry.Append('&');
					entry.Append(parameters);
				}
			}

			// Removing the old key first makes a rename replace the row instead of leaving a copy
			// under the former name.
			ht = AdminUtils.getSessionData(context, "pools");
			if (key != null) {
				ht.Remove(key);
			}
			ht[pool] = entry.ToString();
			AdminUtils.putSessionData(context, "pools", ht);
		}
		public static void parsePoolEntry(AdminContext context)
		{
			Hashtable ht = context.data;
			getPoolEntry(context, ht);
		}
		/// <summary>
		/// Taking each known name out of parms leaves only the extra parameters to rebuild
		/// afterwards.
		/// </summary>
		private static Object removeParameter(Hashtable parms, String name)
		{
			Object o = parms[name];
			parms.Remove(name);
			return o;
		}
		/// <summary>
		/// Without a key, as for a new pool, ht comes back unchanged. Otherwise the stored entry is
		/// split by Utils.parseParameters, and the first value of each known name is copied into
		/// the matching form field.
		/// </summary>
		public static Hashtable getPoolEntry(AdminContext context, Hashtable ht)
		{
			Object o =  ht["key"];
			if (o == null)
				return ht;
			String key = (String)o;
			ht["key"] = key;
			ht["pool"] = key;

			String entry = (String)ht["entry"];

			Hashtable parms = Utils.parseParameters(entry);

			o = removeParameter(parms, "driver");
			if (o != null) {
				ht["driver"] = ((String[])o)[0];
			}
			o = removeParameter(parms, "url");
			if (o != null) {
				ht["url"] = ((String[])o)[0];
			}
			o = removeParameter(parms, "user");
			if (o != null) {
				ht["username"] = ((String[])o)[0];
			}
			o = removeParameter(parms, "password");
			if (o != null) {
				ht["password"] = ((String[])o)[0];
			}
			o = removeParameter(parms, "init_size");
			if (o != null) {
				ht["init_size"] = ((String[])o)[0];
			}
			o = removeParameter(parms, "max_size");
			if (o != null) {
				ht["max_size"] = ((String[])o)[0];
			}
			o = removeParameter(parms, "timeout");
			if (o != null) {
				ht["timeout"] = ((String[])o)[0];
			}

			// Each remaining name and value becomes one name=value line, and a repeated name gives
			// one line per value. updatePoolEntry turns this layout back into '&' separators. The
			// line order follows the table's key enumeration.
			if (parms.Count > 0) {
				StringBuilder parameters = new StringBuilder();
				IEnumerator e = parms.Keys.GetEnumerator();
				while (e.MoveNext()) {
					key = (String)e.Current;
					String[] values = (String[])parms[key];
					int count = values.Length;
					for (int i = 0; i < count; i++) {
						parameters.Append(key);
						parameters.Append('=');
						parameters.Append(values[i]);
						parameters.Append('\n');
					}
				}
				ht["parameters"] = parameters.ToString();
			}


			return ht;
		}

		public static Boolean verifyPoolEntry(AdminContext context)
		{
			// db is the stored version of the pool being edited, used to put the old pool name
			// back into the form when the new one is rejected.
			Hashtable db = getPoolEntry(context, AdminUtils.getFormData(context, "pools"));

			context.error_message.setLength(0);
			Hashtable ht = context.data;
			String old_pool = "";
			Object o = context.request.getParameter("key");
			if (o != null) {
				old_pool = (String)o;
				ht.put("key", old_pool);
			}
			String pool = AdminUtils.verifyField(context, ht, "pool", "Pool", true);
			// The duplicate check runs only for a non-empty name that differs from the key being
			// edited, so saving a pool under its own name does not collide with itself.
			if (pool != null && pool.Length > 0 && !old_pool.Equals(pool)
				&& AdminUtils.getFormEntry(context, "pools", pool) != null) {
				context.error_message.append(AdminServlet.local_strings.getLocalString(
						"html_err.already_exists", "Pool", htmlEncodeValue(pool)));
				o = db.get("pool");
				if (o != null)
					ht.put("pool", o);
			}
			AdminUtils.verifyField(context, ht, "driver", "Driver", true);
			AdminUtils.verifyField(context, ht, "url", "URL", true);
			AdminUtils.verifyField(context, ht, "username", "Username", false);
			o = context.request.getParameter("password");
			if (o != null) {
				// A mismatch with vpassword adds an error, but the posted password is still kept
				// so the form shows it again.
				if (!o.Equals(context.request.getParameter("vpassword")))
					context.error_message.append(AdminServlet.local_strings.getLocalString(
							"html_err.mismatch", "Password"));
				ht.put("password", o);
			}
			AdminUtils.verifyInteger(context, ht, "init_size", "Initial Size", true);
			AdminUtils.verifyInteger(context, ht, "max_size", "Maximum Size", true);
			AdminUtils.verifyInteger(context, ht, "timeout", "Timeout", true);
			o = context.request.getParameter("parameters");
			if (o != null)
				ht.put("parameters", o);

			// Success depends only on error_message being empty, so every check above reports by
			// appending to it after the reset at the start.
			return context.error_message.length() == 0;
		}
	}
}
