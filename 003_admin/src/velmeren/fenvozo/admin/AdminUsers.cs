/*
 * Manages the admin list of users, stored in session data under "users" as a table mapping each
 * username to its password. doUsers and doUserEntry route form actions to list display, the entry
 * form, validation and saving. Edit and export turn a stored "key"/"entry" pair into
 * "username"/"password" fields through getUserEntry. verifyUserEntry must succeed before
 * updateUserEntry runs, because the update reads the values that verification left in
 * context.data. exportUsers and importUser move the same two fields to and from text lines through
 * AdminRealms.
 */
using System;
namespace velmeren.fenvozo.admin
{
	using System;
	using java.util;
	using java.io;
	using velmeren.lang;
	using velmeren.fenvozo;

	public sealed class AdminUsers {
		/// <summary>
		/// Both arrays in export and import are sized by this count: index 0 is the username and
		/// index 1 is the password.
		/// </summary>
		const int FIELD_COUNT = 2;
		/// <summary>
		/// Given with the password width to AdminRealms.buildLine and parseLine as the per-field
		/// lengths.
		/// </summary>
		const int USERNAME_LENGTH = 15;
		const int PASSWORD_LENGTH = 15;

		public static void displayUsers(AdminContext context) {
			context.setForm("users" );
			AdminUtils.displayList(context);
		}

		public static void doUsers(AdminContext context) {
			context.setForm("users" );
			// A true result means AdminUtils has already handled the request as a list action, so
			// the add/edit/change branches are skipped.
			if (AdminUtils.doListAction(context)) {
				return;
			}
			if (context.action.Equals("add" )) {
				displayUserEntry(context);
			}
			else if (context.action.Equals("edit" )) {
				// parseUserEntry only runs when doEdit reports success; it fills "username" and
				// "password" from the "key" and "entry" values so the form opens prefilled.
				if (AdminUtils.doEdit(context)) {
					parseUserEntry(context);
					displayUserEntry(context);
				}
			}
			else if (context.action.Equals("change" )) {
				AdminUtils.changeRealm(context);
				AdminUtils.displayList(context);
			}
			else		{
				AdminUtils.displayList(context);
			}
		}

		public static void displayUserEntry(AdminContext context) {
			context.setForm("user_entry" );
			Hashtable data = context.data;
			String page = AdminUtils.getTemplate(context.template);
			page = DString.replace(page, "%error_message%", context.error_message.ToString());
			Object obj = data.get("username" );
			if (obj == null) obj = "" ;
			// Each missing value becomes an empty string before HTML encoding, so the form never
			// shows placeholder text.
			page = DString.replace(page, "%username%", System.Net.WebUtility.HtmlEncode((String)obj));
			obj = data.get("password" );
			if (obj == null) obj = "" ;
			page = DString.replace(page, "%password%", System.Net.WebUtility.HtmlEncode((String)obj));
			// The verify field reuses the password value still held in obj, so both inputs open
			// with the same text.
			page = DString.replace(page, "%vpassword%", System.Net.WebUtility.HtmlEncode((String)obj));
			obj = data.get("key" );
			if (obj == null) obj = "" ;
			page = DString.replace(page, "%key%", System.Net.WebUtility.HtmlEncode((String)obj));
			AdminUtils.sendItem(context, page);
		}

		public static void doUserEntry(AdminContext context) {
			context.setForm("user_entry" );
			String action = AdminUtils.getAction(context);
			// A request with no recognised action is treated as a submit ("ok").
			if (action == null) {
				action = "ok" ;
			}
			if (action.Equals("help" )) {
				AdminUtils.help(context, "users" , "#entry" );
			}
			else if (action.Equals("ok" )) {
				// If verification fails, the entry form is shown again with the error text and the
				// values verification put back into context.data.
				if (verifyUserEntry(context)) {
					updateUserEntry(context);
					displayUsers(context);
				}
				else {
					displayUserEntry(context);
				}
			}
			else if (action.Equals("cancel" )) {
				displayUsers(context);
			}
			else		{
				displayUserEntry(context);
			}
		}

