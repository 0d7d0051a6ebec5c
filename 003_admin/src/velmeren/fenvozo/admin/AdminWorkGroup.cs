using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using velmeren.lang;

namespace velmeren.fenvozo.admin
{
    public sealed partial class AdminWorkGroup
    {
        [JavaFlags(28)]
        [JavaThrownExceptions((byte[]) null, false, "2;java/io/IOException;javax/servlet/ServletException;")]
        public static void displayWorkGroup(AdminContext context)
        {
            // The form is set on the context before the list is drawn, since displayList receives
            // nothing else to go by.
            context.setForm("workgroup");
            AdminUtils.displayList(context);
        }

        [JavaFlags(28)]
        [JavaThrownExceptions((byte[]) null, false, "2;java/io/IOException;javax/servlet/ServletException;")]
        public static void doWorkGroup(AdminContext context)
        {
            context.setForm("workgroup");
            // doListAction gets the first chance at the request; when it returns true it has
            // already handled it, so nothing more is sent from here.
            if (AdminUtils.doListAction(context))
            {
                return;
            }
            if (StringImpl.equals(context.action, "add"))
            {
                // "add" shows the entry form with whatever context.data holds; every absent field
                // gets its default, so an empty table gives protocol http and blank fields.
                displayWorkGroupEntry(context);
            }
            else
            {
                if (StringImpl.equals(context.action, "edit"))
                {
                    // Only when doEdit returns true is the selected entry turned into form fields
                    // and shown; otherwise nothing further is sent from here.
                    if (AdminUtils.doEdit(context))
                    {
                        parseWorkGroupEntry(context);
                        displayWorkGroupEntry(context);
                    }
                }
                else
                {
                    // Any other action, including none, redraws the list.
                    AdminUtils.displayList(context);
                }
            }
        }


        [JavaFlags(28)]
        [JavaThrownExceptions((byte[]) null, false, "2;java/io/IOException;javax/servlet/ServletException;")]
        public static void displayWorkGroupEntry(AdminContext context)
        {
            context.setForm("workgroup_entry");
            java.util.Hashtable hashtable = context.data;
            string page = AdminUtils.getTemplate(context.template);
            // error_message is the buffer that verifyWorkGroupEntry fills, so a rejected entry
            // comes back with its errors on the page.
            page = DString.replace(page, "%error_message%", context.error_message.ToString());
            object value = hashtable.get("protocol");
            if (value == null)
            {
                value = "http";
            }
            // Only "https", in any letter case, checks the https button; any other value,
            // including a missing one, checks http, so exactly one of the two is checked.
            if (StringImpl.equalsIgnoreCase((string) value, "https"))
            {
                page = DString.replace(page, "%protocol_http%", "");
                page = DString.replace(page, "%protocol_https%", "CHECKED");
            }
            else
            {
                page = DString.replace(page, "%protocol_http%", "CHECKED");
                page = DString.replace(page, "%protocol_https%", "");
            }
            value = hashtable.get("server_address");
            if (value == null)
            {
                value = "";
            }
            // Each field value is HTML-encoded before it goes into the page, so quotes or angle
            // brackets in a stored value stay inside their input.
            page = DString.replace(page, "%server_address%", System.Net.WebUtility.HtmlEncode((string) value));
            value = hashtable.get("port");
            if (value == null)
            {
                value = "";
            }
            page = DString.replace(page, "%port%", System.Net.WebUtility.HtmlEncode((string) value));
            value = hashtable.get("username");
            if (value == null)
            {
                value = "";
            }
            page = DString.replace(page, "%username%", System.Net.WebUtility.HtmlEncode((string) value));
            value = hashtable.get("password");
            if (value == null)
            {
                value = "";
            }
            page = DString.replace(page, "%password%", System.Net.WebUtility.HtmlEncode((string) value));
            // The same password also fills the confirmation field, so an unchanged form passes the
            // match test in verifyWorkGroupEntry.
            page = DString.replace(page, "%vpassword%", System.Net.WebUtility.HtmlEncode((string) value));
            value = hashtable.get("key");
            if (value == null)
            {
                value = "";
            }
            // The key is the entry's URL from before editing; it is posted back as "key" so that
            // the old entry can be replaced.
            page = DString.replace(page, "%key%", System.Net.WebUtility.HtmlEncode((string) value));
            AdminUtils.sendItem(context, page);
        }

