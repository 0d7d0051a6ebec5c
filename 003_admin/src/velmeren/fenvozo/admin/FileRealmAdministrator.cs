/*
 * Keeps each realm form as an .ini file of "key = value" lines in the configuration directory.
 * load reads the file through Utils.getConfig, and save writes the whole table over it, so entries
 * missing from the table are gone after a save.
 */
using System;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace velmeren.fenvozo.admin
{
    public sealed class FileRealmAdministrator : RealmAdministrator
    {
        [JavaFlags(17)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        public sealed override java.util.Hashtable load(string _form)
        {
            string filename = FileRealmAdministrator.getFilename(_form);
            return Utils.getConfig(filename);
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        [JavaFlags(17)]
        public sealed override void save(string _form, java.util.Hashtable _ht)
        {
            string filename = FileRealmAdministrator.getFilename(_form);
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer();
            string key;
            string value;
            // Hashtable enumeration has no fixed order, so the lines come out in no particular
            // order.
            java.util.Enumeration enumeration = _ht.keys();
            while (enumeration.hasMoreElements())
            {
                key = (string) enumeration.nextElement();
                value = (string) _ht.get(key);
                stringBuffer.append(key);
                stringBuffer.append(" = ");
                stringBuffer.append(value);
                stringBuffer.append('\n');
            }
            // The text is built completely before the file is opened; FileOutputStream without
            // append truncates the file, which is written in fenvozo's file encoding and closed in
            // finally.
            java.io.PrintWriter printWriter = new java.io.PrintWriter(new java.io.OutputStreamWriter(new java.io.BufferedOutputStream(new java.io.FileOutputStream(new java.io.File(fenvozo.getConfigDirectory(), filename))), fenvozo.getFileEncoding()));
            try
            {
                printWriter.write(stringBuffer.ToString());
            }
            finally
            {
                printWriter.close();
            }
        }

        [JavaFlags(26)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        private static string getFilename(string _form)
        {
            if (StringImpl.equals(_form, "users"))
            {
                return "./users.ini";
            }
            if (StringImpl.equals(_form, "computers"))
            {
                return "./computers.ini";
            }
            if (StringImpl.equals(_form, "groups"))
            {
                return "./groups.ini";
            }
            if (StringImpl.equals(_form, "rights"))
            {
                return "./rights.ini";
            }
            if (StringImpl.equals(_form, "acls"))
            {
                // The acls form is stored in acl.ini.
                return "./acl.ini";
            }
            // Unknown form names throw before any file is touched, in load and save alike.
            throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.invalid_form_name", _form));
        }

        public FileRealmAdministrator() : base()
        {
        }
    }
}
