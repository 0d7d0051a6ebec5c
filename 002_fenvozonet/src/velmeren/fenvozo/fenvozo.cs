/*
 * Runs the server's whole lifecycle from static state. main loops through start, wait and stop for
 * as long as shutdown asks for a restart. start reads the .ini files into the public statics, then
 * creates the logger, session store and socket handler from "class?parameters" entries, opens the
 * server socket, preloads servlets and realms, and starts the handler threads. socket_source picks
 * how sockets reach handlers: an accept thread hands each one to an idle handler, or queues it, or
 * each handler gets the server socket and no accept thread runs. stop tears everything down within
 * shutdown_delay.
 */
using System;
using System.Threading;
using com.ms.vjsharp.lang;
using java.util;
using velmeren.lang;

namespace velmeren.fenvozo
{
	/// <summary>
	/// The server's main class: holds the whole configuration read from the .ini files as statics,
	/// starts the logger, the session store, the listening socket and the request handlers,
	/// and stops or restarts them on shutdown().
	/// </summary>
	public sealed class fenvozo
	{
		/// <summary>
		/// The name and version reported by getLogo, getReleaseInfo and the start and stop log
		/// messages.
		/// </summary>
		public const string SERVER_SOFTWARE = "fenvozo/2.2";

		// configuration tables
		public static Hashtable server, aliases, servlets, servlet_contexts, hosts, mimetypes, locales, messages, realms, resources, dbpools;
		/// <summary>
		/// The messages template as bytes, loaded on each start after the configuration is read.
		/// </summary>
		public static sbyte[] error_message_template;
		/// <summary>
		/// When adminID is empty, which is its default, verifyAdminLogin refuses every login.
		/// </summary>
		public static string adminID, adminPW;
		/// <summary>
		/// Built from the comma list in "default", with each entry trimmed; it defaults to the
		/// single page index.html.
		/// </summary>
		public static string[] default_pages;
		public static int input_buffer_size, output_buffer_size, max_request_header_length, max_request_header_count, max_request_content_length;
		public static string basedir, configdir, contextdir, templatesdir, file_encoding;
		/// <summary>
		/// True when the base directory ends in .zip or .jar, in any case.
		/// </summary>
		public static bool inArchive;
		/// <summary>
		/// Set to -1 when server_protocol is blank; otherwise it holds the value Utils parses from
		/// it.
		/// </summary>
		public static int server_protocol_version;
		public static bool shell, dns_lookup, servlet_chaining, remote_admin, obscure_server, multiline_request_headers, content_negotiation, send_vary, ssl, debug;
		public static string default_language, default_charset;
		public static Locale default_locale;
		public static string[] default_content_encoding, default_content_type;
		public static Hashtable content_encodings, content_types;
		/// <summary>
		/// socket_timeout and shutdown_delay are read as configured values multiplied by
		/// Constants.SECOND. stop uses shutdown_delay as milliseconds.
		/// </summary>
		public static int port, backlog, socket_timeout, linger, socket_send_buffer_size, socket_receive_buffer_size, shutdown_delay;
		public static string ip_address;
		public static bool nodelay, wait_on_full;
		public static bool keepAlive;
		public static int keepAliveRequests, keepAliveTimeout;
		/// <summary>
		/// Set to -1 when keepAliveTimeout is negative; otherwise it is keepAliveTimeout multiplied
		/// by Constants.SECOND.
		/// </summary>
		public static long keepAliveTimeoutMillis;
		public static int socket_source; // 0 main, 1 queue, 2 worker
		/// <summary>
		/// These counters change only under the handlers lock. connections is the number of
		/// handlers started, with at least one. maxConnections below 0 means no limit.
		/// actualConnections counts the handlers created, and usedConnections counts those holding
		/// a connection.
		/// </summary>
		public static int connections, maxConnections, actualConnections, usedConnections;
		/// <summary>
		/// The wait between two passes of checkConnectionPools, filled in by readConfig.
		/// </summary>
		public static long connection_pool_interval;
		public static Hashtable connection_pools;