        [JavaFlags(28)]
        [JavaThrownExceptions((byte[]) null, false, "2;java/io/IOException;javax/servlet/ServletException;")]
        public static void doWorkGroupEntry(AdminContext context)
        {
            context.setForm("workgroup_entry");
            // A missing action counts as "ok", so submitting the form without a named button saves
            // it.
            string action = AdminUtils.getAction(context);
            if (action == null)
            {
                action = "ok";
            }
            if (StringImpl.equals(action, "help"))
            {
                AdminUtils.help(context, "workgroup", "#entry");
                return;
            }
            if (StringImpl.equals(action, "ok"))
            {
                // A failed check falls through to the redisplay at the end, which shows the errors
                // with the submitted values still in context.data.
                if (verifyWorkGroupEntry(context))
                {
                    updateWorkGroupEntry(context);
                    displayWorkGroup(context);
                    return;
                }
            }
            else if (StringImpl.equals(action, "cancel"))
            {
                displayWorkGroup(context);
                return;
            }
            // Reached after a failed "ok" and for any action other than help, ok or cancel.
            displayWorkGroupEntry(context);
        }

        [JavaFlags(28)]
        [JavaThrownExceptions((byte[]) null, false, "2;java/io/IOException;javax/servlet/ServletException;")]
        public static void updateWorkGroupEntry(AdminContext context)
        {
            java.util.Hashtable data = context.data;
            // The key read here is the URL the entry had before editing, put there by
            // verifyWorkGroupEntry ("" for a new entry).
            object key = data.get("key");
            string address = (string) data.get("server_address");
            if (StringImpl.indexOf(address, ':') != -1)
            {
                address = new java.lang.StringBuffer().append(new java.lang.StringBuffer().append("[").append(address).ToString()).append("]").ToString();
            }
            string url = new java.lang.StringBuffer().append(new java.lang.StringBuffer().append(new java.lang.StringBuffer().append(new java.lang.StringBuffer().append((string) data.get("protocol")).append("://").ToString()).append(address).ToString()).append(":").ToString()).append((string) data.get("port")).ToString();
            object value = data.get("username");
            if (value == null)
            {
                value = "";
            }
            string entry = (string) value;
            value = data.get("password");
            if (value == null)
            {
                value = "";
            }
            // The stored value is "username,password"; a missing side stays empty, as in
            // ",secret".
            entry = new java.lang.StringBuffer().append(new java.lang.StringBuffer().append(entry).append(",").ToString()).append((string) value).ToString();
            data = AdminUtils.getSessionData(context, "workgroup");
            if (key != null)
            {
                // The old key is removed before the new one is put, so an edit that changes
                // protocol, address or port moves the entry instead of copying it.
                data.remove(key);
            }
            data.put(url, entry);
            AdminUtils.putSessionData(context, "workgroup", data);
        }

        [JavaFlags(28)]
        public static void parseWorkGroupEntry(AdminContext context)
        {
            java.util.Hashtable data = context.data;
            // Fills context.data in place; the returned table is that same object.
            getWorkGroupEntry(context, data);
        }


