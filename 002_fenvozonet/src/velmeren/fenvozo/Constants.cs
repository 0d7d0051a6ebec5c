/*
 * Holds the compile-time constants the server shares: status codes, version numbers, default
 * directories and configuration file names, log file names and rollover codes, size units in bytes
 * and time units in milliseconds, and defaults and lower limits for sockets, connections,
 * sessions, logging, content types and keystores. Many values are built from others, chiefly
 * SECOND, KB and the rollover codes, so changing a base value shifts everything derived from it.
 * These are C# const fields, so their values are copied into each assembly that reads them at
 * compile time, and changing one means rebuilding those callers too.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
namespace velmeren.fenvozo {
    /// <summary>
    /// Summary description for Constants.
    /// </summary>
    public sealed class Constants {
        
        /// <summary>
        /// general constants
        /// </summary>
        public const int ERROR = -1;
        
        /// <summary>
        /// OK is zero and ERROR is negative, so a caller can tell the two status codes apart by
        /// sign.
        /// </summary>
        public const int OK = 0;
        
        /// <summary>
        /// MAJOR_VERSION and MINOR_VERSION together give version 2.2.
        /// </summary>
        [JavaFlags(28)]
        public const int MAJOR_VERSION = 2;
        
        [JavaFlags(28)]
        public const int MINOR_VERSION = 2;
        
        /// <summary>
        /// file system constants
        /// </summary>
        public const System.String DEFAULT_BASE_DIR = "./";
        
        /// <summary>
        /// Directory defaults are relative paths beginning with "./", so where they point depends
        /// on the process's current directory.
        /// </summary>
        public const System.String DEFAULT_CONFIG_DIR = "./config";
        
        public const System.String DEFAULT_ROOT_DIR = "./wwwroot";
        
        public const System.String DEFAULT_CONTEXT_DIR = "./contexts";
        
        public const System.String DEFAULT_TEMPLATES_DIR = "./templates";
        
        [JavaFlags(28)]
        public const System.String MESSAGES_TEMPLATE = "./messages.html";
        
        /// <summary>
        /// Configuration file constants
        /// </summary>
        public const System.String SERVER_CONFIG_FILE = "./fenvozo.ini";
        
        /// <summary>
        /// Configuration file names are relative in the same way as the directory defaults, and
        /// each names its own .ini file.
        /// </summary>
        public const System.String MIMETYPES_CONFIG_FILE = "./mimetypes.ini";
        
        public const System.String LOCALES_CONFIG_FILE = "./locales.ini";
        
        public const System.String MESSAGES_CONFIG_FILE = "./messages.ini";
        
        public const System.String ALIASES_CONFIG_FILE = "./aliases.ini";
        
        public const System.String SERVLETS_CONFIG_FILE = "./servlets.ini";
        
        public const System.String SERVLET_CONTEXTS_CONFIG_FILE = "./contexts.ini";
        
        public const System.String HOSTS_CONFIG_FILE = "./hosts.ini";
        
        public const System.String USERS_CONFIG_FILE = "./users.ini";
        
        public const System.String COMPUTERS_CONFIG_FILE = "./computers.ini";
        
        public const System.String GROUPS_CONFIG_FILE = "./groups.ini";
        
        public const System.String RESOURCES_CONFIG_FILE = "./resources.ini";
        
        public const System.String REALMS_CONFIG_FILE = "./realms.ini";
        
        public const System.String RIGHTS_CONFIG_FILE = "./rights.ini";
        
        public const System.String ACLS_CONFIG_FILE = "./acl.ini";
        
        public const System.String LOGGER_CONFIG_FILE = "./logger.ini";
        
        public const System.String TEMPLATES_CONFIG_FILE = "./templates.ini";
        
        public const System.String SESSION_CONFIG_FILE = "./session.ini";
        
        public const System.String CONNECTION_POOLS_CONFIG_FILE = "./dbpools.ini";
        
        /// <summary>
        /// server constants
        /// </summary>
        [JavaFlags(28)]
        public const System.String DEFAULT_AUTHENTICATION_SCHEME = "Basic";
        
        /// <summary>
        /// log file constants
        /// </summary>
        [JavaFlags(28)]
        public const System.String ACCESS_LOG_FILE = "access.log";
        
        /// <summary>
        /// Log file names carry no directory part; only the bare file name is given here.
        /// </summary>
        [JavaFlags(28)]
        public const System.String ERRORS_LOG_FILE = "errors.log";
        
        [JavaFlags(28)]
        public const System.String EVENTS_LOG_FILE = "events.log";
        
        /// <summary>
        /// Access-log template names are string keys, not file paths.
        /// </summary>
        [JavaFlags(28)]
        public const System.String DEFAULT_ACCESS_LOG_TEMPLATE = "default";
        
        [JavaFlags(28)]
        public const System.String NO_ACCESS_LOG_TEMPLATE = "none";
        
        /// <summary>
        /// Rollover codes run 0 to 3, in the order none, daily, weekly, monthly.
        /// </summary>
        public const int NO_LOG_ROLLOVER_INTERVAL = 0;
        
        public const int DAILY_LOG_ROLLOVER_INTERVAL = 1;
        
        public const int WEEKLY_LOG_ROLLOVER_INTERVAL = 2;
        
        public const int MONTHLY_LOG_ROLLOVER_INTERVAL = 3;
        
        /// <summary>
        /// The default rollover resolves to 2, the weekly code.
        /// </summary>
        public const int DEFAULT_LOG_ROLLOVER_INTERVAL = Constants.WEEKLY_LOG_ROLLOVER_INTERVAL;
        
        /// <summary>
        /// misc. other constants
        /// </summary>
        public const int KB = 1024; // a kilobyte
        
        /// <summary>
        /// Works out to 1024 * 1024 = 1,048,576 bytes.
        /// </summary>
        public const int MB = 1024*Constants.KB; // a megabyte
        
        /// <summary>
        /// Works out to 1024 * 8 = 8,192 bytes; DEFAULT_OUTPUT_BUFFER_SIZE reuses this value.
        /// </summary>
        public const int BUF_SIZE = Constants.KB*8; // our standard (dis)allocation size
        
        /// <summary>
        /// Unlike KB and MB this is a plain count, not a number of bytes.
        /// </summary>
        [JavaFlags(28)]
        public const int DEFAULT_FILE_CACHE_SIZE = 4; // 4 MB default file cache size
        
        [JavaFlags(28)]
        public const System.String SERVER_SERVICE = "W3SVC";
        
        public const int SECOND = 1000; // a second in milliseconds
        
        /// <summary>
        /// MINUTE is 1,000 * 60 = 60,000 ms.
        /// </summary>
        public const int MINUTE = Constants.SECOND*60; // a minute in milliseconds
        
        /// <summary>
        /// HOUR is 60,000 * 60 = 3,600,000 ms.
        /// </summary>
        public const int HOUR = Constants.MINUTE*60; // an hour in milliseconds
        
        /// <summary>
        /// DAY is 3,600,000 * 24 = 86,400,000 ms, which still fits in an int, whose maximum is
        /// 2,147,483,647.
        /// </summary>
        public const int DAY = Constants.HOUR*24; // a day in milliseconds
        
        /// <summary>
        /// server constants
        /// </summary>
        public const int DEFAULT_PORT = 8080;
        
        public const int DEFAULT_CONNECTIONS = 25;
        
        /// <summary>
        /// 60,000 * 5 = 300,000 ms, five minutes.
        /// </summary>
        public const int DEFAULT_SOCKET_TIMEOUT = Constants.MINUTE*5;
        
        /// <summary>
        /// Equal to MINUTE, 60,000 ms.
        /// </summary>
        public const int DEFAULT_SHUTDOWN_DELAY = Constants.MINUTE;
        
        /// <summary>
        /// The smallest allowed socket timeout is one second, 1,000 ms.
        /// </summary>
        public const int MIN_SOCKET_TIMEOUT = Constants.SECOND;
        
        public const int MIN_CONNECTIONS = 0;
        
        /// <summary>
        /// The keep-alive minimums are bare numbers rather than multiples of SECOND, unlike the
        /// timeouts around them.
        /// </summary>
        public const int MIN_KEEP_ALIVE_TIMEOUT = 15;
        
        public const int MIN_KEEP_ALIVE_REQUESTS = 5;
        
        /// <summary>
        /// 60,000 * 30 = 1,800,000 ms, thirty minutes.
        /// </summary>
        public const int DEFAULT_CONNECTION_TIMEOUT = Constants.MINUTE*30;
        
        /// <summary>
        /// default content type constants
        /// </summary>
        public const System.String DEFAULT_TXT_CONTENT_TYPE = "text/plain";
        
        public const System.String DEFAULT_HTML_CONTENT_TYPE = "text/html";
        
        /// <summary>
        /// DEFAULT_CONTENT_TYPE is defined as DEFAULT_HTML_CONTENT_TYPE, so it follows any change
        /// to the HTML type.
        /// </summary>
        [JavaFlags(28)]
        public const System.String DEFAULT_CONTENT_TYPE = Constants.DEFAULT_HTML_CONTENT_TYPE;
        
        [JavaFlags(28)]
        public const System.String DEFAULT_CONTENT_ENCODING = "gzip";
        
        /// <summary>
        /// Language and charset defaults are plain strings: a two-letter language code and a
        /// charset name.
        /// </summary>
        public const System.String DEFAULT_LANGUAGE = "en";
        
        public const System.String DEFAULT_CHARSET = "ISO-8859-1";
        
        /// <summary>
        /// monitoring constants
        /// </summary>
        [JavaFlags(28)]
        public const int MONITOR_MIN_INTERVAL = 50;
        
        [JavaFlags(28)]
        public const int MONITOR_MIN_RETRY = 3;
        
        public const int STOP = 0;
        
        public const int RESTART = 32767;
        
        /// <summary>
        /// Header and parameter constants.
        /// </summary>
        public const char FIELD_DELIMITER = '&';
        
        /// <summary>
        /// default logger constants
        /// </summary>
        [JavaFlags(28)]
        public const System.String DEFAULT_LOGGER = "velmeren.fenvozo.ConsoleLogger";
        
        /// <summary>
        /// The default logger interval of 0 lies below MINIMUM_LOGGER_INTERVAL, which is 50 ms.
        /// </summary>
        [JavaFlags(28)]
        public const int DEFAULT_LOGGER_INTERVAL = 0;
        
        [JavaFlags(28)]
        public const int MINIMUM_LOGGER_INTERVAL = 50; // some number in milliseconds
        
        /// <summary>
        /// Web application filesystem object type constants.
        /// </summary>
        public const System.String SERVLET_TYPE = "servlet:";
        
        /// <summary>
        /// Each type prefix ends in a colon.
        /// </summary>
        public const System.String SERVLET_CONTEXT_TYPE = "context:";
        
        public const System.String FILE_TYPE = "file:";
        
        public const System.String FILTER_TYPE = "filter:";
        
        public const System.String MIME_TYPE = "mime:";
        
        /// <summary>
        /// default protocol constants
        /// </summary>
        public const int DEFAULT_BACKLOG = 50;
        
        /// <summary>
        /// default servlet context constants
        /// </summary>
        [JavaFlags(28)]
        public const System.String DEFAULT_SERVLET_CONTEXT_ALIAS = "*";
        
        /// <summary>
        /// The default context alias is the wildcard "*" and its URI is the root "/".
        /// </summary>
        public const System.String DEFAULT_SERVLET_CONTEXT_URI = "/";
        
        [JavaFlags(28)]
        public const System.String DEFAULT_SERVLET_CONTEXT_NAME = "Default";
        
        /// <summary>
        /// default server constants
        /// </summary>
        [JavaFlags(28)]
        public const int DEFAULT_SSL_PORT = 443;
        
        /// <summary>
        /// The SSL backlog matches DEFAULT_BACKLOG at 50.
        /// </summary>
        [JavaFlags(28)]
        public const int DEFAULT_SSL_BACKLOG = 50;
        
        /// <summary>
        /// Keystore defaults are strings naming a protocol, a keystore type, a key algorithm, a
        /// relative file path and a provider class.
        /// </summary>
        public const System.String DEFAULT_KEYSTORE_PROTOCOL = "TLS";
        
        public const System.String DEFAULT_KEYSTORE_TYPE = "JKS";
        
        public const System.String DEFAULT_KEYSTORE_KEY_ALGORITHM = "SunX509";
        
        public const System.String DEFAULT_KEYSTORE_FILE = "./keystore.db";
        
        public const System.String DEFAULT_KEYSTORE_PASSWORD = "password";
        
        public const System.String DEFAULT_KEYSTORE_PROVIDER_CLASSFILE = "com.sun.net.ssl.internal.ssl.Provider";
        
        /// <summary>
        /// session constants
        /// </summary>
        public const int DEFAULT_SESSION_TIMEOUT = Constants.MINUTE*30;
        
        /// <summary>
        /// -1 is the same negative default several constants below use: input buffer size, server
        /// socket timeout, request header and content limits, and client requests.
        /// </summary>
        public const int DEFAULT_SESSION_MAX_AGE = - 1;
        
        /// <summary>
        /// 1,000 ms; by comparison the default session timeout is 1,800,000 ms.
        /// </summary>
        public const int MIN_SESSION_TIMEOUT = Constants.SECOND; // at least 1 second!!!
        
        /// <summary>
        /// The session, server and cluster identifiers are fixed name strings.
        /// </summary>
        public const System.String DEFAULT_SESSION_ID = "fenvozoSessionID";
        
        [JavaFlags(28)]
        public const System.String SERVER_ID = "fenvozoServerID";
        
        [JavaFlags(28)]
        public const System.String CLUSTER_ID = "fenvozoClusterID";
        
        /// <summary>
        /// constants about where the session id was obtained
        /// </summary>
        [JavaFlags(28)]
        public const int SESSION_SOURCE_UNKNOWN = 0;
        
        /// <summary>
        /// Session source codes are 0 for unknown, 1 for URL and 2 for cookie, yet
        /// DEFAULT_SESSION_SOURCE is the text "cookie" rather than the code 2.
        /// </summary>
        [JavaFlags(28)]
        public const int SESSION_SOURCE_URL = 1;
        
        [JavaFlags(28)]
        public const int SESSION_SOURCE_COOKIE = 2;
        
        [JavaFlags(28)]
        public const System.String DEFAULT_SESSION_SOURCE = "cookie";
        
        /// <summary>
        /// session transfer constants
        /// </summary>
        public const int DEFAULT_SESSION_STORE_INTERVAL = Constants.MINUTE*5;
        
        /// <summary>
        /// session storage options constants
        /// </summary>
        [JavaFlags(28)]
        public const System.String DEFAULT_SESSION_STORE_SERVICE = "velmeren.fenvozo.MemorySessionStore";
        
        /// <summary>
        /// File-session-store defaults are a relative base directory and the ".ser" extension.
        /// </summary>
        [JavaFlags(28)]
        public const System.String DEFAULT_FILE_SESSION_STORE_BASE_DIR = "./session_store";
        
        [JavaFlags(28)]
        public const System.String SERVLET_CONTEXT_TEMPDIR_ID = "javax.servlet.context.tempdir";
        
        [JavaFlags(28)]
        public const System.String FILE_SESSION_STORE_FILE_EXTENSION = ".ser";
        
        /// <summary>
        /// Unlike most durations here this one is in seconds; DatabaseSessionStore.init multiplies
        /// it by SECOND, giving 5,000 ms when no save_interval parameter is supplied.
        /// </summary>
        [JavaFlags(28)]
        public const int DEFAULT_SESSION_SAVE_INTERVAL = 5; // seconds
        
        /// <summary>
        /// DatabaseSessionStore.init and DatabaseLogger.init both fall back to this pool name when
        /// their connection_pool parameter is missing.
        /// </summary>
        [JavaFlags(28)]
        public const System.String DEFAULT_DATABASE_SESSION_STORE_CONNECTION_POOL = "iserver";
        
        /// <summary>
        /// Pool defaults are 10 connections and an interval of 60,000 * 5 = 300,000 ms.
        /// </summary>
        public const int DEFAULT_CONNECTION_POOL_SIZE = 10;
        
        public const int DEFAULT_CONNECTION_POOL_INTERVAL = Constants.MINUTE*5;
        
        /// <summary>
        /// Plain socket handler contants
        /// </summary>
        [JavaFlags(28)]
        public const System.String DEFAULT_PLAIN_SOCKET_HANDLER = "velmeren.fenvozo.PlainSocketHandler";
        
        /// <summary>
        /// plain socket handler input options constants
        /// </summary>
        public const int DEFAULT_INPUT_BUFFER_SIZE = - 1;
        
        /// <summary>
        /// plain socket handler output options constants
        /// </summary>
        public const int DEFAULT_OUTPUT_BUFFER_SIZE = Constants.BUF_SIZE;
        
        /// <summary>
        /// Socket debugging related constants
        /// </summary>
        [JavaFlags(28)]
        public const System.String DEBUG_LOG_BASEDIR = "./debug";
        
        /// <summary>
        /// Server socket options constants
        /// </summary>
        public const int DEFAULT_SERVER_SOCKET_TIMEOUT = - 1;
        
        /// <summary>
        /// The smallest server socket timeout is 1,000 ms, while the default is the -1 value above.
        /// </summary>
        public const int MIN_SERVER_SOCKET_TIMEOUT = Constants.SECOND;
        
        /// <summary>
        /// Request header constants
        /// </summary>
        [JavaFlags(28)]
        public const int DEFAULT_REQUEST_HEADER_LENGTH = - 1;
        
        /// <summary>
        /// Each request limit pairs a -1 default with a fixed maximum: 128 for header length and
        /// for content length, and 32 for header count.
        /// </summary>
        [JavaFlags(28)]
        public const int MAX_REQUEST_HEADER_LENGTH = 128;
        
        [JavaFlags(28)]
        public const int DEFAULT_REQUEST_HEADER_COUNT = - 1;
        
        [JavaFlags(28)]
        public const int MAX_REQUEST_HEADER_COUNT = 32;
        
        /// <summary>
        /// Request content constants
        /// </summary>
        [JavaFlags(28)]
        public const int DEFAULT_REQUEST_CONTENT_LENGTH = - 1;
        
        [JavaFlags(28)]
        public const int MAX_REQUEST_CONTENT_LENGTH = 128;
        
        [JavaFlags(28)]
        public const int DEFAULT_CLIENT_REQUESTS = - 1;
        
        /// <summary>
        /// MAX_CLIENT_REQUESTS is 1, alongside a -1 default.
        /// </summary>
        [JavaFlags(28)]
        public const int MAX_CLIENT_REQUESTS = 1;

        /// <summary>
        /// Hides the platform's protected MemberwiseClone with a public method that first calls
        /// ObjectImpl.clone(this) and then returns the shallow copy made by the base method; the
        /// attribute records CloneNotSupportedException as a declared exception.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227076)]
        public System.Object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override System.String ToString() {
            // Text conversion goes to ObjectImpl.jloToString rather than the platform default.
            return ObjectImpl.jloToString(this);
        }
    }
}