		// sessions
		public static SessionStore sessionStore;
		public static string sessionName, sessionComment, sessionDomain, sessionPath;
		/// <summary>
		/// sessionTimeout is -1 when the configured timeout is negative. sessionInterval is the
		/// configured minutes multiplied by Constants.MINUTE.
		/// </summary>
		public static long sessionTimeout, sessionInterval;
		public static int sessionSource, sessionMaxAge;
		public static bool sessionCheckIpAddress, sessionCheckSessionSource, sessionSecure;

		// logging
		public static Logger logger;
		/// <summary>
		/// All three flags default to true when logger.ini leaves them blank.
		/// </summary>
		public static bool logAccess, logErrors, logEvents;

		// run time state
		public static velmeren.fenvozo.admin.LocalStrings local_strings;
		/// <summary>
		/// shutdown sets all three flags and start clears them. stop_request_processor ends main's
		/// wait and the accept loop, and termination_flag ends the pool checker.
		/// </summary>
		public static volatile bool stop_request_processor, termination_flag, stop_flag;
		public static long start_time;
		public static SocketHandler socketHandler;
		public static java.net.ServerSocket serverSocket;
		public static RequestQueue requestQueue;
		/// <summary>
		/// handlers and threads grow together in addHandler, so one index refers to a handler and
		/// its thread. stop depends on that pairing.
		/// </summary>
		public static Vector handlers;
		private static Vector threads;
		private static Thread acceptThread;
		/// <summary>
		/// Set by shutdown. Only Constants.RESTART makes main run start again.
		/// </summary>
		private static int exit_code;
		/// <summary>
		/// The monitor that main and checkConnectionPools wait on and that shutdown pulses.
		/// </summary>
		private static readonly object stop_lock = new object();

		public static void Main(string[] args)
		{
			// Forwards to main, which holds the actual startup loop.
			main(args);
		}

		public static void main(string[] args)
		{
			// Makes the legacy code page encodings available to Encoding lookups, which .NET Core
			// does not provide by default.
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
			// Cancelling the event keeps Ctrl+C from killing the process outright. The server goes
			// through shutdown and stop instead.
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; shutdown(Constants.STOP); };
			// The first argument, or the default directory, becomes an absolute path with no
			// trailing separator. For example, "site.zip\" becomes "...\site.zip", so the archive
			// test below matches.
			basedir = System.IO.Path.TrimEndingDirectorySeparator(System.IO.Path.GetFullPath(args.Length > 0 ? args[0] : Constants.DEFAULT_BASE_DIR));
			inArchive = basedir.ToLower().EndsWith(".zip") || basedir.ToLower().EndsWith(".jar");
			// Each pass reads the configuration again, because start calls readConfig.
			do
			{
				try
				{
					start();
				}
				catch (System.Exception e)
				{
					// A failed start prints the error and exits with code 1 without calling stop.
					java.lang.System.err.println(e.ToString());
					Environment.Exit(1);
				}
				lock (stop_lock)
				{
					// The loop returns at once if shutdown already ran before the wait, and waits
					// again after a wake-up that did not come from shutdown.
					while (!stop_request_processor)
						Monitor.Wait(stop_lock);
				}
				stop();
			}
			while (exit_code == Constants.RESTART);
			// Exits with the code given to shutdown, for example 0 for a plain stop.
			Environment.Exit(exit_code);
		}

		/// <summary>0 stops the server, 32767 restarts it with its configuration read again.</summary>
		public static void shutdown(int code)
		{
			// Taking stop_lock makes the new flags visible to main and the pool checker before
			// PulseAll wakes them.
			lock (stop_lock)
			{
				exit_code = code;
				stop_request_processor = termination_flag = stop_flag = true;
				Monitor.PulseAll(stop_lock);
			}
		}

