/*
 * Serves the admin pages by keeping each configuration form's entries as a Hashtable in the HTTP
 * session, showing them as sorted option lists in HTML templates, and writing them back on save.
 * getSessionData creates a form's table on first use, loading it from its file or from a realm
 * administrator, and stores it under the key built by getSessionID. Later calls and putSessionData
 * therefore work on that same object. doListAction and doToolbar route the trimmed, lowercased
 * "action" parameter to a display, save, cancel or remove step. Realm-scoped forms (users,
 * computers, groups, rights, acls) are keyed by the current realm held in the "_COMMON" session
 * table, and each realm's administrator is created once and cached in AdminServlet.admin_realms.
 */
using java.io;
using java.lang;
using java.util;
using javax.servlet;
using javax.servlet.http;
using velmeren.lang;
using System.Runtime.CompilerServices;

namespace velmeren.fenvozo.admin
{
	public sealed partial class AdminUtils
	{
		/// <summary>
		/// Returns the text under "url" in the session's "monitor" table, decoded with the request
		/// charset, else the default charset, else ISO-8859-1. It returns null when the table or
		/// the entry is absent or when the decoded text fails isSitePath.
		/// </summary>
		public static string getURL(AdminContext context)
		{
			Hashtable ht;

			object obj = context.session.getAttribute("monitor");
			if (obj == null)
				return null;
			ht = (Hashtable)obj;
			obj = ht.get("url");
			if (obj == null)
				return null;
			string charset = context.request.getCharset();
			if (charset == null) {
				charset = fenvozo.getDefaultCharset();
				if (charset == null)
					charset = "ISO-8859-1";
			}
			// The site check runs on the decoded text, so it judges the same value the caller will
			// use rather than its encoded form.
			string url = Utils.decodeURL((string)obj, charset);
			if (!isSitePath(url))
				return null;
			return url;
		}

		/// <summary>Whether a return address is a path on this site, so that a redirect to it stays here.</summary>
		public static bool isSitePath(string url)
		{
			return url.StartsWith("/") && (url.Length == 1 || (url[1] != '/' && url[1] != '\\' && url[1] > ' '));
		}

		/// <summary>
		/// Reads "session_id" from the same "monitor" table that getURL uses and returns null if
		/// either is missing. This is unrelated to the two-argument getSessionID, which builds the
		/// session key for a form's data.
		/// </summary>
		public static string getSessionID(AdminContext context)
		{
			Hashtable ht;
			object obj;

			obj = context.session.getAttribute("monitor");
			if (obj == null)
				return null;
			ht = (Hashtable)obj;
			obj = ht.get("session_id");
			if (obj == null)
				return null;
			return (string)obj;
		}

