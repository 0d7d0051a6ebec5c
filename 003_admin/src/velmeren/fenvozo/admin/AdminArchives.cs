/*
 * Manages configuration archives in the admin pages: backing up the server's configuration
 * directory into a timestamped folder, restoring it from one, and removing one. Each archive is
 * recorded in the session's "archives" table under its timestamp, with directory and description
 * joined by "&", and getArchiveEntry splits that string back apart. Backup runs through
 * doArchiveEntry, where verifyArchiveEntry checks the form, updateArchiveEntry records the entry,
 * doBackup copies the files and the table is then handed to AdminUtils.updateFile for
 * archives.ini. Restore and removal start from the list and parse the selected entry before
 * copying or deleting.
 */
using System;
using java.util;
using java.io;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using velmeren.lang;

namespace velmeren.fenvozo.admin
{
public sealed class AdminArchives
{
		[JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
        [JavaFlags(28)]
		public static void  displayArchives(AdminContext context)
		{
			context.setForm("archives");
			AdminUtils.displayList(context);
		}


        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
		public static void  doArchives(AdminContext context)
		{
			context.setForm("archives");
			if (AdminUtils.doListAction(context) == true)
				return ;
			
			// Backup opens the entry form, which proposes a fresh timestamp and directory.
			if (StringImpl.equals(context.action, "backup"))
			{
				displayArchiveEntry(context);
				return ;
			}
			
			if (StringImpl.equals(context.action, "restore"))
			{
				// Restore copies at once with no confirmation form, and the list is redrawn
				// whether or not doRestore reported a missing directory.
				if (AdminUtils.doEdit(context) == true)
				{
					parseArchiveEntry(context);
					doRestore(context);
					AdminUtils.displayList(context);
				}
				return ;
			}
			
			AdminUtils.displayList(context);
		}


[JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
[JavaFlags(28)]
		public static void  displayArchiveEntry(AdminContext context)
		{
			context.setForm("archive_entry");
			Hashtable data = context.data;
			System.String html = AdminUtils.getTemplate(context.template);
			html = velmeren.lang.DString.replace(html, "%error_message%", context.error_message.ToString());
			System.Object val = data.get("timestamp");
			if (val == null)
				val = AdminArchives.timestamp();
			System.String timestamp = (System.String) val;
			val = data.get("directory");
			// Without a directory, one is proposed under the archives directory; while that path
			// exists a new timestamp is taken, so the loop retries until the clock reaches a
			// second not yet used. The absolute path serves only this existence check.
			if (val == null)
			{
				System.String dir = Utils.getAbsolutePath(AdminServlet.archivesdir);
				System.String abs = Utils.concatPaths(dir, timestamp);
				File dirname = new File(abs);
				while (dirname.exists() == true)
				{
					timestamp = AdminArchives.timestamp();
					abs = Utils.concatPaths(dir, timestamp);
					dirname = new File(abs);
				}
				val = abs;
			}
			// The shown path differs from the checked one: a directory already in data is shown as
			// is, otherwise the configured archives directory, with both slash kinds turned into
			// the platform separator, is joined with the timestamp.
			System.String directory_to_display = data.get("directory") != null ? (System.String) val : Utils.concatPaths(StringImpl.replace(StringImpl.replace(AdminServlet.archivesdir, '/', File.separatorChar), '\\', File.separatorChar), timestamp);
			html = velmeren.lang.DString.replace(html, "%timestamp%", System.Net.WebUtility.HtmlEncode(timestamp));
			html = velmeren.lang.DString.replace(html, "%directory%", System.Net.WebUtility.HtmlEncode(directory_to_display));
			val = data.get("description");
			if (val == null)
				val = "";
			System.String description = (System.String) val;
			html = velmeren.lang.DString.replace(html, "%description%", System.Net.WebUtility.HtmlEncode(description));
			val = data.get("key");
			if (val == null)
				val = "";
			System.String key = (System.String) val;
			html = velmeren.lang.DString.replace(html, "%key%", System.Net.WebUtility.HtmlEncode(key));
			AdminUtils.sendItem(context, html);
		}


        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
		public static void  doArchiveEntry(AdminContext context)
		{
			context.setForm("archive_entry");
			// No action counts as "ok".
			System.String action = AdminUtils.getAction(context);
			if (action == null)
				action = "ok";
			if (StringImpl.equals(action, "help"))
			{
				AdminUtils.help(context, "archives", "#entry");
				return ;
			}
			
			if (StringImpl.equals(action, "ok"))
			{
				// Order matters: the entry is recorded, files are copied into its directory, and
				// only then is the archives table passed to updateFile for archives.ini; an
				// IOException from doBackup leaves that file untouched.
				if (verifyArchiveEntry(context) == true)
				{
					updateArchiveEntry(context);
					doBackup(context);
					System.String filename = Utils.getAbsolutePath(AdminServlet.archivesdir);
					AdminUtils.updateFile(context, "archives", Utils.concatPaths(filename, "./archives.ini"));
					displayArchives(context);
				} else  displayArchiveEntry(context);
				return ;
			}
			
			if (StringImpl.equals(action, "cancel"))
			{
				displayArchives(context);
				return ;
			}
			
			displayArchiveEntry(context);
		}


        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
		public static bool verifyArchiveEntry(AdminContext context)
		{
			// As with aliases, the stored entry supplies fallbacks so rejected fields are reset
			// before the form is redrawn.
			Hashtable orig_data = getArchiveEntry(context, AdminUtils.getFormData(context, "archives"));
			context.error_message.setLength(0);
			Hashtable data = context.data;
			System.String value;
			System.String orig_key = "";
			System.Object val = context.request.getParameter("key");
			if (val != null)
			{
				orig_key = (System.String) val;
				data.put("key", orig_key);
			}
			val = context.request.getParameter("timestamp");
			if (val == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Timestamp"));
				val = orig_data.get("timestamp");
				if (val != null)
					data.put("timestamp", val);
			}
			else
			{
				// A timestamp equal to the entry's own key skips the duplicate check; any other
				// timestamp already in the archives list is rejected as an existing archive.
				value = StringImpl.trim((System.String) val);
				if (StringImpl.length(value) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Timestamp"));
					val = orig_data.get("timestamp");
					if (val != null)
						data.put("timestamp", val);
				}
				else if (StringImpl.equals(orig_key, value))
					data.put("timestamp", value);
				else if (AdminUtils.getFormEntry(context, "archives", value) != null)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Archive", System.Net.WebUtility.HtmlEncode(value)));
					val = orig_data.get("timestamp");
					if (val != null)
						data.put("timestamp", val);
				}
				else
					data.put("timestamp", value);
			}
			// Directory and description need only be non-blank; the directory is not checked for
			// existence here.
			val = context.request.getParameter("directory");
			if (val == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Directory"));
				val = orig_data.get("directory");
				if (val != null)
					data.put("directory", val);
			}
			else
			{
				value = StringImpl.trim((System.String) val);
				if (StringImpl.length(value) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Directory"));
					val = orig_data.get("directory");
					if (val != null)
						data.put("directory", val);
				}
				else
					data.put("directory", value);
			}
			val = context.request.getParameter("description");
			if (val == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Description"));
				val = orig_data.get("description");
				if (val != null)
					data.put("description", val);
			}
			else
			{
				value = StringImpl.trim((System.String) val);
				if (StringImpl.length(value) == 0)
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Description"));
					val = orig_data.get("description");
					if (val != null)
						data.put("description", val);
				}
				else
					data.put("description", val);
			}
			// Any appended message makes the entry invalid.
			if (context.error_message.length() > 0)
				return false;
			return true;
		}