		private static void start()
		{
			// Clears the previous run's flags. Resetting exit_code to STOP means a restart happens
			// again only if shutdown(RESTART) is called again.
			stop_request_processor = termination_flag = stop_flag = false;
			exit_code = Constants.STOP;
			local_strings = new velmeren.fenvozo.admin.LocalStrings("velmeren.fenvozo.LocalStrings");
			configdir = Utils.concatPaths(basedir, Constants.DEFAULT_CONFIG_DIR);
			file_encoding = "ISO-8859-1";
			// readConfig has to run first, because the pool, logger, session and socket steps
			// below read the tables and ports it fills in.
			readConfig();
			error_message_template = StringImpl.getBytes(Utils.getTemplate(Constants.MESSAGES_TEMPLATE));
			createConnectionPools();

			Hashtable logger_ini = Utils.getConfig(Constants.LOGGER_CONFIG_FILE);
			logAccess = getFlag(logger_ini, "log_access", true);
			logErrors = getFlag(logger_ini, "log_errors", true);
			logEvents = getFlag(logger_ini, "log_events", true);
			// The logger entry may carry parameters after "?". The logger gets them in init and
			// then runs on its own thread.
			logger = (Logger)newService(getString(logger_ini, "service", Constants.DEFAULT_LOGGER), out Hashtable logger_params);
			logger.init(logger_params);
			new java.lang.Thread(logger).start();

			Hashtable session_ini = Utils.getConfig(Constants.SESSION_CONFIG_FILE);
			sessionName = getString(session_ini, "name", Constants.DEFAULT_SESSION_ID);
			// The file gives minutes. For example, timeout 30 gives 30 * MINUTE, and any negative
			// value gives -1.
			int timeout = getInt(session_ini, "timeout", Constants.DEFAULT_SESSION_TIMEOUT / Constants.MINUTE);
			sessionTimeout = timeout < 0 ? -1 : (long)timeout * Constants.MINUTE;
			// Only "url", in any case, selects URL sessions; any other value selects cookies.
			sessionSource = StringImpl.equalsIgnoreCase(getString(session_ini, "source", Constants.DEFAULT_SESSION_SOURCE), "url") ? Constants.SESSION_SOURCE_URL : Constants.SESSION_SOURCE_COOKIE;
			sessionCheckIpAddress = getFlag(session_ini, "check_ip_address", false);
			sessionCheckSessionSource = getFlag(session_ini, "check_session_source", false);
			sessionComment = getString(session_ini, "comment", null);
			sessionDomain = getString(session_ini, "domain", null);
			sessionPath = getString(session_ini, "path", null);
			sessionMaxAge = getInt(session_ini, "max_age", Constants.DEFAULT_SESSION_MAX_AGE);
			sessionSecure = getFlag(session_ini, "secure", false);
			sessionInterval = (long)getInt(session_ini, "interval", Constants.DEFAULT_SESSION_STORE_INTERVAL / Constants.MINUTE) * Constants.MINUTE;
			sessionStore = (SessionStore)newService(getString(session_ini, "session_store", Constants.DEFAULT_SESSION_STORE_SERVICE), out Hashtable store_params);
			sessionStore.init(store_params);
			new java.lang.Thread(sessionStore).start();

			// Fresh tables on every start mean a restart never reuses servlet or realm instances
			// from the previous run.
			ServletManager.servlet_instances = new Hashtable();
			ServletManager.unavailable_servlets = new Hashtable();
			ServletContextManager.servlet_contexts = new Hashtable();
			RealmManager.realms = new Hashtable();

			socketHandler = (SocketHandler)newService(getString(server, "plain_socket_handler", Constants.DEFAULT_PLAIN_SOCKET_HANDLER), out Hashtable socket_params);
			socketHandler.init(socket_params);
			// ip_address is null when it is not configured.
			serverSocket = socketHandler.getServerSocket(port, backlog, ip_address);
			start_time = java.lang.System.currentTimeMillis();
			// Preloading runs after the server socket and the manager tables exist.
			preload();

			handlers = new Vector();
			threads = new Vector();
			acceptThread = null;
			requestQueue = new RequestQueue();
			actualConnections = usedConnections = 0;
			// At least one handler is started even if connections is 0 or negative.
			for (int i = 0; i < Math.Max(connections, 1); i++)
				addHandler();
			// No accept thread runs in worker mode (2). It is a background thread, so it cannot
			// keep the process alive.
			if (socket_source != 2)
			{
				acceptThread = new Thread(acceptConnections) { IsBackground = true, Name = "fenvozo-accept" };
				acceptThread.Start();
			}
			logger.log(local_strings.getLocalString("msg.server_started", SERVER_SOFTWARE, StringImpl.valueOf(port)));
		}