		/// <summary>
		/// Fills the form's template markers %error_message%, %list%, %field_name% and %form_name%,
		/// then sends the page. %list% gets one &lt;option&gt; per key of the form's session table.
		/// Realm-scoped forms also fill %realm% and a %realms% list with the current realm marked
		/// SELECTED. Servlets and realms put "* " before loaded entries, and archives show "name =
		/// text after the first &amp;".
		/// </summary>
		public static void displayList(AdminContext context)
		{
			Enumeration		enumeration;
			AdminContext		ctx;
			Hashtable		multihash;
			int			len;
			string			text, name, value;
			string[]		items;
			StringBuffer		buffer;
			int			prefix;

			text = getTemplate(context.template);

			multihash = getSessionData(context);

			text = DString.replace(text, "%error_message%", context.error_message.ToString());

			len = multihash.size();

			if (len < 0)
				throw new NegativeArraySizeException();

			// items gets exactly one slot per table entry, and insert fills one slot per key
			// enumerated below, so the array ends full.
			items = new string[len];
			buffer = new StringBuffer("<option value = \"");
			// prefix is the length of the fixed "<option value = \"" start; setLength(prefix)
			// after each entry keeps that start for the next option instead of rebuilding it.
			prefix = buffer.length();

			enumeration = multihash.keys();
			if (context.form == "users" || context.form == "computers"
				|| context.form == "groups" || context.form == "rights"
					|| context.form == "acls") {

				while (enumeration.hasMoreElements()) {

					name = (string)enumeration.nextElement();
					value = name;
					// Only the visible label is cut to MAX_LIST_LENGTH; the value attribute keeps
					// the whole name, so a selection still posts the full key.
					if (value.Length > AdminConstants.MAX_LIST_LENGTH)
						value = value.Substring(0, AdminConstants.MAX_LIST_LENGTH);

					buffer.append(htmlEncode(name));
					buffer.append("\">");
					buffer.append(htmlEncode(value));

					// Every option begins with the same prefix, so insert's ordering is decided by
					// the HTML-encoded name that follows it.
					items = insert(items, buffer.ToString());

					buffer.setLength(prefix);
				}

				// The realm choices come from the "realms" form's table, read through a second
				// context so this context's form is left as it is.
				string	realm = getRealm(context);

				text = DString.replace(text, "%realm%", htmlEncode(realm));

				ctx = new AdminContext(context.request, context.response);
				ctx.setForm("realms");

				Hashtable mhash = getSessionData(ctx);

				len = mhash.size();
				if (len < 0)
					throw new NegativeArraySizeException();
				string[] rs = new string[len];

				enumeration = mhash.keys();
				while (enumeration.hasMoreElements()) {

					name = (string)enumeration.nextElement();
					value = name;
					if (value.Length > AdminConstants.MAX_LIST_LENGTH)
						value = value.Substring(0, AdminConstants.MAX_LIST_LENGTH);

					buffer.append(htmlEncode(name));
					// The comparison is case-sensitive, so the current realm is marked only when
					// its stored name matches exactly; getRealm gives "default" when none was
					// chosen.
					if (name.Equals(realm))
						buffer.append("\" SELECTED>");
					else
						buffer.append("\">");
					buffer.append(htmlEncode(value));

					rs = insert(rs, buffer.ToString());

					buffer.setLength(prefix);
				}

				// setLength(0) drops the option prefix too; no option is built after this point in
				// the branch, and the buffer only joins rs one per line.
				buffer.setLength(0);

				for (int j = 0, n = rs.Length; j < n; j++) {
					buffer.append(rs[j]);
					buffer.append('\n');
				}

				text = DString.replace(text, "%realms%", buffer.ToString());
			}

			else if (context.form == "workgroup") {
				while (enumeration.hasMoreElements()) {
					name = (string)enumeration.nextElement();
					value = name;
					if (value.Length > AdminConstants.MAX_LIST_LENGTH)
						value = value.Substring(0, AdminConstants.MAX_LIST_LENGTH);

					buffer.append(htmlEncode(name));
					buffer.append("\">");
					buffer.append(htmlEncode(value));

					items = insert(items, buffer.ToString());

					buffer.setLength(prefix);
				}
			}

			else if (context.form == "servlets" || context.form == "realms") {
				while (enumeration.hasMoreElements()) {
					name = (string)enumeration.nextElement();
					value = name;
					if (value.Length > AdminConstants.MAX_LIST_LENGTH)
						value = value.Substring(0, 48);

					// Entries that are not loaded get two non-breaking spaces where a servlet or
					// realm reported as loaded gets "* ".
					string str = "&nbsp;&nbsp;";
					if (context.form == "servlets") {
						if (ServletManager.isServletLoaded(name))
							str = "* ";
					}
					else if (context.form == "realms") {
						if (RealmManager.isRealmLoaded(name))
							str = "* ";
					}

					buffer.append(htmlEncode(name));
					buffer.append("\">");
					buffer.append(str);
					buffer.append(htmlEncode(value));

					items = insert(items, buffer.ToString());

					buffer.setLength(prefix);
				}
			}
			else if (context.form == "archives") {

				StringBuffer	sb = new StringBuffer();
				while (enumeration.hasMoreElements()) {
					name = (string)enumeration.nextElement();
					// The stored value is split at its first '&' and only the text after it is
					// shown: a value "a&b,c" gives the label "name = b,c", and a value with no '&'
					// gives "name = ". The whole "name = ..." text counts toward MAX_LIST_LENGTH.
					string archive = (string)multihash.get(name);

					int idx = archive.IndexOf('&');
					if (idx == -1)
						archive = "";
					else
						archive = archive.Substring(idx + 1);

					sb.append(name);
					sb.append(" = ");
					sb.append(archive);

					value = sb.ToString();
					sb.setLength(0);

					if (value.Length > AdminConstants.MAX_LIST_LENGTH)
						value = value.Substring(0, AdminConstants.MAX_LIST_LENGTH);

					buffer.append(htmlEncode(name));
					buffer.append("\">");
					buffer.append(htmlEncode(value));

					items = insert(items, buffer.ToString());

					buffer.setLength(prefix);
				}
			}
			else {
				while (enumeration.hasMoreElements()) {
					name = (string)enumeration.nextElement();
					value = name;
					if (value.Length > AdminConstants.MAX_LIST_LENGTH)
						value = value.Substring(0, AdminConstants.MAX_LIST_LENGTH);

					buffer.append(htmlEncode(name));
					buffer.append("\">");
					buffer.append(htmlEncode(value));

					items = insert(items, buffer.ToString());

					buffer.setLength(prefix);
				}
			}

			buffer.setLength(0);

			for (int j = 0, n = items.Length; j < n; j++) {
				buffer.append(items[j]);
				buffer.append('\n');
			}

			text = DString.replace(text, "%list%", buffer.ToString());

			text = DString.replace(text, "%field_name%", context.field);
			text = DString.replace(text, "%form_name%", context.form);

			sendItem(context, text);
		}

		/// <summary>
		/// Inserts item into a partly filled array kept in ascending ordinal order of lowercased
		/// text; null slots mark the unused tail. Later entries shift right by one, and the same
		/// array is changed and returned. Example: ["b", "d", null] with "C" gives key "c", which
		/// sorts before "d", so the result is ["b", "C", "d"]. It throws IndexOutOfBoundsException
		/// when the last slot is already used, and an empty array throws at items[len - 1] itself.
		/// </summary>
		public static string[] insert(string[] items, string item)
		{
			int len = items.Length;
			if (items[len - 1] != null)
				throw new IndexOutOfBoundsException();
			string key = item.ToLower();
			for (int j = 0; j < len; j++) {
				string entry = items[j];
				if (entry == null) {
					items[j] = item;
					return items;
				}
				if (string.CompareOrdinal(key, entry.ToLower()) < 0) {
					for (int x = len - 1; x > j; x--)
						items[x] = items[x - 1];
					items[j] = item;
					return items;
				}
			}
			throw new IndexOutOfBoundsException();
		}

		/// <summary>
		/// SecurityElement.Escape replaces &lt;, &gt;, &amp;, double quote and apostrophe with
		/// entities, so a name can sit inside the quoted value attribute and in the option text;
		/// null is returned as null.
		/// </summary>
		private static string htmlEncode(string s)
		{
			if (s == null)
				return null;
			return System.Security.SecurityElement.Escape(s);
		}

