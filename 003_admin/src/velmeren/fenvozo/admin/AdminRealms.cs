/*
 * Runs the admin-console pages for realms. It lists realms, edits one realm's name, class file and
 * parameters in a session-held table, and imports or exports a realm's tables as fixed-length or
 * comma-delimited text. The do* handlers read the posted action, check form fields into
 * context.data and then either act or show the form again. The display methods fill %placeholder%
 * markers in templates with DString.replace and send the page. In the realms table each realm name
 * maps to its class file, followed by '?' and the parameters joined with '&'; getRealmEntry splits
 * that back for editing and updateRealmEntry joins it again. Import and export switch the
 * context's current realm for their work and restore it in a finally block; buildLine and
 * parseLine are the line encoder and decoder shared with the per-table import and export code.
 */
using System;
using System.Text;
using java.util;
using velmeren.lang;

namespace velmeren.fenvozo.admin {
    public sealed partial class AdminRealms {
        /// <summary>
        /// Setting the form to "realms" before delegating makes displayList render the realms list,
        /// whatever form the caller had set.
        /// </summary>
        public static void displayRealms(AdminContext context) {
            context.setForm("realms");
            AdminUtils.displayList(context);
        } //displayRealms()

        /// <summary>
        /// Fills the realm_entry template from context.data. A missing value becomes an empty
        /// string, and each value is HTML-encoded before substitution, so text a user typed is
        /// shown as text and not as markup. %error_message% is inserted exactly as
        /// context.error_message holds it.
        /// </summary>
        public static void displayRealmEntry(AdminContext context) {
            context.setForm("realm_entry");
            Hashtable ht = context.data;
            String template = AdminUtils.getTemplate(context.template);

            template = DString.replace(template, "%error_message%", context.error_message.ToString());

            Object tmp = ht.get("realm");
            if ( tmp == null ) 
                tmp = "";
            template = DString.replace(template, "%realm%", encodeHtml((string)tmp));

            tmp = ht.get("class_file");
            if ( tmp == null ) 
                tmp = "";
            template = DString.replace(template, "%class_file%", encodeHtml((string)tmp));

            tmp = ht.get("parameters");
            if ( tmp == null ) 
                tmp = "";
            template = DString.replace(template, "%parameters%", encodeHtml((string)tmp));

            tmp = ht.get("preload");
            if ( tmp == null ) 
                tmp = "n";

            // "key" holds the realm name being edited and is empty for an add. It is written into
            // the form so the post-back can tell an edit from an add and so a rename can remove
            // the old entry.
            tmp = ht.get("key");
            if ( tmp == null )
                tmp = "";
            template = DString.replace(template, "%key%", encodeHtml((string)tmp));

            AdminUtils.sendItem(context, template);
        } //displayRealmEntry()
    
        /// <summary>
        /// A missing action counts as "ok". On "ok" the entry is checked first; only if the check
        /// passes is the session table updated and the list shown. Otherwise the form is shown
        /// again with the errors verifyRealmEntry left in context.error_message. Any action not
        /// named here also shows the form again.
        /// </summary>
        public static void doRealmEntry(AdminContext context) {
            context.setForm("realm_entry");
            String action = AdminUtils.getAction(context);
            if ( action == null )
                action = "ok";

            if ( "help".Equals(action) ) {
                AdminUtils.help(context, "realms", "#entry");
            } else if ( "ok".Equals(action) ) {
                if ( verifyRealmEntry(context) ) {
                    updateRealmEntry(context);
                    displayRealms(context);
                } else
                    displayRealmEntry(context);
            } else if ( "cancel".Equals(action) ) {
                displayRealms(context);
            } else
                displayRealmEntry(context);
        } //doRealmEntry()
    