		private static void stop()
		{
			// The message depends on exit_code, so it distinguishes a restart from a stop.
			logger.log(local_strings.getLocalString(exit_code == Constants.RESTART ? "msg.server_restarting" : "msg.server_stopping", SERVER_SOFTWARE));
			// Closing the socket makes a blocked accept throw. The accept loop then sees
			// stop_request_processor and ends.
			try { serverSocket.close(); } catch (System.Exception) { }
			lock (handlers)
			{
				for (int i = 0; i < handlers.size(); i++)
				{
					RequestHandler handler = (RequestHandler)handlers.elementAt(i);
					// Wakes each handler waiting on its own monitor. The PulseAll on handlers
					// below also wakes the accept loop's wait for a free handler.
					lock (handler) { Monitor.PulseAll(handler); }
				}
				Monitor.PulseAll(handlers);
			}
			// A single deadline covers every join below. For example, with a 5000 ms delay and an
			// accept thread that takes 2000 ms to end, the handler threads share the remaining
			// 3000 ms in turn.
			long deadline = java.lang.System.currentTimeMillis() + shutdown_delay;
			if (acceptThread != null)
				acceptThread.Join(shutdown_delay);
			lock (handlers)
			{
				// In queue mode, a handler with no socket gets an interrupt, which wakes it if it
				// is blocked in a wait. Handlers serving a socket are left to finish.
				for (int i = 0; i < threads.size(); i++)
					if (socket_source == 1 && ((RequestHandler)handlers.elementAt(i)).socket == null)
						((Thread)threads.elementAt(i)).Interrupt();
			}
			for (int i = 0; i < threads.size(); i++)
				((Thread)threads.elementAt(i)).Join((int)Math.Max(0, deadline - java.lang.System.currentTimeMillis()));
			Enumeration names = ServletManager.servlet_instances.keys();
			while (names.hasMoreElements())
			{
				// Any exception from destroy is dropped, so one failing servlet cannot stop the
				// rest of the teardown.
				try { ((ServletInstance)ServletManager.servlet_instances.get(names.nextElement())).servlet.destroy(); } catch (System.Exception) { }
			}
			ServletContextManager.destroyAllServletContexts();
			names = RealmManager.realms.keys();
			while (names.hasMoreElements())
				RealmManager.unloadRealm((string)names.nextElement());
			sessionStore.destroy();
			socketHandler.destroy();
			// The logger is destroyed after the session store and socket handler, and the
			// connection pools are destroyed last.
			logger.destroy();
			names = connection_pools.keys();
			while (names.hasMoreElements())
				((velmeren.sql.ConnectionPool)connection_pools.get(names.nextElement())).destroy();
		}

		/// <summary>One connection pool per dbpools.ini line: "name = driver=..&url=..&user=..&password=..&init_size=..&max_size=..&timeout=..&<more properties>".</summary>
		private static void createConnectionPools()
		{
			// A new table on every start. The old checker thread compares its own reference
			// against this one.
			connection_pools = new Hashtable();
			Enumeration names = dbpools.keys();
			while (names.hasMoreElements())
			{
				string name = (string)names.nextElement();
				// parseParameters gives arrays of values; only the first value of each key is
				// kept.
				Hashtable parameters = Utils.parseParameters((string)dbpools.get(name));
				Properties info = new Properties();
				Enumeration keys = parameters.keys();
				while (keys.hasMoreElements())
				{
					string key = (string)keys.nextElement();
					info.put(key, ((string[])parameters.get(key))[0]);
				}
				// driver and url are removed from info, and the rest, including init_size,
				// max_size and timeout, goes to the pool as properties. For example, "db =
				// driver=D&url=U&user=a&max_size=10" gives init 0, max 10 and the default timeout.
				connection_pools.put(name, new velmeren.sql.ConnectionPool((string)info.remove("driver"), (string)info.remove("url"), info,
					getInt(info, "init_size", 0), getInt(info, "max_size", Constants.DEFAULT_CONNECTION_POOL_SIZE), getInt(info, "timeout", Constants.DEFAULT_CONNECTION_TIMEOUT)));
			}
			new Thread(checkConnectionPools) { IsBackground = true, Name = "fenvozo-pools" }.Start();
		}

