/*
 * Acts as the single servlet entry point for the admin interface. init resolves the templates,
 * temp and archives directories into public static fields that the admin handlers share, then
 * starts AdminMonitor. destroy raises the shutdown flag and tears down the monitor and the admin
 * realms. service wraps each request in an AdminContext, lets the login form through without a
 * session token, requires that token for every other form, and routes on the "form" parameter to
 * the matching handler.
 */
namespace velmeren.fenvozo.admin
{
using velmeren.lang;
using java.util;

using javax.servlet;
using javax.servlet.http;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;

public sealed class AdminServlet : HttpServlet
{
    /// <summary>
    /// Synchronized on the instance. base.destroy runs in finally, so the servlet is still
    /// destroyed if the monitor or realm teardown throws.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public sealed override void  destroy() 
		{
			try {
				admin_shutdown = true;
				AdminMonitor.destroy();
				AdminUtils.destroyAdminRealms();
			}
			finally {
				base.destroy();
			}
		}
    
    /// <summary>
    /// Shared source of localized messages that the admin handlers use for error and label text.
    /// </summary>
    public static readonly LocalStrings local_strings = new LocalStrings("velmeren.fenvozo.admin.LocalStrings");

    /// <summary>
    /// Resets the static state, since these fields are static and shared rather than owned by this
    /// instance. It then resolves the directories before AdminMonitor.init receives this servlet.
    /// </summary>
    public override void  init() 
		{
			admin_shutdown = false;
			admin_realms = new Hashtable();
			templatesdir = Utils.getAbsolutePath(getParameter("templatesdir", DEFAULT_TEMPLATES_DIR));
			tempdir = Utils.getAbsolutePath(getParameter("tempdir", DEFAULT_TEMP_DIR));
			archivesdir = Utils.getAbsolutePath(getParameter("archivesdir", DEFAULT_ARCHIVES_DIR));
			AdminMonitor.init(this);
		}

    /// <summary>
    /// Returns the trimmed init parameter, or default_value when the parameter is missing or only
    /// whitespace. For example, " ./tpl " yields "./tpl".
    /// </summary>
    private string getParameter(string name, string default_value)
		{
			string value = getInitParameter(name);
			if (value == null || value.Trim().Length == 0)
				return default_value;
			return value.Trim();
		}