		/// <summary>
		/// Returns true only when no error text was appended. On each failed field, the value from
		/// the stored entry (or the submitted one) is written back into context.data so the form
		/// can be shown again.
		/// </summary>
		public static bool verifyUserEntry(AdminContext context) {
			Hashtable data = getUserEntry(context, AdminUtils.getFormData(context, "users" ));
			// Clears errors from an earlier submit; the return value depends only on what this
			// call appends.
			context.error_message.setLength(0);
            Hashtable ht = context.data;
			String key = "" ;
			Object obj = context.request.getParameter("key" );
			if (obj != null) {
				key = (String)obj;
				ht.put("key" , key);
			}
			String username;
			obj = context.request.getParameter("username" );
			if (obj == null) {
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required" , "Username" ));
				obj = data.get("username" );
				if (obj != null) {
					ht.put("username" , obj);
				}
			}
			else
			{
				username = ((String)obj).Trim();
				if (username.Length == 0) {
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required" , "Username" ));
					obj = data.get("username" );
					if (obj != null) {
						ht.put("username" , obj);
					}
				}
				else
				{
					// When the username equals the key being edited, the user is unchanged, so the
					// duplicate check is skipped. Example: editing "ann" and submitting "ann"
					// passes; submitting "bob" while "bob" exists fails.
					if (key.Equals(username)) {
						ht.put("username" , username);
					}
					else if (AdminUtils.getFormEntry(context, "users" , username) != null) {
						context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists" , "User" , System.Net.WebUtility.HtmlEncode(username)));
						obj = data.get("username" );
						if (obj != null) {
							ht.put("username" , obj);
						}
					}
					else
					{
						ht.put("username" , username);
					}
				}
			}
			String password = null;
			obj = context.request.getParameter("password" );
			if (obj != null) {
				password = ((String)obj).Trim();
			}
			String vpassword;
			vpassword = context.request.getParameter("vpassword" );
			// Both fields absent counts as "required"; exactly one absent counts as a mismatch.
			if (password == null && vpassword == null) {
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required" , "Password" ));
				obj = data.get("password" );
				if (obj != null) {
					ht.put("password" , obj);
				}
			}
			else if (password == null || vpassword == null) {
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.mismatch" , "Password" ));
				obj = data.get("password" );
				if (obj != null) {
					ht.put("password" , obj);
				}
			}
			else
			{
				String vpassword_trim = vpassword.Trim();
				// After trimming, the same rule holds: both empty means required, and one empty
				// means mismatch. For example, "  x " and "x" match, because both are trimmed
				// before the comparison.
				if (password.Length == 0 && vpassword_trim.Length == 0) {
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required" , "Password" ));
					obj = data.get("password" );
					if (obj != null) {
						ht.put("password" , obj);
					}
				}
				else if (password.Length == 0 || vpassword_trim.Length == 0) {
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.mismatch" , "Password" ));
					obj = data.get("password" );
					if (obj != null) {
						ht.put("password" , obj);
					}
				}
				else if (password.Equals(vpassword_trim)) {
					ht.put("password" , password);
					ht.put("vpassword" , vpassword_trim);
				}
				else {
					context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.mismatch" , "Password" ));
					obj = data.get("password" );
					if (obj != null) {
						ht.put("password" , obj);
					}
				}
			}
			if (context.error_message.length() > 0) {
				return false;
			}
			return true;
		}

		public static void updateUserEntry(AdminContext context) {
			Hashtable ht = context.data;
			// When "key" holds the original username, that entry is removed before the new one is
			// put. A rename therefore replaces the old user instead of adding a second one.
			Object old_username = ht.get("key" );
			String username = (String)ht.get("username" );
			// An absent password is saved as an empty string.
			String password = "" ;
			Object obj = ht.get("password" );
			if (obj != null) {
				password = (String)obj;
			}
			ht = AdminUtils.getSessionData(context, "users" );
			if (old_username != null) {
				ht.remove(old_username);
			}
			ht.put(username, password);
			// The changed table is written back so that later list and export calls see it.
			AdminUtils.putSessionData(context, "users" , ht);
		}

		public static void parseUserEntry(AdminContext context) {
			Hashtable ht = context.data;
			getUserEntry(context, ht);
		}