        [JavaFlags(28)]
        public static java.util.Hashtable getWorkGroupEntry(AdminContext context, java.util.Hashtable ht)
        {
            object keyValue = ht.get("key");
            // Without a key there is nothing to parse, so the table comes back unchanged.
            if (keyValue == null)
            {
                return ht;
            }
            string text = (string) keyValue;
            ht.put("key", text);
            string part = text;
            int index = StringImpl.indexOf(part, "://");
            // A key with no "://" is read as http, with the whole text taken as host and port.
            if (index == -1)
            {
                part = "http";
            }
            else
            {
                part = StringImpl.substring(part, 0, index);
                text = StringImpl.substring(text, index + 3);
            }
            ht.put("protocol", part);
            // The port colon is sought only after a closing bracket, so colons inside an IPv6
            // literal are skipped: in "[::1]:8443" the ']' is at 4, the search starts at 5 and
            // finds the colon there, giving host "[::1]" and port "8443".
            index = StringImpl.indexOf(text, ']');
            if (index == -1)
            {
                index = 0;
            }
            else
            {
                index = index + 1;
            }
            index = StringImpl.indexOf(text, ':', index);
            string port;
            if (index == -1)
            {
                part = text;
                // With no port colon the whole rest is the address and the port is blank.
                port = "";
            }
            else
            {
                part = StringImpl.substring(text, 0, index);
                port = StringImpl.substring(text, index + 1);
            }
            // The brackets added by updateWorkGroupEntry are stripped, so the form shows "::1"
            // rather than "[::1]".
            if (StringImpl.startsWith(part, "["))
            {
                part = StringImpl.substring(part, 1);
            }
            if (StringImpl.endsWith(part, "]"))
            {
                part = StringImpl.substring(part, 0, StringImpl.length(part) - 1);
            }
            ht.put("server_address", part);
            ht.put("port", port);
            string entry = (string) ht.get("entry");
            // Field 0 of the comma-separated entry is the username and field 1 the password; a
            // missing field becomes "".
            text = DString.extract(entry, ',', 0);
            if (text == null)
            {
                text = "";
            }
            ht.put("username", text);
            text = DString.extract(entry, ',', 1);
            if (text == null)
            {
                text = "";
            }
            ht.put("password", text);
            return ht;
        }
        public AdminWorkGroup()
        {
        }
        [JavaFlags(4227076)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/CloneNotSupportedException;")]
        public object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }

        [JavaFlags(28)]
        [JavaThrownExceptions((byte[]) null, false, "2;java/io/IOException;javax/servlet/ServletException;")]
        public static bool verifyWorkGroupEntry(AdminContext context)
        {
            java.util.Hashtable data = context.data;
            // The buffer is cleared first so that only this submission's errors decide the result.
            context.error_message.setLength(0);
            string key = context.request.getParameter("key");
            if (key == null)
            {
                // A new entry posts no key; "" stands in so that data always holds a string under
                // "key".
                key = "";
            }
            data.put("key", key);
            AdminUtils.verifyChoice(context, data, "protocol", "Protocol", new string[] {"http", "https"});
            string address = AdminUtils.verifyField(context, data, "server_address", "Server Address", true);
            AdminUtils.verifyInteger(context, data, "port", "Port", true);
            AdminUtils.verifyField(context, data, "username", "Username", false);
            // The password is checked only when the request carries it, and it must equal
            // vpassword; on a mismatch an error is added, but the typed password is still kept in
            // data for the redisplay.
            string password = context.request.getParameter("password");
            if (password != null)
            {
                if (!StringImpl.equals(password, context.request.getParameter("vpassword")))
                {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.mismatch", "Password"));
                }
                data.put("password", password);
            }
            // Field errors stop here, before the duplicate check, which needs a valid protocol,
            // address and port.
            if (context.error_message.length() > 0)
            {
                return false;
            }
            if (StringImpl.indexOf(address, ':') != -1)
            {
                address = "[" + address + "]";
            }
            // Builds the key exactly as updateWorkGroupEntry does, so the duplicate test looks up
            // the same string that would be stored.
            string url = (string) data.get("protocol") + "://" + address + ":" + (string) data.get("port");
            // An entry that keeps its own URL matches its key and is allowed; a new or changed URL
            // is refused when another entry already has it.
            if (!StringImpl.equals(url, key) && AdminUtils.getFormEntry(context, "workgroup", url) != null)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Server", System.Net.WebUtility.HtmlEncode(url)));
                return false;
            }
            return true;
        }
    }
}