		/// <summary>Closes the idle connections whose timeout has passed, every connection_pool_interval, until the server stops.</summary>
		private static void checkConnectionPools()
		{
			// Holds on to the table this thread was started with.
			Hashtable pools = connection_pools;
			while (true)
			{
				lock (stop_lock)
				{
					if (!termination_flag)
						Monitor.Wait(stop_lock, (int)Math.Min(connection_pool_interval, int.MaxValue));
					// The second test ends a checker from an earlier run that wakes only after
					// start has cleared termination_flag and built a new table.
					if (termination_flag || pools != connection_pools)
						return;
				}
				// The pools are checked outside stop_lock, so shutdown is never kept waiting by a
				// slow check.
				Enumeration e = pools.elements();
				while (e.hasMoreElements())
					((velmeren.sql.ConnectionPool)e.nextElement()).checkConnections();
			}
		}

		/// <summary>The pool of that name in dbpools.ini, or null.</summary>
		public static velmeren.sql.ConnectionPool getConnectionPool(string name)
		{
			return (velmeren.sql.ConnectionPool)connection_pools.get(name);
		}

		/// <summary>A connection of the pool of that name; throws when there is no such pool or it is exhausted.</summary>
		public static velmeren.sql.Connection getConnection(string pool_name)
		{
			velmeren.sql.ConnectionPool pool = getConnectionPool(pool_name);
			if (pool == null)
				throw new java.lang.Exception(local_strings.getLocalString("err.was_not_found", "connection_pool", pool_name));
			velmeren.sql.Connection connection = pool.getConnection();
			// The pool gives null when it has no connection to hand out, and this method turns
			// that into a SQLException.
			if (connection == null)
				throw new java.sql.SQLException("connection pool " + pool_name + " is exhausted");
			return connection;
		}

		/// <summary>Hands accepted sockets to the request handlers ("main" and "queue" socket sources).</summary>
		private static void acceptConnections()
		{
			while (!stop_request_processor)
			{
				java.net.Socket socket;
				try
				{
					socket = serverSocket.accept();
				}
				catch (System.Exception)
				{
					// Any accept failure, including the one that closing the socket in stop
					// causes, goes back to the flag test.
					continue;
				}
				if (socket_source == 1)
				{
					lock (handlers)
					{
						// Queue mode adds one handler when every handler is in use and the limit
						// allows another. It then queues the socket either way.
						if (usedConnections >= actualConnections && (maxConnections < 0 || actualConnections < maxConnections))
							addHandler();
					}
					requestQueue.add(socket);
					continue;
				}
				RequestHandler idle = null;
				lock (handlers)
				{
					// Main mode looks for a handler with no socket that is not busy, then tries to
					// add one. If wait_on_full is set, it waits 100 ms at a time, and
					// connectionUsed can wake it sooner.
					while (idle == null && !stop_request_processor)
					{
						for (int i = 0; i < handlers.size() && idle == null; i++)
						{
							RequestHandler handler = (RequestHandler)handlers.elementAt(i);
							if (handler.socket == null && !handler.busy)
								idle = handler;
						}
						if (idle == null && (maxConnections < 0 || actualConnections < maxConnections))
							idle = addHandler();
						if (idle == null && !wait_on_full)
							break;
						if (idle == null)
							Monitor.Wait(handlers, 100);
					}
					if (idle != null)
					{
						// busy is set under the lock before setSocket, so the next scan cannot
						// pick the same handler before it has taken the socket.
						idle.busy = true;
						idle.setSocket(socket);
					}
				}
				if (idle == null)
				{
					// A socket is refused when no handler is free and wait_on_full is off, or when
					// the server stopped while the loop was waiting.
					try { socket.close(); } catch (System.Exception) { }
				}
			}
		}

		private static RequestHandler addHandler()
		{
			// Only worker mode gives handlers the server socket; in the other modes they get null.
			RequestHandler handler = new RequestHandler(socket_source == 2 ? serverSocket : null);
			// acceptConnections calls this with the handlers lock held. start calls it before the
			// accept thread exists.
			handlers.addElement(handler);
			actualConnections++;
			// Thread names are numbered from the count, starting at fenvozo-handler-1.
			Thread thread = new Thread(handler.run) { IsBackground = true, Name = "fenvozo-handler-" + actualConnections };
			threads.addElement(thread);
			thread.Start();
			return handler;
		}