		[JavaFlags(28)]
[JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
		public static void  updateArchiveEntry(AdminContext context)
		{
			Hashtable data = context.data;
			System.Object orig_key = data.get("key");
			System.String timestamp = (System.String) data.get("timestamp");
			
			// Directory and description are joined by "&": directory "backups/a" with description
			// "nightly" is stored as "backups/a&nightly" under the timestamp key.
			System.String value = ((System.String) data.get("directory")) + "&" + ((System.String) data.get("description"));
			data = AdminUtils.getSessionData(context, "archives");
			// Removing the old key lets an edited timestamp replace rather than duplicate the
			// entry.
			if (orig_key != null)
				data.remove(orig_key);
			data.put(timestamp, value);
			AdminUtils.putSessionData(context, "archives", data);
		}
		
        [JavaFlags(28)]
		public static void  parseArchiveEntry(AdminContext context)
		{
			Hashtable data = context.data;
			getArchiveEntry(context, data);
		}


		[JavaFlags(28)]
		public static Hashtable getArchiveEntry(AdminContext context, Hashtable ht)
		{
			System.Object val = ht.get("key");
			if (val == null)
				return ht;
			System.String key = (System.String) val;
			ht.put("key", key);
			// The key doubles as the timestamp.
			ht.put("timestamp", key);
			System.String value = (System.String) ht.get("entry");
			// The split is at the first "&", so "backups/a&x&y" gives directory "backups/a" and
			// description "x&y"; with no "&" the whole string is the directory and no description
			// is set.
			int index = StringImpl.indexOf(value, '&');
			if (index == - 1)
				ht.put("directory", value);
			else
			{
				ht.put("directory", StringImpl.substring(value, 0, index));
				System.String desc = StringImpl.substring(value, index + 1);
				ht.put("description", desc);
			}
			return ht;
		}

		[JavaFlags(26)]
		private static System.String timestamp()
		{
			java.text.SimpleDateFormat formdate;
			{
				// Fourteen digits, year through second, so two calls within the same second return
				// the same string.
				formdate = new java.text.SimpleDateFormat("yyyyMMddHHmmss");
			}
			return formdate.format(new java.util.Date());
		}
		
[JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
		[JavaFlags(26)]
		private static void  doBackup(AdminContext context)
		{
			context.setForm("archive_entry");
			Hashtable data = context.data;
			System.String directory_name = (System.String) data.get("directory");
			// The source is the server's configuration directory; the target is the archive
			// directory resolved to a canonical path and created with any missing parents before
			// copying.
			File source_dir = new File(fenvozo.getConfigDirectory());
			System.String expand = Utils.getAbsolutePath(directory_name);
			File target_dir = new File(new File(expand).getCanonicalPath());
			target_dir.mkdirs();
			copyFiles(source_dir, target_dir);
		}
		
        [JavaFlags(26)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
		private static void  doRestore(AdminContext context)
		{
			context.setForm("archives");
			Hashtable data = context.data;
			System.String directory_name = (System.String) data.get("directory");
			// Restore copies the other way, from the archive into the configuration directory.
			System.String expand = Utils.getAbsolutePath(directory_name);
			File source_dir = new File(expand);
			// A missing archive directory only records an error and returns, so nothing is copied.
			if (!source_dir.exists())
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.does_not_exist", "Archive", System.Net.WebUtility.HtmlEncode(directory_name)));
				return ;
			}
			File target_dir = new File(fenvozo.getConfigDirectory());
			copyFiles(source_dir, target_dir);
		}


        [JavaFlags(28)]
        [JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
		public static void  doRemove(AdminContext context)
		{
			// Deletes the selected archive's directory from disk; the entry in the session's
			// archives table is not changed here.
			if (AdminUtils.doEdit(context) == true)
			{
				parseArchiveEntry(context);
				System.String directory_name = (System.String) context.data.get("directory");
				System.String expand = Utils.getAbsolutePath(directory_name);
				File source_dir = new File(expand);
				deleteDirectory(source_dir);
			}
		}


[JavaFlags(26)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		internal static void  copyFiles(File fromdir, File todir)
		{
            // fromdir must be an existing directory, since File.list returns null otherwise and
            // reading Length would then throw.
            System.String[] dir_files = fromdir.list();
            {
                int i;
				int dir_len = dir_files.Length;
				for (i = 0; i < dir_len; i++)
				{
					System.String filename = dir_files[i];
					File file1 = new File(fromdir, filename);
					// Only plain files at the top level are copied; subdirectories and their
					// contents are skipped.
					if (!file1.isDirectory())
					{
						File file2 = new File(todir, filename);
						AdminFileSystem.copyFile(file1, file2);
					}
				}
			}
		}


		[JavaFlags(28)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public static void  deleteDirectory(File file)
		{
			// AdminFileSystem.delete runs first, then File.delete is called on the same path.
			AdminFileSystem.delete(file);
			file.delete();
		}
	}
}