		/// <summary>
		/// Mutates and returns the same table. With no "key" (a new user), it returns the table
		/// unchanged; otherwise it sets "username" from "key" and "password" from "entry".
		/// </summary>
		public static Hashtable getUserEntry(AdminContext context, Hashtable ht) {
			Object username = ht.get("key" );
			if (username == null) {
				return ht;
			}
			String username_str = (String)username;
			ht.put("key" , username_str);
			ht.put("username" , username_str);
			String password_str = (String) ht.get("entry" );
			ht.put("password" , password_str);
			return ht;
		}

		public static int exportUsers(AdminContext context, String file_format, bool headers) {
			context.setForm("users" );
			String extra_work_dir = fenvozo.getWorkDirectory(Utils.concatPaths(AdminServlet.tempdir, "./exports" ));
			// The exports directory is created under the temp directory if needed, and users.txt
			// in it is overwritten by each export.
			File export_dir = new File(new File(extra_work_dir).getCanonicalPath());
			export_dir.mkdirs();
			File file = new File(export_dir, "users.txt" );
			// The writer uses the encoding from fenvozo.getFileEncoding, and the finally block
			// closes it even if building a line throws.
			PrintWriter @out = new PrintWriter(new OutputStreamWriter(new BufferedOutputStream(new FileOutputStream(file)), fenvozo.getFileEncoding()));
            try {
			    int[] field_lengths = new int[FIELD_COUNT];
			    field_lengths[0] = USERNAME_LENGTH;
			    field_lengths[1] = PASSWORD_LENGTH;
			    String[] fields = new String[FIELD_COUNT];
			    String line;
			    if (headers) {
				    fields[0] = "Username";
				    fields[1] = "Password";
				    line = AdminRealms.buildLine(file_format, fields, field_lengths);
				    @out.println(line);
			    }
			    // context.form was set to "users" above, so this reads the same session table that
			    // updateUserEntry writes.
			    Hashtable users = AdminUtils.getSessionData(context, context.form);
			    Hashtable ht = new Hashtable();
			    int count = 0;
			    Enumeration e = users.keys();
			    while (e.hasMoreElements()) {
				    String username = (String)e.nextElement();
				    ht.put("key" , username);
				    String pass_str = (String)users.get(username);
				    ht.put("entry" , pass_str);
				    ht = getUserEntry(context, ht);
				    fields[0] = (String) ht.get("username" );
				    fields[1] = (String) ht.get("password" );
				    line = AdminRealms.buildLine(file_format, fields, field_lengths);
				    @out.println(line);
				    count++;
				    // One scratch table is reused for each user and cleared, so values from one
				    // user cannot carry into the next.
				    ht.clear();
			    }
			    return count;
            } finally { @out.close(); }
		}

		public static bool importUser(AdminContext context, String file_format, String line, bool overwrite) {
			String[] field_names = new String[FIELD_COUNT];
			field_names[0] = "username" ;
			field_names[1] = "password" ;
			int[] field_lengths = new int[FIELD_COUNT];
			field_lengths[0] = USERNAME_LENGTH;
			field_lengths[1] = PASSWORD_LENGTH;
            // parseLine reports failure itself; when it succeeds, this method reads the parsed
            // fields from context.data.
            if (!AdminRealms.parseLine(context, file_format, line, field_names, field_lengths))
                return false;
            Hashtable ht = context.data;
            Object obj = ht.get("username");
            if (obj == null)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "username", System.Net.WebUtility.HtmlEncode(line)));
                return false;
            }
            String str = ((String)obj).Trim();
            if (str.Length == 0)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "username", System.Net.WebUtility.HtmlEncode(line)));
                return false;
            }
            // An existing username is rejected unless overwrite is true; in that case
            // updateUserEntry replaces its password.
            if (AdminUtils.getFormEntry(context, "users", (String)obj) != null && !overwrite)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "username", System.Net.WebUtility.HtmlEncode(line)));
                return false;
            }
            obj = ht.get("password");
            if (obj == null)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "password", System.Net.WebUtility.HtmlEncode(line)));
                return false;
            }
            // A password that is only whitespace is treated as missing. Otherwise the untrimmed
            // value is what gets saved.
            str = ((String)obj).Trim();
            if (str.Length == 0)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "password", System.Net.WebUtility.HtmlEncode(line)));
                return false;
            }
            updateUserEntry(context);
            return true;
		}
	}
}