        /// <summary>
        /// Copies the posted fields into context.data and collects localized errors; it returns
        /// true only when context.error_message is empty at the end. backup is the realms form data
        /// as decoded by getRealmEntry. When a posted realm or class file is refused, the value
        /// from backup is put back into context.data, so the form shown again holds the stored
        /// value and not the rejected one.
        /// </summary>
        public static bool verifyRealmEntry(AdminContext context) {
            Hashtable backup = getRealmEntry(context, AdminUtils.getFormData(context, "realms"));
            // The buffer is cleared first, so messages from earlier in the same request cannot
            // make this check fail.
            context.error_message.setLength(0);

            Hashtable ht = context.data;
            string str;
            
            // key defaults to "" when no key is posted (an add), so it can never equal the
            // trimmed, non-empty realm name in the same-name test below.
            string key = "";
            Object tmp = context.request.getParameter("key");
            if ( tmp != null ) {
                key = ((string)tmp);
                ht.put("key", key);
            } //if (nn) optional tmp - key

            tmp = context.request.getParameter("realm");
            if ( tmp == null ) {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Realm"));
                tmp = backup.get("realm");
                if ( tmp != null )
                    ht.put("realm", tmp);
            } else {
                str = "" + tmp;
                str = str.Trim();
                if ( str.Length == 0 ) {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Realm"));
                    tmp = backup.get("realm");
                    if ( tmp != null )
                        ht.put("realm", tmp);
                } else if ( key.Equals(str) ) {
                    ht.put("realm", str);
                } else if ( AdminUtils.getFormEntry(context, "realms", str) != null ) {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Realm", encodeHtml(str)));
                    tmp = backup.get("realm");
                    if ( tmp != null )
                        ht.put("realm", tmp);
                } else if ( str.IndexOf('&') == -1 ) {
                    ht.put("realm", str);
                } else {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.cannot_contain", "Realm", "" + '&'));
                    tmp = backup.get("realm");
                    if ( tmp != null )
                        ht.put("realm", tmp);
                }
            }

            tmp = context.request.getParameter("class_file");
            if ( tmp == null ) {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Class File"));
                tmp = backup.get("class_file");
                if ( tmp != null )
                    ht.put("class_file", tmp);
            } else {
                str = "" + tmp;
                str = str.Trim();
                if ( str.Length == 0 ) {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Class File"));
                    tmp = backup.get("class_file");
                    if ( tmp != null )
                        ht.put("class_file", tmp);
                } else {
                    // The untrimmed value is stored; trimming only decides whether the field
                    // counts as blank.
                    ht.put("class_file", tmp);
                }
            }

            // Parameters are optional and stored raw. If the parameter is absent, any value
            // already in context.data stays.
            tmp = context.request.getParameter("parameters");
            if ( tmp != null ) {
                ht.put("parameters", tmp);
            } //if (nn) optional tmp - parameters

            if ( context.error_message.length() > 0 )
                return false;
            return true;
        } //verifyRealmEntry()

        /// <summary>
        /// Builds the stored form of the entry and writes it into the session realms table.
        /// Parameters are trimmed, newlines become '&amp;', carriage returns are dropped, and the
        /// result follows a '?'. Example: class_file "a.B" with parameters "x=1\r\ny=2" is stored
        /// as "a.B?x=1&amp;y=2". Blank or missing parameters leave the class file alone. It relies
        /// on a passed verifyRealmEntry, which set realm and class_file.
        /// </summary>
        public static void updateRealmEntry(AdminContext context) {
            Hashtable ht = context.data;
            Object key = ht.get("key");
            string realm = (string)ht.get("realm");
            string class_file = (string)ht.get("class_file");
            
            Object tmp = ht.get("parameters");
            if ( tmp != null ) {
                string str = "" + tmp;
                str = str.Trim();
                if ( str.Length > 0 ) { 
                    str = DString.replace(str, "\n", "&");
                    str = DString.replace(str, "\r", "");
                    class_file = class_file + "?" + str;
                }
            }

            // The old key is removed before the new realm is put, so a rename moves the entry
            // instead of leaving both. For an unchanged name the remove and put still leave one
            // entry.
            ht = AdminUtils.getSessionData(context, "realms");
            if ( key != null ) 
                ht.remove(key);
            ht.put(realm, class_file);
            // The changed table is written back with putSessionData.
            AdminUtils.putSessionData(context, "realms", ht);
        } //updateRealmEntry()
    
        /// <summary>
        /// Decodes the entry held in context.data in place so displayRealmEntry can show its
        /// fields. getRealmEntry returns the same table, so its return value is not needed here.
        /// </summary>
        public static void parseRealmEntry(AdminContext context) {
            Hashtable ht = context.data;
            getRealmEntry(context, ht);
        } //parseRealmEntry()
                
        /// <summary>
        /// Splits the stored value under "entry" into realm, class_file and parameters, writes them
        /// into ht and returns that same table. Without a "key" nothing changes. The realm name is
        /// the key itself. Everything after the first '?' is the parameters, with '&amp;' turned
        /// into newlines so each parameter shows on its own line. Example: "a.B?x=1&amp;y=2" gives
        /// class_file "a.B" and parameters "x=1\ny=2". When "key" is present, "entry" must be
        /// present too.
        /// </summary>
        public static Hashtable getRealmEntry(AdminContext context, Hashtable ht) {
            Object tmp = ht.get("key");
            if ( tmp == null )
                return ht;

            string key = (string)tmp;
            ht.put("key", key);

            ht.put("realm", key);
            string entry = (string)ht.get("entry");
            int i = entry.IndexOf('?');
            if ( i == -1 ) {
                ht.put("class_file", entry);
            } else {
                ht.put("class_file", entry.Substring(0, i));
                string parameters = entry.Substring(i+1);
                parameters = DString.replace(parameters, "&", "\n");
                ht.put("parameters", parameters);
            }
            return ht;
        } //getRealmEntry()