		/// <summary>Called by a request handler when it takes up or lets go of a connection.</summary>
		public static void connectionUsed(RequestHandler handler, bool used)
		{
			lock (handlers)
			{
				// Only a release clears busy; the accept loop sets it. PulseAll wakes the accept
				// loop if it is waiting for a free handler.
				usedConnections += used ? 1 : -1;
				if (!used)
					handler.busy = false;
				Monitor.PulseAll(handlers);
			}
		}

		private static void preload()
		{
			string names = getString(server, "preload_servlets", "");
			// Both lists are comma-separated, and blank entries are skipped. Servlets are loaded
			// into the "/" context.
			for (int i = 0, n = DString.dcount(names, ','); i < n; i++)
			{
				string name = StringImpl.trim(DString.extract(names, ',', i));
				if (StringImpl.length(name) > 0)
					ServletManager.loadServlet(ServletContextManager.getServletContext("/"), name);
			}
			names = getString(server, "preload_realms", "");
			for (int i = 0, n = DString.dcount(names, ','); i < n; i++)
			{
				string name = StringImpl.trim(DString.extract(names, ',', i));
				if (StringImpl.length(name) > 0)
					RealmManager.loadRealm(name);
			}
		}

		private static void readConfig()
		{
			server = Utils.getConfig(Constants.SERVER_CONFIG_FILE);
			mimetypes = Utils.getConfig(Constants.MIMETYPES_CONFIG_FILE);
			locales = Utils.getConfig(Constants.LOCALES_CONFIG_FILE);
			messages = Utils.getConfig(Constants.MESSAGES_CONFIG_FILE);
			aliases = Utils.getConfig(Constants.ALIASES_CONFIG_FILE);
			servlets = Utils.getConfig(Constants.SERVLETS_CONFIG_FILE);
			servlet_contexts = Utils.getConfig(Constants.SERVLET_CONTEXTS_CONFIG_FILE);
			hosts = Utils.getConfig(Constants.HOSTS_CONFIG_FILE);
			realms = Utils.getConfig(Constants.REALMS_CONFIG_FILE);
			resources = Utils.getConfig(Constants.RESOURCES_CONFIG_FILE);
			// Only the connection pool file may be missing; optionalConfig turns its absence into
			// an empty table.
			dbpools = optionalConfig(Constants.CONNECTION_POOLS_CONFIG_FILE);

			adminID = getString(server, "username", "");
			adminPW = getString(server, "password", "");
			string pages = getString(server, "default", "index.html");
			// For example, "index.html, index.htm" gives two trimmed entries in that order.
			default_pages = new string[DString.dcount(pages, ',')];
			for (int i = 0; i < default_pages.Length; i++)
				default_pages[i] = StringImpl.trim(DString.extract(pages, ',', i));
			contextdir = getString(server, "contextdir", Constants.DEFAULT_CONTEXT_DIR);
			templatesdir = Utils.getAbsolutePath(basedir, getString(server, "templatesdir", Constants.DEFAULT_TEMPLATES_DIR));
			input_buffer_size = getInt(server, "input_buffer_size", Constants.DEFAULT_INPUT_BUFFER_SIZE);
			output_buffer_size = getInt(server, "output_buffer_size", Constants.DEFAULT_OUTPUT_BUFFER_SIZE);
			max_request_header_length = getInt(server, "max_request_header_length", Constants.DEFAULT_REQUEST_HEADER_LENGTH);
			max_request_header_count = getInt(server, "max_request_header_count", Constants.DEFAULT_REQUEST_HEADER_COUNT);
			max_request_content_length = getInt(server, "max_request_content_length", Constants.DEFAULT_REQUEST_CONTENT_LENGTH);
			string protocol = getString(server, "server_protocol", "");
			server_protocol_version = StringImpl.length(protocol) == 0 ? -1 : Utils.parseServerProtocolVersion(protocol);
			shell = getFlag(server, "shell", false);
			dns_lookup = getFlag(server, "dns_lookup", false);
			servlet_chaining = getFlag(server, "servlet_chaining", false);
			remote_admin = getFlag(server, "remote_admin", false);
			obscure_server = getFlag(server, "obscure_server", false);
			multiline_request_headers = getFlag(server, "multiline_request_headers", false);
			content_negotiation = getFlag(server, "content_negotiation", false);
			send_vary = getFlag(server, "send_vary", false);
			debug = getFlag(server, "debug", false);
			default_language = getString(server, "default_language", null);
			default_charset = getString(server, "default_charset", null);
			// A missing language falls back to Constants.DEFAULT_LANGUAGE, while country and
			// variant default to empty.
			default_locale = new Locale(default_language ?? Constants.DEFAULT_LANGUAGE, getString(server, "default_country", ""), getString(server, "default_variant", ""));
			default_content_encoding = getPair(getString(server, "default_content_encoding", null));
			default_content_type = getPair(getString(server, "default_content_type", null));
			content_encodings = getSuffixes(getString(server, "content_encodings", ""));
			content_types = getSuffixes(getString(server, "content_types", ""));

			port = getInt(server, "port", Constants.DEFAULT_PORT);
			ip_address = getString(server, "ip_address", null);
			backlog = getInt(server, "backlog", Constants.DEFAULT_BACKLOG);
			connections = getInt(server, "connections", Constants.DEFAULT_CONNECTIONS);
			maxConnections = getInt(server, "max_connections", -1);
			string source = getString(server, "socket_source", "main");
			// "queue" gives 1 and "worker" gives 2, in any case. Any other value gives 0, main
			// mode.
			socket_source = StringImpl.equalsIgnoreCase(source, "queue") ? 1 : StringImpl.equalsIgnoreCase(source, "worker") ? 2 : 0;
			socket_timeout = getInt(server, "socket_timeout", Constants.DEFAULT_SOCKET_TIMEOUT / Constants.SECOND) * Constants.SECOND;
			linger = getInt(server, "linger", -1);
			nodelay = getFlag(server, "nodelay", false);
			wait_on_full = getFlag(server, "wait_on_full", true);
			socket_send_buffer_size = getInt(server, "socket_send_buffer_size", -1);
			socket_receive_buffer_size = getInt(server, "socket_receive_buffer_size", -1);
			shutdown_delay = getInt(server, "shutdown_delay", Constants.DEFAULT_SHUTDOWN_DELAY / Constants.SECOND) * Constants.SECOND;
			keepAlive = getFlag(server, "keep_alive", true);
			keepAliveRequests = getInt(server, "keep_alive_requests", Constants.MIN_KEEP_ALIVE_REQUESTS);
			keepAliveTimeout = getInt(server, "keep_alive_timeout", Constants.MIN_KEEP_ALIVE_TIMEOUT);
			keepAliveTimeoutMillis = keepAliveTimeout < 0 ? -1 : (long)keepAliveTimeout * Constants.SECOND;
			// The file gives seconds, which are multiplied by Constants.SECOND into the wait that
			// checkConnectionPools uses.
			connection_pool_interval = (long)getInt(server, "connection_pool_interval", Constants.DEFAULT_CONNECTION_POOL_INTERVAL / Constants.SECOND) * Constants.SECOND;
		}

