/*
 * Holds one HTTP request for the servlet API: its request line, headers, authentication result,
 * attributes, parameters and session, backed by the RequestHandler that owns it. Header values are
 * stored as String arrays under names rewritten by normalizeName, so header lookups ignore case.
 * Parameters, locales, charsets and accepted types and encodings are parsed on first use and
 * cached behind flags. _wrapup clears this per-request state so one object can serve request after
 * request. The body can be read through getInputStream or getReader but not both, and form
 * parameters are taken from it only if neither was used first.
 */
using System;
using java.io;
using java.lang;
using java.net;
using java.util;
using javax.servlet;
using javax.servlet.http;
using velmeren.lang;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
namespace velmeren.fenvozo
{
	[JavaInterfaces("1;javax/servlet/http/HttpServletRequest;")]
	public sealed partial class Request : HttpServletRequest
	{
		[JavaFlags(4)]
		public String auth_type;
		[JavaFlags(4)]
		public String auth_user;
		[JavaFlags(4)]
		public String auth_password;
		[JavaFlags(4)]
		public String location;
		[JavaFlags(4)]
		public String server_software;
		[JavaFlags(4)]
		public String remote_host;
		[JavaFlags(4)]
		public String remote_addr;
		[JavaFlags(4)]
		public String server_name;
		[JavaFlags(4)]
		public int server_port;
		[JavaFlags(4)]
		public String request_method;
		[JavaFlags(4)]
		public String raw_request_uri;
		[JavaFlags(4)]
		public String request_uri;
		[JavaFlags(4)]
		public String query_string;
		[JavaFlags(4)]
		public String script_name;
		[JavaFlags(4)]
		public String server_protocol;
		[JavaFlags(4)]
		public String local_addr;
		[JavaFlags(4)]
		public String path_info;
		[JavaFlags(4)]
		public int server_protocol_version;
		/// <summary>
		/// Filled lazily by parseAcceptLanguage; locales_parsed records that this has already
		/// happened.
		/// </summary>
		[JavaFlags(0)]
		public Vector locales;
		[JavaFlags(0)]
		public bool locales_parsed;
		[JavaFlags(0)]
		public Vector charsets;
		[JavaFlags(0)]
		public bool charsets_parsed;
		[JavaFlags(0)]
		public String[] accept_content_types;
		[JavaFlags(0)]
		public bool accept_content_types_parsed;
		[JavaFlags(0)]
		public String[] accept_content_encodings;
		[JavaFlags(0)]
		public bool accept_content_encodings_parsed;
		[JavaFlags(4)]
		public Hashtable attributes;
		/// <summary>
		/// Maps each normalized header name to a String array of its values.
		/// </summary>
		[JavaFlags(4)]
		public Hashtable headers;
		/// <summary>
		/// Null until parseParams or setParameters fills it. Each value is a String array.
		/// </summary>
		[JavaFlags(4)]
		public Hashtable @params;
		/// <summary>
		/// True while the parameters still need parsing. setParameters clears it so the table it
		/// was given is kept.
		/// </summary>
		bool parse_params;
		/// <summary>
		/// Set once the body has been handed out or consumed, so parseParams will not read a form
		/// body a second time.
		/// </summary>
		bool inputRead;
		[JavaFlags(4)]
		public RequestInputStream requestInputStream;
		[JavaFlags(4)]
		public BufferedReader servletReader;
		[JavaFlags(4)]
		public int session_source;
		[JavaFlags(4)]
		public Session session;
		/// <summary>
		/// Records which body accessor was used first: NONE, SERVLET_READER or
		/// SERVLET_INPUT_STREAM.
		/// </summary>
		[JavaFlags(4)]
		public int whichInputStream;
		[JavaFlags(28)]
		public const int NONE = 0;
		[JavaFlags(28)]
		public const int SERVLET_READER = 1;
		[JavaFlags(28)]
		public const int SERVLET_INPUT_STREAM = 2;
		[JavaFlags(4)]
		public RequestHandler handler;
		[JavaFlags(4)]
		public Request(RequestHandler _handler)
		{{
			locales = new Vector();
			charsets = new Vector();
			attributes = new Hashtable();
			headers = new Hashtable();
			parse_params = true;
			inputRead = false;
			cookies = null;
			servletReader = null;
			session_source = Constants.SESSION_SOURCE_UNKNOWN;
			session = null;
			whichInputStream = Request.NONE;
			handler = _handler;
			requestInputStream = new RequestInputStream(this);
		}}
		/// <summary>
		/// A negative fenvozo.input_buffer_size uses BufferedInputStream's default buffer, zero
		/// reads the socket stream unbuffered, and a positive value sets the buffer size.
		/// </summary>
		[JavaFlags(20)]
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public void init(Socket _socket)
		{{
			if (fenvozo.input_buffer_size < 0)
			{{
				requestInputStream._init(new BufferedInputStream(_socket.getInputStream()));
			}}
			else if (fenvozo.input_buffer_size == 0)
			{{
				requestInputStream._init(_socket.getInputStream());
			}}
			else
			{{
				requestInputStream._init(new BufferedInputStream(_socket.getInputStream(), fenvozo.input_buffer_size));
			}}
		}}
		[JavaFlags(26)]
		static String[] toStringArray(Vector v)
		{{
			int size = v.size();
			String[] result = new String[size];
			{{
				for (int i = 0; i < size; i++)
				{{
					result[i] = (String) v.elementAt(i);
				}}
			}}
			return result;
		}}
		[JavaFlags(17)]
		public String getAuthType()
		{{
			return auth_type;
		}}
		[JavaFlags(17)]
		public Cookie[] getCookies()
		{{
			return cookies;
		}}
		[JavaFlags(17)]
		public String getHeader(String name)
		{{
			System.Object obj;
			obj = headers.get(normalizeName(name));
			if (obj == null)
			{{
				return null;
			}}
			String[] values = (String[]) obj;
			return values[0];
		}}
		[JavaFlags(17)]
		[JavaThrownExceptions("1;java/lang/NumberFormatException;")]
		public int getIntHeader(String name)
		{{
			String s = getHeader(name);
			if (s == null)
			{{
				return (- 1);
			}}
			return Integer.parseInt(s);
		}}
		[JavaFlags(17)]
		public long getDateHeader(String name)
		{{
			String s = getHeader(name);
			if (s == null)
			{{
				return -1;
			}}
			return Utils.parseDate(s);
		}}
		[JavaFlags(17)]
		public Enumeration getHeaders(String name)
		{{
			System.Object obj;
			obj = headers.get(normalizeName(name));
			if (obj == null)
			{{
				return null;
			}}
			String[] values = (String[]) obj;
			int size = values.Length;
			Vector v = new Vector(size);
			{{
				for (int i = 0; i < size; i++)
				{{
					v.addElement(values[i]);
				}}
			}}
			return v.elements();
		}}
		[JavaFlags(17)]
		public Enumeration getHeaderNames()
		{{
			return headers.keys();
		}}
		[JavaFlags(20)]
		public void setHeader(String key, String value)
		{{
			Utils.setHeader(headers, normalizeName(key), value);
		}}
		[JavaFlags(17)]
		public String getMethod()
		{{
			return request_method;
		}}
		[JavaFlags(17)]
		public String getPathInfo()
		{{
			return path_info;
		}}
		[JavaFlags(17)]
		public String getContextPath()
		{{
			String path = handler.servlet_instance.config.context.uri;
			if (com.ms.vjsharp.lang.StringImpl.endsWith(path, "/"))
			{{
				return com.ms.vjsharp.lang.StringImpl.substring(path, 0, com.ms.vjsharp.lang.StringImpl.length(path) - 1);
			}}
			return path;
		}}
		[JavaFlags(17)]
		public String getQueryString()
		{{
			return query_string;
		}}
		[JavaFlags(17)]
		public String getRemoteUser()
		{{
			if (handler.isAuthenticated)
			{{
				return auth_user;
			}}
			return null;
		}}
		[JavaFlags(17)]
		public java.security.Principal getUserPrincipal()
		{{
			if (handler.isAuthenticated && handler.realm_instance != null)
			{{
				return handler.realm_instance.getPrincipal(getRemoteUser());
			}}
			return null;
		}}
		[JavaFlags(17)]
		public String getRequestedSessionId()
		{{
			return session != null?session.id:null;
		}}
		[JavaFlags(17)]
		public String getRequestURI()
		{{
			return request_uri;
		}}
		[JavaFlags(17)]
		public StringBuffer getRequestURL()
		{{
			StringBuffer url = new StringBuffer();
			String scheme = getScheme();
			int port = getServerPort();
			if (port < 0)
			{{
				port = fenvozo.port;
			}}
			url.append(scheme);
			url.append("://");
			String s = getServerName();
			if (com.ms.vjsharp.lang.StringImpl.indexOf(s, ':') == (- 1))
			{{
				url.append(s);
			}}
			else
			{{
				url.append('[');
				url.append(s);
				url.append(']');
			}}
			if (com.ms.vjsharp.lang.StringImpl.equals(scheme, "http") && port != 80 || com.ms.vjsharp.lang.StringImpl.equals(scheme, "https") && port != 443)
			{{
				url.append(':');
				url.append(port);
			}}
			url.append(getRequestURI());
			return url;
		}}
		[JavaFlags(17)]
		public String getServletPath()
		{{
			return script_name;
		}}
		[JavaFlags(17)]
		public HttpSession getSession()
		{{
			return getSession(true);
		}}
		[JavaFlags(17)]
		public bool isRequestedSessionIdValid()
		{{
			if (session == null)
			{{
				return false;
			}}
			if (session.isValid())
			{{
				return true;
			}}
			session = null;
			return false;
		}}
		[JavaFlags(17)]
		public bool isRequestedSessionIdFromCookie()
		{{
			return session_source == Constants.SESSION_SOURCE_COOKIE;
		}}
		[JavaFlags(17)]
		public bool isRequestedSessionIdFromUrl()
		{{
			return isRequestedSessionIdFromURL();
		}}
		[JavaFlags(17)]
		public bool isRequestedSessionIdFromURL()
		{{
			return session_source == Constants.SESSION_SOURCE_URL;
		}}
		[JavaFlags(17)]
		public System.Object getAttribute(String name)
		{{
			return attributes.get(name);
		}}
		[JavaFlags(17)]
		public Enumeration getAttributeNames()
		{{
			return attributes.keys();
		}}
		[JavaFlags(17)]
		public void setAttribute(String name, System.Object obj)
		{{
			attributes.put(name, obj);
		}}
		[JavaFlags(17)]
		public void removeAttribute(String name)
		{{
			attributes.remove(name);
		}}
		[JavaFlags(17)]
		public Locale getLocale()
		{{
			parseAcceptLanguage();
			return (Locale) locales.elementAt(0);
		}}
		[JavaFlags(17)]
		public Enumeration getLocales()
		{{
			parseAcceptLanguage();
			return locales.elements();
		}}
		[JavaFlags(20)]
		public Vector _getLocales()
		{{
			parseAcceptLanguage();
			return locales;
		}}
		[JavaFlags(17)]
		public String getCharset()
		{{
			parseAcceptCharset();
			return (String) charsets.elementAt(0);
		}}
		[JavaFlags(17)]
		public Enumeration getCharsets()
		{{
			parseAcceptCharset();
			return charsets.elements();
		}}
		[JavaFlags(20)]
		public Vector _getCharsets()
		{{
			parseAcceptCharset();
			return charsets;
		}}
		[JavaFlags(17)]
		public String getCharacterEncoding()
		{{
			String default_encoding_charset;
			if (fenvozo.default_charset == null)
			{{
				default_encoding_charset = "ISO-8859-1";
			}}
			else
			{{
				default_encoding_charset = fenvozo.default_charset;
			}}
			return Utils.parseCharacterEncoding(getContentType(), default_encoding_charset);
		}}
		[JavaFlags(20)]
		public String[] _getAcceptContentTypes()
		{{
			parseAcceptContentTypes();
			return accept_content_types;
		}}
		[JavaFlags(20)]
		public String[] _getAcceptContentEncodings()
		{{
			parseAcceptContentEncodings();
			return accept_content_encodings;
		}}
		[JavaFlags(17)]
		public String getContentType()
		{{
			return getHeader("Content-Type");
		}}
		[JavaFlags(17)]
		public String getLocalAddr()
		{{
			return local_addr;
		}}
		[JavaFlags(17)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public ServletInputStream getInputStream()
		{{
			if (whichInputStream == Request.SERVLET_READER)
			{{
				throw new IllegalStateException(fenvozo.local_strings.getLocalString("err.has_already_been_called", "getReader()"));
			}}
			whichInputStream = Request.SERVLET_INPUT_STREAM;
			inputRead = true;
			return requestInputStream;
		}}
		[JavaFlags(18)]
		void parseQueryString(String charset)
		{{
			if (query_string == null)
			{{
				@params = new Hashtable(1);
			}}
			else
			{{
				@params = Utils.decodeParameters(Utils.getParameters(this), charset);
			}}
		}}
		[JavaFlags(17)]
		public void setParameters(Hashtable ht)
		{{
			parse_params = false;
			@params = ht;
		}}
		[JavaFlags(17)]
		public String getParameter(String name)
		{{
			parseParams();
			System.Object obj;
			obj = @params.get(name);
			if (obj == null)
			{{
				return null;
			}}
			String[] values = (String[]) obj;
			return values[0];
		}}
		[JavaFlags(17)]
		public Enumeration getParameterNames()
		{{
			parseParams();
			return @params.keys();
		}}
		[JavaFlags(17)]
		public String[] getParameterValues(String name)
		{{
			parseParams();
			System.Object obj;
			obj = @params.get(name);
			if (obj == null)
			{{
				return null;
			}}
			String[] values = (String[]) obj;
			return values;
		}}
		[JavaFlags(17)]
		public String getProtocol()
		{{
			return server_protocol;
		}}
		public int getServerProtocolVersion()
		{{
			return server_protocol_version;
		}}
		public void setServerProtocolVersion(int _server_protocol_version)
		{{
			server_protocol_version = _server_protocol_version;
		}}
		[JavaFlags(17)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public BufferedReader getReader()
		{{
			if (whichInputStream == Request.SERVLET_INPUT_STREAM)
			{{
				throw new IllegalStateException(fenvozo.local_strings.getLocalString("err.has_already_been_called", "getInputStream()"));
			}}
			if (servletReader == null)
			{{
				String character_encoding = getCharacterEncoding();
				if (character_encoding == null)
				{{
					if (fenvozo.default_charset == null)
					{{
						character_encoding = "ISO-8859-1";
					}}
					else
					{{
						character_encoding = fenvozo.default_charset;
					}}
				}}
				servletReader = new BufferedReader(new InputStreamReader(requestInputStream, Utils.parseCharacterEncoding(getContentType(), character_encoding)));
				whichInputStream = Request.SERVLET_READER;
				inputRead = true;
			}}
			return servletReader;
		}}
		[JavaFlags(17)]
		public String getRealPath(String path)
		{{
			try
			{{
				return Utils.translatePath(server_name, path);
			}}
			catch (IOException)
			{{
				return null;
			}}
		}}
		[JavaFlags(17)]
		public String getRemoteAddr()
		{{
			return remote_addr;
		}}
		[JavaFlags(17)]
		public String getRemoteHost()
		{{
			return remote_host;
		}}
		[JavaFlags(17)]
		public String getScheme()
		{{
			if (isSecure())
			{{
				return "https";
			}}
			return "http";
		}}
		[JavaFlags(17)]
		public bool isSecure()
		{{
			return fenvozo.ssl;
		}}
		[JavaFlags(17)]
		public RequestDispatcher getRequestDispatcher(String path)
		{{
			ServletContextImpl context = handler.servlet_instance.config.context;
			if (Utils.isAbsolute(path))
			{{
				path = Utils.normalizeURI(path);
			}}
			else
			{{
				int slash_pos = com.ms.vjsharp.lang.StringImpl.lastIndexOf(script_name, '/');
				if (slash_pos == (- 1))
				{{
					path = Utils.concatURIs("/", path);
				}}
				else
				{{
					path = Utils.concatURIs(com.ms.vjsharp.lang.StringImpl.substring(script_name, 0, slash_pos + 1), path);
				}}
				path = Utils.normalizeURI(path);
			}}
			return context.getRequestDispatcher(server_name, path);
		}}
		[JavaFlags(17)]
		public String getServerName()
		{{
			return server_name;
		}}
		[JavaFlags(17)]
		public int getServerPort()
		{{
			return server_port;
		}}
		[JavaFlags(28)]
		public static String normalizeName(String _name)
		{{
			StringBuffer name = new StringBuffer();
			bool initial = true;
			int length = com.ms.vjsharp.lang.StringImpl.length(_name);
			for (int j = 0; j < length; j++)
			{{
				char c = com.ms.vjsharp.lang.StringImpl.charAt(_name, j);
				if (initial)
				{{
					c = Character.toUpperCase(c);
					initial = false;
				}}
				else
				{{
					c = Character.toLowerCase(c);
				}}
				name.append(c);
				if (c == '-')
				{{
					initial = true;
				}}
			}}
			return name.ToString();
		}}
		[JavaFlags(17)]
		public Socket getSocket()
		{{
			return handler.socket;
		}}
		[JavaFlags(4227076)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public new System.Object MemberwiseClone()
		{{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}}
		[JavaFlags(4227073)]
		public override String ToString()
		{{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}}
		[JavaFlags(48)]
		public Cookie[] cookies;
		public HttpSession getSession(bool create)
		{{
			if (session != null && session.isValid())
			{{
				return session;
			}}
			session = null;
			if (!create)
			{{
				return null;
			}}
			session = fenvozo.sessionStore.createSession(handler);
			session_source = Constants.SESSION_SOURCE_UNKNOWN;
			return session;
		}}
		public int getContentLength()
		{{
			return getIntHeader("Content-Length");
		}}
		public String getPathTranslated()
		{{
			if (path_info == null)
			{{
				return null;
			}}
			return getRealPath(path_info);
		}}
		public bool isUserInRole(String role)
		{{
			String user = getRemoteUser();
			if (user == null || handler.realm_instance == null)
			{{
				return false;
			}}
			return handler.realm_instance.checkGroup(role, user);
		}}
		void parseParams()
		{{
			if (!parse_params && @params != null)
			{{
				return;
			}}
			parse_params = false;
			String charset = getCharacterEncoding();
			parseQueryString(charset);
			String content_type = getContentType();
			if (!inputRead && content_type != null && com.ms.vjsharp.lang.StringImpl.startsWith(com.ms.vjsharp.lang.StringImpl.toLowerCase(content_type), "application/x-www-form-urlencoded"))
			{{
				inputRead = true;
				@params = Utils.mergeParameters(@params, Utils.decodeParameters(requestInputStream, getContentLength(), charset));
			}}
		}}
		/// <summary>The values of an Accept-* header, highest quality first; those of quality 0 and "*" are left out.</summary>
		Vector parseAcceptHeader(String name)
		{{
			Vector result = new Vector();
			String header = getHeader(name);
			if (header == null)
			{{
				return result;
			}}
			// Items are grouped by quality value, and qualities keeps each distinct value in the
			// order first seen, ready for sorting.
			Hashtable by_quality = new Hashtable();
			Vector qualities = new Vector();
			int count = DString.dcount(header, ',');
			for (int i = 0; i < count; i++)
			{{
				String item = com.ms.vjsharp.lang.StringImpl.trim(DString.extract(header, ',', i));
				double q = 1;
				int index = com.ms.vjsharp.lang.StringImpl.indexOf(item, ';');
				if (index != (- 1))
				{{
					String parameter = com.ms.vjsharp.lang.StringImpl.trim(com.ms.vjsharp.lang.StringImpl.substring(item, index + 1));
					item = com.ms.vjsharp.lang.StringImpl.trim(com.ms.vjsharp.lang.StringImpl.substring(item, 0, index));
					if (com.ms.vjsharp.lang.StringImpl.startsWith(parameter, "q="))
					{{
						// If the q value fails to parse, TryParse sets q to 0, so the item is
						// dropped by the check below.
						double.TryParse(com.ms.vjsharp.lang.StringImpl.substring(parameter, 2), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out q);
					}}
				}}
				// Example: "de;q=0.5, en, fr;q=0.5, *;q=0.1" groups 0.5 to [de, fr] and 1 to [en],
				// and drops "*". Sorting by descending quality then yields en, de, fr. Items with
				// equal quality keep their header order.
				if (q <= 0 || com.ms.vjsharp.lang.StringImpl.length(item) == 0 || com.ms.vjsharp.lang.StringImpl.equals(item, "*"))
				{{
					continue;
				}}
				java.lang.Double key = new java.lang.Double(q);
				Vector items = (Vector) by_quality.get(key);
				if (items == null)
				{{
					items = new Vector();
					by_quality.put(key, items);
					qualities.addElement(key);
				}}
				items.addElement(item);
			}}
			qualities = new QuickSortDoubleVector(this).sort(qualities);
			for (int i = 0; i < qualities.size(); i++)
			{{
				Vector items = (Vector) by_quality.get(qualities.elementAt(i));
				for (int j = 0; j < items.size(); j++)
				{{
					result.addElement(items.elementAt(j));
				}}
			}}
			return result;
		}}
		/// <summary>
		/// "en-us" becomes a Locale with language "en" and country "US", while a bare "en" gets an
		/// empty country. With no usable entries, fenvozo.default_locale is added.
		/// </summary>
		void parseAcceptLanguage()
		{{
			if (locales_parsed)
			{{
				return;
			}}
			locales_parsed = true;
			Vector languages = parseAcceptHeader("Accept-Language");
			for (int i = 0; i < languages.size(); i++)
			{{
				String language = (String) languages.elementAt(i);
				int index = com.ms.vjsharp.lang.StringImpl.indexOf(language, '-');
				if (index == (- 1))
				{{
					locales.addElement(new Locale(com.ms.vjsharp.lang.StringImpl.toLowerCase(language), ""));
				}}
				else
				{{
					locales.addElement(new Locale(com.ms.vjsharp.lang.StringImpl.toLowerCase(com.ms.vjsharp.lang.StringImpl.substring(language, 0, index)), com.ms.vjsharp.lang.StringImpl.substring(language, index + 1).ToUpper()));
				}}
			}}
			if (locales.size() == 0)
			{{
				locales.addElement(fenvozo.default_locale);
			}}
		}}
		/// <summary>
		/// Replaces the charsets vector with the parsed list. An empty result gets the configured
		/// default charset, or ISO-8859-1.
		/// </summary>
		void parseAcceptCharset()
		{{
			if (charsets_parsed)
			{{
				return;
			}}
			charsets_parsed = true;
			charsets = parseAcceptHeader("Accept-Charset");
			if (charsets.size() == 0)
			{{
				charsets.addElement(fenvozo.default_charset == null ? "ISO-8859-1" : fenvozo.default_charset);
			}}
		}}
		void parseAcceptContentTypes()
		{{
			if (accept_content_types_parsed)
			{{
				return;
			}}
			accept_content_types_parsed = true;
			accept_content_types = toStringArray(parseAcceptHeader("Accept"));
		}}
		void parseAcceptContentEncodings()
		{{
			if (accept_content_encodings_parsed)
			{{
				return;
			}}
			accept_content_encodings_parsed = true;
			accept_content_encodings = toStringArray(parseAcceptHeader("Accept-Encoding"));
		}}
		/// <summary>
		/// Resets per-request state so the object can take the next request. Connection and server
		/// fields such as remote_addr, server_name, server_port, server_protocol and
		/// requestInputStream are left as they are.
		/// </summary>
		public void _wrapup()
		{{
			locales = new Vector();
			locales_parsed = false;
			charsets = new Vector();
			charsets_parsed = false;
			accept_content_types_parsed = false;
			accept_content_encodings_parsed = false;
			attributes = new Hashtable();
			headers = new Hashtable();
			@params = null;
			parse_params = true;
			inputRead = false;
			cookies = null;
			servletReader = null;
			session_source = Constants.SESSION_SOURCE_UNKNOWN;
			session = null;
			whichInputStream = Request.NONE;
			auth_type = auth_user = auth_password = location = null;
			request_method = raw_request_uri = request_uri = query_string = script_name = path_info = null;
		}}
		[InnerAttribute]
		public sealed class QuickSortDoubleVector : QuickSort
		{
			Request request;
			[JavaFlags(17)]
			public Vector sort(Vector items)
			{{
				return (Vector) base.sort(items);
			}}
			[JavaFlags(17)]
			public sealed override int compare(System.Object object1, System.Object object2)
			{{
				double d1 = ((java.lang.Double) object1).doubleValue();
				double d2 = ((java.lang.Double) object2).doubleValue();
				if (d1 < d2)
				{{
					return 1;
				}}
				if (d1 > d2)
				{{
					return (- 1);
				}}
				long l1 = java.lang.Double.doubleToLongBits(d1);
				long l2 = java.lang.Double.doubleToLongBits(d2);
				if (l1 == l2)
				{{
					return 0;
				}}
				if (l1 < l2)
				{{
					return 1;
				}}
				return (- 1);
			}}
			[JavaFlags(17)]
			public sealed override int count(System.Object objects)
			{{
				return ((Vector) objects).size();
			}}
			[JavaFlags(17)]
			public sealed override System.Object extract(System.Object objects, int index)
			{{
				return ((Vector) objects).elementAt(index);
			}}
			[JavaFlags(17)]
			public sealed override void replace(System.Object objects, int index, System.Object @object)
			{{
				((Vector) objects).setElementAt(@object, index);
			}}
			[JavaFlags(0)]
			public QuickSortDoubleVector(Request _request)
			{{
				request = _request;
				com.ms.vjsharp.lang.ObjectImpl.getClass(_request);
			}}
		}
	}
}