		/// <summary>
		/// Handles the list page's buttons. A toolbar action switches pages, "help" redirects to
		/// the form's "#entry" help anchor, "save" writes every session table out and then clears
		/// them, "cancel" clears them without writing, and "remove" deletes the posted key. It
		/// returns false when there is no action or the action is none of these, leaving the caller
		/// to handle it.
		/// </summary>
		public static bool doListAction(AdminContext context)
		{
			context.action = getAction(context);
			if (context.action == null)
				return false;

			if (doToolbar(context))
				return true;

			if (context.action.Equals("help")) {
				help(context, context.form, "#entry");
				return true;
			}

			if (context.action.Equals("save")) {
				// updateAll must run before removeAll, because it reads the same session tables
				// that removeAll discards; in the other order nothing would be written.
				updateAll(context);
				removeAll(context.session);
				AdminCPanel.displayCPanel(context);
			}
			else if (context.action.Equals("cancel")) {
				removeAll(context.session);
				AdminCPanel.displayCPanel(context);
			}
			else if (context.action.Equals("remove")) {
				doRemove(context);
			}
			else return false;

			return true;
		}

		/// <summary>
		/// Routes the same way as doToolbar, but a missing or unknown action raises a
		/// ServletException with the localized "is not valid" text.
		/// </summary>
		public static void doNavbar(AdminContext context)
		{
			context.action = getAction(context);
			if (!doToolbar(context))
				throw new ServletException(AdminServlet.local_strings.getLocalString("err.is_not_valid", "action", context.action));
		}

		/// <summary>
		/// Maps each lowercased toolbar label, including the spaced ones such as "work group" and
		/// "mime types", to its page's display method. A label must match what getAction returns
		/// after Trim and ToLower. It returns false for null or any other text.
		/// </summary>
		public static bool doToolbar(AdminContext context)
		{
			if (context.action == null)
				return false;

			if (context.action.Equals("server"))
				AdminServer.displayServer(context);

			else if (context.action.Equals("socket"))
				AdminSocket.displaySocket(context);

			else if (context.action.Equals("work group"))
				AdminWorkGroup.displayWorkGroup(context);

			else if (context.action.Equals("servlets"))
				AdminServlets.displayServlets(context);

			else if (context.action.Equals("servlet contexts"))
				AdminServletContexts.displayServletContexts(context);

			else if (context.action.Equals("aliases"))
				AdminAliases.displayAliases(context);

			else if (context.action.Equals("mime types"))
				AdminMimeTypes.displayMimeTypes(context);

			else if (context.action.Equals("locales"))
				AdminLocales.displayLocales(context);

			else if (context.action.Equals("virtual hosts"))
				AdminHosts.displayHosts(context);

			else if (context.action.Equals("messages"))
				AdminMessages.displayMessages(context);

			else if (context.action.Equals("pools"))
				AdminPools.displayPools(context);

			else if (context.action.Equals("users"))
				AdminUsers.displayUsers(context);

			else if (context.action.Equals("computers"))
				AdminComputers.displayComputers(context);

			else if (context.action.Equals("groups"))
				AdminGroups.displayGroups(context);

			else if (context.action.Equals("resources"))
				AdminResources.displayResources(context);

			else if (context.action.Equals("realms"))
				AdminRealms.displayRealms(context);

			else if (context.action.Equals("rights"))
				AdminRights.displayRights(context);

			else if (context.action.Equals("acls"))
				AdminACLs.displayACLs(context);

			else if (context.action.Equals("logger"))
				AdminLogger.displayLogger(context);

			else if (context.action.Equals("templates"))
				AdminTemplates.displayTemplates(context);

			else if (context.action.Equals("archives"))
				AdminArchives.displayArchives(context);

			else if (context.action.Equals("session"))
				AdminSession.displaySession(context);

			else if (context.action.Equals("filesys"))
				AdminFileSystem.displayDirectoryForm(context);

			else
				return false;

			return true;
		}

		/// <summary>
		/// Looks up the trimmed posted "key" in the form's session table. On a hit it puts "key"
		/// and "entry" into context.data and returns true so the caller can show the edit page. A
		/// missing, blank or unknown key adds a localized error, redisplays the list and returns
		/// false.
		/// </summary>
		public static bool doEdit(AdminContext context)
		{
			string			key;
			Hashtable		multihash;
			object			obj;

			obj = context.request.getParameter("key");
			if (obj == null)
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.an_entry_was_not_selected"));
			else {
				key = ((string)obj).Trim();
				if (key.Length == 0)
					context.error_message.append(AdminServlet.local_strings.getLocalString("err.an_entry_was_not_selected"));
				else {
					multihash = getSessionData(context);
					obj = multihash.get(key);
					if (obj == null)
						context.error_message.append(AdminServlet.local_strings.getLocalString("err.was_not_found", "Entry", htmlEncode(key)));
					else {
						context.data.put("key", key);
						context.data.put("entry", obj);
						return true;
					}
				}
			}
			displayList(context);

			return false;
		}

		/// <summary>
		/// Removes the posted key from the form's table when canRemove allows it, stores the table
		/// back and redisplays the list with any error. A servlet is also dropped from the server's
		/// preload list. An archive first goes through AdminArchives.doRemove, and the archives
		/// table is then written at once to the file under AdminServlet.archivesdir.
		/// </summary>
		public static void doRemove(AdminContext context)
		{
			Hashtable	multihash = getSessionData(context);

			object obj = context.request.getParameter("key");
			if (obj == null)
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.an_entry_was_not_selected"));
			else {
				string key = ((string)obj).Trim();
				if (key.Length == 0)
					context.error_message.append(AdminServlet.local_strings.getLocalString("err.an_entry_was_not_selected"));
				else if (canRemove(context, key)) {
					if (context.form == "servlets") {
						updatePreloaded(context.session, "servlets", key, false);
						multihash.remove(key);
					}
					else if (context.form == "archives") {
						AdminArchives.doRemove(context);
						multihash.remove(key);
						string	absdir = Utils.getAbsolutePath(AdminServlet.archivesdir);
						updateFile(context, "archives", Utils.concatPaths(absdir, "./archives.ini"));
					}
					else {
						multihash.remove(key);
					}
				}
			}

			// The table is stored back on every path, errors included, under the same session key
			// it was read from.
			putSessionData(context, multihash);

			displayList(context);
		}