        /// <summary>
        /// Finishes the import and export forms. The table option that matches context.data "table"
        /// is marked SELECTED and the others are cleared, then the file-format radio is checked and
        /// the page is sent. A missing or unknown table leaves no option selected. Setting the form
        /// to "realms" here replaces whatever form the caller set.
        /// </summary>
        private static void displayRealmForm(AdminContext context, String template) {
            context.setForm("realms");

            template = DString.replace(template, "%error_message%", context.error_message.ToString());

            Object tmp = context.data.get("table");
            if ( tmp == null ) 
                tmp = "";
            // Lowercasing lets values such as "Users" match the option names.
            string str = ((string)tmp).ToLower();
            if ( "acls".Equals(str) ) {
                template = DString.replace(template, "%acls_selected%", "SELECTED");
                template = DString.replace(template, "%rights_selected%", "");
                template = DString.replace(template, "%computers_selected%", "");
                template = DString.replace(template, "%groups_selected%", "");
                template = DString.replace(template, "%resources_selected%", "");
                template = DString.replace(template, "%users_selected%", "");
            } else if ( "rights".Equals(str) ) {
                template = DString.replace(template, "%acls_selected%", "");
                template = DString.replace(template, "%rights_selected%", "SELECTED");
                template = DString.replace(template, "%computers_selected%", "");
                template = DString.replace(template, "%groups_selected%", "");
                template = DString.replace(template, "%resources_selected%", "");
                template = DString.replace(template, "%users_selected%", "");
            } else if ( "computers".Equals(str) ) {
                template = DString.replace(template, "%acls_selected%", "");
                template = DString.replace(template, "%rights_selected%", "");
                template = DString.replace(template, "%computers_selected%", "SELECTED");
                template = DString.replace(template, "%groups_selected%", "");
                template = DString.replace(template, "%resources_selected%", "");
                template = DString.replace(template, "%users_selected%", "");
            } else if ( "groups".Equals(str) ) {
                template = DString.replace(template, "%acls_selected%", "");
                template = DString.replace(template, "%rights_selected%", "");
                template = DString.replace(template, "%computers_selected%", "");
                template = DString.replace(template, "%groups_selected%", "SELECTED");
                template = DString.replace(template, "%resources_selected%", "");
                template = DString.replace(template, "%users_selected%", "");
            } else if ( "resources".Equals(str) ) {
                template = DString.replace(template, "%acls_selected%", "");
                template = DString.replace(template, "%rights_selected%", "");
                template = DString.replace(template, "%computers_selected%", "");
                template = DString.replace(template, "%groups_selected%", "");
                template = DString.replace(template, "%resources_selected%", "SELECTED");
                template = DString.replace(template, "%users_selected%", "");
            } else if ( "users".Equals(str) ) {
                template = DString.replace(template, "%acls_selected%", "");
                template = DString.replace(template, "%rights_selected%", "");
                template = DString.replace(template, "%computers_selected%", "");
                template = DString.replace(template, "%groups_selected%", "");
                template = DString.replace(template, "%resources_selected%", "");
                template = DString.replace(template, "%users_selected%", "SELECTED");
            } else {
                template = DString.replace(template, "%acls_selected%", "");
                template = DString.replace(template, "%rights_selected%", "");
                template = DString.replace(template, "%computers_selected%", "");
                template = DString.replace(template, "%groups_selected%", "");
                template = DString.replace(template, "%resources_selected%", "");
                template = DString.replace(template, "%users_selected%", "");
            } //if table

            // Any format other than "fixed_length" (in any case), including a missing one, checks
            // comma-delimited.
            tmp = context.data.get("file_format");
            if ( tmp == null ) 
                tmp = "comma_delimited";
            string file_format = (string)tmp;
            if ( "fixed_length".Equals(file_format, StringComparison.OrdinalIgnoreCase) ) {
                template = DString.replace(template, "%file_format_fixed_length%", "CHECKED");
                template = DString.replace(template, "%file_format_comma_delimited%", "");
            } else {
                template = DString.replace(template, "%file_format_fixed_length%", "");
                template = DString.replace(template, "%file_format_comma_delimited%", "CHECKED");
            } //if file_format

            AdminUtils.sendItem(context, template);
        } //displayRealmForm()

