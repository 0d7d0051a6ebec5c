/*
 * Holds the per-request state of the administration pages. This state is the request, the response
 * and the servlet session, the form being shown with its template, caption and configuration file,
 * a set of counters, and an error buffer and data table for handlers to fill. The constructor
 * binds the servlet session and requires it to carry an administrator token equal to its own id,
 * replacing any session whose token is missing or different. setForm maps a form name to a
 * template constant and, for most forms, to a caption and an .ini path. Handlers such as
 * AdminCPanel call setForm before loading the template.
 */
using System;
using velmeren.lang;
using javax.servlet;
using javax.servlet.http;



namespace velmeren.fenvozo.admin
{
	/// <summary>
	/// Handlers receive one instance per request and read or change its public fields directly.
	/// </summary>
	public sealed class AdminContext
	{
		//-----------------------------------------------------------------------
		// Variables
		//-----------------------------------------------------------------------

		public HttpSession        session;
		/// <summary>
		/// Both are set once by the constructor; AdminCPanel uses the response to add headers,
		/// redirect and shut it down.
		/// </summary>
		public Request            request;
		public Response           response;

		public String form;
		/// <summary>
		/// Caption set by setForm for list and entry forms, e.g. "Virtual Hosts" for hosts; forms
		/// that set no caption leave the previous value in place.
		/// </summary>
		public String field;
		/// <summary>
		/// Path of the .ini file behind the current form, relative to the working directory; some
		/// forms leave it unchanged.
		/// </summary>
		public String file;
		/// <summary>
		/// AdminConstants value picked by setForm; displayCPanel passes it to
		/// AdminUtils.getTemplate to load the page text.
		/// </summary>
		public String template;
		public String action;
		public long   responseTime;
		public long   actualTime;
		public int    connections;
		public int    maxConnections;
		public int    actualConnections;
		public int    usedConnections;
		public int    inuse;
		public long   startTime;

		/// <summary>
		/// Error text gathered during the request; displayCPanel substitutes it for
		/// %error_message%. The 128 is only the initial capacity, and the buffer grows as needed.
		/// </summary>
		public java.lang.StringBuffer error_message = new java.lang.StringBuffer(128);
		/// <summary>
		/// Shared table for handler values; nothing in this class reads or writes it.
		/// </summary>
		public java.util.Hashtable    data          = new java.util.Hashtable();

		/// <summary>
		/// Uses the servlet session with getSession(true), so a session always exists afterwards,
		/// and checks it against the administrator token.
		/// </summary>
		public AdminContext(Request _request, Response _response)
		{
			{
			request = _request;
			response = _response;

				///////////////////////////////////////////////////////////////
				// have to share the same session as servlet api session 
				// management in iw.servlet.toolkit package.
				///////////////////////////////////////////////////////////////
			session = _request.getSession(true);
			// A brand-new session gets its own id as the token, so the next request on it passes
			// the check below.
			if (session.isNew())
			{
				session.setAttribute("fenvozoServer.Administrator.token", session.getId());
			}
			else
			{
				// Check session token.
				String token = (String)session.getAttribute("fenvozoServer.Administrator.token");
				// A session that exists but has no token is discarded. getSession(true) then
				// creates a fresh one, which receives a token matching its new id.
				if (token == null)
				{
					session.invalidate();

					// Create new session.
					session = _request.getSession(true);

					session.setAttribute("fenvozoServer.Administrator.token", session.getId());
				}
				else 
				if (!String.Equals(token, session.getId()))
				{
					// A token that does not match the current id also forces a replacement, e.g.
					// token "A" with session id "B" leads to invalidate, a new session and a new
					// token.
					session.invalidate();

					// Create new session.
					session = _request.getSession(true);

					session.setAttribute("fenvozoServer.Administrator.token", session.getId());
				}
			}
				///////////////////////////////////////////////////////////////

			session.setMaxInactiveInterval(-1);
			((Session)session).resident();
			}
		}

