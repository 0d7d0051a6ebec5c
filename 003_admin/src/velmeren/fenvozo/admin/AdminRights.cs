namespace velmeren.fenvozo.admin
{
    using System;
    using velmeren.lang;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    public sealed class AdminRights
    {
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
            context.setForm("rights");
            if (AdminUtils.doListAction(context) != false)
            {
                return;
            }
            if (StringImpl.equals(context.action, "add") != false)
            {
                displayRightEntry(context);
            }
            else
            {
                if (StringImpl.equals(context.action, "edit") != false)
                {
                    if (AdminUtils.doEdit(context) != false)
                    {
                        parseRightEntry(context);
                        displayRightEntry(context);
                    }
                }
                else
                {
                    if (StringImpl.equals(context.action, "change") != false)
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

        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static void displayRightEntry(AdminContext context)
        {
            context.setForm("right_entry");
            java.util.Hashtable data = context.data;
            string text = AdminUtils.getTemplate(context.template);
            text = DString.replace(text, "%error_message%", context.error_message.ToString());
            Object obj = data.get("access_right");
            if (obj == null)
            {
                obj = "";
            }
            text = DString.replace(text, "%access_right%", encodeHtml((string)((Object)obj)));
            obj = data.get("key");
            if (obj == null)
            {
                obj = "";
            }
            text = DString.replace(text, "%key%", encodeHtml((string)((Object)obj)));
            AdminUtils.sendItem(context, text);
        }

        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static void doRightEntry(AdminContext context)
        {
            context.setForm("right_entry");
            string text = AdminUtils.getAction(context);
            if (text == null)
            {
                text = "ok";
            }
            if (StringImpl.equals(text, "help") != false)
            {
                AdminUtils.help(context, "rights", "#entry");
            }
            else
            {
                if (StringImpl.equals(text, "ok") != false)
                {
                    if (verifyRightEntry(context) != false)
                    {
                        updateRightEntry(context);
                        displayRights(context);
                        return;
                    }
                }
                else
                {
                    if (StringImpl.equals(text, "cancel") != false)
                    {
                        displayRights(context);
                        return;
                    }
                }
                displayRightEntry(context);
            }
        }

        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        public static bool verifyRightEntry(AdminContext context)
        {
            java.util.Hashtable rightEntry = getRightEntry(context, AdminUtils.getFormData(context
                                                                                         , "rights"));
            context.error_message.setLength(0);
            java.util.Hashtable data = context.data;
            string text;
            string text3 = "";
            Object obj = context.request.getParameter("key");
            if (obj != null)
            {
                text3 = (string)((Object)obj);
                data.put("key", text3);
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
                text = StringImpl.trim((string)obj);
                if (StringImpl.length(text) == 0)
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
                    if (StringImpl.equals(text3, text) != false)
                    {
                        data.put("access_right", text);
                    }
                    else
                    {
                        if (AdminUtils.getFormEntry(context, "rights", text) != null)
                        {
                            context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists"
                                                                                                  , "Access Right"
                                                                                                  , text));
                            obj = rightEntry.get("access_right");
                            if (obj != null)
                            {
                                data.put("access_right", obj);
                            }
                        }
                        else
                        {
                            data.put("access_right", text);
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

        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static void updateRightEntry(AdminContext context)
        {
            java.util.Hashtable data = context.data;
            Object obj = data.get("key");
            string text = (string)((Object)data.get("access_right"));
            string text2 = "";
            data = AdminUtils.getSessionData(context, "rights");
            if (obj != null)
            {
                data.remove(obj);
            }
            data.put(text, text2);
            AdminUtils.putSessionData(context, "rights", data);
        }

        [JavaFlags(28)]
        public static void parseRightEntry(AdminContext context)
        {
            java.util.Hashtable hashtable = context.data;
            getRightEntry(context, hashtable);
        }

        [JavaFlags(28)]
        public static java.util.Hashtable getRightEntry(AdminContext context, java.util.Hashtable ht)
        {
            Object obj = ht.get("key");
            if (obj == null)
            {
                return ht;
            }
            string text = (string)((Object)obj);
            ht.put("key", text);
            ht.put("access_right", text);
            return ht;
        }

        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static int exportRights(AdminContext context, string file_format
                                     , bool headers)
        {
            context.setForm("rights");
            string workDir = fenvozo.getWorkDirectory(Utils.concatPaths(AdminServlet.tempdir
                                                                  , "./exports"));
            java.io.File file = new java.io.File(new java.io.File(workDir).getCanonicalPath());
            file.mkdirs();
            file = new java.io.File(file, "rights.txt");
            java.io.PrintWriter printWriter = new java.io.PrintWriter(new java.io.OutputStreamWriter(new java.io.BufferedOutputStream(new java.io.FileOutputStream(file))
                                                       , fenvozo.getFileEncoding()));
            int result;
            try
            {
                string text6;
                int[] array = new int[1];
                array[0] = ACCESS_RIGHT_LENGTH;
                string[] array2 = new string[1];
                if (headers != false)
                {
                    array2[0] = "Access_Right";
                    text6 = AdminRealms.buildLine(file_format, array2, array);
                    printWriter.println(text6);
                }
                java.util.Hashtable sessionData = AdminUtils.getSessionData(context
                                                                          , context.form);
                java.util.Hashtable entry = new java.util.Hashtable();
                int num = 0;
                java.util.Enumeration keys = sessionData.keys();
                while (keys.hasMoreElements() == true)
                {
                    string key = (string)((Object)keys.nextElement());
                    entry.put("key", key);
                    string value = (string)((Object)sessionData.get(key));
                    entry.put("entry", value);
                    entry = getRightEntry(context, entry);
                    array2[0] = (string)((Object)entry.get("access_right"));
                    text6 = AdminRealms.buildLine(file_format, array2, array);
                    printWriter.println(text6);
                    num++;
                    entry.clear();
                }
                result = num;
            }
            finally
            {
                printWriter.close();
            }
            return result;
        }

        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
        public static bool importRight(AdminContext context, string file_format
                                     , string line, bool overwrite)
        {
            string[] array = new string[1];
            array[0] = "access_right";
            int[] array2 = new int[1];
            array2[0] = ACCESS_RIGHT_LENGTH;
            if (AdminRealms.parseLine(context, file_format, line, array, array2) == false)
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
            string text = StringImpl.trim((string)obj);
            if (StringImpl.length(text) == 0)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found"
                                                                                      , "access_right"
                                                                                      , line));
                return false;
            }
            if (AdminUtils.getFormEntry(context, "rights", (string)obj) != null)
            {
                if (overwrite == false)
                {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists"
                                                                                          , "access_right"
                                                                                          , line));
                    return false;
                }
            }
            updateRightEntry(context);
            return true;
        }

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
