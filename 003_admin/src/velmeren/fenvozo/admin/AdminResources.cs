/*
 * Serves the admin pages for protected resources, where each resource is an alias (URI) in the
 * "resources" session table whose value has the form realm&acl1,acl2. doResources drives the list
 * page, and displayResourceEntry with doResourceEntry drive the entry form: OK goes through
 * verifyResourceEntry and then updateResourceEntry, and Change goes through changeResourceRealm to
 * redraw the form with a new realm. Every step passes values through context.data under names such
 * as key, alias, realm and acls, so each step reads what the step before it wrote. exportResources
 * writes one line per URI and ACL pair to resources.txt. importResource groups consecutive lines
 * for the same URI, and importLastResource must be called after the last line to save the final
 * group.
 */
namespace velmeren.fenvozo.admin
{
    using System;
    using velmeren.lang;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    public sealed class AdminResources
    {
        /// <summary>
        /// Column count and widths for export and import; the three widths belong to URI, Type and
        /// Name in that order and are passed to AdminRealms.buildLine and parseLine.
        /// </summary>
        private const int FIELD_COUNT = 3;
        private const int URI_LENGTH = 128;
        private const int TYPE_LENGTH = 15;
        private const int NAME_LENGTH = 15;
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static void displayResources(AdminContext context)
        {
            // Setting the form first makes displayList show the resources table.
            context.setForm("resources");
            AdminUtils.displayList(context);
        }

        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        public static void doResources(AdminContext context)
        {
            // The form must be set before doListAction so that it acts on the resources list; a
            // true result means the request has already been handled.
            context.setForm("resources");
            if (AdminUtils.doListAction(context))
            {
                return;
            }
            // Add opens the entry form without first loading a stored entry.
            if (StringImpl.equals(context.action, "add"))
            {
                displayResourceEntry(context);
            }
            else
            {
                if (StringImpl.equals(context.action, "edit"))
                {
                    // Edit continues only when doEdit returns true; parseResourceEntry then splits
                    // the stored value into realm and acls before the form is drawn.
                    if (AdminUtils.doEdit(context))
                    {
                        parseResourceEntry(context);
                        displayResourceEntry(context);
                    }
                }
                else
                {
                    // Any other action, or none, falls back to the list.
                    AdminUtils.displayList(context);
                }
            }
        }

        /// <summary>
        /// Fills the resource_entry template by replacing each %name% placeholder in turn, and
        /// every submitted or stored value passes through encodeHtml before it goes into the page.
        /// </summary>
        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        public static void displayResourceEntry(AdminContext context)
        {
            context.setForm("resource_entry");
            java.util.Hashtable data = context.data;
            string template = AdminUtils.getTemplate(context.template);
            template = DString.replace(template, "%error_message%", context.error_message.ToString());
            // The realm comes from context.data when an earlier step set it, as
            // changeResourceRealm does, and otherwise from AdminUtils.getRealm; putRealm stores it
            // back so the selection persists.
            Object obj = data.get("realm");
            if (obj == null)
            {
                obj = AdminUtils.getRealm(context);
            }
            string realm = (string)obj;
            AdminUtils.putRealm(context, realm);
            template = DString.replace(template, "%realm%", encodeHtml(realm));
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer();
            // A second context set to the realms form reads the realm table without changing the
            // form of the context being shown.
            AdminContext adminContext = new AdminContext(context.request
                                                       , context.response);
            adminContext.setForm("realms");
            java.util.Hashtable sessionData = AdminUtils.getSessionData(adminContext);
            string[] realms = new string[sessionData.size()];
            java.util.Enumeration keys = sessionData.keys();
            string key;
            while (keys.hasMoreElements())
            {
                key = (string)keys.nextElement();
                string label = key;
                // Labels longer than 50 characters are cut for display only; the option value
                // keeps the full key, so a 60-character realm shows its first 50 characters but
                // submits all 60.
                if (StringImpl.length(label) > 50)
                {
                    label = StringImpl.substring(label, 0, 50);
                }
                stringBuffer.append("<option value = \"");
                stringBuffer.append(encodeHtml(key));
                // Only the option whose key equals the current realm is marked SELECTED.
                if (StringImpl.equals(key, realm))
                {
                    stringBuffer.append("\" SELECTED>");
                }
                else
                {
                    stringBuffer.append("\">");
                }
                stringBuffer.append(encodeHtml(label));
                // Each finished option goes into the array through AdminUtils.insert, and the
                // buffer is emptied so the next option starts fresh.
                realms = AdminUtils.insert(realms, stringBuffer.ToString());
                stringBuffer.setLength(0);
            }
            // The collected options are joined with newlines to fill %realms%.
            for (int i = 0; i < realms.Length; i++)
            {
                stringBuffer.append(realms[i]);
                stringBuffer.append('\n');
            }
            template = DString.replace(template, "%realms%", stringBuffer.ToString());
            obj = data.get("alias");
            if (obj == null)
            {
                obj = "";
            }
            template = DString.replace(template, "%alias%", encodeHtml((string)obj));
            // acls is a comma-joined string of selected ACL names; a missing value means none is
            // selected.
            obj = data.get("acls");
            if (obj == null)
            {
                obj = "";
            }
            string selected_acls = (string)obj;
            adminContext = new AdminContext(context.request, context.response);
            adminContext.setForm("acls");
            java.util.Hashtable aclData = AdminUtils.getSessionData(adminContext);
            string[] acls = new string[aclData.size()];
            // The buffer still holds the realm list, so it is cleared before the ACL options are
            // built.
            stringBuffer.setLength(0);
            keys = aclData.keys();
            while (keys.hasMoreElements())
            {
                key = (string)keys.nextElement();
                string label = key;
                if (StringImpl.length(label) > 50)
                {
                    label = StringImpl.substring(label, 0, 50);
                }
                stringBuffer.append("<option value = \"");
                stringBuffer.append(encodeHtml(key));
                // An ACL is marked SELECTED when DString.find locates its key in the
                // comma-delimited selected list; -1 means it was not found.
                int index = DString.find(selected_acls, ',', key);
                if (index == -1)
                {
                    stringBuffer.append("\">");
                }
                else
                {
                    stringBuffer.append("\" SELECTED>");
                }
                stringBuffer.append(encodeHtml(label));
                acls = AdminUtils.insert(acls, stringBuffer.ToString());
                stringBuffer.setLength(0);
            }
            for (int i = 0; i < acls.Length; i++)
            {
                stringBuffer.append(acls[i]);
                stringBuffer.append('\n');
            }
            template = DString.replace(template, "%acls%", stringBuffer.ToString());
            // The key goes back into the page through %key% so the next submit names the stored
            // entry being edited.
            obj = data.get("key");
            if (obj == null)
            {
                obj = "";
            }
            template = DString.replace(template, "%key%", encodeHtml((string)obj));
            AdminUtils.sendItem(context, template);
        }

        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static void doResourceEntry(AdminContext context)
        {
            // Handles a submit of the entry form.
            context.setForm("resource_entry");
            string action = AdminUtils.getAction(context);
            // A submit with no action is treated as OK.
            if (action == null)
            {
                action = "ok";
            }
            if (StringImpl.equals(action, "help"))
            {
                // Help shows the resources help page at its entry anchor and does not redraw the
                // form.
                AdminUtils.help(context, "resources", "#entry");
            }
            else
            {
                if (StringImpl.equals(action, "ok"))
                {
                    // Only a valid entry is saved and followed by the list; when validation fails,
                    // control drops to the redraw below, which shows the messages
                    // verifyResourceEntry wrote.
                    if (verifyResourceEntry(context))
                    {
                        updateResourceEntry(context);
                        displayResources(context);
                        return;
                    }
                }
                else
                {
                    if (StringImpl.equals(action, "cancel"))
                    {
                        displayResources(context);
                        return;
                    }
                    if (StringImpl.equals(action, "change"))
                    {
                        // Change refills context.data from the request with the newly chosen
                        // realm, without validating, and the form is redrawn below.
                        changeResourceRealm(context);
                    }
                }
                // Reached after a failed OK, a Change, or an unrecognised action.
                displayResourceEntry(context);
            }
        }

        /// <summary>
        /// Rebuilds context.data from the request so the form can be redrawn with a newly chosen
        /// realm while keeping what the user typed. Unlike verifyResourceEntry it records no
        /// errors, and wherever the request lacks a value it falls back to the stored entry for the
        /// key.
        /// </summary>
        [JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
        [JavaFlags(28)]
        public static void changeResourceRealm(AdminContext context)
        {
            java.util.Hashtable data = context.data;
            string alias;
            java.util.Hashtable entry;
            // With no key parameter, or an empty one, entry is an empty table, so the fallbacks
            // below find nothing and leave those fields unset.
            string key = "";
            Object obj = context.request.getParameter("key");
            if (obj == null)
            {
                entry = new java.util.Hashtable();
            }
            else
            {
                key = (string)obj;
                data.put("key", key);
                if (StringImpl.length(key) > 0)
                {
                    // For an existing key, getResourceEntry loads and splits the stored entry, and
                    // error_message is emptied so the redrawn form shows no error text.
                    entry = getResourceEntry(context, AdminUtils.getFormData(context, "resources"));
                    context.error_message.setLength(0);
                }
                else
                {
                    entry = new java.util.Hashtable();
                }
            }
            // The realm comes from the realms select; without it the current realm is kept.
            obj = context.request.getParameter("realms");
            if (obj == null)
            {
                obj = AdminUtils.getRealm(context);
            }
            data.put("realm", obj);
            obj = context.request.getParameter("alias");
            if (obj == null)
            {
                obj = entry.get("alias");
                if (obj != null)
                {
                    data.put("alias", obj);
                }
            }
            else
            {
                alias = StringImpl.trim((string)obj);
                if (StringImpl.length(alias) == 0)
                {
                    obj = entry.get("alias");
                    if (obj != null)
                    {
                        data.put("alias", obj);
                    }
                }
                else
                {
                    // An alias equal to the key means the entry keeps its own name, so it skips
                    // the duplicate check.
                    if (StringImpl.equals(key, alias))
                    {
                        data.put("alias", alias);
                    }
                    else
                    {
                        // An alias already used by another resource is quietly replaced by the
                        // stored alias, because Change reports no errors.
                        if (AdminUtils.getFormEntry(context, "resources", alias) != null)
                        {
                            obj = entry.get("alias");
                            if (obj != null)
                            {
                                data.put("alias", obj);
                            }
                        }
                        else
                        {
                            data.put("alias", alias);
                        }
                    }
                }
            }
            // Selected ACLs arrive as multiple values and are joined by array_to_string; when none
            // is sent, the stored list is kept.
            obj = context.request.getParameterValues("acls");
            if (obj == null)
            {
                obj = entry.get("acls");
                if (obj != null)
                {
                    data.put("acls", obj);
                }
            }
            else
            {
                string[] acls = (string[])obj;
                if (acls.Length == 0)
                {
                    obj = entry.get("acls");
                    if (obj != null)
                    {
                        data.put("acls", obj);
                    }
                }
                else
                {
                    data.put("acls", AdminUtils.array_to_string(acls));
                }
            }
        }

        /// <summary>
        /// Validates the submitted entry and copies it into context.data for updateResourceEntry,
        /// returning true only when no message was appended. The alias is required and must not
        /// belong to another resource; on either error the stored alias, if there is one, is put
        /// back so the redrawn form shows it.
        /// </summary>
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static bool verifyResourceEntry(AdminContext context)
        {
            // The stored entry is loaded only to supply fallback values, and error_message is
            // emptied afterwards so that only messages from this check count.
            java.util.Hashtable resourceEntry = getResourceEntry(context, AdminUtils.getFormData(context, "resources"));
            context.error_message.setLength(0);
            java.util.Hashtable data = context.data;
            string alias;
            string key = "";
            Object obj = context.request.getParameter("key");
            if (obj != null)
            {
                key = (string)obj;
                data.put("key", key);
            }
            // The realm is taken from AdminUtils.getRealm, not from the request.
            data.put("realm", AdminUtils.getRealm(context));
            obj = context.request.getParameter("alias");
            if (obj == null)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Alias"));
                obj = resourceEntry.get("alias");
                if (obj != null)
                {
                    data.put("alias", obj);
                }
            }
            else
            {
                alias = StringImpl.trim((string)obj);
                if (StringImpl.length(alias) == 0)
                {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Alias"));
                    obj = resourceEntry.get("alias");
                    if (obj != null)
                    {
                        data.put("alias", obj);
                    }
                }
                else
                {
                    if (StringImpl.equals(key, alias))
                    {
                        data.put("alias", alias);
                    }
                    else
                    {
                        if (AdminUtils.getFormEntry(context, "resources", alias) != null)
                        {
                            // The alias is HTML-encoded because displayResourceEntry puts
                            // error_message into the page unchanged.
                            context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists"
                                                                                                  , "Resource"
                                                                                                  , encodeHtml(alias)));
                            obj = resourceEntry.get("alias");
                            if (obj != null)
                            {
                                data.put("alias", obj);
                            }
                        }
                        else
                        {
                            data.put("alias", alias);
                        }
                    }
                }
            }
            // Unlike Change, an empty ACL selection stores an empty list in place of the old one.
            obj = context.request.getParameterValues("acls");
            if (obj == null)
            {
                data.put("acls", "");
            }
            else
            {
                string[] acls = (string[])obj;
                if (acls.Length == 0)
                {
                    data.put("acls", "");
                }
                else
                {
                    data.put("acls", AdminUtils.array_to_string(acls));
                }
            }
            // Any appended message, from any of the checks, makes the entry invalid.
            if (context.error_message.length() > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the entry from context.data into the resources session table as realm&amp;acls
        /// under the alias; realm main with acls read.a,write.b gives main&amp;read.a,write.b. The
        /// old key is removed first, so renaming an alias replaces the entry rather than leaving a
        /// copy, and with no key the entry is simply added.
        /// </summary>
        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        public static void updateResourceEntry(AdminContext context)
        {
            java.util.Hashtable data = context.data;
            Object obj = data.get("key");
            string alias = (string)data.get("alias");
            // The realm is read from AdminUtils.getRealm, not from data.
            string entry = new java.lang.StringBuffer().append(new java.lang.StringBuffer().append(AdminUtils.getRealm(context)).append('&').ToString()).append((string)data.get("acls")).ToString();
            data = AdminUtils.getSessionData(context, "resources");
            if (obj != null)
            {
                data.remove(obj);
            }
            data.put(alias, entry);
            // The changed table is written back with putSessionData.
            AdminUtils.putSessionData(context, "resources", data);
        }

        /// <summary>
        /// Splits the entry held in context.data itself, filling in its alias, realm and acls.
        /// </summary>
        [JavaFlags(28)]
        public static void parseResourceEntry(AdminContext context)
        {
            java.util.Hashtable hashtable = context.data;
            getResourceEntry(context, hashtable);
        }

        /// <summary>
        /// Expands a key and entry pair in ht in place and returns the same table: the key also
        /// becomes the alias, and the entry is split at its first '&amp;' into realm and acls. For
        /// main&amp;read.a,write.b this gives realm main and acls read.a,write.b. Without a key, ht
        /// is returned untouched; the entry is expected to contain '&amp;'.
        /// </summary>
        [JavaFlags(28)]
        public static java.util.Hashtable getResourceEntry(AdminContext context, java.util.Hashtable ht)
        {
            Object obj = ht.get("key");
            if (obj == null)
            {
                return ht;
            }
            string key = (string)obj;
            ht.put("key", key);
            ht.put("alias", key);
            string entry = (string)ht.get("entry");
            int index = StringImpl.indexOf(entry, '&');
            string value = StringImpl.substring(entry, 0, index);
            ht.put("realm", value);
            value = StringImpl.substring(entry, index + 1);
            ht.put("acls", value);
            return ht;
        }

        /// <summary>
        /// Writes every stored resource to resources.txt in the exports work directory and returns
        /// the number of data lines written, not counting the header. Each ACL of the form
        /// type.name becomes one line of URI, Type and Name, so a resource with three such ACLs
        /// gives three lines; ACLs without a '.' are skipped.
        /// </summary>
        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        public static int exportResources(AdminContext context, string file_format
                                        , bool headers)
        {
            context.setForm("resources");
            string workDir = fenvozo.getWorkDirectory(Utils.concatPaths(AdminServlet.tempdir
                                                                  , "./exports"));
            // The directory path is made canonical and created if missing before the file is
            // opened.
            java.io.File file = new java.io.File(new java.io.File(workDir).getCanonicalPath());
            file.mkdirs();
            file = new java.io.File(file, "resources.txt");
            java.io.PrintWriter printWriter = new java.io.PrintWriter(new java.io.OutputStreamWriter(new java.io.BufferedOutputStream(new java.io.FileOutputStream(file))
                                                       , fenvozo.getFileEncoding()));
            int result;
            // The writer is closed in finally so the file is released even when writing throws.
            try
            {
                string line;
                int count;
                int[] field_lengths = new int[FIELD_COUNT];
                field_lengths[0] = URI_LENGTH;
                field_lengths[1] = TYPE_LENGTH;
                field_lengths[2] = NAME_LENGTH;
                string[] fields = new string[FIELD_COUNT];
                if (headers)
                {
                    fields[0] = "URI";
                    fields[1] = "Type";
                    fields[2] = "Name";
                    line = AdminRealms.buildLine(file_format, fields, field_lengths);
                    printWriter.println(line);
                }
                // context.form is resources here, as set at the top of the method.
                java.util.Hashtable sessionData = AdminUtils.getSessionData(context
                                                                          , context.form);
                // One table is reused for every resource and cleared at the end of each pass, so
                // no field from one resource carries into the next.
                java.util.Hashtable entry = new java.util.Hashtable();
                count = 0;
                java.util.Enumeration keys = sessionData.keys();
                while (keys.hasMoreElements())
                {
                    string key = (string)keys.nextElement();
                    entry.put("key", key);
                    string value = (string)sessionData.get(key);
                    entry.put("entry", value);
                    entry = getResourceEntry(context
                                           , entry);
                    fields[0] = (string)entry.get("alias");
                    string acls = (string)entry.get("acls");
                    int acl_count = DString.dcount(acls, ',');
                    for (int i = 0; i < acl_count; i++)
                    {
                        string acl = StringImpl.trim(DString.extract(acls, ','
                                                                     , i));
                        // The ACL splits at its first '.', so GET.admin gives type GET and name
                        // admin.
                        int index = StringImpl.indexOf(acl, '.');
                        if (index != -1)
                        {
                            fields[1] = StringImpl.substring(acl, 0, index);
                            fields[2] = StringImpl.substring(acl, index + 1);
                            line = AdminRealms.buildLine(file_format, fields
                                                        , field_lengths);
                            printWriter.println(line);
                            count++;
                        }
                    }
                    entry.clear();
                }
                result = count;
            }
            finally
            {
                printWriter.close();
            }
            return result;
        }

        /// <summary>
        /// Parses one import line into uri, type and name and adds type.name to a pending group
        /// held in context.data under key (the URI) and value (the comma-joined ACLs). Consecutive
        /// lines for the same URI build one entry, so lines for uri a with GET admin and POST users
        /// leave value GET.admin,POST.users. When the URI changes, the previous group is saved
        /// first. Returns false with a message on a parse failure, a missing or blank field, or an
        /// existing URI when overwrite is off.
        /// </summary>
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static bool importResource(AdminContext context, string file_format
                                        , string line, bool overwrite)
        {
            string[] field_names = new string[FIELD_COUNT];
            field_names[0] = "uri";
            field_names[1] = "type";
            field_names[2] = "name";
            int[] field_lengths = new int[FIELD_COUNT];
            field_lengths[0] = URI_LENGTH;
            field_lengths[1] = TYPE_LENGTH;
            field_lengths[2] = NAME_LENGTH;
            // parseLine stores the parsed fields in context.data under the given names; false
            // means it failed.
            if (!AdminRealms.parseLine(context, file_format, line, field_names, field_lengths))
            {
                return false;
            }
            Object obj = context.data.get("uri");
            if (obj == null)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found"
                                                                                      , "uri"
                                                                                      , encodeHtml(line)));
                return false;
            }
            string uri = StringImpl.trim((string)obj);
            if (StringImpl.length(uri) == 0)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found"
                                                                                      , "uri"
                                                                                      , encodeHtml(line)));
                return false;
            }
            obj = context.data.get("type");
            if (obj == null)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found"
                                                                                      , "type"
                                                                                      , encodeHtml(line)));
                return false;
            }
            string acl = StringImpl.trim((string)obj);
            if (StringImpl.length(acl) == 0)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found"
                                                                                      , "type"
                                                                                      , encodeHtml(line)));
                return false;
            }
            obj = context.data.get("name");
            if (obj == null)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found"
                                                                                      , "name"
                                                                                      , encodeHtml(line)));
                return false;
            }
            string name = StringImpl.trim((string)obj);
            if (StringImpl.length(name) == 0)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found"
                                                                                      , "name"
                                                                                      , encodeHtml(line)));
                return false;
            }
            // Type and name are rejoined as type.name, the ACL form that exportResources splits.
            acl = new java.lang.StringBuffer().append(new java.lang.StringBuffer().append(acl).append(".").ToString()).append(name).ToString();
            // An existing resource with this URI is an error only when overwrite is off.
            if (AdminUtils.getFormEntry(context, "resources", uri) != null)
            {
                if (!overwrite)
                {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists"
                                                                                          , "uri"
                                                                                          , encodeHtml(uri)));
                    return false;
                }
            }
            string last_key = (string)context.data.get("key");
            string last_value = (string)context.data.get("value");
            // Same URI as the previous line: this ACL is appended to the pending list.
            if (StringImpl.equals(uri, last_key))
            {
                last_value = new java.lang.StringBuffer().append(new java.lang.StringBuffer().append(last_value).append(",").ToString()).append(acl).ToString();
                acl = last_value;
            }
            else
            {
                // A new URI: the previous pending group, if any, is saved under its own URI and
                // replaces any stored entry for that URI before the new group starts.
                if (StringImpl.length(last_key) > 0)
                {
                    context.data.put("alias", last_key);
                    context.data.put("acls", last_value);
                    updateResourceEntry(context);
                }
            }
            // This line starts the pending group or continues it.
            context.data.put("key", uri);
            context.data.put("value", acl);
            return true;
        }

        /// <summary>
        /// Saves the group left pending by the last importResource call, and does nothing when no
        /// key is pending or the key is blank.
        /// </summary>
        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        public static void importLastResource(AdminContext context, string file_format)
        {
            Object obj = context.data.get("key");
            if (obj == null)
            {
                return;
            }
            string alias = StringImpl.trim((string)obj);
            if (StringImpl.length(alias) == 0)
            {
                return;
            }
            context.data.put("alias", alias);
            context.data.put("acls", context.data.get("value"));
            updateResourceEntry(context);
        }

        /// <summary>
        /// Replaces &amp;, &lt;, &gt;, double quotes and single quotes with HTML entities, so
        /// a&lt;b becomes a&amp;lt;b; null is returned as null.
        /// </summary>
        private static string encodeHtml(string value)
        {
            if (value == null)
            {
                return null;
            }
            java.lang.StringBuffer sb = new java.lang.StringBuffer();
            int length = StringImpl.length(value);
            for (int i = 0; i < length; i++)
            {
                char c = value[i];
                switch (c)
                {
                    case '&': sb.append("&amp;"); break;
                    case '<': sb.append("&lt;"); break;
                    case '>': sb.append("&gt;"); break;
                    case '"': sb.append("&quot;"); break;
                    case '\'': sb.append("&#39;"); break;
                    default: sb.append(c); break;
                }
            }
            return sb.ToString();
        }

        [JavaFlags(4227073)]
        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }

        /// <summary>
        /// ObjectImpl.clone is called before the shallow copy, so any exception it throws stops the
        /// copy.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227076)]
        public object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public AdminResources()
        {
        }
    }
}