        /// <summary>
        /// Builds the export form. The realm comes from context.data, where doRealms or
        /// verifyRealmExport put it. The headers box is checked only for "y" in any case, and
        /// displayRealmForm fills in the table and format and sends the page.
        /// </summary>
        public static void displayRealmExportForm(AdminContext context) {
            String template = AdminUtils.getTemplate(AdminConstants.REALM_EXPORT_TEMPLATE);
            string str = (string)context.data.get("realm");
            template = DString.replace(template, "%realm%", encodeHtml(str));

            Object tmp = context.data.get("headers");
            if ( tmp == null )
                tmp = "n";
            str = (string)tmp;
            if ( "y".Equals(str, StringComparison.OrdinalIgnoreCase) ) {
                template = DString.replace(template, "%headers%", "CHECKED");
            } else {
                template = DString.replace(template, "%headers%", "");
            } //if headers

            displayRealmForm(context, template);
        } //displayRealmExportForm()

        /// <summary>
        /// Same as the export form, plus the overwrite box. Both boxes are checked only for "y" in
        /// any case and are unchecked when missing.
        /// </summary>
        public static void displayRealmImportForm(AdminContext context) {
            String template = AdminUtils.getTemplate(AdminConstants.REALM_IMPORT_TEMPLATE);
            string str = (string)context.data.get("realm");
            template = DString.replace(template, "%realm%", encodeHtml(str));

            Object tmp = context.data.get("overwrite");
            if ( tmp == null )
                tmp = "n";
            str = (string)tmp;
            if ( "y".Equals(str, StringComparison.OrdinalIgnoreCase) ) {
                template = DString.replace(template, "%overwrite%", "CHECKED");
            } else {
                template = DString.replace(template, "%overwrite%", "");
            } //if overwrite
            
            tmp = context.data.get("headers");
            if ( tmp == null )
                tmp = "n";
            str = (string)tmp;
            if ( "y".Equals(str, StringComparison.OrdinalIgnoreCase) ) {
                template = DString.replace(template, "%headers%", "CHECKED");
            } else {
                template = DString.replace(template, "%headers%", "");
            } //if headers
            
            displayRealmForm(context, template);
        } //displayRealmImportForm()

        /// <summary>
        /// Any action posted from the import results page returns to the realms list.
        /// </summary>
        public static void doRealmImportResults(AdminContext context) {
            context.setForm("realm_import");
            displayRealms(context);
        } //doRealmImportResults()

        /// <summary>
        /// On the export results page, "export_results" streams the exported file and returns at
        /// once. Every other action, including the default "ok", goes back to the realms list.
        /// </summary>
        public static void doRealmExportResults(AdminContext context) {
            context.setForm("realm_export");
            String action = AdminUtils.getAction(context);
            if ( action == null )
                action = "ok";
                        
            if ( "ok".Equals(action) ) {
            } else if ( "export_results".Equals(action) ) {
                doExportResults(context);
                return;
            } 
            displayRealms(context);
        } //doRealmExportResults()