		//-----------------------------------------------------------------------
		// Methods
		//-----------------------------------------------------------------------
		public void setForm(String _form) //throws ServletException
		{
			// C# == on strings compares contents, so literals and computed strings both match.
			// Example: setForm("hosts") sets LIST_TEMPLATE, "Virtual Hosts" and "./hosts.ini".
			if (_form == "login")
				template = AdminConstants.LOGIN_TEMPLATE;
			else
			if (_form == "cpanel")
				template = AdminConstants.CPANEL_TEMPLATE;
			else
			if (_form == "about")
				template = AdminConstants.ABOUT_TEMPLATE;
			else
			if (_form == "server")
			{
				// The server and socket forms both point at the same fenvozo.ini.
				template = AdminConstants.SERVER_TEMPLATE;
				file = "./fenvozo.ini";
			}
			else
			if (_form == "socket") 
			{
				template = AdminConstants.SOCKET_TEMPLATE;
				file = "./fenvozo.ini";
			}
			else
			if (_form == "monitor")
			{
				template = AdminConstants.MONITOR_TEMPLATE;
				// The monitor page reads workgroup.ini, the same file as the workgroup list and
				// workgroup_entry.
				file = "./workgroup.ini";
			}
			else
			if (_form == "workgroup")
			{
				template = AdminConstants.LIST_TEMPLATE;
				field = "Workgroup Servers";
				file = "./workgroup.ini";
			}
			else
			if (_form == "aliases")
			{
				template = AdminConstants.LIST_TEMPLATE;
				field = "Aliases";
				file = "./aliases.ini";
			}
			else
			if (_form == "servlets")
			{
				// Servlets alone among the plain lists use the loaded-list template.
				template = AdminConstants.LIST_LOADED_TEMPLATE;
				field = "Servlets";
				file = "./servlets.ini";
			}
			else
			if (_form == "contexts")
			{
				template = AdminConstants.LIST_TEMPLATE;
				field = "Servlet Contexts";
				file = "./contexts.ini";
			}
			else
			if (_form == "mimetypes")
			{
				template = AdminConstants.LIST_TEMPLATE;
				field = "Mime Types";
				file = "./mimetypes.ini";
			}
			else
			if (_form == "locales")
			{
				template = AdminConstants.LIST_TEMPLATE;
				field = "Locales";
				file = "./locales.ini";
			}
                        else
                        if (_form == "certificates")
                        { 
                                // No file is set here, so file keeps whatever an earlier setForm
                                // call left.
                                template = AdminConstants.LIST_CERTIFICATES_TEMPLATE;
                                field = "Certificates";

                        }
                        else
                        if (_form == "certificate_import")
                        {
                                // Only the template changes; field and file keep their earlier
                                // values.
                                template = AdminConstants.CERTIFICATE_IMPORT_TEMPLATE;
                        }
			else
			if (_form == "hosts")
			{
				template = AdminConstants.LIST_TEMPLATE;
				field = "Virtual Hosts";
				file = "./hosts.ini";
			}
			else
			if (_form == "messages")
			{
				template = AdminConstants.LIST_TEMPLATE;
				field = "Messages";
				file = "./messages.ini";
			}
			else
			if (_form == "pools")
			{
				template = AdminConstants.LIST_TEMPLATE;
				field = "Connnection Pools";
				file = "./dbpools.ini";
			}
			else
			if (_form == "users")
			{
				// Users, computers, groups, acls and rights share the realm-list template, each
				// with its own .ini file.
				template = AdminConstants.LIST_REALM_TEMPLATE;
				field = "Users";
				file = "./users.ini";
			}
			else
			if (_form == "computers")
			{
				template = AdminConstants.LIST_REALM_TEMPLATE;
				field = "Computers";
				file = "./computers.ini";
			}
			else
			if (_form == "groups")
			{
				template = AdminConstants.LIST_REALM_TEMPLATE;
				field = "Groups";
				file = "./groups.ini";
			}
			else
			if (_form == "acls")
			{
				template = AdminConstants.LIST_REALM_TEMPLATE;
				field = "Access Control Lists";
				file = "./acl.ini";
			}
			else
			if (_form == "rights")
			{
				template = AdminConstants.LIST_REALM_TEMPLATE;
				field = "Access Rights";
				file = "./rights.ini";
			}
			else
			if (_form == "resources")
			{
				template = AdminConstants.LIST_TEMPLATE;
				field = "Resources";
				file = "./resources.ini";
			}
			else
			if (_form == "realms")
			{
				// The realms list itself uses a separate template from the per-realm lists above.
				template = AdminConstants.LIST_REALMS_TEMPLATE;
				field = "Realms";
				file = "./realms.ini";
			}
			else
			if (_form == "logger")
			{
				template = AdminConstants.LOGGER_TEMPLATE;
				file = "./logger.ini";
			}
			else
			if (_form == "templates")
			{
				template = AdminConstants.LIST_TEMPLATE;
				field = "Access Log Templates";
				file = "./templates.ini";
			}
			else
			if (_form == "archives")
			{
				template = AdminConstants.LIST_ARCHIVES_TEMPLATE;
				field = "Configuration Archives";
				file = "./archives.ini";
			}
			else
			if (_form == "session")
			{
				template = AdminConstants.SESSION_TEMPLATE;
				file = "./session.ini";
			}
			else
			if (_form == "workgroup_entry")
			{
				template = AdminConstants.WORKGROUP_ENTRY_TEMPLATE;
				field = "Work Group";
				file = "./workgroup.ini";
			}
			else 
			if (_form == "alias_entry")
			{
				template = AdminConstants.ALIAS_ENTRY_TEMPLATE;
				field = "Aliases";
				file = "./aliases.ini";
			}
			else
			if (_form == "servlet_entry")
			{
				template = AdminConstants.SERVLET_ENTRY_TEMPLATE;
				field = "Servlets";
				file = "./servlets.ini";
			}
			else
			if (_form == "servlet_context_entry")
			{
				template = AdminConstants.SERVLET_CONTEXT_ENTRY_TEMPLATE;
				field = "Servlet Contexts";
				file = "./contexts.ini";
			}
			else
			if (_form == "mimetype_entry")
			{
				template = AdminConstants.MIMETYPE_ENTRY_TEMPLATE;
				field = "Mime Types";
				file = "./mimetypes.ini";
			}
			else
			if (_form == "locale_entry")
			{
				template = AdminConstants.LOCALE_ENTRY_TEMPLATE;
				field = "Locales";
				file = "./locales.ini";
			}
                        else
                        if (_form == "certificate_entry")
                        {
                                template = AdminConstants.CERTIFICATE_ENTRY_TEMPLATE;
                                field = "Certificates";

                        }
                        else
                        if (_form == "display_certificate")
                        { 
                                // Like certificate_import, this form changes only the template.
                                template = AdminConstants.DISPLAY_CERTIFICATE_TEMPLATE;
                        }
			else
			if (_form == "host_entry")
			{
				template = AdminConstants.HOST_ENTRY_TEMPLATE;
				field = "Virtual Hosts";
				file = "./hosts.ini";
			}
			else
			if (_form == "message_entry")
			{
				template = AdminConstants.MESSAGE_ENTRY_TEMPLATE;
				field = "Messages";
				file = "./messages.ini";
			}
			else
			if (_form == "template_entry")
			{
				template = AdminConstants.TEMPLATE_ENTRY_TEMPLATE;
				field = "Templates";
				file = "./templates.ini";
			}
			else
			if (_form == "pool_entry")
			{
				template = AdminConstants.POOL_ENTRY_TEMPLATE;
				field = "Connnection Pools";
				file = "./dbpools.ini";
			}
			else
			if (_form == "resource_entry")
			{
				template = AdminConstants.RESOURCE_ENTRY_TEMPLATE;
				field = "Resources";
				file = "./resources.ini";
			}
			else
			if (_form == "realm_entry")
			{
				template = AdminConstants.REALM_ENTRY_TEMPLATE;
				field = "Realms";
				file = "./realms.ini";
			}
			else
			if (_form == "realm_import")
			{
				// Import and export both point at realms.ini, the same file as realm_entry.
				template = AdminConstants.REALM_IMPORT_TEMPLATE;
				field = "Realms";
				file = "./realms.ini";
			}
			else
			if (_form == "realm_export")
			{
				template = AdminConstants.REALM_EXPORT_TEMPLATE;
				field = "Realms";
				file = "./realms.ini";
			}
			else
			if (_form == "user_entry")
			{
				template = AdminConstants.USER_ENTRY_TEMPLATE;
				field = "Users";
				file = "./users.ini";
			}
			else
			if (_form == "computer_entry")
			{
				template = AdminConstants.COMPUTER_ENTRY_TEMPLATE;
				field = "Computers";
				file = "./computers.ini";
			}
			else
			if (_form == "group_entry")
			{
				template = AdminConstants.GROUP_ENTRY_TEMPLATE;
				field = "Groups";
				file = "./groups.ini";
			}
			else
			if (_form == "right_entry")
			{
				template = AdminConstants.RIGHT_ENTRY_TEMPLATE;
				field = "Access Rights";
				file = "./rights.ini";
			}
			else
			if (_form == "acl_entry")
			{
				template = AdminConstants.ACL_ENTRY_TEMPLATE;
				field = "Access Control Lists";
				file = "./acl.ini";
			}
			else
			if (_form == "archive_entry")
			{
				template = AdminConstants.ARCHIVE_ENTRY_TEMPLATE;
				field = "Archives";
				file = "./archives.ini";
			}
			else
			if (_form == "filesys")
			{
				// The file system forms set only the template, leaving field and file from the
				// previous form.
				template = AdminConstants.FILE_SYSTEM_TEMPLATE;
			}
			else
			if (_form == "filesys_create")
			{
				template = AdminConstants.FILE_SYSTEM_CREATE_DIRECTORY_TEMPLATE;
			}
			else
			if (_form == "filesys_upload")
			{
				template = AdminConstants.FILE_SYSTEM_FILE_UPLOAD_TEMPLATE;
			}
			else
			if (_form == "filesys_delete")
			{
				template = AdminConstants.FILE_SYSTEM_DELETE_ITEMS_TEMPLATE;
			}
			else
			if (_form == "filesys_copy")
			{
				template = AdminConstants.FILE_SYSTEM_COPY_ITEMS_TEMPLATE;
			}
			else
			if (_form == "filesys_move")
			{
				template = AdminConstants.FILE_SYSTEM_MOVE_ITEMS_TEMPLATE;
			}
			else
			if (_form == "filesys_rename")
			{
				template = AdminConstants.FILE_SYSTEM_RENAME_ITEM_TEMPLATE;
			}
			else
				throw new ServletException(AdminServlet.local_strings.getLocalString("err.invalid_form_name", _form));

			// form is assigned only after a name matches. An unknown name throws a
			// ServletException built from the "err.invalid_form_name" local string before any
			// field changes, so the context keeps its previous form.
			form = _form;
		}
	}
}
