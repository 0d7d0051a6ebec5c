/*
 * Renders and processes the server settings form of the admin interface. displayServer fills the
 * template by replacing each %name% placeholder with a markup-escaped value from the session data,
 * or with a literal default, and marks radio choices with CHECKED. doServer dispatches the
 * submitted action. Saving goes through verifyServer, which checks the request fields into the
 * session data stored under "server" and stores that data back, even when errors were found.
 * escapeMarkup encodes every value that goes into the template.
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

public sealed partial class AdminServer
{
    /// <summary>
    /// Builds the page by replacing placeholders in the template string one after another. Each
    /// value comes from the session hashtable, and a missing key falls back to a literal default,
    /// so a first visit shows defaults instead of empty numeric fields. Values pass through
    /// escapeMarkup so that quotes or angle brackets in them cannot break the surrounding HTML
    /// element or attribute.
    /// </summary>
    public static void  displayServer(AdminContext context) 
		{
			context.setForm("server");
			Hashtable ht = AdminUtils.getSessionData(context);
			String str = AdminUtils.getTemplate(context.template);

			// The accumulated error messages go in as they are, without escapeMarkup, so any
			// markup in them is rendered as HTML.
			str = DString.replace(str, "%error_message%", context.error_message.ToString());

			Object o = ht.get("username");
			if (o == null) o = "";
			str = DString.replace(str, "%username%", escapeMarkup((String)o));

			o = ht.get("password");
			if (o == null) o = "";
			str = DString.replace(str, "%password%", escapeMarkup((String)o));

			// This reuses the password value still held in o, so both password boxes are prefilled
			// with the same text, and resubmitting without edits passes the match check in
			// verifyServer.
			str = DString.replace(str, "%vpassword%", escapeMarkup((String)o));

			o = ht.get("default");
			if (o == null) o = "";
			str = DString.replace(str, "%default%", escapeMarkup((String)o));

			// A missing numeric limit shows the string "-1". The other literal defaults are 8192
			// for the output buffer, 60 for shutdown_delay and 5 for connection_pool_interval.
			o = ht.get("input_buffer_size");
			if (o == null) o = "-1";
			str = DString.replace(str, "%input_buffer_size%", escapeMarkup((String)o));

			o = ht.get("output_buffer_size");
			if (o == null) o = "8192";
			str = DString.replace(str, "%output_buffer_size%", escapeMarkup((String)o));

			o = ht.get("max_request_header_length");
			if (o == null) o = "-1";
			str = DString.replace(str, "%max_request_header_length%", escapeMarkup((String)o));

			o = ht.get("max_request_header_count");
			if (o == null) o = "-1";
			str = DString.replace(str, "%max_request_header_count%", escapeMarkup((String)o));

			o = ht.get("max_request_content_length");
			if (o == null) o = "-1";
			str = DString.replace(str, "%max_request_content_length%", escapeMarkup((String)o));

			o = ht.get("max_client_requests");
			if (o == null) o = "-1";
			str = DString.replace(str, "%max_client_requests%", escapeMarkup((String)o));

			o = ht.get("contextdir");
			if (o == null) o = "./contexts";
			str = DString.replace(str, "%contextdir%", escapeMarkup((String)o));

			o = ht.get("templatesdir");
			if (o == null) o = "./templates";
			str = DString.replace(str, "%templatesdir%", escapeMarkup((String)o));

			o = ht.get("shutdown_delay");
			if (o == null) o = "60";
			str = DString.replace(str, "%shutdown_delay%", escapeMarkup((String)o));

			o = ht.get("connection_pool_interval");
			if (o == null) o = "5";
			str = DString.replace(str, "%connection_pool_interval%", escapeMarkup((String)o));

			// The protocol setting is reduced to an int so that one of three radio buttons can be
			// checked. A missing or whitespace-only value yields -1, and anything else is decided
			// by Utils.parseServerProtocolVersion.
			o = ht.get("server_protocol");
			int server_protocol;

			if (o == null)
				 server_protocol = -1;
			else
			{
				String protocol = (String)o;
				protocol = protocol.Trim();

				if (protocol.Length == 0)
					server_protocol = -1;
				else
					server_protocol = Utils.parseServerProtocolVersion(protocol);
			}
			
			// A result of 0 checks HTTP/1.0, any positive value checks HTTP/1.1, and any negative
			// value checks dynamic. Every branch replaces all three placeholders, so none is left
			// raw in the output.
			if (server_protocol == 0)
			{
				str = DString.replace(str, "%server_protocol_dynamic%", "");
				str = DString.replace(str, "%server_protocol_http_1_0%", "CHECKED");
				str = DString.replace(str, "%server_protocol_http_1_1%", "");
			}
			else if (server_protocol > 0)
			{
				str = DString.replace(str, "%server_protocol_dynamic%", "");
				str = DString.replace(str, "%server_protocol_http_1_0%", "");
				str = DString.replace(str, "%server_protocol_http_1_1%", "CHECKED");
			}
			else
			{
				str = DString.replace(str, "%server_protocol_dynamic%", "CHECKED");
				str = DString.replace(str, "%server_protocol_http_1_0%", "");
				str = DString.replace(str, "%server_protocol_http_1_1%", "");
			}

			// Each yes/no flag below uses the same pattern. A missing value counts as "n", and the
			// match against "y" ignores case, so "Y" also selects yes. Exactly one of the _y and
			// _n placeholders receives CHECKED, and the other becomes empty.
			o = ht.get("shell");
			if (o == null) o = "n";
			if (((String)o).Equals("y", StringComparison.OrdinalIgnoreCase)) {
				str = DString.replace(str, "%shell_n%", "");
				str = DString.replace(str, "%shell_y%", "CHECKED");
			}
			else {
				str = DString.replace(str, "%shell_y%", "");
				str = DString.replace(str, "%shell_n%", "CHECKED");
			}

			o = ht.get("security");
			if (o == null) o = "n";
			if (((String)o).Equals("y", StringComparison.OrdinalIgnoreCase)) {
				str = DString.replace(str, "%security_n%", "");
				str = DString.replace(str, "%security_y%", "CHECKED");
			}
			else {
				str = DString.replace(str, "%security_y%", "");
				str = DString.replace(str, "%security_n%", "CHECKED");
			}

			o = ht.get("dns_lookup");
			if (o == null) o = "n";
			if (((String)o).Equals("y", StringComparison.OrdinalIgnoreCase)) {
				str = DString.replace(str, "%dns_lookup_n%", "");
				str = DString.replace(str, "%dns_lookup_y%", "CHECKED");
			}
			else {
				str = DString.replace(str, "%dns_lookup_y%", "");
				str = DString.replace(str, "%dns_lookup_n%", "CHECKED");
			}

			o = ht.get("servlet_chaining");
			if (o == null) o = "n";
			if (((String)o).Equals("y", StringComparison.OrdinalIgnoreCase)) {
				str = DString.replace(str, "%servlet_chaining_n%", "");
				str = DString.replace(str, "%servlet_chaining_y%", "CHECKED");
			}
			else {
				str = DString.replace(str, "%servlet_chaining_y%", "");
				str = DString.replace(str, "%servlet_chaining_n%", "CHECKED");
			}

			o = ht.get("remote_admin");
			if (o == null) o = "n";
			if (((String)o).Equals("y", StringComparison.OrdinalIgnoreCase)) {
				str = DString.replace(str, "%remote_admin_n%", "");
				str = DString.replace(str, "%remote_admin_y%", "CHECKED");
			}
			else {
				str = DString.replace(str, "%remote_admin_y%", "");
				str = DString.replace(str, "%remote_admin_n%", "CHECKED");
			}

			o = ht.get("debug");
			if (o == null) o = "n";
			if (((String)o).Equals("y", StringComparison.OrdinalIgnoreCase)) {
				str = DString.replace(str, "%debug_n%", "");
				str = DString.replace(str, "%debug_y%", "CHECKED");
			}
			else {
				str = DString.replace(str, "%debug_y%", "");
				str = DString.replace(str, "%debug_n%", "CHECKED");
			}

			o = ht.get("obscure_server");
			if (o == null) o = "n";
			if (((String)o).Equals("y", StringComparison.OrdinalIgnoreCase)) {
				str = DString.replace(str, "%obscure_server_n%", "");
				str = DString.replace(str, "%obscure_server_y%", "CHECKED");
			}
			else {
				str = DString.replace(str, "%obscure_server_y%", "");
				str = DString.replace(str, "%obscure_server_n%", "CHECKED");
			}

			o = ht.get("multiline_request_headers");
			if (o == null) o = "n";
			if (((String)o).Equals("y", StringComparison.OrdinalIgnoreCase)) {
				str = DString.replace(str, "%multiline_request_headers_n%", "");
				str = DString.replace(str, "%multiline_request_headers_y%", "CHECKED");
			}
			else {
				str = DString.replace(str, "%multiline_request_headers_y%", "");
				str = DString.replace(str, "%multiline_request_headers_n%", "CHECKED");
			}

			o = ht.get("content_negotiation");
			if (o == null) o = "n";
			if (((String)o).Equals("y", StringComparison.OrdinalIgnoreCase)) {
				str = DString.replace(str, "%content_negotiation_n%", "");
				str = DString.replace(str, "%content_negotiation_y%", "CHECKED");
			}
			else {
				str = DString.replace(str, "%content_negotiation_y%", "");
				str = DString.replace(str, "%content_negotiation_n%", "CHECKED");
			}

			o = ht.get("send_vary");
			if (o == null) o = "n";
			if (((String)o).Equals("y", StringComparison.OrdinalIgnoreCase)) {
				str = DString.replace(str, "%send_vary_n%", "");
				str = DString.replace(str, "%send_vary_y%", "CHECKED");
			}
			else {
				str = DString.replace(str, "%send_vary_y%", "");
				str = DString.replace(str, "%send_vary_n%", "CHECKED");
			}

			o = ht.get("default_language");
			if (o == null) o = "";
			str = DString.replace(str, "%default_language%", escapeMarkup((String)o));

			o = ht.get("default_country");
			if (o == null) o = "";
			str = DString.replace(str, "%default_country%", escapeMarkup((String)o));

			o = ht.get("default_variant");
			if (o == null) o = "";
			str = DString.replace(str, "%default_variant%", escapeMarkup((String)o));

			o = ht.get("default_charset");
			if (o == null) o = "";
			str = DString.replace(str, "%default_charset%", escapeMarkup((String)o));

			o = ht.get("default_content_encoding");
			if (o == null) o = "";
			str = DString.replace(str, "%default_content_encoding%", escapeMarkup((String)o));

			// Lists are stored comma-separated but shown one item per line. For example,
			// "gzip,deflate" is rendered as two lines, and verifyServer joins the lines back with
			// commas when the form is saved.
			o = ht.get("content_encodings");
			if (o == null) o = "";
			String tmp = DString.replace((String)o, ",", "\n");
			str = DString.replace(str, "%content_encodings%", escapeMarkup(tmp));

			o = ht.get("default_content_type");
			if (o == null) o = "";
			str = DString.replace(str, "%default_content_type%", escapeMarkup((String)o));

			o = ht.get("content_types");
			if (o == null) o = "";
			tmp = DString.replace((String)o, ",", "\n");
			str = DString.replace(str, "%content_types%", escapeMarkup(tmp));

			AdminUtils.sendItem(context, str);
		}

    /// <summary>
    /// Encodes the five characters that matter in HTML text and quoted attributes as entities and
    /// copies every other character unchanged. For example, a"b&lt;c becomes a&amp;quot;b&amp;lt;c.
    /// A null input is returned as null. The builder starts at the input length and grows as
    /// entities are appended.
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
    
    /// <summary>
    /// Dispatches on the submitted action, treating a missing action as save. A save commits only
    /// when verifyServer reports no errors. In that case it applies the session changes through
    /// AdminUtils.updateAll, clears the session data and returns to the control panel. Otherwise
    /// the form is drawn again with the errors.
    /// </summary>
    public static void  doServer(AdminContext context) 
		{
			context.setForm("server");
			context.action = AdminUtils.getAction(context);
			if (context.action == null) context.action = "save";

			if (context.action.Equals("help")) {
				AdminUtils.help(context);
				return;
			}
			else if (context.action.Equals("save")) {
				if (verifyServer(context)) {
					AdminUtils.updateAll(context);
					AdminUtils.removeAll(context.session);
					AdminCPanel.displayCPanel(context);
					return;
				}
				displayServer(context);
			}
			else if (context.action.Equals("cancel")) {
				AdminUtils.removeAll(context.session);
				AdminCPanel.displayCPanel(context);
			}
			else {
				// The && short-circuits, so doToolbar is offered the action only after
				// verification passes. If verification fails, or the toolbar does not handle the
				// action, the form is shown again.
				if (verifyServer(context) && AdminUtils.doToolbar(context))
					return;
				displayServer(context);
			}
		}

    /// <summary>
    /// Copies and checks each request field into the hashtable fetched under "server", then stores
    /// that hashtable back even when errors were found, so a redisplayed form keeps what the user
    /// entered. It appends to context.error_message without clearing it first, and returns true
    /// only when that buffer is empty.
    /// </summary>
    public static bool  verifyServer(AdminContext context) 
		{
			Hashtable ht = AdminUtils.getSessionData(context, "server");

			AdminUtils.verifyField(context, ht, "username", "Username", true);
			// The password is stored only when it equals vpassword. An absent password parameter
			// leaves the stored password untouched, and a mismatch records an error and keeps the
			// old value.
			String password = context.request.getParameter("password");
			if (password != null) {
				if (!password.Equals(context.request.getParameter("vpassword")))
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.mismatch", "Password"));
				else
					ht.put("password", password);
			}
			AdminUtils.verifyField(context, ht, "default", "Default", false);

			// Each limit is checked by AdminUtils.verifyInteger, with the key itself used as the
			// display label.
			String[] numbers = {"input_buffer_size", "output_buffer_size", "max_request_header_length", "max_request_header_count",
				"max_request_content_length", "max_client_requests", "shutdown_delay", "connection_pool_interval"};
			foreach (String name in numbers)
				AdminUtils.verifyInteger(context, ht, name, name, true);

			AdminUtils.verifyField(context, ht, "contextdir", "Context Directory", true);
			AdminUtils.verifyField(context, ht, "templatesdir", "Templates Directory", true);
			AdminUtils.verifyChoice(context, ht, "server_protocol", "Server Protocol", new String[] {"dynamic", "HTTP/1.0", "HTTP/1.1"});

			String[] flags = {"shell", "security", "dns_lookup", "servlet_chaining", "remote_admin", "debug", "obscure_server",
				"multiline_request_headers", "content_negotiation", "send_vary"};
			foreach (String name in flags)
				AdminUtils.verifyChoice(context, ht, name, name, new String[] {"y", "n"});

			String[] texts = {"default_language", "default_country", "default_variant", "default_charset", "default_content_encoding",
				"default_content_type", "content_encodings", "content_types"};
			foreach (String name in texts)
				AdminUtils.verifyField(context, ht, name, name, false);
			// The multi-line lists are stored by verifyField first and then joined back into comma
			// form. For example, "gzip\ndeflate" becomes "gzip,deflate", which matches the form
			// that displayServer splits.
			foreach (String name in new String[] {"content_encodings", "content_types"}) {
				Object o = ht.get(name);
				if (o != null)
					ht.put(name, DString.replace((String)o, "\n", ","));
			}

			AdminUtils.putSessionData(context, "server", ht);
			return context.error_message.length() == 0;
		}
}
}