		/// <summary>
		/// Returns false with a localized error while the entry is still referenced, and true in
		/// every other case. For hosts, mimetypes, locales and contexts only "*" is protected. A
		/// user is in use when an ACL key equals "user.&lt;name&gt;" or a group's member list names
		/// it, and a computer when an ACL key is "&lt;its stored value&gt;.&lt;name&gt;". A group
		/// is in use when an ACL key is "group.&lt;name&gt;", a right when an ACL's list names it,
		/// an ACL when a resource's text after '&amp;' names it, and a realm when a resource's text
		/// before '&amp;' equals it.
		/// </summary>
		public static bool canRemove(AdminContext _context, string _key)
		{
			if (_context.form == "hosts" || _context.form == "mimetypes"
				|| _context.form == "locales" || _context.form == "contexts") {

				if (_key.Equals("*")) {
					_context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_to_remove_entry"));
					return false;
				}
				return true;
			}

			if (_context.form == "users") {

				string			str = "user."+_key;
				// A fresh context set to "acls" reads the ACL table of the current realm, because
				// getSessionID keys realm-scoped tables by realm.
				AdminContext		ctx = new AdminContext(_context.request, _context.response);
				Hashtable		ht;
				Enumeration		enumeration;
				string			entry;

				ctx.setForm("acls");
				ht = getSessionData(ctx);
				enumeration = ht.keys();
				while (enumeration.hasMoreElements()) {
					entry = (string)enumeration.nextElement();
					if (string.Equals(str, entry, System.StringComparison.OrdinalIgnoreCase)) {
						_context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_remove_user_in_use_in_access_control_list",
													  htmlEncode(_key), htmlEncode(entry)));
						return false;
					}
				}

				ctx = new AdminContext(_context.request, _context.response);

