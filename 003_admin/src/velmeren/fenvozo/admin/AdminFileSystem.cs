/*
 * Serves the file-system pages of the admin servlet: a directory listing with checkboxes, plus
 * sub-forms for creating directories, uploading, exporting, deleting, renaming, copying and moving
 * entries. doFileSystemForm and the do*Form handlers read the submitted action and check the
 * selection with verifyFileSystemForm. They then either show a sub-form, or do the work and return
 * to the listing through returnFromSubForm. State between requests lives in the per-session
 * hashtable from AdminUtils.getSessionData, under keys such as basedir, nbasedir, items, filename,
 * overwrite and subdirectories. Each listed entry has a key whose first character marks its kind:
 * 'I' for an entry in the directory, 'D' for a drive, and '..' alone for the parent; the workers
 * strip that character with Substring(1) before building paths.
 */
using velmeren.fenvozo;
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace velmeren.fenvozo.admin
{
	public sealed partial class AdminFileSystem
	{
		/// <summary>
		/// The placeholder at which listing templates are split into the text before and after the
		/// entries; the listing methods write the same literal inline.
		/// </summary>
		private const string TAG = "%list%";

		/// <summary>
		/// Target display width for getShortName; names up to this length are shown unchanged.
		/// </summary>
		private const int ITEMLEN = 40;

		/// <summary>
		/// Writes the listing of the session's basedir as an HTML page, or of
		/// fenvozo.getBaseDirectory() when no basedir is stored. The template is split at %list%:
		/// the head is written and flushed, then one filesys_item.tf row per entry, then the tail.
		/// Rows whose key is in the session's items come out CHECKED, so a redisplay after a failed
		/// action keeps the selection. The one-shot filename, items and nbasedir values are removed
		/// from the session here.
		/// </summary>
		public static void displayDirectoryForm(AdminContext context)
		{
			context.setForm("filesys");
			// Per-session hashtable shared by every method here; it carries the directory, the
			// selection and the checkbox states between requests.
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			// Checkbox states left by an earlier sub-form are dropped, so the next upload, copy or
			// delete form starts unchecked.
			sessionData.remove("overwrite");
			sessionData.remove("subdirectories");
			string template = AdminUtils.getTemplate(context.template);
			template = velmeren.lang.DString.replace(template, "%error_message%", context.error_message.ToString());
			object obj = sessionData.get("basedir");
			if (obj == null)
			{
				obj = fenvozo.getBaseDirectory();
			}
			string basedir = (string)obj;
			// Drops one trailing slash but keeps a bare "/" root, e.g. "/srv/www/" becomes
			// "/srv/www".
			if (basedir.Length > 1 && basedir.EndsWith("/"))
			{
				basedir = basedir.Substring(0, basedir.Length - 1);
			}
			java.io.File directory = new java.io.File(basedir);
			// The canonical path goes into %basedir%; the form shortened by getShortName goes into
			// %name% for display.
			string fullName = directory.getCanonicalPath();
			template = velmeren.lang.DString.replace(template, "%basedir%", fullName);
			fullName = AdminFileSystem.getShortName(fullName);
			template = velmeren.lang.DString.replace(template, "%name%", fullName);
			// A file chosen with open, stored as filename by openItem, is shown once through
			// filesys_open.tf and then removed, so a later refresh does not show it again.
			obj = sessionData.get("filename");
			if (obj != null)
			{
				string openTemplate = AdminUtils.getTemplate("./filesys_open.tf");
				string filename = (string)obj;
				openTemplate = velmeren.lang.DString.replace(openTemplate, "%filename%", filename);
				// The base directory is URL-encoded here for the open link, while %filename% and
				// %key% get the raw name.
				openTemplate = velmeren.lang.DString.replace(openTemplate, "%basedir%", Utils.encodeURL(basedir));
				openTemplate = velmeren.lang.DString.replace(openTemplate, "%key%", filename);
				obj = openTemplate;
				sessionData.remove("filename");
			}
			else
			{
				obj = "";
			}
			template = velmeren.lang.DString.replace(template, "%open_item%", (string)obj);
			// The status, the content type (with the default charset when one is configured),
			// Content-Language and Date are all set before the writer is fetched.
			context.response.setStatus(javax.servlet.http.HttpServletResponse.SC_OK);
			string contentType = "text/html";
			string defaultCharset = fenvozo.getDefaultCharset();
			if (defaultCharset != null)
			{
				contentType = contentType + "; charset=" + defaultCharset;
			}
			context.response.setContentType(contentType);
			string defaultLanguage = fenvozo.getDefaultLanguage();
			if (defaultLanguage != null)
			{
				context.response.setHeader("Content-Language", defaultLanguage);
			}
			context.response.setDateHeader("Date", java.lang.System.currentTimeMillis());
			java.io.PrintWriter writer = context.response.getWriter();
			// Everything before %list% is written and flushed first, so the page head is sent
			// while the entries are still being read from disk.
			int index = template.IndexOf("%list%");
			if (index == -1)
			{
				writer.print(template);
			}
			else
			{
				writer.print(template.Substring(0, index));
			}
			writer.flush();
			string itemTemplate = AdminUtils.getTemplate("./filesys_item.tf");
			obj = sessionData.get("items");
			string[] items;
			if (obj != null)
			{
				items = (string[])obj;
			}
			else
			{
				items = null;
			}
			// The parent entry is always the first row, with the fixed key ".." and type DIR;
			// openItem checks for that key before looking at prefix characters.
			string key = "..";
			string item = velmeren.lang.DString.replace(itemTemplate, "%key%", key);
			item = velmeren.lang.DString.replace(item, "%basedir%", basedir);
			item = velmeren.lang.DString.replace(item, "%name%", "..");
			item = velmeren.lang.DString.replace(item, "%size%", "&nbsp;");
			item = velmeren.lang.DString.replace(item, "%type%", "DIR");
			item = velmeren.lang.DString.replace(item, "%modified%", "&nbsp;");
			item = velmeren.lang.DString.replace(item, "%link%", "");
			if (AdminFileSystem.contains(items, key))
			{
				item = velmeren.lang.DString.replace(item, "%checked%", "CHECKED");
			}
			else
			{
				item = velmeren.lang.DString.replace(item, "%checked%", "");
			}
			writer.print(item);
			// directory.list() gives null when basedir cannot be listed as a directory; in that
			// case only the parent and drive rows are written.
			string[] files = directory.list();
			if (files != null && files.Length > 0)
			{
				// Modification times use the short date and time style of the request's locale.
				java.text.DateFormat dateTimeInstance = java.text.DateFormat.getDateTimeInstance(java.text.DateFormat.SHORT, java.text.DateFormat.SHORT, context.request.getLocale());
				velmeren.lang.QuickSortStringArray quickSortStringArray = new velmeren.lang.QuickSortStringArray();
				files = quickSortStringArray.sortIgnoreCase(files);
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < files.Length; i++)
				{
					fullName = files[i];
					// A key is 'I' plus the raw entry name, e.g. "Iindex.html"; the builder is
					// cleared after each key so it can be reused.
					stringBuilder.Append('I');
					stringBuilder.Append(fullName);
					key = stringBuilder.ToString();
					stringBuilder.Length = 0;
					item = velmeren.lang.DString.replace(itemTemplate, "%key%", key);
					item = velmeren.lang.DString.replace(item, "%basedir%", basedir);
					fullName = AdminFileSystem.getShortName(fullName);
					item = velmeren.lang.DString.replace(item, "%name%", fullName);
					// Directories show DIR with no size or link; files show their byte length and
					// get their raw name as %link%.
					java.io.File file = new java.io.File(directory, files[i]);
					if (file.isDirectory())
					{
						item = velmeren.lang.DString.replace(item, "%size%", "&nbsp;");
						item = velmeren.lang.DString.replace(item, "%type%", "DIR");
						item = velmeren.lang.DString.replace(item, "%link%", "");
					}
					else
					{
						item = velmeren.lang.DString.replace(item, "%size%", file.length().ToString());
						item = velmeren.lang.DString.replace(item, "%type%", "&nbsp;");
						item = velmeren.lang.DString.replace(item, "%link%", files[i]);
					}
					item = velmeren.lang.DString.replace(item, "%modified%", dateTimeInstance.format(new java.util.Date(file.lastModified())));
					if (AdminFileSystem.contains(items, key))
					{
						item = velmeren.lang.DString.replace(item, "%checked%", "CHECKED");
					}
					else
					{
						item = velmeren.lang.DString.replace(item, "%checked%", "");
					}
					writer.print(item);
				}
			}
			// On systems with a backslash separator, each logical drive is added as a DRV row
			// keyed 'D' plus the drive root, e.g. "DC:\"; openItem turns that key back into a
			// path.
			if (Path.DirectorySeparatorChar == '\\')
			{
				string[] logicalDrives = Environment.GetLogicalDrives();
				if (logicalDrives != null)
				{
					StringBuilder stringBuilder2 = new StringBuilder();
					for (int j = 0; j < logicalDrives.Length; j++)
					{
						fullName = logicalDrives[j];
						stringBuilder2.Append('D');
						stringBuilder2.Append(fullName);
						key = stringBuilder2.ToString();
						stringBuilder2.Length = 0;
						item = velmeren.lang.DString.replace(itemTemplate, "%key%", key);
						item = velmeren.lang.DString.replace(item, "%basedir%", basedir);
						item = velmeren.lang.DString.replace(item, "%name%", fullName);
						item = velmeren.lang.DString.replace(item, "%size%", "&nbsp;");
						item = velmeren.lang.DString.replace(item, "%type%", "DRV");
						item = velmeren.lang.DString.replace(item, "%modified%", "&nbsp;");
						item = velmeren.lang.DString.replace(item, "%link%", "");
						if (AdminFileSystem.contains(items, key))
						{
							item = velmeren.lang.DString.replace(item, "%checked%", "CHECKED");
						}
						else
						{
							item = velmeren.lang.DString.replace(item, "%checked%", "");
						}
						writer.print(item);
					}
				}
			}
			// Writes the template text after the %list% placeholder.
			writer.print(template.Substring(index + "%list%".Length));
			// The selection and the copy or move target directory are cleared once the listing is
			// written.
			sessionData.remove("items");
			sessionData.remove("nbasedir");
		}

		/// <summary>
		/// Handles the create-directory sub-form. A missing action counts as ok, so a submit
		/// without a button name still tries to create the directory. On success the listing is
		/// shown again; on failure the same form is redrawn with the messages collected in
		/// context.error_message.
		/// </summary>
		public static void doCreateDirectoryForm(AdminContext context)
		{
			context.setForm("filesys");
			context.action = AdminUtils.getAction(context);
			if (context.action == null)
			{
				context.action = "ok";
			}
			if (context.action.Equals("help"))
			{
				AdminUtils.help(context, "filesys", "#create");
				return;
			}
			if (context.action.Equals("cancel"))
			{
				AdminFileSystem.returnFromSubForm(context);
				return;
			}
			if (context.action.Equals("ok"))
			{
				if (AdminFileSystem.createDirectory(context))
				{
					AdminFileSystem.returnFromSubForm(context);
					return;
				}
				AdminFileSystem.displayCreateDirectoryForm(context);
				return;
			}
			else
			{
				AdminFileSystem.displayCreateDirectoryForm(context);
			}
		}

		/// <summary>
		/// Upload sub-form handler with the same shape as doCreateDirectoryForm: help, cancel back
		/// to the listing, and ok (also the default), which runs uploadFile and redraws the form
		/// when it returns false.
		/// </summary>
		public static void doUploadFileForm(AdminContext context)
		{
			context.setForm("filesys");
			context.action = AdminUtils.getAction(context);
			if (context.action == null)
			{
				context.action = "ok";
			}
			if (context.action.Equals("help"))
			{
				AdminUtils.help(context, "filesys", "#upload");
				return;
			}
			if (context.action.Equals("cancel"))
			{
				AdminFileSystem.returnFromSubForm(context);
				return;
			}
			if (context.action.Equals("ok"))
			{
				if (AdminFileSystem.uploadFile(context))
				{
					AdminFileSystem.returnFromSubForm(context);
					return;
				}
				AdminFileSystem.displayFileUploadForm(context);
				return;
			}
			else
			{
				AdminFileSystem.displayFileUploadForm(context);
			}
		}

		/// <summary>
		/// Delete confirmation handler; its buttons are yes and no instead of ok and cancel, and a
		/// missing action is treated as yes.
		/// </summary>
		public static void doDeleteItemsForm(AdminContext context)
		{
			context.setForm("filesys");
			context.action = AdminUtils.getAction(context);
			if (context.action == null)
			{
				context.action = "yes";
			}
			if (context.action.Equals("help"))
			{
				AdminUtils.help(context, "filesys", "#delete");
				return;
			}
			if (context.action.Equals("no"))
			{
				AdminFileSystem.returnFromSubForm(context);
				return;
			}
			if (context.action.Equals("yes"))
			{
				if (AdminFileSystem.deleteItems(context))
				{
					AdminFileSystem.returnFromSubForm(context);
					return;
				}
				AdminFileSystem.displayDeleteItemsForm(context);
				return;
			}
			else
			{
				AdminFileSystem.displayDeleteItemsForm(context);
			}
		}

		/// <summary>
		/// Copy sub-form handler. refresh (the default) saves the checkbox values and redraws. open
		/// moves through target directories with openDirectory and redraws. ok runs copyItems and
		/// returns to the listing only if every item succeeded.
		/// </summary>
		public static void doCopyItemsForm(AdminContext context)
		{
			context.setForm("filesys");
			context.action = AdminUtils.getAction(context);
			if (context.action == null)
			{
				context.action = "refresh";
			}
			if (context.action.Equals("refresh"))
			{
				AdminFileSystem.preserveValues(context, "copy");
				AdminFileSystem.displayCopyItemsForm(context);
				return;
			}
			if (context.action.Equals("open"))
			{
				AdminFileSystem.openDirectory(context);
				AdminFileSystem.displayCopyItemsForm(context);
				return;
			}
			if (context.action.Equals("help"))
			{
				AdminUtils.help(context, "filesys", "#copy");
				return;
			}
			if (context.action.Equals("cancel"))
			{
				AdminFileSystem.returnFromSubForm(context);
				return;
			}
			if (context.action.Equals("ok"))
			{
				if (AdminFileSystem.copyItems(context))
				{
					AdminFileSystem.returnFromSubForm(context);
					return;
				}
				AdminFileSystem.displayCopyItemsForm(context);
				return;
			}
			else
			{
				AdminFileSystem.displayCopyItemsForm(context);
			}
		}

		/// <summary>
		/// Move sub-form handler, with the same flow as doCopyItemsForm but using the move template
		/// and moveItems.
		/// </summary>
		public static void doMoveItemsForm(AdminContext context)
		{
			context.setForm("filesys");
			context.action = AdminUtils.getAction(context);
			if (context.action == null)
			{
				context.action = "refresh";
			}
			if (context.action.Equals("refresh"))
			{
				AdminFileSystem.preserveValues(context, "move");
				AdminFileSystem.displayMoveItemsForm(context);
				return;
			}
			if (context.action.Equals("open"))
			{
				AdminFileSystem.openDirectory(context);
				AdminFileSystem.displayMoveItemsForm(context);
				return;
			}
			if (context.action.Equals("help"))
			{
				AdminUtils.help(context, "filesys", "#move");
				return;
			}
			if (context.action.Equals("cancel"))
			{
				AdminFileSystem.returnFromSubForm(context);
				return;
			}
			if (context.action.Equals("ok"))
			{
				if (AdminFileSystem.moveItems(context))
				{
					AdminFileSystem.returnFromSubForm(context);
					return;
				}
				AdminFileSystem.displayMoveItemsForm(context);
				return;
			}
			else
			{
				AdminFileSystem.displayMoveItemsForm(context);
			}
		}

		/// <summary>
		/// Rename sub-form handler: ok (the default) calls renameItem, and any error it reports
		/// causes the form to be redrawn.
		/// </summary>
		public static void doRenameItemForm(AdminContext context)
		{
			context.setForm("filesys");
			context.action = AdminUtils.getAction(context);
			if (context.action == null)
			{
				context.action = "ok";
			}
			if (context.action.Equals("help"))
			{
				AdminUtils.help(context, "filesys", "#rename");
				return;
			}
			if (context.action.Equals("cancel"))
			{
				AdminFileSystem.returnFromSubForm(context);
				return;
			}
			if (context.action.Equals("ok"))
			{
				if (AdminFileSystem.renameItem(context))
				{
					AdminFileSystem.returnFromSubForm(context);
					return;
				}
				AdminFileSystem.displayRenameItemForm(context);
				return;
			}
			else
			{
				AdminFileSystem.displayRenameItemForm(context);
			}
		}

		/// <summary>
		/// Entry point for the listing page. The submitted action picks the next page, and most
		/// branches first call verifyFileSystemForm with the selection rule that action needs. open
		/// wants exactly one item and allows '..' and drives; rename wants exactly one ordinary
		/// entry. delete, move and copy want at least one ordinary entry; create, upload and
		/// refresh accept any count. A failed check redisplays the listing with the error.
		/// </summary>
		public static void doFileSystemForm(AdminContext context)
		{
			context.setForm("filesys");
			context.action = AdminUtils.getAction(context);
			if (context.action == null)
			{
				context.action = "refresh";
			}
			// The checked keys are saved before dispatch, so whichever page follows can mark them
			// CHECKED; nothing is saved when no key was sent.
			AdminFileSystem.update_selected_items(context);
			if (context.action.Equals("open"))
			{
				if (AdminFileSystem.verifyFileSystemForm(context, 1, true))
				{
					// openItem runs before displayDirectoryForm so that a new basedir, or the
					// chosen filename, is already in the session when the page is drawn.
					AdminFileSystem.openItem(context);
					AdminFileSystem.displayDirectoryForm(context);
					AdminUtils.removeSessionData(context);
					return;
				}
				AdminFileSystem.displayDirectoryForm(context);
				return;
			}
			else
			{
				if (context.action.Equals("refresh"))
				{
					// The return value is ignored here; the call stores basedir and the current
					// selection, and any error it appends is shown on the page.
					AdminFileSystem.verifyFileSystemForm(context, 0, true);
					AdminFileSystem.displayDirectoryForm(context);
					return;
				}
				if (context.action.Equals("export"))
				{
					// export sends the file itself as the response and draws no page.
					AdminFileSystem.exportItem(context);
					return;
				}
				if (context.action.Equals("create"))
				{
					if (AdminFileSystem.verifyFileSystemForm(context, 0, true))
					{
						AdminFileSystem.displayCreateDirectoryForm(context);
						return;
					}
					AdminFileSystem.displayDirectoryForm(context);
					return;
				}
				else
				{
					if (context.action.Equals("delete"))
					{
						if (AdminFileSystem.verifyFileSystemForm(context, -1, false))
						{
							AdminFileSystem.displayDeleteItemsForm(context);
							return;
						}
						AdminFileSystem.displayDirectoryForm(context);
						return;
					}
					else
					{
						if (context.action.Equals("upload"))
						{
							if (AdminFileSystem.verifyFileSystemForm(context, 0, true))
							{
								AdminFileSystem.displayFileUploadForm(context);
								return;
							}
							AdminFileSystem.displayDirectoryForm(context);
							return;
						}
						else
						{
							if (context.action.Equals("rename"))
							{
								if (AdminFileSystem.verifyFileSystemForm(context, 1, false))
								{
									AdminFileSystem.displayRenameItemForm(context);
									return;
								}
								AdminFileSystem.displayDirectoryForm(context);
								return;
							}
							else
							{
								if (context.action.Equals("move"))
								{
									if (AdminFileSystem.verifyFileSystemForm(context, -1, false))
									{
										AdminFileSystem.displayMoveItemsForm(context);
										return;
									}
									AdminFileSystem.displayDirectoryForm(context);
									return;
								}
								else
								{
									if (context.action.Equals("copy"))
									{
										if (AdminFileSystem.verifyFileSystemForm(context, -1, false))
										{
											AdminFileSystem.displayCopyItemsForm(context);
											return;
										}
										AdminFileSystem.displayDirectoryForm(context);
										return;
									}
									else
									{
										if (context.action.Equals("help"))
										{
											AdminUtils.help(context);
											return;
										}
										if (context.action.Equals("save"))
										{
											// save and cancel both clear the session through
											// AdminUtils.removeAll and return to the control
											// panel; only save calls AdminUtils.updateAll first.
											AdminUtils.updateAll(context);
											AdminUtils.removeAll(context.session);
											AdminCPanel.displayCPanel(context);
											return;
										}
										if (context.action.Equals("cancel"))
										{
											AdminUtils.removeAll(context.session);
											AdminCPanel.displayCPanel(context);
											return;
										}
										// Any unknown action just redraws the listing.
										AdminFileSystem.displayDirectoryForm(context);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows the create form for the basedir that verifyFileSystemForm stored; %value% is
		/// filled from the session's value entry, or left empty.
		/// </summary>
		private static void displayCreateDirectoryForm(AdminContext context)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string template = AdminUtils.getTemplate(AdminConstants.FILE_SYSTEM_CREATE_DIRECTORY_TEMPLATE);
			template = velmeren.lang.DString.replace(template, "%error_message%", context.error_message.ToString());
			string basedir = (string)sessionData.get("basedir");
			template = velmeren.lang.DString.replace(template, "%basedir%", basedir);
			template = velmeren.lang.DString.replace(template, "%operation%", "create");
			template = velmeren.lang.DString.replace(template, "%message%", "");
			template = velmeren.lang.DString.replace(template, "%field_name%", "Directory Name");
			object obj = sessionData.get("value");
			if (obj == null)
			{
				obj = "";
			}
			template = velmeren.lang.DString.replace(template, "%value%", (string)obj);
			AdminUtils.sendItem(context, template);
		}

		/// <summary>
		/// Creates basedir/name, where the name is trimmed and must not be empty. The joined path
		/// is canonicalized first, so a name like "a/../b" resolves to basedir/b before the
		/// existence check. mkdirs also creates missing parents, e.g. "x/y" makes both x and y.
		/// Returns false with a message when the name is blank, the path already exists, or mkdirs
		/// reports failure.
		/// </summary>
		private static bool createDirectory(AdminContext context)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			// basedir is read from the request parameter here, not from the session.
			string basedir = context.request.getParameter("basedir");
			string name = context.request.getParameter("value");
			if (name == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.was_not_specified", "Directory Name"));
				return false;
			}
			name = name.Trim();
			if (name.Length == 0)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.was_not_specified", "Directory Name"));
				return false;
			}
			java.io.File directoryInfo = new java.io.File(new java.io.File(basedir, name).getCanonicalPath());
			if (directoryInfo.exists())
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.directory_already_exists", directoryInfo.getCanonicalPath()));
				return false;
			}
			if (!directoryInfo.mkdirs())
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_to_create_directory", name));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Shows the upload form; the overwrite box is CHECKED only when the session holds "y",
		/// compared without case.
		/// </summary>
		private static void displayFileUploadForm(AdminContext context)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string template = AdminUtils.getTemplate(AdminConstants.FILE_SYSTEM_FILE_UPLOAD_TEMPLATE);
			template = velmeren.lang.DString.replace(template, "%error_message%", context.error_message.ToString());
			string basedir = (string)sessionData.get("basedir");
			template = velmeren.lang.DString.replace(template, "%basedir%", basedir);
			object obj = sessionData.get("overwrite");
			if (obj == null)
			{
				obj = "n";
			}
			string overwrite = (string)obj;
			if (overwrite.Equals("y", StringComparison.OrdinalIgnoreCase))
			{
				template = velmeren.lang.DString.replace(template, "%overwrite%", "CHECKED");
			}
			else
			{
				template = velmeren.lang.DString.replace(template, "%overwrite%", "");
			}
			AdminUtils.sendItem(context, template);
		}

		/// <summary>
		/// Streams basedir/key to the client as a download. response.reset discards anything
		/// buffered so far, so the body holds only the file, and the MIME type comes from
		/// fenvozo.getMimeType on the name. The file is copied in 8192-byte reads until read
		/// returns -1, and the input stream is closed in finally even if writing fails.
		/// </summary>
		private static void exportItem(AdminContext context)
		{
			string basedir = context.request.getParameter("basedir");
			// Unlike the listing keys, this key is used as it stands; no prefix character is
			// stripped.
			string path = context.request.getParameter("key");
			java.io.File file = new java.io.File(basedir, path);
			context.response.reset();
			context.response.setContentType(fenvozo.getMimeType(path));
			context.response.setContentLength((int)file.length());
			java.io.OutputStream outputStream = context.response.getOutputStream();
			sbyte[] buffer = new sbyte[8192];
			java.io.BufferedInputStream bufferedStream = new java.io.BufferedInputStream(new java.io.FileInputStream(file));
			try
			{
				int count;
				while ((count = bufferedStream.read(buffer)) != -1)
				{
					outputStream.write(buffer, 0, count);
				}
			}
			finally
			{
				bufferedStream.close();
			}
		}

		/// <summary>
		/// Acts on the single selected key, taken out of the session. '..' moves basedir up one
		/// level and a 'D' key switches to that drive. An 'I' key either enters a directory or, for
		/// a file, stores its name as filename for displayDirectoryForm to offer. A missing entry
		/// appends item_was_not_found and leaves basedir unchanged.
		/// </summary>
		private static void openItem(AdminContext context)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string basedir = context.request.getParameter("basedir");
			// remove both reads and clears the selection; verifyFileSystemForm with must_have 1
			// has already required exactly one key.
			string item = ((string[])sessionData.remove("items"))[0];
			if (item.Equals(".."))
			{
				// Finds the parent by cutting at the last separator. "/a/b/c" gives index 4 and
				// "/a/b/", which canonicalizes to "/a/b"; "/a" gives index 0 and the root "/". A
				// path with no separator also falls back to the root.
				int index = basedir.LastIndexOf(Path.DirectorySeparatorChar);
				if (index == -1)
				{
					basedir = Path.DirectorySeparatorChar.ToString();
				}
				else if (index > 0)
				{
					basedir = basedir.Substring(0, index + 1);
				}
				else
				{
					basedir = Path.DirectorySeparatorChar.ToString();
				}
				java.io.File directory = new java.io.File(basedir);
				sessionData.put("basedir", directory.getCanonicalPath());
				return;
			}
			// The first character is the kind marker; the rest is the entry name or drive root.
			char c = item[0];
			item = item.Substring(1);
			if (c == 'D')
			{
				// Drive roots are absolute, so they are not joined with basedir; a drive that
				// exists but is not a directory is passed over without a message.
				java.io.File drive = new java.io.File(item);
				if (!drive.exists())
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("err.item_was_not_found", item));
				}
				else if (drive.isDirectory())
				{
					sessionData.put("basedir", drive.getCanonicalPath());
				}
				return;
			}
			java.io.File file = new java.io.File(basedir, item);
			if (!file.exists())
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.item_was_not_found", item));
				return;
			}
			if (file.isDirectory())
			{
				sessionData.put("basedir", file.getCanonicalPath());
				return;
			}
			sessionData.put("filename", item);
		}

		/// <summary>
		/// Navigation for the copy and move target, the counterpart of openItem. It works on
		/// nbasedir and the request's value parameter instead of basedir and the selection. Both
		/// inputs are trimmed and must not be empty. Only directories and drives can be entered;
		/// choosing a file appends unable_to_open_file, and on any error nbasedir stays as it was.
		/// </summary>
		private static void openDirectory(AdminContext context)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string nbasedir = context.request.getParameter("nbasedir");
			if (nbasedir == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.basedir_was_not_found"));
				return;
			}
			nbasedir = nbasedir.Trim();
			if (nbasedir.Length == 0)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.basedir_was_not_found"));
				return;
			}
			string item = context.request.getParameter("value");
			if (item == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.an_entry_was_not_selected"));
				return;
			}
			item = item.Trim();
			if (item.Length == 0)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.an_entry_was_not_selected"));
				return;
			}
			if (item.Equals(".."))
			{
				// Same parent calculation as openItem, e.g. "C:\data\x" is cut after the last
				// backslash to "C:\data\", which then canonicalizes to "C:\data".
				int index = nbasedir.LastIndexOf(Path.DirectorySeparatorChar);
				if (index == -1)
				{
					nbasedir = Path.DirectorySeparatorChar.ToString();
				}
				else if (index > 0)
				{
					nbasedir = nbasedir.Substring(0, index + 1);
				}
				else
				{
					nbasedir = Path.DirectorySeparatorChar.ToString();
				}
				java.io.File directory = new java.io.File(nbasedir);
				sessionData.put("nbasedir", directory.getCanonicalPath());
				return;
			}
			char c = item[0];
			item = item.Substring(1);
			if (c == 'D')
			{
				java.io.File drive = new java.io.File(item);
				if (!drive.exists())
				{
					context.error_message.append(AdminServlet.local_strings.getLocalString("err.item_was_not_found", item));
				}
				else if (drive.isDirectory())
				{
					sessionData.put("nbasedir", drive.getCanonicalPath());
				}
				return;
			}
			java.io.File file = new java.io.File(nbasedir, item);
			if (!file.exists())
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.item_was_not_found", item));
				return;
			}
			if (file.isDirectory())
			{
				sessionData.put("nbasedir", file.getCanonicalPath());
				return;
			}
			context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_to_open_file", item));
		}

		/// <summary>
		/// Confirmation page for delete: each selected entry is listed as a shortened basedir path
		/// under the localized heading, and the subdirectories box is set from the session.
		/// </summary>
		private static void displayDeleteItemsForm(AdminContext context)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string template = AdminUtils.getTemplate(AdminConstants.FILE_SYSTEM_DELETE_ITEMS_TEMPLATE);
			template = velmeren.lang.DString.replace(template, "%error_message%", context.error_message.ToString());
			string basedir = (string)sessionData.get("basedir");
			template = velmeren.lang.DString.replace(template, "%basedir%", basedir);
			template = velmeren.lang.DString.replace(template, "%operation%", "delete");
			StringBuilder stringBuilder = new StringBuilder(AdminServlet.local_strings.getLocalString("html_filesys.delete"));
			stringBuilder.Append("<br>\n"); // the heading on a line of its own, above the items
			string[] items = (string[])sessionData.get("items");
			for (int i = 0; i < items.Length; i++)
			{
				// Substring(1) removes the 'I' marker; for delete, verifyFileSystemForm has
				// already rejected '..' and drive keys.
				string shortName = AdminFileSystem.getShortName(Utils.concatPaths(basedir, items[i].Substring(1)));
				stringBuilder.Append(shortName);
				stringBuilder.Append("<br>\n");
			}
			object obj = sessionData.get("subdirectories");
			if (obj == null)
			{
				obj = "n";
			}
			string subdirectories = (string)obj;
			if (subdirectories.Equals("y"))
			{
				template = velmeren.lang.DString.replace(template, "%subdirectories%", "CHECKED");
			}
			else
			{
				template = velmeren.lang.DString.replace(template, "%subdirectories%", "");
			}
			template = velmeren.lang.DString.replace(template, "%message%", stringBuilder.ToString());
			AdminUtils.sendItem(context, template);
		}

		/// <summary>
		/// Deletes each selected entry under the request's basedir and returns true only when no
		/// error message was added. With subdirectories set to "y" in any case, a directory's
		/// contents are removed first through delete; otherwise file.delete() only succeeds on an
		/// empty directory. Success is judged by whether the entry still exists afterwards, e.g. a
		/// non-empty directory without the option stays and gets unable_to_delete_directory.
		/// </summary>
		private static bool deleteItems(AdminContext context)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string basedir = context.request.getParameter("basedir");
			string[] items = (string[])sessionData.get("items");
			bool subdirectories;
			string value = context.request.getParameter("subdirectories");
			if (value == null)
			{
				subdirectories = false;
				value = "n";
			}
			else if (value.Equals("y", StringComparison.OrdinalIgnoreCase))
			{
				subdirectories = true;
			}
			else
			{
				subdirectories = false;
			}
			// The raw value, or "n" when the box was not sent, is kept so a redrawn confirmation
			// shows the same choice.
			sessionData.put("subdirectories", value);
			ArrayList failed = new ArrayList();
			for (int i = 0; i < items.Length; i++)
			{
				string item = items[i];
				string path = item.Substring(1);
				java.io.File file = new java.io.File(basedir, path);
				if (subdirectories && file.isDirectory())
				{
					AdminFileSystem.delete(file);
				}
				file.delete();
				if (file.exists())
				{
					failed.Add(item);
					if (file.isDirectory())
					{
						context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.unable_to_delete_directory", Utils.concatPaths(basedir, path)));
					}
					else
					{
						context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.unable_to_delete_file", Utils.concatPaths(basedir, path)));
					}
				}
			}
			// When something failed, only the failed keys remain in items, so the redrawn
			// confirmation lists just those.
			if (context.error_message.length() > 0)
			{
				if (failed.Count > 0)
				{
					items = new string[failed.Count];
					for (int i = 0; i < failed.Count; i++)
					{
						items[i] = (string)failed[i];
					}
					sessionData.put("items", items);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rename form naming the first selected entry with its marker stripped; %value% starts
		/// empty.
		/// </summary>
		private static void displayRenameItemForm(AdminContext context)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string template = AdminUtils.getTemplate(AdminConstants.FILE_SYSTEM_RENAME_ITEM_TEMPLATE);
			template = velmeren.lang.DString.replace(template, "%error_message%", context.error_message.ToString());
			string basedir = (string)sessionData.get("basedir");
			template = velmeren.lang.DString.replace(template, "%basedir%", basedir);
			template = velmeren.lang.DString.replace(template, "%operation%", "rename");
			string shortName = AdminFileSystem.getShortName(((string[])sessionData.get("items"))[0].Substring(1));
			template = velmeren.lang.DString.replace(template, "%message%", AdminServlet.local_strings.getLocalString("html_filesys.rename", shortName));
			template = velmeren.lang.DString.replace(template, "%field_name%", AdminServlet.local_strings.getLocalString("html_filesys.new_name"));
			template = velmeren.lang.DString.replace(template, "%value%", "");
			AdminUtils.sendItem(context, template);
		}

		/// <summary>
		/// Move and copy share displayItemsForm and doItems, and differ only in the operation name
		/// and the template.
		/// </summary>
		private static void displayMoveItemsForm(AdminContext context)
		{
			AdminFileSystem.displayItemsForm(context, "move", AdminConstants.FILE_SYSTEM_MOVE_ITEMS_TEMPLATE);
		}

		private static bool moveItems(AdminContext context)
		{
			return AdminFileSystem.doItems(context, "move");
		}

		private static void displayCopyItemsForm(AdminContext context)
		{
			AdminFileSystem.displayItemsForm(context, "copy", AdminConstants.FILE_SYSTEM_COPY_ITEMS_TEMPLATE);
		}

		private static bool copyItems(AdminContext context)
		{
			return AdminFileSystem.doItems(context, "copy");
		}

		/// <summary>
		/// Draws the copy or move page: the selected entries, a picker listing the directories of
		/// the target nbasedir (basedir by default), and the overwrite box, plus the subdirectories
		/// box for copy. Like displayDirectoryForm, it writes the template head before %list%, then
		/// picker rows from filesys_diritem.tf, then the tail. Each picker row carries basedir,
		/// nbasedir and the operation, so openDirectory can navigate from it.
		/// </summary>
		private static void displayItemsForm(AdminContext context, string action, string template_filename)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string template = AdminUtils.getTemplate(template_filename);
			template = velmeren.lang.DString.replace(template, "%error_message%", context.error_message.ToString());
			string basedir = (string)sessionData.get("basedir");
			template = velmeren.lang.DString.replace(template, "%basedir%", basedir);
			object obj = sessionData.get("nbasedir");
			if (obj == null)
			{
				obj = basedir;
			}
			string nbasedir = (string)obj;
			template = velmeren.lang.DString.replace(template, "%nbasedir%", nbasedir);
			string shortName = AdminFileSystem.getShortName(nbasedir);
			template = velmeren.lang.DString.replace(template, "%name%", shortName);
			template = velmeren.lang.DString.replace(template, "%operation%", action);
			obj = sessionData.get("overwrite");
			if (obj == null)
			{
				obj = "n";
			}
			string value = (string)obj;
			// Here the boxes are CHECKED only for an exact lower-case "y", while the upload form
			// ignores case.
			if (value.Equals("y"))
			{
				template = velmeren.lang.DString.replace(template, "%overwrite%", "CHECKED");
			}
			else
			{
				template = velmeren.lang.DString.replace(template, "%overwrite%", "");
			}
			if (action.Equals("copy"))
			{
				obj = sessionData.get("subdirectories");
				if (obj == null)
				{
					obj = "n";
				}
				value = (string)obj;
				if (value.Equals("y"))
				{
					template = velmeren.lang.DString.replace(template, "%subdirectories%", "CHECKED");
				}
				else
				{
					template = velmeren.lang.DString.replace(template, "%subdirectories%", "");
				}
			}
			string[] items = (string[])sessionData.get("items");
			context.response.setStatus(javax.servlet.http.HttpServletResponse.SC_OK);
			string contentType = "text/html";
			string defaultCharset = fenvozo.getDefaultCharset();
			if (defaultCharset != null)
			{
				contentType = contentType + "; charset=" + defaultCharset;
			}
			context.response.setContentType(contentType);
			string defaultLanguage = fenvozo.getDefaultLanguage();
			if (defaultLanguage != null)
			{
				context.response.setHeader("Content-Language", defaultLanguage);
			}
			context.response.setDateHeader("Date", java.lang.System.currentTimeMillis());
			// The message is the localized html_filesys.<action> heading, then one shortened path
			// per item, then html_filesys.to before the target picker.
			StringBuilder stringBuilder = new StringBuilder(AdminServlet.local_strings.getLocalString("html_filesys." + action));
			stringBuilder.Append("<br>\n");
			for (int i = 0; i < items.Length; i++)
			{
				shortName = AdminFileSystem.getShortName(Utils.concatPaths(basedir, items[i].Substring(1)));
				stringBuilder.Append(shortName);
				stringBuilder.Append("<br>\n");
			}
			stringBuilder.Append(AdminServlet.local_strings.getLocalString("html_filesys.to"));
			template = velmeren.lang.DString.replace(template, "%message%", stringBuilder.ToString());
			// For move, the text between %start_option% and %end_option% is wrapped in an HTML
			// comment, which hides the subdirectories choice that only copy uses.
			if (action.Equals("copy"))
			{
				template = velmeren.lang.DString.replace(template, "%start_option%", "");
				template = velmeren.lang.DString.replace(template, "%end_option%", "");
			}
			else
			{
				template = velmeren.lang.DString.replace(template, "%start_option%", "<!--");
				template = velmeren.lang.DString.replace(template, "%end_option%", "-->");
			}
			java.io.PrintWriter writer = context.response.getWriter();
			int index = template.IndexOf("%list%");
			if (index == -1)
			{
				writer.print(template);
			}
			else
			{
				writer.print(template.Substring(0, index));
			}
			writer.flush();
			string itemTemplate = AdminUtils.getTemplate("./filesys_diritem.tf");
			// The '..' row has the value "..", which openDirectory treats as going up from
			// nbasedir.
			string item = velmeren.lang.DString.replace(itemTemplate, "%value%", "..");
			item = velmeren.lang.DString.replace(item, "%basedir%", basedir);
			item = velmeren.lang.DString.replace(item, "%nbasedir%", nbasedir);
			item = velmeren.lang.DString.replace(item, "%operation%", action);
			item = velmeren.lang.DString.replace(item, "%name%", "..");
			writer.print(item);
			java.io.File directory = new java.io.File(nbasedir);
			string[] files = directory.list();
			if (files != null && files.Length > 0)
			{
				velmeren.lang.QuickSortStringArray quickSortStringArray = new velmeren.lang.QuickSortStringArray();
				files = quickSortStringArray.sortIgnoreCase(files);
				stringBuilder.Length = 0;
				for (int i = 0; i < files.Length; i++)
				{
					java.io.File file = new java.io.File(nbasedir, files[i]);
					// Only directories are offered as targets, so files in nbasedir are skipped;
					// their values use the same 'I' marker that openDirectory strips.
					if (file.isDirectory())
					{
						shortName = files[i];
						stringBuilder.Append('I');
						stringBuilder.Append(shortName);
						item = velmeren.lang.DString.replace(itemTemplate, "%value%", stringBuilder.ToString());
						item = velmeren.lang.DString.replace(item, "%basedir%", basedir);
						item = velmeren.lang.DString.replace(item, "%nbasedir%", nbasedir);
						item = velmeren.lang.DString.replace(item, "%operation%", action);
						shortName = AdminFileSystem.getShortName(shortName);
						item = velmeren.lang.DString.replace(item, "%name%", shortName);
						writer.print(item);
						stringBuilder.Length = 0;
					}
				}
			}
			// Drive rows as in the listing, with 'D' values that openDirectory opens directly.
			if (Path.DirectorySeparatorChar == '\\')
			{
				string[] logicalDrives = Environment.GetLogicalDrives();
				if (logicalDrives != null)
				{
					stringBuilder.Length = 0;
					for (int j = 0; j < logicalDrives.Length; j++)
					{
						shortName = logicalDrives[j];
						stringBuilder.Append('D');
						stringBuilder.Append(shortName);
						item = velmeren.lang.DString.replace(itemTemplate, "%value%", stringBuilder.ToString());
						item = velmeren.lang.DString.replace(item, "%basedir%", basedir);
						item = velmeren.lang.DString.replace(item, "%nbasedir%", nbasedir);
						item = velmeren.lang.DString.replace(item, "%operation%", action);
						item = velmeren.lang.DString.replace(item, "%name%", shortName);
						writer.print(item);
						stringBuilder.Length = 0;
					}
				}
			}
			writer.print(template.Substring(index + "%list%".Length));
		}

		/// <summary>
		/// Copies the overwrite box into the session, and for copy also the subdirectories box. An
		/// unchecked HTML checkbox is not submitted, so an absent parameter is stored as "n"; any
		/// other value is stored as sent.
		/// </summary>
		private static void preserveValues(AdminContext context, string action)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string value = context.request.getParameter("overwrite");
			if (value == null)
			{
				value = "n";
			}
			sessionData.put("overwrite", value);
			if (action.Equals("copy"))
			{
				value = context.request.getParameter("subdirectories");
				if (value == null)
				{
					value = "n";
				}
				sessionData.put("subdirectories", value);
			}
		}

		/// <summary>
		/// Copies the tree under from into to, creating to and its parents first. Subdirectories
		/// recurse, and files go through copyFile, which replaces existing files. When from cannot
		/// be listed, only the target directory is created.
		/// </summary>
		public static void copyDirectory(java.io.File from, java.io.File to)
		{
			to = new java.io.File(to.getCanonicalPath());
			to.mkdirs();
			string[] files = from.list();
			if (files == null)
			{
				return;
			}
			for (int i = 0; i < files.Length; i++)
			{
				string name = files[i];
				java.io.File source = new java.io.File(from, name);
				java.io.File target = new java.io.File(to, name);
				if (source.isDirectory())
				{
					AdminFileSystem.copyDirectory(source, target);
				}
				else
				{
					AdminFileSystem.copyFile(source, target);
				}
			}
		}

		/// <summary>
		/// Removes everything inside file, depth first, but not file itself; deleteItems deletes
		/// the emptied directory afterwards. Each child directory is emptied before its own delete
		/// call. Failures are not reported here, so leftovers show up only through the caller's
		/// exists check.
		/// </summary>
		public static void delete(java.io.File file)
		{
			string[] files = file.list();
			if (files == null)
			{
				return;
			}
			for (int i = 0; i < files.Length; i++)
			{
				string name = files[i];
				java.io.File child = new java.io.File(file, name);
				if (child.isDirectory())
				{
					AdminFileSystem.delete(child);
				}
				child.delete();
			}
		}

		/// <summary>
		/// Saves the request's key values as the session's items; an absent or empty key list
		/// leaves the previous selection in place, and putSessionData is called after the change.
		/// </summary>
		private static void update_selected_items(AdminContext context)
		{
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string[] parameterValues = context.request.getParameterValues("key");
			if (parameterValues == null)
			{
				return;
			}
			if (parameterValues.Length == 0)
			{
				return;
			}
			sessionData.put("items", parameterValues);
			AdminUtils.putSessionData(context, sessionData);
		}

		/// <summary>
		/// Exact, case-sensitive membership test; a null array means nothing is selected.
		/// </summary>
		private static bool contains(string[] items, string item)
		{
			if (items == null)
			{
				return false;
			}
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i].Equals(item))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stores the request's trimmed basedir and its key values in the session, and checks the
		/// selection count. must_have 0 allows any number, 1 requires exactly one, and any other
		/// nonzero value (callers pass -1) requires at least one. With all_items false, '..' and
		/// 'D' keys are dropped from the stored items, each with an unable_to_&lt;action&gt;_item
		/// message. Returns false whenever context.error_message is non-empty, including messages
		/// added earlier in the request.
		/// </summary>
		private static bool verifyFileSystemForm(AdminContext context, int must_have, bool all_items)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string basedir = context.request.getParameter("basedir");
			if (basedir == null)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.basedir_was_not_found"));
				return false;
			}
			basedir = basedir.Trim();
			if (basedir.Length == 0)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.basedir_was_not_found"));
				return false;
			}
			sessionData.put("basedir", basedir);
			int count;
			string[] items = context.request.getParameterValues("key");
			if (items == null)
			{
				count = 0;
			}
			else
			{
				count = items.Length;
			}
			if (count == 0 && must_have != 0)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.an_item_was_not_selected"));
				return false;
			}
			if (count > 1 && must_have == 1)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.too_many_items_were_selected"));
				return false;
			}
			// The accepted remainder is stored even when some keys were rejected, e.g. selecting
			// '..' and "Ia.txt" for delete stores just "Ia.txt" but still returns false because of
			// the message.
			if (items != null)
			{
				ArrayList accepted = new ArrayList();
				if (!all_items)
				{
					for (int i = 0; i < items.Length; i++)
					{
						string item = items[i];
						if (item.Equals(".."))
						{
							context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_to_" + context.action + "_item", item));
							context.error_message.append("<br>");
						}
						else if (item[0] == 'D')
						{
							context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_to_" + context.action + "_item", item));
							context.error_message.append("<br>");
						}
						else
						{
							accepted.Add(item);
						}
					}
					items = new string[accepted.Count];
					for (int i = 0; i < accepted.Count; i++)
					{
						items[i] = (string)accepted[i];
					}
				}
				sessionData.put("items", items);
			}
			if (context.error_message.length() > 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Clears the selection, restores basedir from the request and redraws the listing; called
		/// after a sub-form succeeds or is cancelled.
		/// </summary>
		private static void returnFromSubForm(AdminContext context)
		{
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			sessionData.remove("items");
			sessionData.put("basedir", context.request.getParameter("basedir"));
			AdminFileSystem.displayDirectoryForm(context);
		}

		/// <summary>
		/// Shortens a name longer than ITEMLEN (40) characters for display, aiming at 40. Without a
		/// separator, the first 38 characters plus ".." are kept. Otherwise the name is split at
		/// the last separator into directory and file parts, and whichever part exceeds half (20)
		/// is cut.
		/// </summary>
		private static string getShortName(string name)
		{
			if (name.Length > ITEMLEN)
			{
				int index = name.LastIndexOf(Path.DirectorySeparatorChar);
				if (index == -1)
				{
					name = name.Substring(0, 38) + "..";
				}
				else
				{
					string directory = name.Substring(0, index);
					string filename = name.Substring(index + 1);
					int half = 20;
					if (directory.Length > half && filename.Length > half)
					{
						// Both parts long: e.g. a 25-character directory and a 24-character file
						// give 17 + ".." + separator + 18 + "..", 40 characters in all.
						name = directory.Substring(0, half - 3) + ".." + Path.DirectorySeparatorChar + filename.Substring(0, half - 2) + "..";
					}
					else if (directory.Length > half)
					{
						// Only the directory long: e.g. 30 and 10 characters keep 40 - 10 - 3 = 27
						// directory characters, then "..", the separator and the whole file name,
						// 40 in total.
						name = directory.Substring(0, ITEMLEN - filename.Length - 3) + ".." + Path.DirectorySeparatorChar + filename;
					}
					else if (filename.Length > half)
					{
						// Only the file long: e.g. a 10-character directory keeps 40 - 10 - 3 = 27
						// file characters plus "..". When both parts are at most 20, such as 20
						// and 20 with the separator making 41, the name is returned unchanged.
						name = directory + Path.DirectorySeparatorChar + filename.Substring(0, ITEMLEN - directory.Length - 3) + "..";
					}
				}
			}
			return name;
		}

		/// <summary>
		/// Writes the uploaded file into basedir under the client's file name, taking it from the
		/// 'file' request attribute that parseMultiPartForm sets. The overwrite box is saved first
		/// so a redrawn form keeps it. An existing file is refused unless overwrite is "y" in any
		/// case; otherwise the whole in-memory buffer is written and the stream is closed in
		/// finally.
		/// </summary>
		public static bool uploadFile(AdminContext context)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string basedir = context.request.getParameter("basedir");
			AdminFileSystem.preserveValues(context, "upload");
			string overwrite = (string)sessionData.get("overwrite");
			FileUpload fileUpload = context.request.getAttribute("file") as FileUpload;
			if (fileUpload == null || fileUpload.remoteFilePath == null || fileUpload.remoteFilePath.Trim().Length == 0)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.was_not_specified", "File"));
				return false;
			}
			// Client paths can use either separator, so backslashes become '/' and only the text
			// after the last '/' is kept, e.g. "C:\docs\a.txt" becomes "a.txt"; with no separator
			// the index is -1 and the whole name stays.
			string name = fileUpload.remoteFilePath.Replace('\\', '/');
			name = name.Substring(name.LastIndexOf('/') + 1);
			java.io.File file = new java.io.File(basedir, name);
			if (file.exists() && !overwrite.Equals("y", StringComparison.OrdinalIgnoreCase))
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "File", name));
				return false;
			}
			java.io.OutputStream outputStream = new java.io.BufferedOutputStream(new java.io.FileOutputStream(file));
			try
			{
				outputStream.write(fileUpload.buffer, 0, fileUpload.buffer.Length);
			}
			finally
			{
				outputStream.close();
			}
			return true;
		}

		/// <summary>
		/// Renames the first selected entry in basedir to the trimmed value parameter, which is
		/// also joined with basedir. An empty name, an existing target or a false result from
		/// renameTo appends a message and returns false.
		/// </summary>
		public static bool renameItem(AdminContext context)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			string basedir = context.request.getParameter("basedir");
			string newName = context.request.getParameter("value");
			if (newName == null || newName.Trim().Length == 0)
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.was_not_specified", AdminServlet.local_strings.getLocalString("html_filesys.new_name")));
				return false;
			}
			newName = newName.Trim();
			string name = ((string[])sessionData.get("items"))[0].Substring(1);
			java.io.File file = new java.io.File(basedir, name);
			java.io.File newFile = new java.io.File(basedir, newName);
			// The existence check runs before renameTo, so an existing entry with the new name is
			// never replaced.
			if (newFile.exists())
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Item", newName));
				return false;
			}
			if (!file.renameTo(newFile))
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_to_rename_item", name));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies or moves every selected entry from basedir to the same name in nbasedir, and
		/// returns true only if none failed. The checkbox values are saved first, and nbasedir must
		/// name an existing directory. An entry counts as failed when source and target resolve to
		/// the same canonical path, or when the target exists without overwrite. Failed keys
		/// replace items, so the redrawn form lists only them.
		/// </summary>
		public static bool doItems(AdminContext context, string op)
		{
			context.setForm("filesys");
			java.util.Hashtable sessionData = AdminUtils.getSessionData(context);
			AdminFileSystem.preserveValues(context, op);
			string basedir = context.request.getParameter("basedir");
			string nbasedir = context.request.getParameter("nbasedir");
			// Only an exact lower-case "y" turns these options on; preserveValues stores the raw
			// request value.
			bool overwrite = "y".Equals(sessionData.get("overwrite"));
			bool subdirectories = "y".Equals(sessionData.get("subdirectories"));
			if (nbasedir == null || !new java.io.File(nbasedir).isDirectory())
			{
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.must_be_a_directory", "Target", nbasedir));
				return false;
			}
			// The checked target is stored so a redrawn form stays in the same target directory.
			sessionData.put("nbasedir", nbasedir);
			string[] items = (string[])sessionData.get("items");
			ArrayList failed = new ArrayList();
			for (int i = 0; i < items.Length; i++)
			{
				string name = items[i].Substring(1);
				java.io.File source = new java.io.File(basedir, name);
				java.io.File target = new java.io.File(nbasedir, name);
				bool done;
				// Canonical paths are compared, so copying or moving an entry onto itself is
				// reported as a failure rather than attempted.
				if (source.getCanonicalPath().Equals(target.getCanonicalPath()) || (target.exists() && !overwrite))
				{
					done = false;
				}
				else if (op.Equals("move"))
				{
					// With overwrite, a move first deletes an existing target file; an existing
					// target directory is left in place, and the result of renameTo decides
					// success.
					if (target.exists() && !target.isDirectory())
					{
						target.delete();
					}
					done = source.renameTo(target);
				}
				else if (source.isDirectory())
				{
					// A directory copy with subdirectories recurses through copyDirectory; without
					// it, the target directory is created and AdminArchives.copyFiles is called
					// with the two directories.
					if (subdirectories)
					{
						AdminFileSystem.copyDirectory(source, target);
					}
					else
					{
						target.mkdirs();
						AdminArchives.copyFiles(source, target);
					}
					// Copies count as done without a result check; an exception from a copy
					// propagates out of this method.
					done = true;
				}
				else
				{
					AdminFileSystem.copyFile(source, target);
					done = true;
				}
				if (!done)
				{
					failed.Add(items[i]);
					context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_to_" + op + "_item", name));
					context.error_message.append("<br>");
				}
			}
			if (failed.Count > 0)
			{
				sessionData.put("items", (string[])failed.ToArray(typeof(string)));
				return false;
			}
			return true;
		}

		/// <summary>Makes the fields of a multipart/form-data post its request parameters; an uploaded file
		/// becomes a request attribute (a FileUpload held in memory) and its parameter the file's name.</summary>
		public static void parseMultiPartForm(AdminContext context)
		{
			// Requests that are not multipart/form-data (compared without case) are left
			// untouched.
			string contentType = context.request.getContentType();
			if (contentType == null || !contentType.ToLower().StartsWith("multipart/form-data"))
			{
				return;
			}
			// Parameters the request already has are copied first; a multipart field with the same
			// name replaces them.
			java.util.Hashtable parameters = new java.util.Hashtable();
			java.util.Enumeration enumeration = context.request.getParameterNames();
			while (enumeration.hasMoreElements())
			{
				string name = (string)enumeration.nextElement();
				parameters.put(name, context.request.getParameterValues(name));
			}
			// MultiPartForm.parse returns a vector of values for each field name, each value
			// either a string or a FileUpload.
			java.util.Hashtable parts = MultiPartForm.parse(context.request, null, -1);
			enumeration = parts.keys();
			while (enumeration.hasMoreElements())
			{
				string name = (string)enumeration.nextElement();
				java.util.Vector vector = (java.util.Vector)parts.get(name);
				string[] values = new string[vector.size()];
				for (int i = 0; i < values.Length; i++)
				{
					object obj = vector.elementAt(i);
					FileUpload fileUpload = obj as FileUpload;
					if (fileUpload == null)
					{
						values[i] = (string)obj;
					}
					else
					{
						values[i] = fileUpload.remoteFilePath;
						// The upload itself is kept as a request attribute under its field name;
						// when one field holds several uploads, the last one remains.
						context.request.setAttribute(name, fileUpload);
					}
				}
				parameters.put(name, values);
			}
			// setParameters puts the merged table in place, so later getParameter calls see the
			// multipart fields.
			context.request.setParameters(parameters);
		}

		/// <summary>
		/// Copies one file through File.Copy with overwrite on, replacing an existing target file.
		/// </summary>
		public static void copyFile(java.io.File from, java.io.File to)
		{
			File.Copy(from.getPath(), to.getPath(), true);
		}
	}
}