		private static Hashtable optionalConfig(string filename)
		{
			try
			{
				return Utils.getConfig(filename);
			}
			catch (java.io.FileNotFoundException)
			{
				// Only FileNotFoundException is caught; any other failure from getConfig still
				// propagates.
				return new Hashtable();
			}
		}

		/// <summary>Creates the service a "class?parameters" entry names; its parameters come back parsed.</summary>
		private static object newService(string entry, out Hashtable parameters)
		{
			int qmark = StringImpl.indexOf(entry, '?');
			// For example, "a.B?x=1" parses "x=1" as the parameters and loads class a.B with its
			// no-argument constructor. An entry without "?" gets an empty table.
			parameters = qmark == -1 ? new Hashtable() : Utils.parseParameters(StringImpl.substring(entry, qmark + 1));
			string name = StringImpl.trim(qmark == -1 ? entry : StringImpl.substring(entry, 0, qmark));
			return java.lang.Class.forName(name).newInstance();
		}

		private static string[] getPair(string value)
		{
			if (value == null)
				return null;
			// Splits on whitespace. "gzip .gz" gives {"gzip", ".gz"}, a single word gives null,
			// and any words after the second are dropped.
			string[] words = value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			return words.Length < 2 ? null : new string[] { words[0], words[1] };
		}

