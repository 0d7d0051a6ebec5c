/*
 * Serves the admin pages for access rights, which are kept as keys of the "rights" session table
 * with empty strings as values. doRights drives the list page and doRightEntry drives the entry
 * form, where OK goes through verifyRightEntry and then updateRightEntry. Values pass between
 * these steps in context.data under key and access_right. exportRights writes one line per right
 * to rights.txt, and importRight saves each parsed line as soon as it is read.
 */
namespace velmeren.fenvozo.admin
{
    using System;
    using velmeren.lang;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    public sealed class AdminRights
    {
        /// <summary>
        /// One column, the access right name, whose width is passed to AdminRealms.buildLine and
        /// parseLine.
        /// </summary>
        private const int FIELD_COUNT = 1;
        private const int ACCESS_RIGHT_LENGTH = 15;
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static void displayRights(AdminContext context)
        {
            context.setForm("rights");
            AdminUtils.displayList(context);
        }

        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static void doRights(AdminContext context)
        {
            // doListAction handles list actions on the rights form; true means the request is
            // finished.
            context.setForm("rights");
            if (AdminUtils.doListAction(context))
            {
                return;
            }
            if (StringImpl.equals(context.action, "add"))
            {
                displayRightEntry(context);
            }
            else
            {
                if (StringImpl.equals(context.action, "edit"))
                {
                    if (AdminUtils.doEdit(context))
                    {
                        // parseRightEntry copies the stored key into access_right before the form
                        // is drawn.
                        parseRightEntry(context);
                        displayRightEntry(context);
                    }
                }
                else
                {
                    // Change switches the realm with AdminUtils.changeRealm and then redraws the
                    // list.
                    if (StringImpl.equals(context.action, "change"))
                    {
                        AdminUtils.changeRealm(context);
                        AdminUtils.displayList(context);
                    }
                    else
                    {
                        AdminUtils.displayList(context);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the right_entry template with any error text and with the HTML-encoded access
        /// right and key; missing values are shown as empty.
        /// </summary>
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static void displayRightEntry(AdminContext context)
        {
            context.setForm("right_entry");
            java.util.Hashtable data = context.data;
            string template = AdminUtils.getTemplate(context.template);
            template = DString.replace(template, "%error_message%", context.error_message.ToString());
            Object obj = data.get("access_right");
            if (obj == null)
            {
                obj = "";
            }
            template = DString.replace(template, "%access_right%", encodeHtml((string)obj));
            // The key goes back into the page through %key% so the next submit names the entry
            // being edited.
            obj = data.get("key");
            if (obj == null)
            {
                obj = "";
            }
            template = DString.replace(template, "%key%", encodeHtml((string)obj));
            AdminUtils.sendItem(context, template);
        }

        /// <summary>
        /// Handles a submit of the entry form; a missing action counts as OK.
        /// </summary>
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static void doRightEntry(AdminContext context)
        {
            context.setForm("right_entry");
            string action = AdminUtils.getAction(context);
            if (action == null)
            {
                action = "ok";
            }
            if (StringImpl.equals(action, "help"))
            {
                // Help shows the rights help page at its entry anchor without redrawing the form.
                AdminUtils.help(context, "rights", "#entry");
            }
            else
            {
                if (StringImpl.equals(action, "ok"))
                {
                    // A valid entry is saved and the list is shown; otherwise control falls to the
                    // redraw below, which shows the messages that were written.
                    if (verifyRightEntry(context))
                    {
                        updateRightEntry(context);
                        displayRights(context);
                        return;
                    }
                }
                else
                {
                    if (StringImpl.equals(action, "cancel"))
                    {
                        displayRights(context);
                        return;
                    }
                }
                // Reached after a failed OK or an unrecognised action.
                displayRightEntry(context);
            }
        }

        /// <summary>
        /// Checks the submitted access right and copies it into context.data, returning true only
        /// when no message was appended. The right must be non-blank and not already used by
        /// another right, unless it equals the key, which means the entry keeps its own name. On an
        /// error the stored value is put back for the redrawn form.
        /// </summary>
        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        public static bool verifyRightEntry(AdminContext context)
        {
            // The stored entry supplies only fallback values, and error_message is cleared
            // afterwards so that only this check's messages count.
            java.util.Hashtable rightEntry = getRightEntry(context, AdminUtils.getFormData(context
                                                                                         , "rights"));
            context.error_message.setLength(0);
            java.util.Hashtable data = context.data;
            string access_right;
            string key = "";
            Object obj = context.request.getParameter("key");
            if (obj != null)
            {
                key = (string)obj;
                data.put("key", key);
            }
            obj = context.request.getParameter("access_right");
            if (obj == null)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required"
                                                                                      , "Access Right"));
                obj = rightEntry.get("access_right");
                if (obj != null)
                {
                    data.put("access_right", obj);
                }
            }
            else
            {
                access_right = StringImpl.trim((string)obj);
                if (StringImpl.length(access_right) == 0)
                {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required"
                                                                                          , "Access Right"));
                    obj = rightEntry.get("access_right");
                    if (obj != null)
                    {
                        data.put("access_right", obj);
                    }
                }
                else
                {
                    // Keeping the same name skips the duplicate check, which would otherwise find
                    // the entry itself.
                    if (StringImpl.equals(key, access_right))
                    {
                        data.put("access_right", access_right);
                    }
                    else
                    {
                        if (AdminUtils.getFormEntry(context, "rights", access_right) != null)
                        {
                            context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists"
                                                                                                  , "Access Right"
                                                                                                  , access_right));
                            obj = rightEntry.get("access_right");
                            if (obj != null)
                            {
                                data.put("access_right", obj);
                            }
                        }
                        else
                        {
                            data.put("access_right", access_right);
                        }
                    }
                }
            }
            if (context.error_message.length() > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores the access right in the rights session table with an empty value after removing
        /// the old key, so renaming replaces the entry rather than leaving both.
        /// </summary>
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static void updateRightEntry(AdminContext context)
        {
            java.util.Hashtable data = context.data;
            Object obj = data.get("key");
            string access_right = (string)data.get("access_right");
            data = AdminUtils.getSessionData(context, "rights");
            if (obj != null)
            {
                data.remove(obj);
            }
            data.put(access_right, "");
            AdminUtils.putSessionData(context, "rights", data);
        }

        [JavaFlags(28)]
        public static void parseRightEntry(AdminContext context)
        {
            java.util.Hashtable hashtable = context.data;
            getRightEntry(context, hashtable);
        }

        /// <summary>
        /// Copies key into access_right in ht and returns the same table; without a key, ht is
        /// returned unchanged. Any entry value is ignored, matching updateRightEntry, which stores
        /// only empty strings.
        /// </summary>
        [JavaFlags(28)]
        public static java.util.Hashtable getRightEntry(AdminContext context, java.util.Hashtable ht)
        {
            Object obj = ht.get("key");
            if (obj == null)
            {
                return ht;
            }
            string key = (string)obj;
            ht.put("key", key);
            ht.put("access_right", key);
            return ht;
        }

        /// <summary>
        /// Writes every stored right as one line to rights.txt in the exports work directory, after
        /// an optional header, and returns the number of rights written, not counting the header.
        /// The writer is closed in finally even if writing throws.
        /// </summary>
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static int exportRights(AdminContext context, string file_format
                                     , bool headers)
        {
            context.setForm("rights");
            string workDir = fenvozo.getWorkDirectory(Utils.concatPaths(AdminServlet.tempdir
                                                                  , "./exports"));
            // The canonical directory is created if missing before the file is opened.
            java.io.File file = new java.io.File(new java.io.File(workDir).getCanonicalPath());
            file.mkdirs();
            file = new java.io.File(file, "rights.txt");
            java.io.PrintWriter printWriter = new java.io.PrintWriter(new java.io.OutputStreamWriter(new java.io.BufferedOutputStream(new java.io.FileOutputStream(file))
                                                       , fenvozo.getFileEncoding()));
            int result;
            try
            {
                string line;
                int[] field_lengths = new int[FIELD_COUNT];
                field_lengths[0] = ACCESS_RIGHT_LENGTH;
                string[] fields = new string[FIELD_COUNT];
                if (headers)
                {
                    fields[0] = "Access_Right";
                    line = AdminRealms.buildLine(file_format, fields, field_lengths);
                    printWriter.println(line);
                }
                java.util.Hashtable sessionData = AdminUtils.getSessionData(context
                                                                          , context.form);
                // One table is reused and cleared on each pass so that values do not carry over
                // between rights.
                java.util.Hashtable entry = new java.util.Hashtable();
                int count = 0;
                java.util.Enumeration keys = sessionData.keys();
                while (keys.hasMoreElements())
                {
                    string key = (string)keys.nextElement();
                    entry.put("key", key);
                    string value = (string)sessionData.get(key);
                    entry.put("entry", value);
                    entry = getRightEntry(context, entry);
                    fields[0] = (string)entry.get("access_right");
                    line = AdminRealms.buildLine(file_format, fields, field_lengths);
                    printWriter.println(line);
                    count++;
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
        /// Parses one import line into access_right and saves it at once, so unlike resources no
        /// final call is needed to save a pending entry. Returns false with a message when parsing
        /// fails, when the field is missing or blank, or when the right already exists and
        /// overwrite is off.
        /// </summary>
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static bool importRight(AdminContext context, string file_format
                                     , string line, bool overwrite)
        {
            string[] field_names = new string[FIELD_COUNT];
            field_names[0] = "access_right";
            int[] field_lengths = new int[FIELD_COUNT];
            field_lengths[0] = ACCESS_RIGHT_LENGTH;
            // parseLine puts the parsed field into context.data under access_right; false means it
            // failed.
            if (!AdminRealms.parseLine(context, file_format, line, field_names, field_lengths))
            {
                return false;
            }
            Object obj = context.data.get("access_right");
            if (obj == null)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found"
                                                                                      , "access_right"
                                                                                      , line));
                return false;
            }
            string access_right = StringImpl.trim((string)obj);
            if (StringImpl.length(access_right) == 0)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found"
                                                                                      , "access_right"
                                                                                      , line));
                return false;
            }
            if (AdminUtils.getFormEntry(context, "rights", (string)obj) != null)
            {
                if (!overwrite)
                {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists"
                                                                                          , "access_right"
                                                                                          , line));
                    return false;
                }
            }
            // updateRightEntry reads access_right from context.data, where parseLine put it.
            updateRightEntry(context);
            return true;
        }

        /// <summary>
        /// Escapes &amp;, &lt;, &gt;, double quotes and single quotes as HTML entities, the same as
        /// in AdminResources; null stays null.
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
        /// ObjectImpl.clone runs before the shallow copy, so any exception it throws prevents the
        /// copy.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227076)]
        public object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public AdminRights()
        {
        }
    }
}