    public override void  service(HttpServletRequest _request, HttpServletResponse _response) 
		{
			// The request and response are cast to the server's own Request and Response types.
			// The multipart form is parsed before any parameter, including "form", is read.
			AdminContext context = new AdminContext((Request)_request, (Response)_response);
			AdminFileSystem.parseMultiPartForm(context);
			string form = context.request.getParameter("form");

			// For strings, == compares values here. The login form is handled before the token
			// check so that a client without a session token can reach it. The token is set only
			// when verifyAdminLogin accepts the id and pw parameters, after doLogin has run.
			if (form == "login") {
				AdminLogin.doLogin(context);
				if (fenvozo.verifyAdminLogin(context.request.getParameter("id"), context.request.getParameter("pw")))
					context.session.setAttribute(LOGIN_TOKEN, "y");
				return;
			}
			// Without the token, any other form, including a missing one, shows the login page.
			if (context.session.getAttribute(LOGIN_TOKEN) == null) {
				AdminLogin.displayLogin(context);
				return;
			}

			switch (form) {
				// A missing form parameter shows the control panel. An unrecognized name raises a
				// ServletException that carries that name.
				case null: AdminCPanel.displayCPanel(context); break;
				case "cpanel": AdminCPanel.doCPanel(context); break;
				case "about": AdminAbout.doAbout(context); break;
				case "navbar": AdminUtils.doNavbar(context); break;
				case "monitor": AdminMonitor.doMonitor(context); break;
				case "server": AdminServer.doServer(context); break;
				case "socket": AdminSocket.doSocket(context); break;
				case "workgroup": AdminWorkGroup.doWorkGroup(context); break;
				case "workgroup_entry": AdminWorkGroup.doWorkGroupEntry(context); break;
				case "servlets": AdminServlets.doServlets(context); break;
				case "servlet_entry": AdminServlets.doServletEntry(context); break;
				case "contexts": AdminServletContexts.doServletContexts(context); break;
				case "servlet_context_entry": AdminServletContexts.doServletContextEntry(context); break;
				case "aliases": AdminAliases.doAliases(context); break;
				case "alias_entry": AdminAliases.doAliasEntry(context); break;
				case "mimetypes": AdminMimeTypes.doMimeTypes(context); break;
				case "mimetype_entry": AdminMimeTypes.doMimeTypeEntry(context); break;
				case "locales": AdminLocales.doLocales(context); break;
				case "locale_entry": AdminLocales.doLocaleEntry(context); break;
				case "hosts": AdminHosts.doHosts(context); break;
				case "host_entry": AdminHosts.doHostEntry(context); break;
				case "messages": AdminMessages.doMessages(context); break;
				case "message_entry": AdminMessages.doMessageEntry(context); break;
				case "pools": AdminPools.doPools(context); break;
				case "pool_entry": AdminPools.doPoolEntry(context); break;
				case "realms": AdminRealms.doRealms(context); break;
				case "realm_entry": AdminRealms.doRealmEntry(context); break;
				case "realm_import": AdminRealms.doRealmImport(context); break;
				case "realm_export": AdminRealms.doRealmExport(context); break;
				case "realm_import_results": AdminRealms.doRealmImportResults(context); break;
				case "realm_export_results": AdminRealms.doRealmExportResults(context); break;
				case "users": AdminUsers.doUsers(context); break;
				case "user_entry": AdminUsers.doUserEntry(context); break;
				case "computers": AdminComputers.doComputers(context); break;
				case "computer_entry": AdminComputers.doComputerEntry(context); break;
				case "groups": AdminGroups.doGroups(context); break;
				case "group_entry": AdminGroups.doGroupEntry(context); break;
				case "rights": AdminRights.doRights(context); break;
				case "right_entry": AdminRights.doRightEntry(context); break;
				case "acls": AdminACLs.doACLs(context); break;
				case "acl_entry": AdminACLs.doACLEntry(context); break;
				case "resources": AdminResources.doResources(context); break;
				case "resource_entry": AdminResources.doResourceEntry(context); break;
				case "logger": AdminLogger.doLogger(context); break;
				case "templates": AdminTemplates.doTemplates(context); break;
				case "template_entry": AdminTemplates.doTemplateEntry(context); break;
				case "archives": AdminArchives.doArchives(context); break;
				case "archive_entry": AdminArchives.doArchiveEntry(context); break;
				case "session": AdminSession.doSession(context); break;
				case "filesys": AdminFileSystem.doFileSystemForm(context); break;
				case "filesys_create": AdminFileSystem.doCreateDirectoryForm(context); break;
				case "filesys_upload": AdminFileSystem.doUploadFileForm(context); break;
				case "filesys_delete": AdminFileSystem.doDeleteItemsForm(context); break;
				case "filesys_copy": AdminFileSystem.doCopyItemsForm(context); break;
				case "filesys_move": AdminFileSystem.doMoveItemsForm(context); break;
				case "filesys_rename": AdminFileSystem.doRenameItemForm(context); break;
				default: throw new ServletException(local_strings.getLocalString("err.invalid_form_name", form));
			}
		}

    /// <summary>
    /// Session attribute key that marks a logged-in administrator. Only its presence is checked,
    /// and the code here sets it to "y".
    /// </summary>
    private const string LOGIN_TOKEN = "fenvozoServer.Administrator.login";

	/// <summary>
	/// Used when the matching init parameter is missing or blank. init converts these defaults to
	/// absolute paths.
	/// </summary>
	private const string DEFAULT_TEMP_DIR = "./temp";
	private const string DEFAULT_ARCHIVES_DIR = "./archives";
	private const string DEFAULT_TEMPLATES_DIR = "./admin";

    // variables
    public static bool admin_shutdown = false;
    public static string monitor_template = null;
    public static string[][] servers = null;
    /// <summary>
    /// Created afresh in init and torn down in destroy through AdminUtils.destroyAdminRealms.
    /// </summary>
    public static Hashtable admin_realms = null;
    public static string tempdir = null;
    public static string archivesdir = null;
    public static string templatesdir = null;
}
}