        /// <summary>
        /// Reads the import form into context.data. Table, file name and file format are required
        /// and must not be blank after trimming; overwrite and headers default to "n". The realm is
        /// stored as posted, even when null. Only the presence of file_name is checked here;
        /// importRealm reads the uploaded content from the request attribute of that name. Returns
        /// true only when no error was recorded.
        /// </summary>
        private static bool verifyRealmImport(AdminContext context) {
            context.error_message.setLength(0);
            Hashtable ht = context.data;

            Object tmp = context.request.getParameter("realm");
            ht.put("realm", tmp);

            //required: table
            tmp = context.request.getParameter("table");
            if ( tmp == null ) {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Table"));
            } else {
                string str = ""+tmp;
                str = str.Trim();
                if ( str.Length == 0 ) {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Table"));
                } else {
                    ht.put("table", str);
                }
            } //if (required) table

            //required: file_name
            tmp = context.request.getParameter("file_name");
            if ( tmp == null ) {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "File Name"));
            } else {
                string str = ""+tmp;
                str = str.Trim();
                if ( str.Length == 0 ) {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "File Name"));
                } else {
                    ht.put("file_name", str);
                }
            } //if (required) file_name
            
            //required: file_format
            tmp = context.request.getParameter("file_format");
            if ( tmp == null ) {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "File Format"));
            } else {
                string str = ""+tmp;
                str = str.Trim();
                if ( str.Length == 0 ) {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "File Format"));
                } else {
                    ht.put("file_format", str);
                }
            } //if (required) file_format

            //optional: overwrite
            tmp = context.request.getParameter("overwrite");
            if ( tmp == null ) 
                tmp = "n";
            ht.put("overwrite", tmp);

            //optional: headers
            tmp = context.request.getParameter("headers");
            if ( tmp == null ) 
                tmp = "n";
            ht.put("headers", tmp);

            if ( context.error_message.length() > 0 )
                return false;
            return true;
        } //verifyRealmImport()

        /// <summary>
        /// Same checks as verifyRealmImport, without file name and overwrite: table and file format
        /// are required, and headers defaults to "n".
        /// </summary>
        private static bool verifyRealmExport(AdminContext context) {
            context.error_message.setLength(0);
            Hashtable ht = context.data;

            Object tmp = context.request.getParameter("realm");
            ht.put("realm", tmp);

            //required: table
            tmp = context.request.getParameter("table");
            if ( tmp == null ) {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Table"));
            } else {
                string str = ""+tmp;
                str = str.Trim();
                if ( str.Length == 0 ) {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Table"));
                } else {
                    ht.put("table", str);
                }
            } //if (required) table
            
            //required: file_format
            tmp = context.request.getParameter("file_format");
            if ( tmp == null ) {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "File Format"));
            } else {
                string str = ""+tmp;
                str = str.Trim();
                if ( str.Length == 0 ) {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "File Format"));
                } else {
                    ht.put("file_format", str);
                }
            } //if file_format

            //optional: headers
            tmp = context.request.getParameter("headers");
            if ( tmp == null ) 
                tmp = "n";
            ht.put("headers", tmp);

            if ( context.error_message.length() > 0 )
                return false;
            return true;
        } //verifyRealmExport()

        /// <summary>
        /// Makes the chosen realm current so the per-table export methods work on it, and puts the
        /// original realm back in finally even when an exception escapes. Each export method
        /// returns a count; -1 makes this return false without sending a page, so doRealmExport
        /// shows the form again. On success it sends the results page with the count message and
        /// the file name table + ".txt", then returns true.
        /// </summary>
        private static bool exportRealm(AdminContext context) {
            string org_realm = AdminUtils.getRealm(context);
            try {
                // The format and the table are lowercased here; buildLine and parseLine compare
                // the format with "fixed_length" case-sensitively.
                string file_format = ((string)context.data.get("file_format")).ToLower();
                
                Object tmp = context.data.get("headers");
                if ( tmp == null )
                    tmp = "n";
                string headers = (string)tmp;
                bool with_headers;
                if ( "y".Equals(headers, StringComparison.OrdinalIgnoreCase) ) {
                        with_headers = true;
                } else {
                        with_headers = false;
                } //if headers

                AdminUtils.putRealm(context, (string)context.data.get("realm"));
                int i;

                string table = ((string)context.data.get("table")).ToLower();

                //export rows
                if ( "acls".Equals(table) ) {
                    i = AdminACLs.exportACLs(context, file_format, with_headers);
                } else if ( "computers".Equals(table) ) {
                    i = AdminComputers.exportComputers(context, file_format, with_headers);
                } else if ( "groups".Equals(table) ) {
                    i = AdminGroups.exportGroups(context, file_format, with_headers);
                } else if ( "resources".Equals(table) ) {
                    i = AdminResources.exportResources(context, file_format, with_headers);
                } else if ( "rights".Equals(table) ) {
                    i = AdminRights.exportRights(context, file_format, with_headers);
                } else if ( "users".Equals(table) ) {
                    i = AdminUsers.exportUsers(context, file_format, with_headers);
                } else {
                    // An unknown table is reported and false is returned before any realm data is
                    // read.
                    context.error_message.append(AdminServlet.local_strings.getLocalString("err.is_not_valid", "Table", encodeHtml(table)));
                    return false;
                } //if table

                if ( i == -1 )
                    return false;

                // context.error_message is used as the message buffer. verifyRealmExport has just
                // cleared it, so it holds only this count: the singular text for 1 and the plural
                // text otherwise, including 0.
                if ( i == 1 )
                    context.error_message.append(AdminServlet.local_strings.getLocalString("err.item_was_exported"));
                else
                    context.error_message.append(AdminServlet.local_strings.getLocalString("err.items_were_exported", "" + i));


                //generate and send the response
                String template = AdminUtils.getTemplate(AdminConstants.REALM_EXPORT_RESULTS_TEMPLATE);
                template = DString.replace(template, "%message%", context.error_message.ToString());
                template = DString.replace(template, "%filename%", table + ".txt");
                AdminUtils.sendItem(context, template);
                
                // Returning true tells doRealmExport that a response has already been sent.
                return true;

            } finally {
                AdminUtils.putRealm(context, org_realm);
            } //try
        } //exportRealm()
    
        /// <summary>
        /// Encodes one row. Fixed-length: each field is padded with spaces to its width by
        /// DString.pad and cut to that width if longer, so columns sit at fixed offsets for
        /// parseLine; fields and field_lengths must line up index by index. Comma-delimited: a
        /// field with a double quote has its quotes doubled and is wrapped in quotes, a field with
        /// only a comma is wrapped, and the fields are joined with commas. Example: {a, b,c, say
        /// "hi"} gives a,"b,c","say ""hi""".
        /// </summary>
        public static string buildLine(string file_format, string[] fields, int[] field_lengths) {
            StringBuilder str = new StringBuilder();
            if ( "fixed_length".Equals(file_format) ) {
                string field;
                int length;
                for ( int k=0, n=fields.Length; k < n; k++ ) {
                    length = field_lengths[k];
                    field = DString.pad(fields[k], ' ', length, 'l');
                    if ( field.Length > length )
                        field = field.Substring(0, length);
                    str.Append(field);
                } //for k
            } else {
                string raw, field;
                for ( int k=0, n=fields.Length; k < n; k++ ) {
                    raw = fields[k];
                    if ( raw.IndexOf('"') != -1 ) {
                        field = "\"" + DString.replace(raw, "\"", "\"\"") + "\"";
                    } else if ( raw.IndexOf(',') != -1 ) {
                        field = "\"" + raw + "\"";
                    } else {
                        field = raw;
                    } //if double_quote
                    str.Append(field);
                    str.Append(',');
                } //for k
                // The length check covers an empty fields array, which yields "" and has no
                // trailing comma to drop.
                if ( str.Length > 0 )
                    str.Length = str.Length - 1; //remove last comma
            } //if file_format
            return str.ToString();
        } //buildLine()
        
        /// <summary>
        /// Decodes one line into context.data, storing each value under its field name, and is the
        /// inverse of buildLine. Fixed-length: field k starts at the sum of the earlier widths. A
        /// line too short gives the rest of the line or "", and values are trimmed. Example: widths
        /// {3,5} and "ab hello!" give "ab" and "hello", and the trailing "!" is ignored. Returns
        /// false only for an unclosed quote in comma-delimited input.
        /// </summary>
        public static bool parseLine(AdminContext context, string file_format, String line, String[] fields, int[] field_lengths) {
            string val;
            int start = 0;
            if ( "fixed_length".Equals(file_format) ) {
                int length;
                int len = line.Length;
                for ( int k=0, n=fields.Length; k < n; k++ ) {
                    length = field_lengths[k];
                    if ( len > length + start ) {
                        val = line.Substring(start, length);
                    } else {
                        val = start < len ? line.Substring(start) : "";
                    } //if
                    context.data.put(fields[k], val.Trim());
                    start += length;
                } //for k
                
            } else {
                // The fields are removed first, so fields missing at the end of the line are
                // absent and not left over from the previous line.
                foreach ( string field in fields )
                    context.data.remove(field);
                bool isDoubleQuote = false;
                int k = 0;
                char chr;
                StringBuilder str = new StringBuilder();
                int len = line.Length;
                // Inside quotes a comma is data and "" gives one quote; a quote outside a field
                // starts quoting. Comma-delimited values are not trimmed. Example: x,"a,""b""",
                // sets field 0 to x and field 1 to a,"b". The empty piece after the last comma is
                // not stored, so field 2 stays absent.
                for ( int j=0; j < len; j++ ) {
                    chr = line[j];
                    if ( isDoubleQuote ) {
                        if ( chr == '"' ) {
                            if ( j+1 < len ) {
                                if ( line[j+1] == '"' ) {
                                    str.Append(chr);
                                    j++;
                                } else {
                                    isDoubleQuote = false;
                                } //if chr
                            } else {
                                isDoubleQuote = false;
                            } //if j
                        } else {
                            str.Append(chr);
                        } //if chr
                    } else if ( chr == '"' ) {
                        isDoubleQuote = true;
                    } else if ( chr == ',' ) {
                        // Values beyond the number of field names are dropped, but k keeps
                        // counting.
                        if ( k < fields.Length )
                            context.data.put(fields[k], str.ToString());
                        k++;
                        str.Length = 0; //clear string
                    } else {
                        str.Append(chr);
                    } //if chr
                } //for j
                // An unclosed quote adds an error that holds the encoded line, and no further
                // fields are stored.
                if ( isDoubleQuote ) {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.unable_to_find_closing_quote", encodeHtml(line)));
                    return false;
                } //if isDoubleQuote
                // A final piece is stored only when it is non-empty, so a line ending in a comma
                // leaves that last field absent.
                if ( str.Length > 0 && k < fields.Length )
                    context.data.put(fields[k], str.ToString());
            } //if file_format
            return true;
        } //parseLine()

        /// <summary>
        /// Replaces &amp; &lt; &gt; " and ' with HTML entities, so a value shows as literal text in
        /// page content and in quoted attributes. Null is returned as null.
        /// </summary>
        private static string encodeHtml(string s) {
            if ( s == null )
                return s;
            StringBuilder sb = new StringBuilder(s.Length);
            foreach ( char c in s ) {
                switch ( c ) {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append("&quot;"); break;
                    case '\'': sb.Append("&#39;"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        } //encodeHtml()

        /// <summary>
        /// Handles the realms list page. doListAction gets the first chance; when it returns true,
        /// nothing else happens. "add" shows an empty entry form. "edit" loads the selected entry
        /// through doEdit and decodes it for the form. "import" and "export" need a selected key,
        /// which becomes the form's realm. Anything else just lists.
        /// </summary>
        public static void doRealms(AdminContext context) {
            context.setForm("realms");
            if ( AdminUtils.doListAction(context) )
                return;
            if ( "add".Equals(context.action) ) {
                displayRealmEntry(context);
            } else if ( "edit".Equals(context.action) ) {
                if ( AdminUtils.doEdit(context) ) {
                    parseRealmEntry(context);
                    displayRealmEntry(context);
                }
            } else if ( "import".Equals(context.action) || "export".Equals(context.action) ) {
                string key = context.request.getParameter("key");
                if ( key == null || key.Trim().Length == 0 ) {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("err.an_entry_was_not_selected"));
                    AdminUtils.displayList(context);
                } else {
                    context.data.put("realm", key.Trim());
                    if ( "import".Equals(context.action) )
                        displayRealmImportForm(context);
                    else
                        displayRealmExportForm(context);
                }
            } else if ( "load".Equals(context.action) || "unload".Equals(context.action) || "reload".Equals(context.action) ) {
                string key = context.request.getParameter("key");
                if ( key == null || key.Trim().Length == 0 ) {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("err.an_entry_was_not_selected"));
                } else {
                    // load, unload and reload map onto two steps. "load" skips the unload and
                    // loads; "unload" unloads and skips the load; "reload" does both in that
                    // order. A load that returns null is reported as not found. The list is shown
                    // afterwards in each case.
                    if ( !"load".Equals(context.action) )
                        RealmManager.unloadRealm(key.Trim());
                    if ( !"unload".Equals(context.action) && RealmManager.loadRealm(key.Trim()) == null )
                        context.error_message.append(AdminServlet.local_strings.getLocalString("err.was_not_found", "Realm", encodeHtml(key)));
                }
                AdminUtils.displayList(context);
            } else {
                AdminUtils.displayList(context);
            } //if action
        } //doRealms()

        /// <summary>
        /// Sends a file that was already exported, as a plain-text attachment, from the "exports"
        /// work directory under the admin temp directory. Only the last name part of the filename
        /// parameter is used, so "../x/users.txt" is looked up as "users.txt" inside that
        /// directory. A missing file is reported and the realms list is shown instead. The content
        /// length is the file size cast to int.
        /// </summary>
        public static void doExportResults(AdminContext context) {
            string filename = context.request.getParameter("filename");
            if ( filename == null )
                filename = "";
            java.io.File file = new java.io.File(fenvozo.getWorkDirectory(Utils.concatPaths(AdminServlet.tempdir, "./exports")), new java.io.File(filename).getName());
            if ( !file.isFile() ) {
                context.error_message.append(AdminServlet.local_strings.getLocalString("err.item_was_not_found", encodeHtml(filename)));
                displayRealms(context);
                return;
            }
            context.response.setContentType("text/plain");
            context.response.setHeader("Content-Disposition", "attachment; filename=\"" + file.getName() + "\"");
            context.response.setContentLength((int)file.length());
            java.io.OutputStream os = context.response.getOutputStream();
            // The file is copied in 8192-byte chunks until read returns -1. The input stream is
            // closed in finally even if a write fails; the response stream is left open here.
            java.io.InputStream fis = new java.io.FileInputStream(file);
            try {
                sbyte[] buffer = new sbyte[8192];
                int n;
                while ( (n = fis.read(buffer)) != -1 )
                    os.write(buffer, 0, n);
            } finally {
                fis.close();
            }
        } //doExportResults()

        /// <summary>
        /// A missing action counts as "ok". The &amp;&amp; chain runs the export only after the
        /// check passes. When both succeed, exportRealm has already sent the results page, so the
        /// empty branch sends nothing more. If either fails, the export form is shown again with
        /// the errors. Any action not named here also shows the form again.
        /// </summary>
        public static void doRealmExport(AdminContext context) {
            context.setForm("realm_export");
            String action = AdminUtils.getAction(context);
            if ( action == null )
                action = "ok";

            if ( "help".Equals(action) ) {
                AdminUtils.help(context, "realms", "#export");
            } else if ( "cancel".Equals(action) ) {
                displayRealms(context);
            } else if ( "ok".Equals(action) && verifyRealmExport(context) && exportRealm(context) ) {
            } else {
                displayRealmExportForm(context);
            }
        } //doRealmExport()

        /// <summary>
        /// Works like doRealmExport, except that importRealm always sends its own results page once
        /// the check passes, whatever the per-line outcome.
        /// </summary>
        public static void doRealmImport(AdminContext context) {
            context.setForm("realm_import");
            String action = AdminUtils.getAction(context);
            if ( action == null )
                action = "ok";

            if ( "help".Equals(action) ) {
                AdminUtils.help(context, "realms", "#import");
            } else if ( "cancel".Equals(action) ) {
                displayRealms(context);
            } else if ( "ok".Equals(action) && verifyRealmImport(context) ) {
                importRealm(context);
            } else {
                displayRealmImportForm(context);
            }
        } //doRealmImport()

        /// <summary>Reads the uploaded file (field file_name) line by line into the session copy of the chosen table
        /// of the realm; "Save" writes it. Shows realm_import_results.tf with the count and the lines refused.</summary>
        private static void importRealm(AdminContext context) {
            // The current realm is switched and then restored in finally, as in exportRealm. count
            // is the number of lines the table's import method accepted.
            string org_realm = AdminUtils.getRealm(context);
            int count = 0;
            try {
                // If the attribute is missing or is not a FileUpload, text stays empty, nothing is
                // imported, and a count of 0 is still reported.
                FileUpload upload = context.request.getAttribute("file_name") as FileUpload;
                string file_format = ((string)context.data.get("file_format")).ToLower();
                string table = ((string)context.data.get("table")).ToLower();
                bool overwrite = "y".Equals((string)context.data.get("overwrite"), StringComparison.OrdinalIgnoreCase);
                bool skip = "y".Equals((string)context.data.get("headers"), StringComparison.OrdinalIgnoreCase);
                AdminUtils.putRealm(context, (string)context.data.get("realm"));
                string text = "";
                // The uploaded bytes are decoded with the configured file encoding.
                if ( upload != null && upload.buffer != null )
                    text = com.ms.vjsharp.lang.StringImpl.createString(upload.buffer, 0, upload.buffer.Length, fenvozo.getFileEncoding());
                context.data.put("key", "");
                context.data.put("value", "");
                // Removing carriage returns lets CRLF and LF files split the same way. Blank or
                // whitespace-only lines are skipped and do not use up the header skip. Example:
                // with headers "y", the lines "", "name,pw" and "bob,x" skip the blank line, drop
                // "name,pw" as the header and import only "bob,x".
                string[] lines = text.Replace("\r", "").Split('\n');
                for ( int j = 0; j < lines.Length; j++ ) {
                    string line = lines[j];
                    if ( line.Trim().Length == 0 )
                        continue;
                    if ( skip ) {
                        skip = false;
                        continue;
                    }
                    bool ok;
                    if ( "acls".Equals(table) ) {
                        ok = AdminACLs.importACL(context, file_format, line, overwrite);
                    } else if ( "computers".Equals(table) ) {
                        ok = AdminComputers.importComputer(context, file_format, line, overwrite);
                    } else if ( "groups".Equals(table) ) {
                        ok = AdminGroups.importGroup(context, file_format, line, overwrite);
                    } else if ( "resources".Equals(table) ) {
                        ok = AdminResources.importResource(context, file_format, line, overwrite);
                    } else if ( "rights".Equals(table) ) {
                        ok = AdminRights.importRight(context, file_format, line, overwrite);
                    } else if ( "users".Equals(table) ) {
                        ok = AdminUsers.importUser(context, file_format, line, overwrite);
                    } else {
                        context.error_message.append(AdminServlet.local_strings.getLocalString("err.is_not_valid", "Table", encodeHtml(table)));
                        // An unknown table stops the loop at the first data line, with one error
                        // message.
                        break;
                    } //if table
                    if ( ok )
                        count++;
                } //for j
                // After the loop, acls, groups and resources get a final importLast call with the
                // format; the other tables have no such call. It also runs when the loop imported
                // nothing.
                if ( "acls".Equals(table) )
                    AdminACLs.importLastACL(context, file_format);
                else if ( "groups".Equals(table) )
                    AdminGroups.importLastGroup(context, file_format);
                else if ( "resources".Equals(table) )
                    AdminResources.importLastResource(context, file_format);
            } finally {
                AdminUtils.putRealm(context, org_realm);
            } //try

            // The results page is built after finally, so the original realm has already been
            // restored. If an exception escapes the try block, no results page is sent.
            // %error_message% carries any messages the import methods added for refused lines, and
            // %message% carries the count, singular only for exactly 1.
            String template = AdminUtils.getTemplate(AdminConstants.REALM_IMPORT_RESULTS_TEMPLATE);
            template = DString.replace(template, "%error_message%", context.error_message.ToString());
            if ( count == 1 )
                template = DString.replace(template, "%message%", AdminServlet.local_strings.getLocalString("msg.item_was_imported"));
            else
                template = DString.replace(template, "%message%", AdminServlet.local_strings.getLocalString("msg.items_were_imported", "" + count));
            AdminUtils.sendItem(context, template);
        } //importRealm()
    }

}