		/// <summary>Parses "name .ext1 .ext2, name2 .ext3" into name -> suffixes.</summary>
		private static Hashtable getSuffixes(string value)
		{
			Hashtable result = new Hashtable();
			for (int i = 0, n = DString.dcount(value, ','); i < n; i++)
			{
				// For example, "gzip .gz .tgz, compress .Z" maps gzip to {.gz, .tgz} and compress
				// to {.Z}. An entry with only a name is skipped, and a repeated name overwrites
				// the earlier one.
				string[] words = StringImpl.trim(DString.extract(value, ',', i)).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length > 1)
					result.put(words[0], words[1..]);
			}
			return result;
		}

		public static string getString(Hashtable ht, string key, string default_value)
		{
			object value = ht.get(key);
			// A value that is only whitespace counts as missing. Any other value comes back
			// trimmed.
			if (value == null || StringImpl.length(StringImpl.trim((string)value)) == 0)
				return default_value;
			return StringImpl.trim((string)value);
		}

		public static int getInt(Hashtable ht, string key, int default_value)
		{
			string value = getString(ht, key, null);
			// A value that is not a number makes int.Parse throw a FormatException.
			return value == null ? default_value : int.Parse(value);
		}

		public static bool getFlag(Hashtable ht, string key, bool default_value)
		{
			string value = getString(ht, key, null);
			// Only y, yes or true, in any case, give true. Any other non-blank value gives false.
			return value == null ? default_value : StringImpl.equalsIgnoreCase(value, "y") || StringImpl.equalsIgnoreCase(value, "yes") || StringImpl.equalsIgnoreCase(value, "true");
		}

		/// <summary>The MIME type of a file name: mimetypes.ini by lower-case extension, else its "*" entry.</summary>
		public static string getMimeType(string filename)
		{
			int dot = StringImpl.lastIndexOf(filename, '.');
			int slash = Math.Max(StringImpl.lastIndexOf(filename, '/'), StringImpl.lastIndexOf(filename, '\\'));
			// The dot must come after the last slash, so "a.d/file" has no extension. The key
			// keeps the dot and is lower-cased, so "X.HTML" looks up ".html".
			object entry = dot > slash ? mimetypes.get(StringImpl.toLowerCase(StringImpl.substring(filename, dot))) : null;
			if (entry == null)
				entry = mimetypes.get("*");
			if (entry == null)
				return Constants.DEFAULT_CONTENT_TYPE;
			// Only the first field of the entry, before FIELD_DELIMITER, is used.
			return StringImpl.trim(DString.extract((string)entry, Constants.FIELD_DELIMITER, 0));
		}

		public static string getBaseDirectory() { return basedir; }

		public static string getConfigDirectory() { return configdir; }

		public static string getDefaultCharset() { return default_charset; }

		public static string getDefaultLanguage() { return default_language; }

		public static string getFileEncoding() { return file_encoding; }

		public static string getSessionName() { return sessionName; }

		/// <summary>A directory under the base directory, made when it is missing.</summary>
		public static string getWorkDirectory(string subdir)
		{
			string path = Utils.getAbsolutePath(basedir, subdir);
			// Also makes any missing parent directories; a directory that already exists is left
			// as it is.
			new java.io.File(path).mkdirs();
			return path;
		}

		public static string getRealPath(string path)
		{
			return Utils.getAbsolutePath(basedir, path);
		}

		public static string getReleaseInfo()
		{
			return SERVER_SOFTWARE + "\nServlet API " + Constants.MAJOR_VERSION + "." + Constants.MINOR_VERSION + "\n.NET " + Environment.Version;
		}

		public static string getLogo()
		{
			return SERVER_SOFTWARE;
		}

		public static int get_inuse()
		{
			// The number of handlers currently holding a connection, as counted by connectionUsed.
			return usedConnections;
		}

		public static bool verifyAdminLogin(string id, string pw)
		{
			// Compares both values exactly, in ordinal order. An empty adminID makes every login
			// fail.
			return StringImpl.length(adminID) > 0 && string.Equals(id, adminID) && string.Equals(pw, adminPW);
		}
	}
}
