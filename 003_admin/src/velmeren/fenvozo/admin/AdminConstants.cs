/*
 * Holds the fixed strings and numbers that the administration forms share: form identifiers,
 * template file paths, action labels, help and configuration paths, list modes, refresh interval
 * choices, server field indices, text flags, realm section names and monitor defaults. The class
 * keeps no per-instance data, because every field is const or static readonly, so an instance
 * carries nothing of its own. Most strings are const and are copied into each caller at compile
 * time, while most template paths and realm names are static readonly and are read at run time.
 * The two methods at the end pass their work to ObjectImpl helpers and the base class.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace velmeren.fenvozo.admin
{

	/** Constants file for the realm of forms used to administer the FENVOZO.
	*/
	[JavaFlags(32)]
	public sealed class AdminConstants
	{
		/// <summary>
		/// Form identifiers are const, so their text is copied into each caller when that caller is
		/// compiled; after changing one, every assembly that reads it must be rebuilt or it keeps
		/// the old text. Some share text with action labels, for example SERVER_FORM and
		/// SERVER_ACTION are both "server" and SOCKET_FORM and SOCKET_ACTION are both "socket".
		/// They are still separate constants, so editing one leaves the other as it was.
		/// </summary>
		[JavaFlags(28)]
		public const String NAVBAR_FORM = "navbar";
		[JavaFlags(28)]
		public const String LOGIN_FORM = "login";
		[JavaFlags(28)]
		public const String CPANEL_FORM = "cpanel";
		[JavaFlags(28)]
		public const String ABOUT_FORM = "about";
		[JavaFlags(28)]
		public const String SERVER_FORM = "server";
		[JavaFlags(28)]
		public const String SOCKET_FORM = "socket";
		[JavaFlags(28)]
		public const String WORKGROUP_FORM = "workgroup";
		[JavaFlags(28)]
		public const String SERVLETS_FORM = "servlets";
		/// <summary>
		/// The text is "contexts", not "servlet_contexts", and it differs again from
		/// SERVLET_CONTEXTS_ACTION, which reads "servlet contexts".
		/// </summary>
		[JavaFlags(28)]
		public const String SERVLET_CONTEXTS_FORM = "contexts";
		[JavaFlags(28)]
		public const String ALIASES_FORM = "aliases";
		[JavaFlags(28)]
		public const String MESSAGES_FORM = "messages";
		[JavaFlags(28)]
		public const String MIMETYPES_FORM = "mimetypes";
		[JavaFlags(28)]
		public const String LOCALES_FORM = "locales";
		[JavaFlags(28)]
		public const String CERTIFICATES_FORM = "certificates";
		[JavaFlags(28)]
		public const String COUNTRY_CODES_FORM = "country_codes";
		[JavaFlags(28)]
		public const String HOSTS_FORM = "hosts";
		[JavaFlags(28)]
		public const String POOLS_FORM = "pools";
		[JavaFlags(28)]
		public const String REALMS_FORM = "realms";
		[JavaFlags(28)]
		public const String RESOURCES_FORM = "resources";
		[JavaFlags(28)]
		public const String USERS_FORM = "users";
		[JavaFlags(28)]
		public const String COMPUTERS_FORM = "computers";
		[JavaFlags(28)]
		public const String GROUPS_FORM = "groups";
		[JavaFlags(28)]
		public const String RIGHTS_FORM = "rights";
		[JavaFlags(28)]
		public const String ACLS_FORM = "acls";
		[JavaFlags(28)]
		public const String LOGGER_FORM = "logger";
		[JavaFlags(28)]
		public const String KEYSTORE_FORM = "keystore";
		[JavaFlags(28)]
		public const String TEMPLATES_FORM = "templates";
		[JavaFlags(28)]
		public const String SESSION_FORM = "session";
		[JavaFlags(28)]
		public const String MONITOR_FORM = "monitor";
		[JavaFlags(28)]
		public const String FILE_SYSTEM_FORM = "filesys";
		/// <summary>
		/// Each file system sub-form is "filesys_" followed by an operation, and its template below
		/// uses the same stem with "./" before it and ".tf" after it. For example, "filesys_upload"
		/// pairs with "./filesys_upload.tf".
		/// </summary>
		[JavaFlags(28)]
		public const String FILE_SYSTEM_CREATE_DIRECTORY_FORM = "filesys_create";
		[JavaFlags(28)]
		public const String FILE_SYSTEM_FILE_UPLOAD_FORM = "filesys_upload";
		[JavaFlags(28)]
		public const String FILE_SYSTEM_DELETE_ITEMS_FORM = "filesys_delete";
		[JavaFlags(28)]
		public const String FILE_SYSTEM_COPY_ITEMS_FORM = "filesys_copy";
		[JavaFlags(28)]
		public const String FILE_SYSTEM_MOVE_ITEMS_FORM = "filesys_move";
		[JavaFlags(28)]
		public const String FILE_SYSTEM_RENAME_ITEM_FORM = "filesys_rename";
		[JavaFlags(28)]
		public const String ARCHIVES_FORM = "archives";
		[JavaFlags(28)]
		public const String WORKGROUP_ENTRY_FORM = "workgroup_entry";
		[JavaFlags(28)]
		public const String SERVLET_ENTRY_FORM = "servlet_entry";
		[JavaFlags(28)]
		public const String SERVLET_CONTEXT_ENTRY_FORM = "servlet_context_entry";
		[JavaFlags(28)]
		public const String ALIAS_ENTRY_FORM = "alias_entry";
		[JavaFlags(28)]
		public const String MESSAGE_ENTRY_FORM = "message_entry";
		[JavaFlags(28)]
		public const String MIMETYPE_ENTRY_FORM = "mimetype_entry";
		[JavaFlags(28)]
		public const String LOCALE_ENTRY_FORM = "locale_entry";
		[JavaFlags(28)]
		public const String CERTIFICATE_ENTRY_FORM = "certificate_entry";
		[JavaFlags(28)]
		public const String COUNTRY_CODE_ENTRY_FORM = "country_code_entry";
		[JavaFlags(28)]
		public const String HOST_ENTRY_FORM = "host_entry";
		[JavaFlags(28)]
		public const String POOL_ENTRY_FORM = "pool_entry";
		[JavaFlags(28)]
		public const String RESOURCE_ENTRY_FORM = "resource_entry";
		[JavaFlags(28)]
		public const String REALM_ENTRY_FORM = "realm_entry";
		[JavaFlags(28)]
		public const String USER_ENTRY_FORM = "user_entry";
		[JavaFlags(28)]
		public const String COMPUTER_ENTRY_FORM = "computer_entry";
		[JavaFlags(28)]
		public const String GROUP_ENTRY_FORM = "group_entry";
		[JavaFlags(28)]
		public const String RIGHT_ENTRY_FORM = "right_entry";
		[JavaFlags(28)]
		public const String ACL_ENTRY_FORM = "acl_entry";
		[JavaFlags(28)]
		public const String TEMPLATE_ENTRY_FORM = "template_entry";
		[JavaFlags(28)]
		public const String ARCHIVE_ENTRY_FORM = "archive_entry";
		[JavaFlags(28)]
		public const String REALM_EXPORT_FORM = "realm_export";
		[JavaFlags(28)]
		public const String REALM_IMPORT_FORM = "realm_import";
		[JavaFlags(28)]
		public const String REALM_IMPORT_RESULTS_FORM = "realm_import_results";
		[JavaFlags(28)]
		public const String REALM_EXPORT_RESULTS_FORM = "realm_export_results";
		[JavaFlags(28)]
		public const String CERTIFICATE_IMPORT_FORM = "certificate_import";
		[JavaFlags(28)]
		public const String CERTIFICATE_EXPORT_RESULTS_FORM = "certificate_export_results";
		[JavaFlags(28)]
		public const String DISPLAY_CERTIFICATE_FORM = "display_certificate";
		/// <summary>
		/// Holds the leading dot, so joining it to a form id needs no separator: LOGIN_FORM
		/// followed by HTML_EXT reads "login.html".
		/// </summary>
		[JavaFlags(28)]
		public const String HTML_EXT = ".html";
		/// <summary>
		/// Template paths are relative, and each starts with "./" and ends in ".tf". The file stem
		/// does not always match the form id, so a path cannot be built by adding ".tf" to a form
		/// name. CERTIFICATE_ENTRY_FORM is "certificate_entry", but CERTIFICATE_ENTRY_TEMPLATE is
		/// "./cert_entry.tf". COUNTRY_CODE_ENTRY_TEMPLATE is "./cc_entry.tf", and
		/// SERVLET_CONTEXT_ENTRY_TEMPLATE is "./context_entry.tf".
		/// </summary>
		[JavaFlags(28)]
		public static readonly String LOGIN_TEMPLATE = "./login.tf";
		[JavaFlags(28)]
		public static readonly String CPANEL_TEMPLATE = "./cpanel.tf";
		[JavaFlags(28)]
		public static readonly String ABOUT_TEMPLATE = "./about.tf";
		[JavaFlags(28)]
		public static readonly String SERVER_TEMPLATE = "./server.tf";
		[JavaFlags(28)]
		public static readonly String SOCKET_TEMPLATE = "./socket.tf";
		[JavaFlags(28)]
		public static readonly String WORKGROUP_TEMPLATE = "./workgroup.tf";
		[JavaFlags(28)]
		public static readonly String WORKGROUP_ENTRY_TEMPLATE = "./workgroup_entry.tf";
		[JavaFlags(28)]
		public static readonly String SERVLET_ENTRY_TEMPLATE = "./servlet_entry.tf";
		[JavaFlags(28)]
		public static readonly String SERVLET_CONTEXT_ENTRY_TEMPLATE = "./context_entry.tf";
		[JavaFlags(28)]
		public static readonly String ALIAS_ENTRY_TEMPLATE = "./alias_entry.tf";
		[JavaFlags(28)]
		public static readonly String MESSAGE_ENTRY_TEMPLATE = "./message_entry.tf";
		[JavaFlags(28)]
		public static readonly String MIMETYPE_ENTRY_TEMPLATE = "./mimetype_entry.tf";
		[JavaFlags(28)]
		public static readonly String LOCALE_ENTRY_TEMPLATE = "./locale_entry.tf";
		[JavaFlags(28)]
		public static readonly String CERTIFICATE_ENTRY_TEMPLATE = "./cert_entry.tf";
		[JavaFlags(28)]
		public static readonly String COUNTRY_CODE_ENTRY_TEMPLATE = "./cc_entry.tf";
		[JavaFlags(28)]
		public static readonly String HOST_ENTRY_TEMPLATE = "./host_entry.tf";
		[JavaFlags(28)]
		public static readonly String POOL_ENTRY_TEMPLATE = "./pool_entry.tf";
		[JavaFlags(28)]
		public static readonly String USER_ENTRY_TEMPLATE = "./user_entry.tf";
		[JavaFlags(28)]
		public static readonly String COMPUTER_ENTRY_TEMPLATE = "./computer_entry.tf";
		[JavaFlags(28)]
		public static readonly String GROUP_ENTRY_TEMPLATE = "./group_entry.tf";
		[JavaFlags(28)]
		public static readonly String RESOURCE_ENTRY_TEMPLATE = "./resource_entry.tf";
		[JavaFlags(28)]
		public static readonly String REALM_ENTRY_TEMPLATE = "./realm_entry.tf";
		[JavaFlags(28)]
		public static readonly String RIGHT_ENTRY_TEMPLATE = "./right_entry.tf";
		[JavaFlags(28)]
		public static readonly String ACL_ENTRY_TEMPLATE = "./acl_entry.tf";
		[JavaFlags(28)]
		public static readonly String LIST_TEMPLATE = "./list.tf";
		[JavaFlags(28)]
		public static readonly String LIST_REALM_TEMPLATE = "./list_realm.tf";
		[JavaFlags(28)]
		public static readonly String LIST_LOADED_TEMPLATE = "./list_loaded.tf";
		[JavaFlags(28)]
		public static readonly String LIST_ARCHIVES_TEMPLATE = "./list_archives.tf";
		[JavaFlags(28)]
		public static readonly String LIST_REALMS_TEMPLATE = "./list_realms.tf";
		[JavaFlags(28)]
		public static readonly String LIST_CERTIFICATES_TEMPLATE = "./list_certs.tf";
		[JavaFlags(28)]
		public static readonly String LOGGER_TEMPLATE = "./logger.tf";
		[JavaFlags(28)]
		public static readonly String KEYSTORE_TEMPLATE = "./keystore.tf";
		/// <summary>
		/// The file is "./file_entry.tf", not "./template_entry.tf" as the text of
		/// TEMPLATE_ENTRY_FORM would suggest.
		/// </summary>
		[JavaFlags(28)]
		public static readonly String TEMPLATE_ENTRY_TEMPLATE = "./file_entry.tf";
		[JavaFlags(28)]
		public static readonly String SESSION_TEMPLATE = "./session.tf";
		[JavaFlags(28)]
		public static readonly String MONITOR_TEMPLATE = "./monitor.tf";
		[JavaFlags(28)]
		public static readonly String FILE_SYSTEM_TEMPLATE = "./filesys.tf";
		/// <summary>
		/// This path, FILE_SYSTEM_OPEN_TEMPLATE, FILE_SYSTEM_ITEM_TEMPLATE and
		/// FILE_SYSTEM_DIRITEM_TEMPLATE are const, unlike the static readonly template paths around
		/// them. A const string can stand in a switch case or an attribute argument and is fixed
		/// into callers at compile time. A static readonly one can do neither and is looked up when
		/// it is read. Turning one of these four into static readonly would stop any such caller
		/// from compiling.
		/// </summary>
		[JavaFlags(28)]
		public const String CERTIFICATE_TEMPLATE = "./certificate.tf";
		[JavaFlags(28)]
		public const String FILE_SYSTEM_OPEN_TEMPLATE = "./filesys_open.tf";
		[JavaFlags(28)]
		public const String FILE_SYSTEM_ITEM_TEMPLATE = "./filesys_item.tf";
		[JavaFlags(28)]
		public static readonly String FILE_SYSTEM_CREATE_DIRECTORY_TEMPLATE = "./filesys_create.tf";
		[JavaFlags(28)]
		public static readonly String FILE_SYSTEM_FILE_UPLOAD_TEMPLATE = "./filesys_upload.tf";
		[JavaFlags(28)]
		public static readonly String FILE_SYSTEM_DELETE_ITEMS_TEMPLATE = "./filesys_delete.tf";
		[JavaFlags(28)]
		public static readonly String FILE_SYSTEM_COPY_ITEMS_TEMPLATE = "./filesys_copy.tf";
		[JavaFlags(28)]
		public static readonly String FILE_SYSTEM_MOVE_ITEMS_TEMPLATE = "./filesys_move.tf";
		[JavaFlags(28)]
		public static readonly String FILE_SYSTEM_RENAME_ITEM_TEMPLATE = "./filesys_rename.tf";
		[JavaFlags(28)]
		public const String FILE_SYSTEM_DIRITEM_TEMPLATE = "./filesys_diritem.tf";
		[JavaFlags(28)]
		public static readonly String ARCHIVE_ENTRY_TEMPLATE = "./archive_entry.tf";
		[JavaFlags(28)]
		public static readonly String REALM_EXPORT_TEMPLATE = "./realm_export.tf";
		[JavaFlags(28)]
		public static readonly String REALM_IMPORT_TEMPLATE = "./realm_import.tf";
		[JavaFlags(28)]
		public static readonly String REALM_IMPORT_RESULTS_TEMPLATE = "./realm_import_results.tf";
		[JavaFlags(28)]
		public static readonly String REALM_EXPORT_RESULTS_TEMPLATE = "./realm_export_results.tf";
		/// <summary>
		/// The certificate templates use the short stem "cert_" while their forms use
		/// "certificate_". The word order can differ too: DISPLAY_CERTIFICATE_FORM is
		/// "display_certificate", but its template is "./cert_display.tf".
		/// </summary>
		[JavaFlags(28)]
		public static readonly String CERTIFICATE_IMPORT_TEMPLATE = "./cert_import.tf";
		[JavaFlags(28)]
		public static readonly String CERTIFICATE_EXPORT_RESULTS_TEMPLATE = "./cert_export_results.tf";
		[JavaFlags(28)]
		public static readonly String DISPLAY_CERTIFICATE_TEMPLATE = "./cert_display.tf";
		[JavaFlags(28)]
		public static readonly String ERROR_MESSAGE_TEMPLATE = "./template_error.tf";
		/// <summary>
		/// Action labels are plain lower-case words, and some contain spaces, such as "work group",
		/// "mime types", "virtual hosts" and "log out". So they often differ from the matching form
		/// ids: WORKGROUP_ACTION is "work group" while WORKGROUP_FORM is "workgroup", and exact
		/// text comparison treats the two as different.
		/// </summary>
		[JavaFlags(28)]
		public const String HELP_ACTION = "help";
		[JavaFlags(28)]
		public const String SERVER_ACTION = "server";
		[JavaFlags(28)]
		public const String SOCKET_ACTION = "socket";
		[JavaFlags(28)]
		public const String WORKGROUP_ACTION = "work group";
		[JavaFlags(28)]
		public const String SERVLETS_ACTION = "servlets";
		[JavaFlags(28)]
		public const String SERVLET_CONTEXTS_ACTION = "servlet contexts";
		[JavaFlags(28)]
		public const String ALIASES_ACTION = "aliases";
		[JavaFlags(28)]
		public const String MESSAGES_ACTION = "messages";
		[JavaFlags(28)]
		public const String MIMETYPES_ACTION = "mime types";
		[JavaFlags(28)]
		public const String LOCALES_ACTION = "locales";
		[JavaFlags(28)]
		public const String CERTIFICATES_ACTION = "certificates";
		[JavaFlags(28)]
		public const String COUNTRY_CODES_ACTION = "country codes";
		[JavaFlags(28)]
		public const String HOSTS_ACTION = "virtual hosts";
		[JavaFlags(28)]
		public const String POOLS_ACTION = "pools";
		[JavaFlags(28)]
		public const String USERS_ACTION = "users";
		[JavaFlags(28)]
		public const String COMPUTERS_ACTION = "computers";
		[JavaFlags(28)]
		public const String GROUPS_ACTION = "groups";
		[JavaFlags(28)]
		public const String RESOURCES_ACTION = "resources";
		[JavaFlags(28)]
		public const String REALMS_ACTION = "realms";
		[JavaFlags(28)]
		public const String RIGHTS_ACTION = "rights";
		[JavaFlags(28)]
		public const String ACLS_ACTION = "acls";
		[JavaFlags(28)]
		public const String LOGGER_ACTION = "logger";
		[JavaFlags(28)]
		public const String KEYSTORE_ACTION = "keystore";
		[JavaFlags(28)]
		public const String TEMPLATES_ACTION = "templates";
		[JavaFlags(28)]
		public const String SESSION_ACTION = "session";
		[JavaFlags(28)]
		public const String FILE_SYSTEM_ACTION = "filesys";
		[JavaFlags(28)]
		public const String ABOUT_ACTION = "about";
		[JavaFlags(28)]
		public const String OK_ACTION = "ok";
		[JavaFlags(28)]
		public const String SAVE_ACTION = "save";
		[JavaFlags(28)]
		public const String CANCEL_ACTION = "cancel";
		[JavaFlags(28)]
		public const String ADD_ACTION = "add";
		[JavaFlags(28)]
		public const String EDIT_ACTION = "edit";
		[JavaFlags(28)]
		public const String REMOVE_ACTION = "remove";
		[JavaFlags(28)]
		public const String LOAD_ACTION = "load";
		[JavaFlags(28)]
		public const String UNLOAD_ACTION = "unload";
		[JavaFlags(28)]
		public const String RELOAD_ACTION = "reload";
		[JavaFlags(28)]
		public const String MONITOR_ACTION = "monitor";
		[JavaFlags(28)]
		public const String SELECT_ACTION = "select";
		[JavaFlags(28)]
		public const String REFRESH_ACTION = "refresh";
		[JavaFlags(28)]
		public const String LOGOUT_ACTION = "log out";
		[JavaFlags(28)]
		public const String RESTART_ACTION = "restart";
		[JavaFlags(28)]
		public const String STOP_ACTION = "stop";
		[JavaFlags(28)]
		public const String MANAGE_ACTION = "manage";
		[JavaFlags(28)]
		public const String CHANGE_ACTION = "change";
		[JavaFlags(28)]
		public const String OPEN_ACTION = "open";
		[JavaFlags(28)]
		public const String COPY_ACTION = "copy";
		[JavaFlags(28)]
		public const String MOVE_ACTION = "move";
		[JavaFlags(28)]
		public const String RENAME_ACTION = "rename";
		[JavaFlags(28)]
		public const String DELETE_ACTION = "delete";
		[JavaFlags(28)]
		public const String UPLOAD_ACTION = "upload";
		[JavaFlags(28)]
		public const String CREATE_ACTION = "create";
		[JavaFlags(28)]
		public const String YES_ACTION = "yes";
		[JavaFlags(28)]
		public const String NO_ACTION = "no";
		[JavaFlags(28)]
		public const String ARCHIVES_ACTION = "archives";
		[JavaFlags(28)]
		public const String BACKUP_ACTION = "backup";
		[JavaFlags(28)]
		public const String RESTORE_ACTION = "restore";
		[JavaFlags(28)]
		public const String IMPORT_ACTION = "import";
		[JavaFlags(28)]
		public const String EXPORT_ACTION = "export";
		[JavaFlags(28)]
		public const String REQUEST_ACTION = "request";
		[JavaFlags(28)]
		public const String DISPLAY_ACTION = "display";
		[JavaFlags(28)]
		public const String GENERATE_ACTION = "generate";
		/// <summary>
		/// Unlike the other labels, these two join their words with underscores, so
		/// "export_results" is not equal to the text "export results".
		/// </summary>
		[JavaFlags(28)]
		public const String EXPORT_RESULTS_ACTION = "export_results";
		[JavaFlags(28)]
		public const String EXPORT_REQUEST_RESULTS_ACTION = "export_request_results";
		/// <summary>
		/// Ends with an underscore, so text appended directly completes the path; appending
		/// "server" gives "/docs/admin_server".
		/// </summary>
		[JavaFlags(28)]
		public const String HELP_URL = "/docs/admin_";
		/// <summary>
		/// The archives directory and both .ini paths are relative and start with "./", like the
		/// template paths.
		/// </summary>
		[JavaFlags(28)]
		public const String DEFAULT_ARCHIVES_DIR = "./archives";
		[JavaFlags(28)]
		public const String ARCHIVES_CONFIG_FILE = "./archives.ini";
		[JavaFlags(28)]
		public const String WORKGROUP_CONFIG_FILE = "./workgroup.ini";
		[JavaFlags(28)]
		public const int MAX_LIST_LENGTH = 50;
		/// <summary>
		/// LIST and UPDATE are distinct codes, 1 and 2. An int left at its default of zero equals
		/// neither of them.
		/// </summary>
		[JavaFlags(28)]
		public const int LIST = 1;
		[JavaFlags(28)]
		public const int UPDATE = 2;
		/// <summary>
		/// Six two-element pairs in which both strings of each pair are equal, listing 5, 10, 15,
		/// 30, 45 and 60. DEFAULT_INTERVAL is the int 30; its text "30" appears as INTERVALS[3][0],
		/// the first entry of the fourth pair. readonly fixes only the outer array reference, so
		/// code can still assign INTERVALS[i][j], and such a change is seen by every reader of this
		/// one shared array.
		/// </summary>
		[JavaFlags(28)]
		public static readonly String[][] INTERVALS = new String[][]
													  {new String[]{"5", "5"}, new String[]{"10", "10"}, new String[]{"15", "15"}, 
																																		new String[]{"30", "30"}, new String[]{"45", "45"}, new String[]
																																																		   {
																																																			   "60", 
																																																			   "60"}
																													  };
		/// <summary>
		/// Consecutive indices from 0 through 5, six positions in all, so anything indexed by them
		/// needs at least six slots. SERVER_PORT at 3 is the fourth slot, and the next free index
		/// after SERVER_PW is 6.
		/// </summary>
		[JavaFlags(28)]
		public const int SERVER_LOCAL = 0;
		[JavaFlags(28)]
		public const int SERVER_PROTOCOL = 1;
		[JavaFlags(28)]
		public const int SERVER_HOSTNAME = 2;
		[JavaFlags(28)]
		public const int SERVER_PORT = 3;
		[JavaFlags(28)]
		public const int SERVER_ID = 4;
		[JavaFlags(28)]
		public const int SERVER_PW = 5;
		/// <summary>
		/// Flags are held as the text "1" and "0", not as bool. Other text such as "true" or
		/// "false" is equal to neither constant.
		/// </summary>
		[JavaFlags(28)]
		public const String TRUE = "1";
		[JavaFlags(28)]
		public const String FALSE = "0";
		[JavaFlags(28)]
		public const String COMMON = "_COMMON";
		/// <summary>
		/// REALM_USERS, REALM_COMPUTERS and REALM_GROUPS have the same text as USERS_FORM,
		/// COMPUTERS_FORM and GROUPS_FORM. REALM_RIGHTS and REALM_ACLS instead begin with "&amp;",
		/// so "&amp;rights" does not equal the "rights" of RIGHTS_FORM.
		/// </summary>
		[JavaFlags(28)]
		public static readonly String REALM_USERS = "users";
		[JavaFlags(28)]
		public static readonly String REALM_COMPUTERS = "computers";
		[JavaFlags(28)]
		public static readonly String REALM_GROUPS = "groups";
		[JavaFlags(28)]
		public static readonly String REALM_RIGHTS = "&rights";
		[JavaFlags(28)]
		public static readonly String REALM_ACLS = "&acls";
		/// <summary>
		/// Equals the "30" entry of INTERVALS once that entry is parsed as a number. Changed to a
		/// value missing from that table, such as 20, it would match none of the listed choices.
		/// </summary>
		[JavaFlags(28)]
		public const int DEFAULT_INTERVAL = 30;
		[JavaFlags(28)]
		public const String DEFAULT_REPORT = "summary";
		[JavaFlags(28)]
		public const String STATUS_DELIMITER = "%status%";
		[JavaFlags(28)]
		public const String DEFAULT_REALM = "default";
		[JavaFlags(28)]
		public const int DEFAULT_MONITOR_TIMEOUT = 30000;

		/// <summary>
		/// The new modifier hides the protected Object.MemberwiseClone behind a public method, so
		/// code holding an AdminConstants reference can call it. ObjectImpl.clone runs on this
		/// object first and its result is not kept. The object returned comes from
		/// base.MemberwiseClone(), a shallow copy. Since the class has no instance fields, the copy
		/// holds no data and differs from the original only in identity.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227076)]
		public new Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		/// <summary>
		/// Returns the text that ObjectImpl.jloToString builds for this object. No field of this
		/// class is read here, because it has no instance fields.
		/// </summary>
		[JavaFlags(4227073)]
		public override String ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}
