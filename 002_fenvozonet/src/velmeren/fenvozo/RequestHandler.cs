/*
 * Serves HTTP connections one at a time on a worker thread and dispatches each request to
 * servlets. run obtains a socket in one of three ways: from setSocket, from a shared queue, or by
 * accepting it directly. It then sets socket options and calls processRequest, which reads
 * requests with nextRequest for as long as keep-alive allows. For each request, nextRequest parses
 * the request line and headers and fills Request. It then checks realm access with canAccess,
 * attaches a session, and routes to one servlet, or to a comma-separated chain plus content-type
 * servlets. The same Request and Response objects are reused for every request and connection:
 * init binds them to each new socket and _wrapup clears per-request state.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using javax.servlet.http;
using velmeren.lang;

namespace velmeren.fenvozo
{
	public sealed partial class RequestHandler : java.lang.Runnable
	{
		/// <summary>
		/// Interim reply written straight to the raw output stream by processExpect, so a client
		/// that sent "Expect: 100-continue" goes on to send its body.
		/// </summary>
		private static readonly sbyte[] ACK = StringImpl.getBytes("HTTP/1.1 100 Continue\r\n\r\n");
		public bool busy;
		/// <summary>
		/// Session id taken from a ";&lt;sessionName&gt;=" path parameter by nextRequest and read
		/// by getUrlSession; reset to null at the start of each request's URI parsing.
		/// </summary>
		private string url_session_id;
		[JavaFlags(0)]
		public java.io.BufferedOutputStream debug_log_request_os;
		[JavaFlags(0)]
		public java.io.BufferedOutputStream debug_log_response_os;
		[JavaFlags(0)]
		public java.net.ServerSocket server_socket;
		[JavaFlags(0x4)]
		public java.net.Socket socket;
		[JavaFlags(0x4)]
		public long startTime;
		[JavaFlags(0x4)]
		public Request request;
		[JavaFlags(0x4)]
		public Response response;
		[JavaFlags(0x4)]
		public ServletImpl servlet_instance;
		[JavaFlags(0x4)]
		public bool in_servlet_chain;
		[JavaFlags(0x4)]
		public int servlet_chain_index;
		/// <summary>
		/// Set per request to whether canAccess loaded a realm, i.e. the URI fell under a realm
		/// entry and passed its checks.
		/// </summary>
		[JavaFlags(0x4)]
		public bool isAuthenticated;
		[JavaFlags(0x4)]
		public Realm realm_instance;
		[JavaFlags(0x4)]
		public ServletContextImpl servlet_context;
		/// <summary>
		/// Per-connection flag: seeded from canKeepAlive, then cleared by "Connection: close",
		/// oversized requests, header limit errors, any exception in dispatch, or shutdown.
		/// </summary>
		[JavaFlags(0x4)]
		public bool keepAlive;
		/// <summary>
		/// Absolute deadline in milliseconds computed by processRequest, or -1 when the configured
		/// timeout is -1.
		/// </summary>
		[JavaFlags(0x4)]
		public long keepAliveTimeout;
		[JavaFlags(0x4)]
		public int keepAliveRequests;

		/// <summary>
		/// Leaves server_socket null; run only reads it when socket_source is neither 0 nor 1.
		/// </summary>
		[JavaFlags(0x4)]
		public RequestHandler(): this(null)
		{
		}

		/// <summary>
		/// Request and Response are built once here, bound to this handler, and reused for every
		/// request this handler serves.
		/// </summary>
		[JavaFlags(0x4)]
		public RequestHandler(java.net.ServerSocket _server_socket)
		{
			this.request = new Request(this);
			this.response = new Response(this);
			this.reset_keep_alive();
			this.server_socket = _server_socket;
		}

		/// <summary>
		/// Synchronized on this, which is the monitor run waits on, so the socket assignment and
		/// the Pulse that wakes the waiting thread happen under that lock.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		[JavaFlags(0x34)]
		public void setSocket(java.net.Socket _socket)
		{
			this.socket = _socket;
			Monitor.Pulse(this);
		}

		/// <summary>
		/// Runs once per connection. It fixes the keep-alive deadline and request budget at
		/// connection start, binds the streams with init, and then handles one request per
		/// nextRequest call. The loop stops when nextRequest returns false (end of stream or a
		/// header limit error), when configuration forbids keep-alive, or when keepAlive was
		/// cleared during the request. Example: a timeout of 15000 ms at time T gives a deadline of
		/// T+15000.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/lang/Exception;")]
		private void processRequest()
		{
			if (this.canKeepAlive())
			{
				if (fenvozo.keepAliveTimeoutMillis == -1)
				{
					this.keepAliveTimeout = -1;
				}
				else
				{
					this.keepAliveTimeout = java.lang.System.currentTimeMillis() + fenvozo.keepAliveTimeoutMillis;
				}
				this.keepAliveRequests = fenvozo.keepAliveRequests;
			}
			this.init();
			while (!fenvozo.stop_request_processor)
			{
				if (!this.nextRequest())
				{
					break;
				}
				if (!this.canKeepAlive() || !this.keepAlive)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Loads and runs one servlet. A null servlet name, a missing class, or a null instance
		/// gives 404 and returns false. An UnavailableException while loading sets 503 and
		/// Retry-After and is rethrown to nextRequest. processExpect runs only after the servlet is
		/// found, so a client is not invited to upload a body for a 404.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/lang/Exception;")]
		private bool process_servlet(string path_info, string script_name, string servlet)
		{
			this.request.path_info = path_info;
			this.request.script_name = script_name;
			if (servlet == null)
			{
				this.response.sendError(HttpServletResponse.SC_NOT_FOUND);
				return false;
			}
			try
			{
				this.servlet_instance = ServletManager.loadServlet(this.servlet_context, servlet);
			}
			catch (ClassNotFoundException)
			{
				this.response.sendError(HttpServletResponse.SC_NOT_FOUND, fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Servlet"), servlet));
				return false;
			}
			catch (javax.servlet.UnavailableException x)
			{
				// Retry-After is added only for a non-negative delay; the exception is rethrown so
				// nextRequest ends keep-alive and strips Content-Length.
				this.response.iStatus = 503;
				int unavailable_seconds = x.getUnavailableSeconds();
				if (unavailable_seconds >= 0)
				{
					this.response.setIntHeader("Retry-After", unavailable_seconds);
				}
				throw;
			}
			if (this.servlet_instance == null)
			{
				this.response.sendError(HttpServletResponse.SC_NOT_FOUND, fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Servlet"), servlet));
				return false;
			}
			this.processExpect();
			this.response.setStatus(HttpServletResponse.SC_OK);
			try
			{
				object servlet_lock = this.servlet_instance.servlet;
				// Servlets implementing SingleThreadModel are called while holding a lock on the
				// servlet object, so concurrent handlers take turns on it.
				if (this.servlet_instance.servlet is javax.servlet.SingleThreadModel)
				{
					Monitor.Enter(servlet_lock);
					try
					{
						this.servlet_instance.servlet.service(this.request, this.response);
					}
					finally
					{
						Monitor.Exit(servlet_lock);
					}
				}
				else
				{
					this.servlet_instance.servlet.service(this.request, this.response);
				}
			}
			catch (javax.servlet.UnavailableException ex)
			{
				string servlet_name = this.servlet_instance.config.name;
				int unavailable_seconds = ex.getUnavailableSeconds();
				ServletManager.unavailable_servlets.put(servlet_name, new Delay(unavailable_seconds));
				this.response.iStatus = 503;
				if (ex.isPermanent())
				{
					ServletManager.unloadServlet(this.servlet_context, servlet_name);
				}
				if (unavailable_seconds >= 0)
				{
					this.response.setIntHeader("Retry-After", unavailable_seconds);
				}
				throw;
			}
			this.response.sendHeaders();
			return true;
		}

		/// <summary>
		/// Filter mappings are tried before servlet mappings, and the first that matches is used.
		/// The matched prefix is removed to form path_info, and an exact match gives null
		/// path_info. Example: uri "/docs/a.html" mapped by "/docs" leaves "/a.html". A remainder
		/// without a leading slash, such as "s/a.html" after "/doc", becomes "/s/a.html". If
		/// neither mapping matches, 501 is sent.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/lang/Exception;")]
		private bool process_servlet(string uri)
		{
			string filter_uri = ServletManager.findFilter(uri);
			if (filter_uri != null)
			{
				string filter_servlet = ServletManager.getFilter(filter_uri);
				if (StringImpl.length(uri) == StringImpl.length(filter_uri))
				{
					uri = null;
				}
				else
				{
					uri = StringImpl.substring(uri, StringImpl.length(filter_uri));
					if (StringImpl.charAt(uri, 0) != '/')
					{
						uri = new StringBuffer().append("/").append(uri).ToString();
					}
				}
				// When the mapping lies under the context's URI, the script name is made relative
				// to the context by dropping that prefix and joining the rest under "/" with
				// Utils.concatURIs.
				if (StringImpl.startsWith(filter_uri, this.servlet_context.uri))
				{
					filter_uri = Utils.concatURIs("/", StringImpl.substring(filter_uri, StringImpl.length(this.servlet_context.uri)));
				}
				return this.process_servlet(uri, filter_uri, filter_servlet);
			}
			string servlet_uri = ServletManager.findServlet(uri);
			if (servlet_uri != null)
			{
				if (StringImpl.length(uri) == StringImpl.length(servlet_uri))
				{
					uri = null;
				}
				else
				{
					uri = StringImpl.substring(uri, StringImpl.length(servlet_uri));
					if (StringImpl.charAt(uri, 0) != '/')
					{
						uri = new StringBuffer().append("/").append(uri).ToString();
					}
				}
				string servlet = ServletManager.getServlet(servlet_uri);
				if (StringImpl.startsWith(servlet_uri, this.servlet_context.uri))
				{
					servlet_uri = Utils.concatURIs("/", StringImpl.substring(servlet_uri, StringImpl.length(this.servlet_context.uri)));
				}
				return this.process_servlet(uri, servlet_uri, servlet);
			}
			this.response.sendError(HttpServletResponse.SC_NOT_IMPLEMENTED);
			return false;
		}

		/// <summary>
		/// Runs a comma-separated list of servlets as a pipeline, buffering each one's output in
		/// memory. Each servlet after the first reads the previous output as its body and the
		/// previous response headers as its request headers. After the list, process_mime_chain may
		/// transform the result further. Then the buffer is sent with an exact Content-Length.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/lang/Exception;")]
		private bool process_servlet_chain(string path_info, string script_name, string servlets)
		{
			this.processExpect();
			// The real socket streams and the remaining body count are saved here so the finally
			// block can put them back, whether the method returns normally, returns early, or
			// throws.
			java.io.InputStream inputStream = this.request.requestInputStream.getInputStream();
			java.io.OutputStream outputStream = this.response.responseOutputStream.getOutputStream();
			long bytesAvailable = this.request.requestInputStream.getBytesAvailable();
			try
			{
				this.request.path_info = path_info;
				this.request.script_name = script_name;
				if (servlets == null)
				{
					this.response.sendError(HttpServletResponse.SC_NOT_FOUND);
					return false;
				}
				servlets = StringImpl.trim(servlets);
				if (StringImpl.length(servlets) == 0)
				{
					this.response.sendError(HttpServletResponse.SC_NOT_FOUND);
					return false;
				}
				// The list yields servlet_count fields separated by ','. Each is trimmed before
				// loading, and a blank or all-space list gives 404 above.
				int servlet_count = global::velmeren.lang.DString.dcount(servlets, ',');
				this.in_servlet_chain = true;
				java.io.ByteArrayOutputStream byteArrayOutputStream = new java.io.ByteArrayOutputStream();
				this.response.responseOutputStream._init(byteArrayOutputStream);
				this.servlet_chain_index = 0;
				while (this.servlet_chain_index < servlet_count)
				{
					string servlet_name = StringImpl.trim(global::velmeren.lang.DString.extract(servlets, ',', this.servlet_chain_index));
					try
					{
						this.servlet_instance = ServletManager.loadServlet(this.servlet_context, servlet_name);
					}
					catch (ClassNotFoundException)
					{
						this.response.sendError(HttpServletResponse.SC_NOT_FOUND, fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Servlet"), servlet_name));
						return false;
					}
					catch (javax.servlet.UnavailableException x)
					{
						this.response.iStatus = 503;
						int unavailable_seconds = x.getUnavailableSeconds();
						if (unavailable_seconds >= 0)
						{
							this.response.setIntHeader("Retry-After", unavailable_seconds);
						}
						throw;
					}
					if (this.servlet_instance == null)
					{
						this.response.sendError(HttpServletResponse.SC_NOT_FOUND, fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Servlet"), servlet_name));
						return false;
					}
					this.response.setStatus(HttpServletResponse.SC_OK);
					// For every servlet after the first, the buffered output becomes the request
					// body with a matching byte count. Request headers are replaced by the
					// previous response headers, with names normalized.
					if (this.servlet_chain_index != 0)
					{
						sbyte[] data = byteArrayOutputStream.toByteArray();
						this.request.requestInputStream._init(new java.io.ByteArrayInputStream(data));
						this.request.requestInputStream.setBytesAvailable(data.Length);
						this.request.headers.clear();
						java.util.Enumeration enumeration = this.response.headers.keys();
						while (enumeration.hasMoreElements())
						{
							string header_name = (string)enumeration.nextElement();
							object value = this.response.headers.@get(header_name);
							this.request.headers.put(Request.normalizeName(header_name), value);
						}
					}
					// The buffer is emptied so this servlet's output replaces the previous step's
					// rather than adding to it. The stream selectors are set to NONE before each
					// servlet, as the finally block also does.
					byteArrayOutputStream.reset();
					this.response.responseOutputStream._init(byteArrayOutputStream);
					this.request.whichInputStream = Request.NONE;
					this.response.whichOutputStream = Response.NONE;
					try
					{
						object servlet_lock = this.servlet_instance.servlet;
						if (this.servlet_instance.servlet is javax.servlet.SingleThreadModel)
						{
							Monitor.Enter(servlet_lock);
							try
							{
								this.servlet_instance.servlet.service(this.request, this.response);
							}
							finally
							{
								Monitor.Exit(servlet_lock);
							}
						}
						else
						{
							this.servlet_instance.servlet.service(this.request, this.response);
						}
					}
					catch (javax.servlet.UnavailableException ex)
					{
						string unavailable_name = this.servlet_instance.config.name;
						int unavailable_seconds = ex.getUnavailableSeconds();
						ServletManager.unavailable_servlets.put(unavailable_name, new Delay(unavailable_seconds));
						this.response.iStatus = 503;
						if (ex.isPermanent())
						{
							ServletManager.unloadServlet(this.servlet_context, unavailable_name);
						}
						if (unavailable_seconds >= 0)
						{
							this.response.setIntHeader("Retry-After", unavailable_seconds);
						}
						throw;
					}
					// The flush moves anything written through the writer into the buffer. The
					// writer is then dropped so the next servlet does not reuse it.
					this.response.flush();
					this.response.responseWriter = null;
					// Only the first servlet reads the real request body, so the socket stream's
					// remaining byte count is captured after it for the finally block to restore.
					if (this.servlet_chain_index == 0)
					{
						bytesAvailable = this.request.requestInputStream.getBytesAvailable();
					}
					if (!this.in_servlet_chain)
					{
						break;
					}
					this.servlet_chain_index++;
				}
				if (this.in_servlet_chain)
				{
					this.process_mime_chain(byteArrayOutputStream);
				}
				// The output is switched back to the socket stream before the headers are sent.
				// Content-Length is the final buffer size, so only the last stage's output reaches
				// the client.
				this.response.responseOutputStream._init(outputStream);
				this.in_servlet_chain = false;
				this.response.setContentLength(byteArrayOutputStream.size());
				this.response.sendHeaders();
				this.response.responseOutputStream.write(byteArrayOutputStream.toByteArray());
				return true;
			}
			finally
			{
				// Runs on every exit path, so the later flush and body drain in nextRequest
				// operate on the real connection streams.
				this.response.responseWriter = null;
				if (this.in_servlet_chain)
				{
					this.in_servlet_chain = false;
					this.response.responseOutputStream._init(outputStream);
				}
				this.request.whichInputStream = Request.NONE;
				this.response.whichOutputStream = Response.NONE;
				this.request.requestInputStream._init(inputStream);
				this.request.requestInputStream.setBytesAvailable(bytesAvailable);
			}
		}

		/// <summary>
		/// Same prefix routing as the single-servlet overload, except the mapped value is treated
		/// as a comma-separated servlet list.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/lang/Exception;")]
		private bool process_servlet_chain(string uri)
		{
			string filter_uri = ServletManager.findFilter(uri);
			if (filter_uri != null)
			{
				string filter_servlets = ServletManager.getFilter(filter_uri);
				if (StringImpl.length(uri) == StringImpl.length(filter_uri))
				{
					uri = null;
				}
				else
				{
					uri = StringImpl.substring(uri, StringImpl.length(filter_uri));
					if (StringImpl.charAt(uri, 0) != '/')
					{
						uri = new StringBuffer().append("/").append(uri).ToString();
					}
				}
				if (StringImpl.startsWith(filter_uri, this.servlet_context.uri))
				{
					filter_uri = Utils.concatURIs("/", StringImpl.substring(filter_uri, StringImpl.length(this.servlet_context.uri)));
				}
				return this.process_servlet_chain(uri, filter_uri, filter_servlets);
			}
			string servlet_uri = ServletManager.findServlet(uri);
			if (servlet_uri != null)
			{
				if (StringImpl.length(uri) == StringImpl.length(servlet_uri))
				{
					uri = null;
				}
				else
				{
					uri = StringImpl.substring(uri, StringImpl.length(servlet_uri));
					if (StringImpl.charAt(uri, 0) != '/')
					{
						uri = new StringBuffer().append("/").append(uri).ToString();
					}
				}
				string servlets = ServletManager.getServlet(servlet_uri);
				if (StringImpl.startsWith(servlet_uri, this.servlet_context.uri))
				{
					servlet_uri = Utils.concatURIs("/", StringImpl.substring(servlet_uri, StringImpl.length(this.servlet_context.uri)));
				}
				return this.process_servlet_chain(uri, servlet_uri, servlets);
			}
			this.response.sendError(HttpServletResponse.SC_NOT_IMPLEMENTED);
			return false;
		}

		/// <summary>
		/// Repeatedly looks up a servlet registered for the response's current content type and
		/// runs it on the buffered output, replacing the buffer with its output. The loop ends when
		/// there is no content type, when a pass leaves the type unchanged (compared
		/// case-insensitively), when loading fails (404 and break), or when in_servlet_chain reads
		/// false. Example: "text/x-foo" mapped to a servlet that sets "text/html". If "text/html"
		/// is unmapped, the next pass finds the type unchanged and stops.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/lang/Exception;")]
		private void process_mime_chain(java.io.ByteArrayOutputStream bos)
		{
			string content_type = this.response.getContentType();
			if (content_type == null)
			{
				return;
			}
			string previous_content_type;
			do
			{
				previous_content_type = content_type;
				string mime_servlet = ServletManager.getMime(content_type);
				if (mime_servlet != null)
				{
					try
					{
						this.servlet_instance = ServletManager.loadServlet(this.servlet_context, mime_servlet);
					}
					catch (ClassNotFoundException)
					{
						this.response.sendError(HttpServletResponse.SC_NOT_FOUND, fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Servlet"), mime_servlet));
						break;
					}
					catch (javax.servlet.UnavailableException x)
					{
						this.response.iStatus = 503;
						int unavailable_seconds = x.getUnavailableSeconds();
						if (unavailable_seconds >= 0)
						{
							this.response.setIntHeader("Retry-After", unavailable_seconds);
						}
						throw;
					}
					if (this.servlet_instance == null)
					{
						this.response.sendError(HttpServletResponse.SC_NOT_FOUND, fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Servlet"), mime_servlet));
						break;
					}
					this.response.setStatus(HttpServletResponse.SC_OK);
					sbyte[] data = bos.toByteArray();
					this.request.requestInputStream._init(new java.io.ByteArrayInputStream(data));
					this.request.requestInputStream.setBytesAvailable(data.Length);
					this.request.headers.clear();
					java.util.Enumeration enumeration = this.response.headers.keys();
					while (enumeration.hasMoreElements())
					{
						string header_name = (string)enumeration.nextElement();
						object value = this.response.headers.@get(header_name);
						this.request.headers.put(Request.normalizeName(header_name), value);
					}
					bos.reset();
					this.response.responseOutputStream._init(bos);
					this.request.whichInputStream = Request.NONE;
					this.response.whichOutputStream = Response.NONE;
					try
					{
						object servlet_lock = this.servlet_instance.servlet;
						if (this.servlet_instance.servlet is javax.servlet.SingleThreadModel)
						{
							Monitor.Enter(servlet_lock);
							try
							{
								this.servlet_instance.servlet.service(this.request, this.response);
							}
							finally
							{
								Monitor.Exit(servlet_lock);
							}
						}
						else
						{
							this.servlet_instance.servlet.service(this.request, this.response);
						}
					}
					catch (javax.servlet.UnavailableException ex)
					{
						string servlet_name = this.servlet_instance.config.name;
						int unavailable_seconds = ex.getUnavailableSeconds();
						ServletManager.unavailable_servlets.put(servlet_name, new Delay(unavailable_seconds));
						this.response.iStatus = 503;
						if (ex.isPermanent())
						{
							ServletManager.unloadServlet(this.servlet_context, servlet_name);
						}
						if (unavailable_seconds >= 0)
						{
							this.response.setIntHeader("Retry-After", unavailable_seconds);
						}
						throw;
					}
					this.response.flush();
					this.response.responseWriter = null;
					if (!this.in_servlet_chain)
					{
						break;
					}
				}
				content_type = this.response.getContentType();
			}
			while (content_type != null && !StringImpl.equalsIgnoreCase(previous_content_type, content_type));
		}

		/// <summary>
		/// Looks up a realm entry of the form "realmName&amp;acl,acl,...". No entry means open
		/// access. An empty entry, no '&amp;', no recognised ACL kinds, or a realm that fails to
		/// load gives 401. Example: "Staff&amp;group.admins,hostname.gate" requires both a computer
		/// check and a user check to pass.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/lang/Exception;")]
		private bool canAccess(string uri)
		{
			string realm_entry = RealmManager.getRealm(uri);
			if (realm_entry == null)
			{
				return true;
			}
			realm_entry = StringImpl.trim(realm_entry);
			if (StringImpl.length(realm_entry) == 0)
			{
				this.response.sendError(401);
				return false;
			}
			int separator_index = StringImpl.indexOf(realm_entry, '&');
			if (separator_index == -1)
			{
				this.response.sendError(401, fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Realm"), realm_entry));
				return false;
			}
			string realm_name = StringImpl.substring(realm_entry, 0, separator_index);
			string acls = StringImpl.substring(realm_entry, separator_index + 1);
			bool has_computers = RequestHandler.containsComputers(acls);
			bool has_users = RequestHandler.containsUsers(acls);
			if (!has_computers && !has_users)
			{
				this.response.sendError(401);
				return false;
			}
			try
			{
				this.realm_instance = RealmManager.loadRealm(realm_name);
			}
			catch (ClassNotFoundException)
			{
				this.response.sendError(401, fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Realm"), realm_name));
				return false;
			}
			if (this.realm_instance == null)
			{
				this.response.sendError(401, fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Realm"), realm_name));
				return false;
			}
			bool authenticated = false;
			string requestMethod = this.request.getMethod();
			if (has_computers)
			{
				string remote_host;
				// With dns_lookup on, the request's stored remote host is used; otherwise the name
				// comes from the socket's InetAddress.
				if (fenvozo.dns_lookup)
				{
					remote_host = this.request.getRemoteHost();
				}
				else
				{
					remote_host = this.socket.getInetAddress().getHostName();
				}
				string remoteAddr = this.request.getRemoteAddr();
				object realm_lock = this.realm_instance;
				// Realms implementing SingleThreadModel are locked while authenticating, like
				// servlets.
				if (this.realm_instance is javax.servlet.SingleThreadModel)
				{
					Monitor.Enter(realm_lock);
					try
					{
						authenticated = this.realm_instance.authenticateComputer(acls, remote_host, remoteAddr, requestMethod);
					}
					finally
					{
						Monitor.Exit(realm_lock);
					}
				}
				else
				{
					authenticated = this.realm_instance.authenticateComputer(acls, remote_host, remoteAddr, requestMethod);
				}
				if (!authenticated)
				{
					this.response.sendError(401);
					return false;
				}
			}
			if (has_users)
			{
				// Only Basic credentials are handled, and any other scheme leaves authenticated
				// false. The decoded bytes use the request charset, then default_charset, then the
				// platform default. The user is the text before the first ':' and the password is
				// everything after it, so "u:p:q" gives user "u" and password "p:q". Missing parts
				// become "".
				authenticated = false;
				string header = this.request.getHeader("Authorization");
				if (header != null)
				{
					string auth_type = global::velmeren.lang.DString.extract(header, ' ', 0);
					if (StringImpl.equalsIgnoreCase(auth_type, "Basic"))
					{
						separator_index = StringImpl.indexOf(header, ' ');
						string credentials = StringImpl.substring(header, separator_index + 1);
						sbyte[] decoded = global::velmeren.net.Codecs.base64Decode(StringImpl.getBytes(credentials));
						string charset = this.request.getCharset();
						if (charset == null)
						{
							charset = fenvozo.default_charset;
						}
						if (charset == null)
						{
							credentials = StringImpl.createString(decoded);
						}
						else
						{
							credentials = StringImpl.createString(decoded, charset);
						}
						string user = global::velmeren.lang.DString.extract(credentials, ':', 0);
						if (user == null)
						{
							user = "";
						}
						separator_index = StringImpl.indexOf(credentials, ':');
						string password = separator_index == -1 ? null : StringImpl.substring(credentials, separator_index + 1);
						if (password == null)
						{
							password = "";
						}
						// These are set before the realm check, so they stay on the request even
						// when authentication then fails.
						this.request.setHeader("Remote-User", user);
						this.request.auth_user = user;
						this.request.auth_password = password;
						this.request.auth_type = auth_type;
						object realm_lock = this.realm_instance;
						if (this.realm_instance is javax.servlet.SingleThreadModel)
						{
							Monitor.Enter(realm_lock);
							try
							{
								authenticated = this.realm_instance.authenticateUser(acls, user, password, requestMethod);
							}
							finally
							{
								Monitor.Exit(realm_lock);
							}
						}
						else
						{
							authenticated = this.realm_instance.authenticateUser(acls, user, password, requestMethod);
						}
					}
				}
				if (!authenticated)
				{
					// Builds a challenge such as "Basic realm=\"Staff\"" so the client can prompt
					// for credentials and retry.
					java.lang.StringBuffer challenge = new java.lang.StringBuffer("Basic");
					challenge.append(" realm=\"");
					challenge.append(realm_name);
					challenge.append("\"");
					this.response.setHeader("WWW-Authenticate", challenge.ToString());
					this.response.sendError(401);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Called once per connection, before the request loop, to bind both objects to the new
		/// socket.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/lang/Exception;")]
		private void init()
		{
			this.request.init(this.socket);
			this.response.init(this.socket);
		}

		/// <summary>
		/// Per-request reset run at the end of nextRequest, so the next keep-alive request starts
		/// without the previous context, realm or chain flag; servlet_instance is not cleared here.
		/// </summary>
		[JavaFlags(0x12)]
		private void _wrapup()
		{
			this.in_servlet_chain = false;
			this.isAuthenticated = false;
			this.realm_instance = null;
			this.servlet_context = null;
			this.request._wrapup();
			this.response._wrapup();
		}

		/// <summary>
		/// Writes one access log entry when access logging is on. contentLength is the number of
		/// bytes written to the response stream, requestLength the number read from the request
		/// stream, and responseTime is measured from startTime.
		/// </summary>
		[JavaFlags(0x12)]
		private void log()
		{
			if (fenvozo.logAccess && this.request != null)
			{
				AccessLogEntry entry = new AccessLogEntry();
				entry.remoteAddress = this.request.getRemoteAddr();
				entry.remoteHost = this.request.getRemoteHost();
				entry.timestamp = java.lang.System.currentTimeMillis();
				entry.remoteUser = this.request.getRemoteUser();
				entry.host = this.request.getServerName();
				entry.port = this.request.getServerPort();
				entry.localAddress = this.request.getLocalAddr();
				entry.contentLength = this.response.responseOutputStream.getBytesWritten();
				entry.requestLength = this.request.requestInputStream.getBytesRead();
				entry.responseTime = entry.timestamp - this.startTime;
				entry.statusCode = this.response.iStatus;
				entry.errorCode = 0;
				entry.requestMethod = this.request.getMethod();
				entry.baseURI = this.request.getRequestURI();
				entry.requestURI = this.request.raw_request_uri;
				entry.queryString = this.request.getQueryString();
				entry.userAgent = this.request.getHeader("User-Agent");
				entry.referer = this.request.getHeader("Referer");
				entry.protocol = this.request.getProtocol();
				entry.serverService = "W3SVC";
				fenvozo.logger.log(entry);
			}
		}

		/// <summary>
		/// A session counts only if its id matches. The IP address check applies only when the
		/// store is not distributed and compares the stored address with the socket's. The source
		/// check requires the session to come from the same place (cookie or URL) it was created
		/// from. Finally the session's own isValid must hold.
		/// </summary>
		[JavaFlags(0x12)]
		private bool isSessionValid(string session_id, Session session, int session_source)
		{
			if (!StringImpl.equals(session_id, session.id))
			{
				return false;
			}
			if (!fenvozo.sessionStore.isDistributed() && fenvozo.sessionCheckIpAddress && !session.remote_address.Equals(this.socket.getInetAddress()))
			{
				return false;
			}
			if (fenvozo.sessionCheckSessionSource && session_source != session.session_source)
			{
				return false;
			}
			return session.isValid();
		}

		/// <summary>
		/// Tries every cookie whose name equals sessionName case-insensitively, in order, and
		/// returns the first valid session. A session that is found but fails validation is
		/// invalidated before the next cookie is tried.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/lang/Exception;")]
		private Session getCookieSession()
		{
			javax.servlet.http.Cookie[] cookies = this.request.cookies;
			if (cookies == null || cookies.Length == 0)
			{
				return null;
			}
			int count = cookies.Length;
			for (int i = 0; i < count; i++)
			{
				javax.servlet.http.Cookie cookie = cookies[i];
				if (!StringImpl.equalsIgnoreCase(cookie.getName(), fenvozo.sessionName))
				{
					continue;
				}
				string value = cookie.getValue();
				Session session = fenvozo.sessionStore.getSession(this.servlet_context, value);
				if (session != null)
				{
					if (this.isSessionValid(value, session, Constants.SESSION_SOURCE_COOKIE))
					{
						return session;
					}
					session._invalidate();
				}
			}
			return null;
		}

		/// <summary>
		/// A cookie session takes precedence over a URL session. The chosen session is touched with
		/// access() and its source recorded; with neither, the source is UNKNOWN.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/lang/Exception;")]
		private void setSession()
		{
			this.request.session = this.getCookieSession();
			if (this.request.session == null)
			{
				this.request.session = this.getUrlSession();
				if (this.request.session == null)
				{
					this.request.session_source = Constants.SESSION_SOURCE_UNKNOWN;
				}
				else
				{
					this.request.session_source = Constants.SESSION_SOURCE_URL;
					this.request.session.access();
				}
			}
			else
			{
				this.request.session_source = Constants.SESSION_SOURCE_COOKIE;
				this.request.session.access();
			}
		}

		[JavaFlags(0x12)]
		private void reset_keep_alive()
		{
			if (this.canKeepAlive())
			{
				this.keepAlive = true;
			}
			else
			{
				this.keepAlive = false;
			}
		}

		/// <summary>
		/// Keep-alive needs the configuration flag and a server protocol version other than 0.
		/// </summary>
		[JavaFlags(0x14)]
		public bool canKeepAlive()
		{
			return fenvozo.keepAlive && fenvozo.server_protocol_version != 0;
		}

		/// <summary>
		/// Sends the 100 Continue reply only when both the server and request protocol versions are
		/// above 0 and the Expect header equals "100-continue" case-insensitively. It uses _write
		/// and _flush on the raw stream, so no response headers are sent yet.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/io/IOException;")]
		private void processExpect()
		{
			if (fenvozo.server_protocol_version != 0 && this.request.server_protocol_version > 0)
			{
				string header = this.request.getHeader("Expect");
				if (header != null && StringImpl.equalsIgnoreCase(header, "100-continue"))
				{
					this.response.responseOutputStream._write(RequestHandler.ACK);
					this.response.responseOutputStream._flush();
				}
			}
		}

		/// <summary>
		/// Matching is done on trimmed, lower-cased entries, so " IP_Address.1.2.3.4" counts as a
		/// computer ACL.
		/// </summary>
		[JavaFlags(0x1a)]
		private static bool containsComputers(string acls)
		{
			int count = global::velmeren.lang.DString.dcount(acls, ',');
			for (int i = 0; i < count; i++)
			{
				string acl = StringImpl.toLowerCase(StringImpl.trim(global::velmeren.lang.DString.extract(acls, ',', i)));
				if (StringImpl.startsWith(acl, "hostname.") || StringImpl.startsWith(acl, "ip_address.") || StringImpl.startsWith(acl, "ip_range."))
				{
					return true;
				}
			}
			return false;
		}

		[JavaFlags(0x1a)]
		private static bool containsUsers(string acls)
		{
			int count = global::velmeren.lang.DString.dcount(acls, ',');
			for (int i = 0; i < count; i++)
			{
				string acl = StringImpl.toLowerCase(StringImpl.trim(global::velmeren.lang.DString.extract(acls, ',', i)));
				if (StringImpl.startsWith(acl, "user.") || StringImpl.startsWith(acl, "group."))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Keeps serving connections until a stop is requested, but finishes any socket it still
		/// holds. If obtaining a socket fails, it retries unless stopping. IOExceptions during
		/// processing are not logged, while other exceptions are. The finally block always flushes,
		/// closes the socket, closes the debug logs, clears the socket under lock and reports the
		/// connection as free.
		/// </summary>
		public void run()
		{
			while (!fenvozo.stop_request_processor || this.socket != null)
			{
				try
				{
					if (fenvozo.socket_source == 0)
					{
						lock (this)
						{
							// Waits in a loop so a wake-up without a socket re-checks the stop
							// flag; leaving with no socket means a stop was requested.
							while (this.socket == null && !fenvozo.stop_request_processor)
							{
								Monitor.Wait(this);
							}
						}
						if (this.socket == null)
						{
							break;
						}
						fenvozo.connectionUsed(this, true);
					}
					else
					{
						// Source 1 takes sockets from the shared request queue, and any other
						// non-zero source accepts from server_socket; a null socket ends the
						// worker.
						java.net.Socket next = fenvozo.socket_source == 1 ? fenvozo.requestQueue.next() : this.server_socket.accept();
						if (next == null)
						{
							break;
						}
						this.socket = next;
						fenvozo.connectionUsed(this, true);
					}
				}
				catch (global::System.Exception)
				{
					if (fenvozo.stop_request_processor)
					{
						break;
					}
					continue;
				}
				try
				{
					this.socket.setSoTimeout(fenvozo.socket_timeout);
					// A negative linger leaves the default, and buffer sizes are applied only when
					// positive.
					if (fenvozo.linger >= 0)
					{
						this.socket.setSoLinger(true, fenvozo.linger);
					}
					this.socket.setTcpNoDelay(fenvozo.nodelay);
					if (fenvozo.socket_send_buffer_size > 0)
					{
						this.socket.setSendBufferSize(fenvozo.socket_send_buffer_size);
					}
					if (fenvozo.socket_receive_buffer_size > 0)
					{
						this.socket.setReceiveBufferSize(fenvozo.socket_receive_buffer_size);
					}
					this.reset_keep_alive();
					if (fenvozo.debug)
					{
						new java.io.File(Constants.DEBUG_LOG_BASEDIR).mkdirs();
						// Debug file names combine the current time in milliseconds with this
						// handler's hash code, with ".request" and ".response" suffixes.
						string name = Utils.concatPaths(Constants.DEBUG_LOG_BASEDIR, java.lang.System.currentTimeMillis() + "_" + this.GetHashCode());
						this.debug_log_request_os = new java.io.BufferedOutputStream(new java.io.FileOutputStream(name + ".request"));
						this.debug_log_response_os = new java.io.BufferedOutputStream(new java.io.FileOutputStream(name + ".response"));
					}
					this.processRequest();
				}
				catch (global::System.Exception x)
				{
					if (!(x is java.io.IOException) && !(x is global::System.IO.IOException))
					{
						fenvozo.logger.log(java.lang.Throwable.wrap(x), x.Message);
					}
				}
				finally
				{
					try
					{
						this.response.responseOutputStream._flush();
					}
					catch (global::System.Exception)
					{
					}
					try
					{
						this.socket.close();
					}
					catch (global::System.Exception)
					{
					}
					if (this.debug_log_request_os != null)
					{
						this.debug_log_request_os.close();
						if (this.debug_log_response_os != null)
						{
							this.debug_log_response_os.close();
						}
						this.debug_log_request_os = null;
						this.debug_log_response_os = null;
					}
					lock (this)
					{
						this.socket = null;
					}
					fenvozo.connectionUsed(this, false);
				}
			}
		}

		/// <summary>
		/// Handles one request and returns false only at end of stream or after a header limit
		/// error. Blank lines before the request line are skipped. An empty read that consumes no
		/// bytes means the peer has closed, which returns false.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/lang/Exception;")]
		private bool nextRequest()
		{
			string line;
			this.response.iStatus = HttpServletResponse.SC_OK;
			this.request.setServerProtocolVersion(0);
			try
			{
				do
				{
					long before = this.request.requestInputStream.getBytesRead();
					line = this.request.requestInputStream._readHeader(true);
					if (StringImpl.length(line) == 0 && this.request.requestInputStream.getBytesRead() == before)
					{
						return false;
					}
				}
				while (StringImpl.length(StringImpl.trim(line)) == 0);
				this.startTime = java.lang.System.currentTimeMillis();
				// Words are split on spaces and tabs. A missing URI defaults to "/" and a missing
				// protocol to "HTTP/0.9". The request's protocol version is forced to 0 when the
				// server version is 0.
				string[] words = StringImpl.trim(line).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				this.request.request_method = words[0];
				this.request.raw_request_uri = words.Length > 1 ? words[1] : "/";
				this.request.server_protocol = words.Length > 2 ? words[2] : "HTTP/0.9";
				this.request.setServerProtocolVersion(fenvozo.server_protocol_version == 0 ? 0 : Utils.parseServerProtocolVersion(this.request.server_protocol));
				int count = 0;
				while (StringImpl.length(line = this.request.requestInputStream._readHeader(false)) > 0)
				{
					// With a limit of 100, the 101st header sets 413 and throws; lines without a
					// colon at position 1 or later are ignored.
					if (fenvozo.max_request_header_count >= 0 && ++count > fenvozo.max_request_header_count)
					{
						this.response.setStatus(413);
						throw new java.io.IOException(fenvozo.local_strings.getLocalString("err.request_header_count_exceeds_maximum_request_header_count", StringImpl.valueOf(fenvozo.max_request_header_count)));
					}
					int colon = StringImpl.indexOf(line, ':');
					if (colon > 0)
					{
						this.addRequestHeader(StringImpl.trim(StringImpl.substring(line, 0, colon)), StringImpl.trim(StringImpl.substring(line, colon + 1)));
					}
				}
			}
			catch (java.io.IOException)
			{
				// Only a 413 or 414 status already set turns the IOException into an error
				// response; any other IOException is rethrown to run, which closes the connection.
				if (this.response.iStatus != 413 && this.response.iStatus != 414)
				{
					throw;
				}
				this.keepAlive = false;
				this.response.sendError(this.response.iStatus);
				this.response.flush();
				this.log();
				this._wrapup();
				return false;
			}
			try
			{
				string uri = this.request.raw_request_uri;
				int index = StringImpl.indexOf(uri, '?');
				if (index != -1)
				{
					this.request.query_string = StringImpl.substring(uri, index + 1);
					uri = StringImpl.substring(uri, 0, index);
				}
				if (StringImpl.startsWith(uri, "http://") || StringImpl.startsWith(uri, "https://"))
				{
					index = StringImpl.indexOf(uri, '/', StringImpl.indexOf(uri, "//") + 2);
					uri = index == -1 ? "/" : StringImpl.substring(uri, index);
				}
				this.url_session_id = null;
				// With sessionName "sid", "/a;sid=xyz" sets url_session_id to "xyz" and the path
				// to "/a". Everything after "=" is taken as the id. This split happens before URL
				// decoding, so encoded characters cannot create a split.
				string session_parameter = ";" + fenvozo.sessionName + "=";
				index = StringImpl.indexOf(uri, session_parameter);
				if (index != -1)
				{
					this.url_session_id = StringImpl.substring(uri, index + StringImpl.length(session_parameter));
					uri = StringImpl.substring(uri, 0, index);
				}
				this.request.request_uri = Utils.normalizeURI(Utils.decodeURL(uri, "UTF-8"));
				java.net.Socket s = this.socket;
				this.request.remote_addr = s.getInetAddress().getHostAddress();
				this.request.remote_host = fenvozo.dns_lookup ? s.getInetAddress().getHostName() : this.request.remote_addr;
				this.request.local_addr = s.getLocalAddress().getHostAddress();
				this.request.server_software = fenvozo.SERVER_SOFTWARE;
				this.request.server_port = fenvozo.port;
				string host = this.request.getHeader("Host");
				if (host == null || StringImpl.length(host) == 0)
				{
					this.request.server_name = this.request.local_addr;
				}
				else
				{
					// A port is taken only if the last ':' comes after any ']'. So "h:8080" gives
					// port 8080, "[::1]" gives none, and "[::1]:81" gives 81. A non-numeric port
					// makes parseInt throw, which leads to a 500 below.
					index = StringImpl.lastIndexOf(host, ':');
					if (index > StringImpl.lastIndexOf(host, ']'))
					{
						this.request.server_port = Integer.parseInt(StringImpl.substring(host, index + 1));
						host = StringImpl.substring(host, 0, index);
					}
					this.request.server_name = host;
				}
				this.request.cookies = Utils.parseCookieHeader(this.request.getHeader("Cookie"));
				int content_length = this.request.getContentLength();
				// An over-limit body gets 413 and ends keep-alive, since the body is never read.
				// Otherwise reads are capped at Content-Length, with a negative value treated as
				// 0.
				if (fenvozo.max_request_content_length >= 0 && content_length > fenvozo.max_request_content_length)
				{
					this.keepAlive = false;
					this.response.sendError(413, fenvozo.local_strings.getLocalString("err.request_content_length_exceeds_maximum_request_content_length", StringImpl.valueOf(fenvozo.max_request_content_length)));
				}
				else
				{
					this.request.requestInputStream.setBytesAvailable(content_length < 0 ? 0 : content_length);
					string connection = this.request.getHeader("Connection");
					if (connection != null && StringImpl.equalsIgnoreCase(connection, "close"))
					{
						this.keepAlive = false;
					}
					// The context is resolved before access checks and session lookup, because
					// sessions are looked up per context.
					this.servlet_context = ServletContextManager.getServletContext(this.request.request_uri);
					if (this.canAccess(this.request.request_uri))
					{
						this.isAuthenticated = this.realm_instance != null;
						this.setSession();
						if (fenvozo.servlet_chaining)
						{
							this.process_servlet_chain(this.request.request_uri);
						}
						else
						{
							this.process_servlet(this.request.request_uri);
						}
					}
				}
			}
			catch (global::System.Exception x)
			{
				// Any dispatch failure ends keep-alive. An UnavailableException already set 503,
				// so only Content-Length is removed; other exceptions are logged with the raw URI
				// and answered with 500 if headers are still unsent.
				this.keepAlive = false;
				if (!(x is javax.servlet.UnavailableException))
				{
					fenvozo.logger.log(java.lang.Throwable.wrap(x), this.request.raw_request_uri);
					if (!this.response.headersSent)
					{
						this.response.sendError(500);
					}
				}
				else if (!this.response.headersSent)
				{
					this.response.headers.remove("Content-Length");
				}
			}
			this.response.flush();
			this.log();
			// Any unread body is drained in BUF_SIZE chunks so the next request line is read from
			// the right place on the connection.
			if (this.keepAlive)
			{
				while (this.request.requestInputStream.skip(Constants.BUF_SIZE) > 0)
				{
				}
			}
			this._wrapup();
			return true;
		}

		[JavaFlags(0x12)]
		private void addRequestHeader(string name, string value)
		{
			// The value is wrapped as a one-element array and merged through Utils.mergeParameters
			// instead of put, so Utils.mergeParameters decides what happens when a header name
			// repeats.
			java.util.Hashtable header = new java.util.Hashtable();
			header.put(Request.normalizeName(name), new string[] { value });
			Utils.mergeParameters(this.request.headers, header);
		}

		/// <summary>
		/// Same lookup as the cookie path, but for the single id taken from the URL; a session that
		/// fails validation is invalidated and null is returned.
		/// </summary>
		[JavaFlags(0x12), JavaThrownExceptions("1;java/lang/Exception;")]
		private Session getUrlSession()
		{
			if (this.url_session_id == null)
			{
				return null;
			}
			Session session = fenvozo.sessionStore.getSession(this.servlet_context, this.url_session_id);
			if (session == null)
			{
				return null;
			}
			if (this.isSessionValid(this.url_session_id, session, Constants.SESSION_SOURCE_URL))
			{
				return session;
			}
			session._invalidate();
			return null;
		}

		/// <summary>
		/// Clearing keepAlive makes processRequest stop after the current request; the flush pushes
		/// out whatever response output is pending.
		/// </summary>
		public void shutdown()
		{
			this.keepAlive = false;
			this.response.flush();
		}
	}
}