				ctx.setForm("groups");
				ht = getSessionData(ctx);
				enumeration = ht.keys();
				while (enumeration.hasMoreElements()) {
					entry = (string)enumeration.nextElement();
					string members = (string)ht.get(entry);
					// Any result other than -1 is taken to mean that the user appears in this
					// group's comma-separated member value.
					if (DString.findIgnoreCase(members, ',', _key) != -1) {
						_context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_remove_user_in_use_in_group",
													  htmlEncode(_key), htmlEncode(entry)));
						return false;
					}
				}
			}
			else if (_context.form == "computers") {
				Hashtable		ht = getSessionData(_context);
				// The computer's own stored value becomes the first part of the ACL key: key "pc1"
				// stored with "u1" is looked for as "u1.pc1", ignoring case.
				string			username = (string)ht.get(_key);
				string			str = username + "." + _key;
				AdminContext		ctx = new AdminContext(_context.request, _context.response);
				string			entry;

				ctx.setForm("acls");
				Hashtable hashtable = getSessionData(ctx);
				Enumeration enumeration = hashtable.keys();
				while (enumeration.hasMoreElements()) {
					entry = (string)enumeration.nextElement();
					if (string.Equals(str, entry, System.StringComparison.OrdinalIgnoreCase)) {
						_context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_remove_computer_in_use_in_access_control_list", htmlEncode(_key), htmlEncode(entry)));
						return false;
					}
				}
			}
			else if (_context.form == "groups") {
				string	str = "group."+_key;

				AdminContext ctx = new AdminContext(_context.request, _context.response);
				ctx.setForm("acls");
				Hashtable ht = getSessionData(ctx);
				Enumeration enumeration = ht.keys();
				while (enumeration.hasMoreElements()) {
					string entry = (string)enumeration.nextElement();
					if (string.Equals(str, entry, System.StringComparison.OrdinalIgnoreCase)) {
						_context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_remove_group_in_use_in_access_control_list",
													  htmlEncode(_key), htmlEncode(entry)));
						return false;
					}
				}
			}
			else if (_context.form == "rights") {

				AdminContext ctx = new AdminContext(_context.request,_context.response);

				ctx.setForm("acls");
				Hashtable ht = getSessionData(ctx);
				Enumeration enumeration = ht.keys();
				while(enumeration.hasMoreElements())
				{
					string entry = (string) enumeration.nextElement();
					string rights = (string) ht.get(entry);
					if(DString.findIgnoreCase(rights,',',_key) != -1)
					{
						_context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_remove_access_right_in_use_in_access_control_list", htmlEncode(_key), htmlEncode(entry)));
						return false;
					}
				}
			}
			else if (_context.form == "acls") {
				AdminContext ctx = new AdminContext(_context.request,_context.response);
				ctx.setForm("resources");
				Hashtable ht = getSessionData(ctx);
				Enumeration enumeration = ht.keys();
				while(enumeration.hasMoreElements())
				{
					string entry = (string) enumeration.nextElement();
					string resource = (string) ht.get(entry);
					// When a resource has no '&', idx is -1 and Substring(0) searches the whole
					// value as the ACL list.
					int idx = resource.IndexOf('&');
					string acls = resource.Substring(idx + 1);
					if(DString.findIgnoreCase(acls,',',_key) != -1)
					{
						_context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_remove_access_control_list_in_use_in_resource", htmlEncode(_key), htmlEncode(entry)));
						return false;
					}
				}
			}
			else if (_context.form == "realms") {

				AdminContext ctx = new AdminContext(_context.request,_context.response);
				ctx.setForm("resources");
				Hashtable ht = getSessionData(ctx);
				Enumeration enumeration = ht.keys();
				while(enumeration.hasMoreElements())
				{
					string entry = (string) enumeration.nextElement();
					string resource = (string) ht.get(entry);
					int idx = resource.IndexOf('&');
					// The realm is the text before the first '&', so "default&a,b" gives
					// "default", compared ignoring case.
					string realm = resource.Substring(0, idx);
					if(string.Equals(_key, realm, System.StringComparison.OrdinalIgnoreCase))
					{
						_context.error_message.append(AdminServlet.local_strings.getLocalString("err.unable_remove_realm_in_use_in_resource", htmlEncode(_key), htmlEncode(entry)));
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Reads another form's entry named by the posted "key", used as posted without trimming.
		/// It returns a table holding "key" and "entry", or an empty table with an error added when
		/// the key or the entry is missing.
		/// </summary>
		public static Hashtable getFormData(AdminContext context, string form)
		{
			Hashtable	ht = new Hashtable();

			object obj = context.request.getParameter("key");
			if (obj == null)
				context.error_message.append(AdminServlet.local_strings.getLocalString("err.key_was_not_found"));
			else {
				string key = (string)obj;
				Hashtable multihash = getSessionData(context, form);
				obj = multihash.get(key);
				if (obj == null)
					context.error_message.append(AdminServlet.local_strings.getLocalString("err.was_not_found", "Entry", key));
				else {
					ht.put("key", key);
					ht.put("entry", obj);
				}
			}

			return ht;
		}

		/// <summary>
		/// Returns the named entry of a form as a string, or null if it is absent; getSessionData
		/// may first create that form's table in the session.
		/// </summary>
		public static string getFormEntry(AdminContext context, string form, string key)
		{
			Hashtable multihash = getSessionData(context, form);
			object obj = multihash.get(key);
			if (obj == null)
				return null;
			return (string)obj;
		}

		/// <summary>
		/// Checks whether _key is among the trimmed comma-separated names in the
		/// "preload_&lt;field&gt;" value of the server table, comparing case-sensitively; a missing
		/// value counts as empty. The "server" session table must already exist.
		/// </summary>
		public static bool isPreloaded(HttpSession _session, string _field, string _key)
		{
			Hashtable	ht = (Hashtable)_session.getAttribute("server");

			object obj = ht.get("preload_"+_field);
			if (obj == null)
				obj = "";

			string entries = ((string)obj).Trim();

			int	n = DString.dcount(entries, ',');
			for (int i = 0; i < n; i++) {
				string name = (DString.extract(entries, ',', i)).Trim();
				if (name.Equals(_key))
					return true;
			}

			return false;
		}

		/// <summary>
		/// When _preload is true, appends _key to "preload_&lt;field&gt;" if it is not already
		/// there; otherwise rebuilds the list from trimmed names without it. Example: from "a, b",
		/// adding "c" gives "a, b,c" because the original text is kept, while removing "a" gives
		/// "b".
		/// </summary>
		public static void updatePreloaded(HttpSession _session, string _field, string _key, bool _preload)
		{
			Hashtable	ht = (Hashtable)_session.getAttribute("server");

			object obj = ht.get("preload_"+_field);
			if (obj == null)
				obj = "";
			string entries = ((string)obj).Trim();

			int	n = DString.dcount(entries, ',');

			bool	found = false;
			if (_preload) {

				for (int i = 0; i < n; i++) {
					string name = (DString.extract(entries, ',', i)).Trim();
					if (name.Equals(_key)) {
						found = true;
						break;
					}
				}

				if (!found) {

					if (entries.Length > 0)
						entries = entries + "," + _key;
					else
						entries = _key;

					ht.put("preload_"+_field, entries);

					_session.setAttribute("server", ht);
				}
			}
			else {
				StringBuffer	buffer = new StringBuffer();
				for (int i = 0; i < n; i++) {
					string name = (DString.extract(entries, ',', i)).Trim();
					if (!name.Equals(_key)) {
						buffer.append(name);
						buffer.append(',');
					}
				}

				if (buffer.length() > 0)
					buffer.setLength(buffer.length() - 1);

				ht.put("preload_"+_field, buffer.ToString());
			}

			// The table is stored again under "server" on both paths so the session holds the
			// changed list.
			_session.setAttribute("server", ht);
		}

		public static Hashtable getSessionData(AdminContext context)
		{
			return getSessionData(context, context.form);
		}

		/// <summary>
		/// "socket" shares the "server" table, matched ignoring case. On first use the table is
		/// loaded by load() when this context has a file, or started empty, and is stored under
		/// getSessionID's key. Later calls return that same stored object, so changes to it are
		/// visible to other callers even before putSessionData runs.
		/// </summary>
		public static Hashtable getSessionData(AdminContext context, string form)
		{
			if (string.Equals(form, "socket", System.StringComparison.OrdinalIgnoreCase))
				form = "server";

			Hashtable hashtable;
			string _sessionid = getSessionID(context, form);
			object obj = context.session.getAttribute(_sessionid);
			if (obj == null)
			{
				// The test uses this context's file even when another form is requested, so a
				// context without a file yields an empty table for any form that is not yet
				// cached.
				if (context.file == null)
					hashtable = new Hashtable();
				else
					hashtable = load(context, form);
				context.session.setAttribute(_sessionid, hashtable);
			} else
			{
				hashtable = (Hashtable)obj;
			}
			return hashtable;
		}

		/// <summary>
		/// Realm-scoped forms are keyed "&lt;realm&gt;&amp;&lt;form&gt;", for example
		/// "default&amp;users", so each realm keeps its own tables; other forms use their own name.
		/// updateItem relies on this shape and splits the key at the first '&amp;'.
		/// </summary>
		public static string getSessionID(AdminContext _context, string _form)
		{
			if (_form == "users" || _form == "computers" || _form == "groups" || _form == "rights"
				|| _form == "acls") {
				return getRealm(_context)+'&'+_form;
			} else {
				return _form;
			}
		}

		public static void putSessionData(AdminContext context, Hashtable ht)
		{
			putSessionData(context, context.form, ht);
		}

		/// <summary>
		/// Uses the same "socket" to "server" mapping and the same key as getSessionData, so a
		/// table stored here is the one read there.
		/// </summary>
		public static void putSessionData(AdminContext context, string form, Hashtable ht)
		{
			if (string.Equals(form, "socket", System.StringComparison.OrdinalIgnoreCase))
				form = "server";

			string _sessionid = getSessionID(context, form);
			context.session.setAttribute(_sessionid, ht);
		}

		public static void removeSessionData(AdminContext context)
		{
			removeSessionData(context, context.form);
		}

		/// <summary>
		/// Drops the cached table, so the next getSessionData for this form creates it again.
		/// </summary>
		public static void removeSessionData(AdminContext context, string form)
		{
			if (string.Equals(form, "socket", System.StringComparison.OrdinalIgnoreCase))
				form = "server";

			string _sessionid = getSessionID(context, form);
			context.session.removeAttribute(_sessionid);
		}

		/// <summary>
		/// Writes each file-backed form's session table to its .ini file, skipping forms never
		/// opened, then saves realm-scoped tables through their realm administrators. Realm tables
		/// go in three passes: users, computers and rights first, groups next, ACLs last.
		/// resources.ini is written after all of them.
		/// </summary>
		public static void updateAll(AdminContext _context)
		{
			updateFile(_context, "server", "./fenvozo.ini");
			updateFile(_context, "workgroup", "./workgroup.ini");
			updateFile(_context, "servlets", "./servlets.ini");
			updateFile(_context, "contexts", "./contexts.ini");
			updateFile(_context, "aliases", "./aliases.ini");
			updateFile(_context, "mimetypes", "./mimetypes.ini");
			updateFile(_context, "locales", "./locales.ini");
			updateFile(_context, "hosts", "./hosts.ini");
			updateFile(_context, "messages", "./messages.ini");
			updateFile(_context, "pools", "./dbpools.ini");
			updateFile(_context, "realms", "./realms.ini");
			updateFile(_context, "logger", "./logger.ini");
			updateFile(_context, "templates", "./templates.ini");
			updateFile(_context, "session", "./session.ini");

			string name;
			Enumeration enumeration = _context.session.getAttributeNames();
			while (enumeration.hasMoreElements()) {
				name = (string)enumeration.nextElement();
				// Names are matched by their endings against the AdminConstants suffixes, so the
				// tables of every realm visited are saved, not only the current realm's.
				if (name.EndsWith(AdminConstants.REALM_USERS)
					|| name.EndsWith(AdminConstants.REALM_COMPUTERS)
					|| name.EndsWith(AdminConstants.REALM_RIGHTS)) {
					updateItem(_context, name);
				}
			}
			enumeration = _context.session.getAttributeNames();
			while (enumeration.hasMoreElements()) {
				name = (string)enumeration.nextElement();
				if (name.EndsWith(AdminConstants.REALM_GROUPS)) {
					updateItem(_context, name);
				}
			}

			enumeration = _context.session.getAttributeNames();
			while (enumeration.hasMoreElements()) {
				name = (string)enumeration.nextElement();
				if (name.EndsWith(AdminConstants.REALM_ACLS)) {
					updateItem(_context, name);
				}
			}

			updateFile(_context, "resources", "./resources.ini");
		}

		/// <summary>
		/// Writes the form's table as "key = value" lines in the table's key order, leaving out
		/// vpassword, error_message and vkeystore_password. Newlines become a backslash followed by
		/// n and carriage returns are dropped, so "a\r\nb" is written as a\nb on one line. Nothing
		/// is written when the form has no session table. Otherwise the path is resolved against
		/// the config directory and the file is replaced whole in the configured file encoding.
		/// </summary>
		public static void updateFile(AdminContext _context, string _form, string _file)
		{
			object obj = _context.session.getAttribute(_form);
			if (obj != null)
			{
				Hashtable ht = (Hashtable)obj;
				StringBuffer buffer = new StringBuffer();

				Enumeration enumeration = ht.keys();
				while (enumeration.hasMoreElements()) {
					string key = (string)enumeration.nextElement();
					if (key.Equals("vpassword") || key.Equals("error_message")
						|| key.Equals("vkeystore_password")) {
					} else {
						buffer.append(key);
						buffer.append(" = ");
						string entry = (string)ht.get(key);
						entry = DString.replace(entry, "\n", "\\n");
						entry = DString.replace(entry, "\r", "");
						buffer.append(entry);
						buffer.append('\n');
					}
				}

				_file = Utils.getAbsolutePath(fenvozo.getConfigDirectory(), _file);
				PrintWriter pw = new PrintWriter(new OutputStreamWriter(new BufferedOutputStream(new FileOutputStream(_file)),
										fenvozo.getFileEncoding()));
				// Closing in finally releases the file even if write throws.
				try
				{
					pw.write(buffer.ToString());
				} finally {
					pw.close();
				}
			}
		}

		/// <summary>
		/// Discards every cached form table so later reads start again. Realm tables are found by
		/// their name endings. "_COMMON" is removed last, which resets the current realm to
		/// "default".
		/// </summary>
		public static void removeAll(HttpSession _session)
		{
			_session.removeAttribute("server");
			_session.removeAttribute("workgroup");
			_session.removeAttribute("servlets");
			_session.removeAttribute("contexts");
			_session.removeAttribute("aliases");
			_session.removeAttribute("mimetypes");
			_session.removeAttribute("locales");
			_session.removeAttribute("hosts");
			_session.removeAttribute("messages");
			_session.removeAttribute("pools");
			_session.removeAttribute("resources");
			_session.removeAttribute("realms");
			_session.removeAttribute("logger");
			_session.removeAttribute("templates");
			_session.removeAttribute("session");
			_session.removeAttribute("filesys");
			_session.removeAttribute("archives");

			string name;
			Enumeration enumeration = _session.getAttributeNames();
			while (enumeration.hasMoreElements())
			{

				name = (string)enumeration.nextElement();
				if (name.EndsWith("users") || name.EndsWith("computers")
					|| name.EndsWith("groups") || name.EndsWith("rights")
					|| name.EndsWith("acls")) {

					_session.removeAttribute(name);
				}
			}

			_session.removeAttribute("_COMMON");
		}

		/// <summary>
		/// Trims and lowercases "action", so "Save " matches "save"; a missing or blank value gives
		/// null.
		/// </summary>
		public static string getAction(AdminContext context)
		{
			string			action;

			object obj = context.request.getParameter("action");
			if (obj == null)
				return null;
			action = ((string)obj).Trim();
			if (action.Length == 0)
				return null;
			return action.ToLower();
		}

		public static void help(AdminContext context)
		{
			help(context, context.form, "");
		}

		public static void help(AdminContext context, string form)
		{
			help(context, form, "");
		}

		/// <summary>
		/// Builds the redirect from form and tag: "users" with "#entry" goes to
		/// "/docs/admin_users.html#entry".
		/// </summary>
		public static void help(AdminContext context, string form, string tag)
		{
			context.response.sendRedirect("/docs/admin_" + form + ".html" + tag);
		}

		/// <summary>
		/// Joins with commas and no spaces: ["a", "b"] gives "a,b", and an empty array gives "".
		/// </summary>
		public static string array_to_string(string[] sa)
		{
			StringBuffer sb = new StringBuffer();
			for (int i = 0, n = sa.Length; i < n; i++) {
				sb.append(sa[i]);
				sb.append(',');
			}
			if (sb.length() > 0)
				sb.setLength(sb.length() - 1);
			return sb.ToString();
		}

		/// <summary>
		/// Reads "realm" from the "_COMMON" session table, defaulting to "default"; the fresh table
		/// made when none exists is not stored.
		/// </summary>
		public static string getRealm(AdminContext context)
		{
			Hashtable	ht;

			object obj = context.session.getAttribute("_COMMON");
			if (obj == null)
				ht = new Hashtable();
			else
				ht = (Hashtable)obj;
			obj = ht.get("realm");
			if (obj == null)
				obj = "default";

			return (string)obj;
		}

		/// <summary>
		/// Stores the realm in "_COMMON", creating that table if needed; since getSessionID reads
		/// it, later realm-scoped lookups go to that realm's tables.
		/// </summary>
		public static void putRealm(AdminContext context, string realm)
		{
			Hashtable	ht;

			object obj = context.session.getAttribute("_COMMON");
			if (obj == null)
				ht = new Hashtable();
			else
				ht = (Hashtable)obj;
			ht.put("realm", realm);
			context.session.setAttribute("_COMMON", ht);
		}

		/// <summary>
		/// Returns the cached RealmAdministrator for a realm name, creating it on first use from
		/// the realms table entry. The entry has the form "&lt;class&gt;[?params]": the text after
		/// '?' goes to Utils.parseParameters, and the last dot-separated part of the class name
		/// picks velmeren.fenvozo.admin.&lt;part&gt;Administrator. For example, "x.y.FileRealm"
		/// gives FileRealmAdministrator. Synchronized so two requests cannot create and cache one
		/// realm twice. It throws during admin shutdown or when the realm is not found.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static RealmAdministrator loadAdminRealm(AdminContext _context, string name)
		{
			if(AdminServlet.admin_shutdown)
			{
				throw new Exception(AdminServlet.local_strings.getLocalString("err.administrator_is_being_shutdown"));
			} else
			{
				object obj = AdminServlet.admin_realms.get(name);
				if(obj != null)
				{
					return (RealmAdministrator)obj;
				} else
				{
					AdminContext ctx = new AdminContext(_context.request,_context.response);
					ctx.setForm("realms");
					Hashtable realms = getSessionData(ctx);
					obj = realms.get(name);
					if(obj == null)
					{
						throw new Exception(AdminServlet.local_strings.getLocalString("err.was_not_found", "Realm", name));
					} else
					{
						string entry = (string)obj;
						int i = entry.IndexOf('?');
						Hashtable parameters;
						if(i == -1)
						{
							parameters = new Hashtable();
						} else
						{
							parameters = Utils.parseParameters(entry.Substring(i + 1));
							entry = entry.Substring(0, i);
						}
						i = entry.LastIndexOf('.');
						Class realmClass = Class.forName("velmeren.fenvozo.admin."+entry.Substring(i + 1)+"Administrator");
						obj = realmClass.newInstance();
						RealmAdministrator realmadministrator = (RealmAdministrator)obj;
						realmadministrator.init(parameters);
						AdminServlet.admin_realms.put(name, realmadministrator);
						return realmadministrator;
					}
				}
			}
		}

		/// <summary>
		/// Sends the page with status 200 as text/html, adding the default charset and a
		/// Content-Language header when these are configured; the writer is flushed but not closed.
		/// </summary>
		public static void sendItem(AdminContext _context, string _item)
		{
			_context.response.setStatus(HttpServletResponse.SC_OK);

			string	type = "text/html";

			string charset = fenvozo.getDefaultCharset();
			if (charset != null)
				type = type + "; charset=" + charset;

			_context.response.setContentType(type);

			string language = fenvozo.getDefaultLanguage();
			if (language != null)
				_context.response.setHeader("Content-Language", language);

			PrintWriter	pw = _context.response.getWriter();
			pw.print(_item);
			pw.flush();
		}

		/// <summary>
		/// Resolves the path with fenvozo.getRealPath and throws IOException with a localized
		/// message unless it names an existing directory.
		/// </summary>
		public static void checkPath(string path)
		{
			path = fenvozo.getRealPath(path);

			File file = new File(path);
			if (!file.exists())
				throw new IOException(AdminServlet.local_strings.getLocalString("err.directory_path_does_not_exist", path));
			if (!file.isDirectory())
				throw new IOException(AdminServlet.local_strings.getLocalString("err.path_is_not_a_directory", path));
		}

		public static string getTemplate(string filename)
		{
			filename = Utils.getAbsolutePath(AdminServlet.templatesdir, filename);
			return Utils.getItem(IOManager.getHandler(filename));
		}

		/// <summary>
		/// Realm-scoped forms come from the current realm's administrator, and other forms from
		/// their own config file, with archives read from the archives directory instead. A missing
		/// file yields an empty table, so editing can start from nothing.
		/// </summary>
		public static Hashtable load(AdminContext context, string form)
		{
			if (form == "users" || form == "computers" || form == "groups" || form == "rights"
				|| form == "acls")
				return loadAdminRealm(context, getRealm(context)).load(form);

			// A fresh context set to this form supplies its file path, since the caller's context
			// may belong to another form.
			AdminContext ctx = new AdminContext(context.request, context.response);
			ctx.setForm(form);
			string file = ctx.file;
			if (form == "archives")
				file = Utils.concatPaths(Utils.getAbsolutePath(AdminServlet.archivesdir), AdminConstants.ARCHIVES_CONFIG_FILE);
			try {
				return Utils.getConfig(file, true);
			}
			catch (FileNotFoundException) {
				return new Hashtable();
			}
		}

		/// <summary>
		/// Splits a session key such as "default&amp;users" at the first '&amp;' into realm and
		/// form, and hands the table stored under that key to the realm administrator's save.
		/// </summary>
		public static void updateItem(AdminContext context, string name)
		{
			int i = name.IndexOf('&');
			loadAdminRealm(context, name.Substring(0, i)).save(name.Substring(i + 1), (Hashtable)context.session.getAttribute(name));
		}

		public static void changeRealm(AdminContext context)
		{
			// Switches the current realm to the posted "realms" value when one is present, storing
			// it as given.
			object obj = context.request.getParameter("realms");
			if (obj != null)
				putRealm(context, (string)obj);
		}

		/// <summary>
		/// Calls destroy on every cached realm administrator and then empties the cache; being
		/// synchronized like loadAdminRealm, it cannot overlap with a realm being created.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static void destroyAdminRealms()
		{
			if (AdminServlet.admin_realms == null)
				return;
			Enumeration enumeration = AdminServlet.admin_realms.elements();
			while (enumeration.hasMoreElements())
				((RealmAdministrator)enumeration.nextElement()).destroy();
			AdminServlet.admin_realms.clear();
		}

		/// <summary>Puts a posted field into ht; a field not posted keeps its value. An empty required field is an error.</summary>
		public static string verifyField(AdminContext context, Hashtable ht, string name, string label, bool required)
		{
			// The return value is the trimmed posted text, or the stored value when nothing was
			// posted. On the required-but-empty error ht is left unchanged.
			string value = context.request.getParameter(name);
			if (value == null)
				return (string)ht.get(name);
			value = value.Trim();
			if (required && value.Length == 0)
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", label));
			else
				ht.put(name, DString.replace(value, "\r", ""));
			return value;
		}

		/// <summary>
		/// Rejects posted text that int.TryParse cannot read, such as "12a" or a number beyond the
		/// Int32 range, with a localized error and leaves ht unchanged. Blank or absent input
		/// passes to verifyField, which applies the required rule.
		/// </summary>
		public static void verifyInteger(AdminContext context, Hashtable ht, string name, string label, bool required)
		{
			string value = context.request.getParameter(name);
			int i;
			if (value != null && value.Trim().Length > 0 && !int.TryParse(value.Trim(), out i))
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_not_valid", label, htmlEncode(value.Trim())));
			else
				verifyField(context, ht, name, label, required);
		}

		/// <summary>Puts a posted choice into ht; "dynamic" is saved as an empty value.</summary>
		public static void verifyChoice(AdminContext context, Hashtable ht, string name, string label, string[] choices)
		{
			string value = context.request.getParameter(name);
			if (value == null)
				return;
			value = value.Trim();
			for (int i = 0; i < choices.Length; i++) {
				if (string.Equals(value, choices[i], System.StringComparison.OrdinalIgnoreCase)) {
					// The choice's own spelling is stored rather than the posted one, so a posted
					// "YES" that matches the choice "yes" is saved as "yes".
					ht.put(name, choices[i].Equals("dynamic") ? "" : choices[i]);
					return;
				}
			}
			context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_not_valid", label, htmlEncode(value)));
		}

		/// <summary>Puts "class?p=v&amp;..." from a class file field and a parameters field (one a line) into ht under key.</summary>
		public static void verifyService(AdminContext context, Hashtable ht, string key, string class_field, string parameters_field)
		{
			string class_file = context.request.getParameter(class_field);
			if (class_file == null)
				return;
			class_file = class_file.Trim();
			if (class_file.Length == 0) {
				context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Class File"));
				return;
			}
			string parameters = context.request.getParameter(parameters_field);
			if (parameters != null) {
				// Parameter lines are joined with '&': "a=1\r\nb=2" becomes "a=1&b=2", giving
				// "cls?a=1&b=2". A blank parameters field leaves the class name alone.
				parameters = DString.replace(DString.replace(parameters.Trim(), "\r", ""), "\n", "&");
				if (parameters.Length > 0)
					class_file = class_file + "?" + parameters;
			}
			ht.put(key, class_file);
		}
	}
}
