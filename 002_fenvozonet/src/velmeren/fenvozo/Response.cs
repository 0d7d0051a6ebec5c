/*
 * Implements an HTTP servlet response on top of the socket owned by a RequestHandler. Headers are
 * collected in a hashtable of string arrays and cookies in a vector, and sendHeaders writes the
 * status line, headers and Set-Cookie lines through ResponseOutputStream once per response. A
 * servlet may use getWriter or getOutputStream, but not both: the first call fixes
 * whichOutputStream until _reset or _wrapup. sendError and sendRedirect both go through
 * sendMessage, which builds an HTML body from a template and the status message table. _wrapup
 * returns the object to its starting state so the same socket can serve the next request.
 */
using System;
using java.io;
using java.net;
using java.text;
using java.util;
using javax.servlet;
using javax.servlet.http;
using velmeren.lang;
using velmeren.net;
namespace velmeren.fenvozo {
	public sealed partial class Response : HttpServletResponse
	{
		/// <summary>
		/// Attached to the socket stream by init and resetOutputStream. Inside a servlet chain,
		/// getBufferSize and _reset cast its inner stream to ByteArrayOutputStream.
		/// </summary>
		public ResponseOutputStream responseOutputStream;
		public PrintWriter responseWriter;
		/// <summary>
		/// NONE, SERVLET_WRITER and SERVLET_OUTPUT_STREAM are the three values whichOutputStream
		/// can hold.
		/// </summary>
		public const int NONE = 0;
		public const int SERVLET_WRITER = 1;
		public const int SERVLET_OUTPUT_STREAM = 2;
		public int whichOutputStream;
		/// <summary>
		/// Status code used for the status line; _reset and _wrapup set it back to 200.
		/// </summary>
		public int iStatus;
		public bool headersSent;
		/// <summary>
		/// Maps a header name to a String[] of its values. getHeader returns the first value, and
		/// sendHeaders writes one line for each value.
		/// </summary>
		public Hashtable headers;
		public Vector cookies;
		public string item;
		/// <summary>
		/// A negative value gives a default-sized BufferedOutputStream, zero gives the raw socket
		/// stream, and a positive value is an explicit buffer size.
		/// </summary>
		public int bufsize;
		public RequestHandler handler;
		public Locale locale;
		public bool send_session_id;
		/// <summary>
		/// Shared by setDateHeader, which sets its time zone to GMT before each use.
		/// </summary>
		private SimpleDateFormat dtFmt;

		public Response(RequestHandler _handler)
		{
			responseWriter = null;
			whichOutputStream = NONE;
			headersSent = false;
			headers = new Hashtable();
			cookies = new Vector();
			item = null;
			this.locale = fenvozo.default_locale;
			send_session_id = true;
			this.handler = _handler;
			// The socket stream is not attached here; init must run before anything is written.
			responseOutputStream = new ResponseOutputStream(this);
			dtFmt = new SimpleDateFormat("EEE, dd MMM yyyy HH:mm:ss zzz", Locale.US);
			bufsize = fenvozo.output_buffer_size;
		}

		/// <summary>
		/// Picks one of three stream setups from bufsize, as described on that field.
		/// </summary>
		public void init(Socket socket) 
		{
			if (bufsize < 0) {
				responseOutputStream._init(new BufferedOutputStream(socket.getOutputStream()));
			} else if (bufsize == 0) {
				responseOutputStream._init(socket.getOutputStream());
			} else {
				responseOutputStream._init(new BufferedOutputStream(socket.getOutputStream(), bufsize));
			}
		}

		/// <summary>
		/// Re-wraps the socket stream only when setBufferSize changed bufsize from the configured
		/// default, and only outside a servlet chain. For example, with a default of 8192,
		/// setBufferSize(0) followed by getWriter switches to the unbuffered socket stream.
		/// </summary>
		private void resetOutputStream() 
		{
			if (bufsize != fenvozo.output_buffer_size && !handler.in_servlet_chain) {
				if (bufsize < 0) {
					responseOutputStream._init(new BufferedOutputStream(handler.socket.getOutputStream()));
				} else if (bufsize == 0) {
					responseOutputStream._init(handler.socket.getOutputStream());
				} else {
					responseOutputStream._init(new BufferedOutputStream(handler.socket.getOutputStream(), bufsize));
				}
			}
		}

		public void flush() 
		{
			// The writer is flushed first so its encoded characters reach the underlying stream
			// before that stream is flushed.
			if (responseWriter != null) responseWriter.flush();
			if (responseOutputStream != null) responseOutputStream.flush();
		}

		public void addCookie(Cookie cookie)
		{ 
			this.cookies.addElement(cookie); 
		}

		public bool containsHeader(String name)
		{
			return headers.containsKey(name);
		}

		public String encodeRedirectUrl(String url)
		{
			return encodeRedirectURL(url);
		}

		/// <summary>
		/// The URL is returned unchanged if it is fragment-only, if there is no valid URL-sourced
		/// session, or if an absolute URL points to a different scheme, host or port. A relative
		/// URL throws MalformedURLException, which is swallowed, so relative URLs are always
		/// encoded.
		/// </summary>
		public String encodeRedirectURL(String url)
		{
			if (com.ms.vjsharp.lang.StringImpl.charAt(url, 0) == '#') return url;
			if (handler.request.session == null) return url;
			if (handler.request.session.session_source != Constants.SESSION_SOURCE_URL) return url;
			if (!handler.request.session.isValid()) return url;
			try {
				URL testUrl = new URL(url);
				if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(testUrl.getProtocol(), handler.request.getScheme())) return url;
				if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(testUrl.getHost(), handler.request.getServerName())) return url;
				int port = testUrl.getPort() != -1 ? testUrl.getPort() : com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(testUrl.getProtocol(), "https") ? 443 : 80;
				if (port != fenvozo.port) return url;
			} catch (MalformedURLException exc) {
			}
			return _encodeURL(url);
		}

		public String encodeUrl(String url)
		{
			return encodeURL(url);
		}

		public String encodeURL(String url)
		{
			if (handler.request.session == null) return url;
			if (handler.request.session.session_source != Constants.SESSION_SOURCE_URL) return url;
			if (!handler.request.session.isValid()) return url;
			return _encodeURL(url);
		}

		/// <summary>
		/// Splits the query off at the first '?', then splits the fragment off the remaining path.
		/// Any path parameter starting at the first ';' is dropped when sessionName appears after
		/// it. The result is reassembled as path, ";name=id", fragment, then query. Example:
		/// "/a#f?q=1" becomes "/a;name=id#f?q=1".
		/// </summary>
		private String _encodeURL(String url)
		{
			String abs_path = url;
			String query = "";
			String fragment = "";
			int index = com.ms.vjsharp.lang.StringImpl.indexOf(url, '?');
			if (index != -1) {
				abs_path = com.ms.vjsharp.lang.StringImpl.substring(url, 0, index);
				query = com.ms.vjsharp.lang.StringImpl.substring(url, index);
			}
			index = com.ms.vjsharp.lang.StringImpl.indexOf(abs_path, '#');
			if (index != -1) {
				fragment = com.ms.vjsharp.lang.StringImpl.substring(abs_path, index);
				abs_path = com.ms.vjsharp.lang.StringImpl.substring(abs_path, 0, index);
			}
			if (com.ms.vjsharp.lang.StringImpl.length(abs_path) > 0) {
				index = com.ms.vjsharp.lang.StringImpl.indexOf(abs_path, ';');
				if (index != -1) {
					int session_index = com.ms.vjsharp.lang.StringImpl.indexOf(abs_path, fenvozo.sessionName, index);
					if (session_index != -1) {
						abs_path = com.ms.vjsharp.lang.StringImpl.substring(abs_path, 0, index);
					}
				}
			}
			java.lang.StringBuffer new_url = new java.lang.StringBuffer(abs_path);
			// An empty path, as in "?x=1", gets no session parameter and comes back as fragment
			// plus query.
			if (new_url.length() > 0) {
				new_url.append(';');
				new_url.append(fenvozo.sessionName);
				new_url.append('=');
				new_url.append(handler.request.session.id);
			}
			new_url.append(fragment);
			new_url.append(query);
			return new_url.ToString();
		}

		/// <summary>
		/// The location is also stored on the request so that %location% can be substituted in the
		/// generated body.
		/// </summary>
		public void sendRedirect(String location) 
		{
			setHeader("Location", location);
			handler.request.location = location;
			sendMessage(HttpServletResponse.SC_MOVED_TEMPORARILY, null);
		}

		public void sendRedirect(String location, bool permanent) 
		{
			setHeader("Location", location);
			handler.request.location = location;
			// permanent selects 301; otherwise SC_MOVED_TEMPORARILY is used.
			sendMessage(permanent ? 301 : HttpServletResponse.SC_MOVED_TEMPORARILY, null);
		}

		public void sendError(int errorcode) 
		{
			_sendError(errorcode, (String) null);
		}

		public void sendError(int sc, String msg) 
		{
			_sendError(sc, msg);
		}

		public void _sendError(int sc, String msg) 
		{
			this.sendMessage(sc, msg); 
		}

		/// <summary>
		/// Returns early when there is no '%'. Otherwise each placeholder is replaced in turn.
		/// %error% becomes the numeric code, null values become empty through
		/// replaceServerVariable, and most request fields pass through Utils.filter first.
		/// </summary>
		private String replaceServerVariables(int status_code, String str)
		{
			if (com.ms.vjsharp.lang.StringImpl.indexOf(str, '%') == -1) return str;
			str = DString.replace(str, "%error%", com.ms.vjsharp.lang.StringImpl.valueOf(status_code));
			str = replaceServerVariable(str, "%auth_type%", Utils.filter(handler.request.auth_type));
			str = replaceServerVariable(str, "%auth_user%", Utils.filter(handler.request.auth_user));
			str = replaceServerVariable(str, "%auth_password%", Utils.filter(handler.request.auth_password));
			str = replaceServerVariable(str, "%https%", !handler.request.isSecure() ? "off" : "on");
			str = replaceServerVariable(str, "%location%", Utils.filter(handler.request.location));
			str = replaceServerVariable(str, "%instance_id%", handler.request.session != null ? handler.request.session.id : null);
			str = replaceServerVariable(str, "%server_software%", handler.request.server_software);
			str = replaceServerVariable(str, "%remote_host%", Utils.filter(handler.request.remote_host));
			str = replaceServerVariable(str, "%remote_addr%", Utils.filter(handler.request.remote_addr));
			str = replaceServerVariable(str, "%server_name%", Utils.filter(handler.request.server_name));
			str = replaceServerVariable(str, "%server_port%", com.ms.vjsharp.lang.StringImpl.valueOf(handler.request.server_port));
			str = replaceServerVariable(str, "%request_method%", Utils.filter(handler.request.request_method));
			str = replaceServerVariable(str, "%request_uri%", Utils.filter(handler.request.request_uri));
			str = replaceServerVariable(str, "%query_string%", Utils.filter(handler.request.query_string));
			str = replaceServerVariable(str, "%script_name%", Utils.filter(handler.request.script_name));
			str = replaceServerVariable(str, "%server_protocol%", Utils.filter(handler.request.server_protocol));
			str = replaceServerVariable(str, "%path_translated%", Utils.filter(handler.request.getPathTranslated()));
			str = replaceServerVariable(str, "%local_addr%", Utils.filter(handler.request.local_addr));
			return str;
		}

		private static String replaceServerVariable(String str, String key, String value)
		{
			if (value == null) value = "";
			return DString.replace(str, key, value);
		}

		/// <summary>
		/// Looks up the message by the code as a string. If none is found it falls back to the
		/// "500" entry, and then to a localized server-error string that includes the code.
		/// </summary>
		private String getMessage(int status_code)
		{
			Object message_object = fenvozo.messages.get(com.ms.vjsharp.lang.StringImpl.valueOf(status_code));
			if (message_object == null) {
				message_object = fenvozo.messages.get("500");
				if (message_object == null) {
					message_object = fenvozo.local_strings.getLocalString("err.server_error", com.ms.vjsharp.lang.StringImpl.valueOf(status_code));
				}
			}
			return (String) message_object;
		}

		/// <summary>
		/// Uses the text after the first ';' as body text. For a message "A;B", the body is "B" and
		/// getHeaderMessage gives "A". A message with no ';' is used whole by both methods.
		/// </summary>
		private String getErrorMessage(int status_code)
		{
			String message = getMessage(status_code);
			int index = com.ms.vjsharp.lang.StringImpl.indexOf(message, ';');
			if (index != -1) message = com.ms.vjsharp.lang.StringImpl.substring(message, index + 1);
			return replaceServerVariables(status_code, message);
		}

		private String getHeaderMessage(int status_code)
		{
			String message = getMessage(status_code);
			int index = com.ms.vjsharp.lang.StringImpl.indexOf(message, ';');
			if (index != -1) message = com.ms.vjsharp.lang.StringImpl.substring(message, 0, index);
			return replaceServerVariables(status_code, message);
		}

		private void sendMessage(int status, String message) 
		{
			// Discards any body already started and frees the output mode, so the getWriter call
			// at the end cannot throw.
			this._reset();
			whichOutputStream = NONE;
			// Drops headers that described the previous body, so they do not conflict with the
			// generated page.
			headers.remove("Vary");
			headers.remove("Date");
			headers.remove("Content-Type");
			headers.remove("Content-Language");
			headers.remove("Content-Length");
			headers.remove("Content-Encoding");
			headers.remove("Last-Modified");
			headers.remove("Accept-Ranges");
			headers.remove("ETag");
			headers.remove("Content-Range");

			// Any 4xx or 5xx status ends the connection after this response.
			if (status > 399) {
				handler.keepAlive = false;
			}
			java.lang.StringBuffer contentType = new java.lang.StringBuffer("text/html");
			if (fenvozo.default_charset != null) {
				contentType.append("; charset=");
				contentType.append(fenvozo.default_charset);
			}
			setContentType(contentType.ToString());
			if (fenvozo.default_language != null) {
				setHeader("Content-Language", fenvozo.default_language);
			}
			// The template receives the status-line text as %error% and the body text as
			// %message%.
			String html_string = com.ms.vjsharp.lang.StringImpl.createString(fenvozo.error_message_template);
			html_string = DString.replace(html_string, "%error%", this.getHeaderMessage(status));
			if (message == null) message = getErrorMessage(status);
			html_string = DString.replace(html_string, "%message%", message);
			setStatus(status);
			// The length is counted in bytes using the same encoding getWriter will use, which
			// comes from the Content-Type set just above. This keeps the header in line with what
			// is actually sent.
			setContentLength(System.Text.Encoding.GetEncoding(getCharacterEncoding()).GetByteCount(html_string));
			PrintWriter response_writer = getWriter();
			response_writer.write(html_string);
		}

		/// <summary>
		/// Does nothing inside a servlet chain. The headersSent flag makes it run at most once per
		/// response, and it also marks the response as committed.
		/// </summary>
		public void sendHeaders() 
		{
			if (handler.in_servlet_chain) return;
			if (headersSent) return;
			headersSent = true;
			// A protocol version above 0 gets "HTTP/1.1"; anything else gets "HTTP/1.0".
			if (handler.request.getServerProtocolVersion() > 0) {
				responseOutputStream._print("HTTP/1.1 ");
			} else {
				responseOutputStream._print("HTTP/1.0 ");
			}
			responseOutputStream._println(getHeaderMessage(iStatus));

			if (!fenvozo.obscure_server) {
				responseOutputStream._print("Server: ");
				responseOutputStream._println(fenvozo.SERVER_SOFTWARE);
			}

			// Keep-alive survives only if the handler allows it, the request is HTTP/1.1 or later,
			// the timeout has not passed, the request budget is not used up, no "Connection:
			// close" header is set, and Content-Length is known.
			if (handler.canKeepAlive() && handler.keepAlive && handler.request.getServerProtocolVersion() > 0) {
				if (fenvozo.keepAliveTimeout != -1 && handler.keepAliveTimeout < java.lang.System.currentTimeMillis()) {
					handler.keepAlive = false;
				}
				// -1 means unlimited. With a budget of 1, this response takes it to 0 and stays
				// open; the next response reaches -1 and closes.
				if (handler.keepAliveRequests != -1) {
					handler.keepAliveRequests = handler.keepAliveRequests-1;
					if (handler.keepAliveRequests < 0) {
						handler.keepAlive = false;
					}
				}
				String connection = this.getHeader("Connection");
				if (connection != null && com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(connection, "close")) {
					handler.keepAlive = false;
				}
				if (handler.keepAlive && this.getContentLength() < 0) {
					handler.keepAlive = false;
				}
			} else {
				handler.keepAlive = false;
			}

			// The Connection header is rewritten to match the final decision, replacing any value
			// a servlet set.
			if (handler.keepAlive) {
				this.setHeader("Connection", "Keep-Alive");
			} else {
				this.setHeader("Connection", "Close");
			}

			String header;
			String[] values;
			Enumeration it = headers.keys();
			while (it.hasMoreElements()) {
				header = (String) it.nextElement();
				values = (String[]) headers.get(header);
				for (int i = 0, length = values.Length; i < length; i++) {
					responseOutputStream._print(header);
					responseOutputStream._print(": ");
					responseOutputStream._println(values[i]);
				}
			}

			// With no session or an invalid one, the session and server-ID cookies the client sent
			// are expired. A valid session adds its cookie unless the id travels in the URL. The
			// server-ID cookie is expired when the store is distributed and the session can be
			// serialized; otherwise it is copied from the request's fenvozoClusterID cookie.
			if (send_session_id) {
				if (handler.request.session == null) {
					this.clearCookie(fenvozo.sessionName);
					this.clearCookie("fenvozoServerID");
				} else if (handler.request.session.isValid()) {
					if (handler.request.session.session_source != Constants.SESSION_SOURCE_URL) {
						Utils.addCookie(handler, cookies, fenvozo.sessionName, handler.request.session.id);
					}
					if (fenvozo.sessionStore.isDistributed() && handler.request.session.canSerialize()) {
						this.clearCookie("fenvozoServerID");
					} else {
						Cookie cookie = Utils.extractCookie(handler.request.cookies, "fenvozoClusterID");
						if (cookie != null) {
							Utils.addCookie(handler, cookies, "fenvozoServerID", cookie.getValue());
						}
					}
				} else {
					this.clearCookie(fenvozo.sessionName);
					this.clearCookie("fenvozoServerID");
				}
			}
			Enumeration en = cookies.elements();
			while (en.hasMoreElements()) {
				responseOutputStream._print("Set-Cookie: ");
				responseOutputStream._println(Utils.encodeCookie((Cookie) en.nextElement()));
			}
			// The empty line ends the header block.
			responseOutputStream._println();
		}

		// from javax.servlet.http.HttpServletResponse
		public void setDateHeader(String name, long date)
		{
			java.util.TimeZone gmt = java.util.TimeZone.getTimeZone("GMT");
			dtFmt.setTimeZone(gmt);
			setHeader(name, dtFmt.format(new Date(date)));
		}
  
		public void setHeader(String name, String value)
		{
			Utils.setHeader(headers, name, value);
		}

		/// <summary>
		/// The values array is copied into a longer one with the new value appended. Existing
		/// values are kept in order.
		/// </summary>
		public void addHeader(String name, String value)
		{
			String[] new_value;
			Object old_value = headers.get(name);
			if (old_value == null) {
				new_value = new String[1];
				new_value[0] = value;
			} else {
				String[] old_values = (String[]) old_value;
				int old_values_length = old_values.Length;
				new_value = new String[old_values_length + 1];
				System.Array.Copy(old_values, 0, new_value, 0, old_values_length);
				new_value[old_values_length] = value;
			}
			headers.put(name, new_value);
		}

		public void addDateHeader(String name, long date)
		{
			// A local formatter is used here, so the shared dtFmt is not touched.
			SimpleDateFormat dtFmt = new SimpleDateFormat("EEE, dd MMM yyyy HH:mm:ss zzz", Locale.US);
			java.util.TimeZone gmt = java.util.TimeZone.getTimeZone("GMT");
			dtFmt.setTimeZone(gmt);
			addHeader(name, dtFmt.format(new Date(date)));
		}

		public void addIntHeader(String name, int value) 
		{
			addHeader(name, com.ms.vjsharp.lang.StringImpl.valueOf(value));
		}


		public String getHeader(String name) 
		{
			Object value = headers.get(name);
			if (value == null) return null;
			// Only the first value is returned, even for headers with several values.
			return ((String[]) value)[0];
		}

		public void setIntHeader(String name, int value)
		{
			setHeader(name, com.ms.vjsharp.lang.StringImpl.valueOf(value));
		}

		public void setStatus(int status)
		{
			setStatus(status, null);
		}

		public void setStatus(int status, String msg)
		{
			this.iStatus = status;
		}

		/// <summary>
		/// The charset comes from Content-Type if present. Otherwise the locales table is checked
		/// by the full locale string, such as "fr_CA", then by language, such as "fr". After that
		/// the configured default charset is used, or ISO-8859-1 if none is set.
		/// </summary>
		public String getCharacterEncoding()
		{
			String encoding = Utils.parseCharacterEncoding(this.getContentType(), null);
			if (encoding == null) {
				Object locale_encoding = fenvozo.locales.get(this.locale.ToString());
				if (locale_encoding == null) {
					String language = this.locale.getLanguage();
					locale_encoding = fenvozo.locales.get(language);
					if (locale_encoding == null) {
						if (fenvozo.default_charset == null) {
							locale_encoding = "ISO-8859-1";
						} else {
							locale_encoding = fenvozo.default_charset;
						}
					}
				}
				encoding = (String) locale_encoding;
			}
			return encoding;
		}

		/// <summary>
		/// Throws if getWriter already chose the writer. The first call fixes the mode and applies
		/// any buffer size change.
		/// </summary>
		public ServletOutputStream getOutputStream()
		{
			if (whichOutputStream == SERVLET_WRITER) {
				throw new java.lang.IllegalStateException(fenvozo.local_strings.getLocalString("err.has_already_been_called", "getWriter()"));
			}
			if (whichOutputStream == NONE) {
				whichOutputStream = SERVLET_OUTPUT_STREAM;
				resetOutputStream();
			}
			return responseOutputStream;
		}

		public PrintWriter getWriter()
		{
			if (this.whichOutputStream == SERVLET_OUTPUT_STREAM) {
				throw new java.lang.IllegalStateException(fenvozo.local_strings.getLocalString("err.has_already_been_called", "getOutputStream()"));
			}
			if (this.whichOutputStream == NONE) {
				this.whichOutputStream = SERVLET_WRITER;
				this.resetOutputStream();
				// The encoding is fixed when the writer is created. Later setContentType or
				// setLocale calls do not change the bytes this writer produces.
				this.responseWriter = new PrintWriter(new OutputStreamWriter(this.responseOutputStream, this.getCharacterEncoding()));
			}
			return this.responseWriter;
		}

		public void setContentLength(int len)
		{
			this.setHeader("Content-Length", com.ms.vjsharp.lang.StringImpl.valueOf(len));
		}

		public void setContentType(String type)
		{
			this.setHeader("Content-Type", type);
		}

		public String getContentType()
		{
			return this.getHeader("Content-Type");
		}

		public void setBufferSize(int size)
		{
			// The buffer size can only change before any byte, header or output mode exists.
			// Inside a servlet chain the value is accepted but ignored.
			if (responseOutputStream.getBytesWritten() > 0L || headersSent || whichOutputStream != Response.NONE) {
				throw new java.lang.IllegalStateException(fenvozo.local_strings.getLocalString("err.output_stream_has_already_been_used"));
			}
			if (!handler.in_servlet_chain) {
				bufsize = size;
			}
		}
    
		public int getBufferSize()
		{
			// In a chain this returns the number of bytes currently held in memory, not a
			// capacity.
			if (handler.in_servlet_chain) {
				ByteArrayOutputStream bytebuf = (ByteArrayOutputStream) responseOutputStream.getOutputStream();
				return bytebuf.size();
			} else {
				return bufsize;
			}
		}

		/// <summary>
		/// Unlike _reset, this also clears all headers and pending cookies.
		/// </summary>
		public void reset() 
		{
			this._reset();
			this.headers.clear();
			this.cookies.removeAllElements();
		}

		public bool isCommitted()
		{
			return this.headersSent;
		}

		public void flushBuffer()
		{
			this.flush();
		}

		/// <summary>
		/// Rewrites the charset in Content-Type to match the new locale. Here 8 is the length of
		/// "charset=". Example: "text/html; charset=UTF-8" becomes "text/html; charset=" plus the
		/// new encoding, and anything after the old charset is dropped.
		/// </summary>
		public void setLocale(Locale locale)
		{
			this.locale = locale;
			String content_type = this.getContentType();
			if (content_type == null) return;
			int index = com.ms.vjsharp.lang.StringImpl.indexOf(content_type, "charset=");
			if (index == -1) {
				this.setContentType(content_type + "; charset=" + this.getCharacterEncoding());
			} else {
				this.setContentType(com.ms.vjsharp.lang.StringImpl.substring(content_type, 0, index + 8) + this.getCharacterEncoding());
			}
		}

		public Locale getLocale()
		{
			return this.locale;
		}

		public void removeCookie(String id)
		{
			// The loop runs once per original element. index advances only when nothing is
			// removed, because removal shifts later cookies down.
			int size = this.cookies.size();
			for (int i = 0, index = 0; i < size; i++) {
				Cookie cookie = (Cookie) this.cookies.elementAt(index);
				if (com.ms.vjsharp.lang.StringImpl.equals(cookie.getName(), id)) {
					this.cookies.removeElementAt(index);
				} else {
					index++;
				}
			}
		}

		/// <summary>
		/// Removes any pending cookie with this name. If the client sent one, an expiring copy (max
		/// age 0) is queued, with the configured domain and path placeholders filled from the
		/// request.
		/// </summary>
		private void clearCookie(String id)
		{
			this.removeCookie(id);
			Cookie cookie = Utils.extractCookie(this.handler.request.cookies, id);
			if (cookie != null) {
				Cookie new_cookie = new Cookie(id, cookie.getValue());
				if (fenvozo.sessionDomain != null) {
					String domain = DString.replace(fenvozo.sessionDomain, "%host%", this.handler.request.getServerName());
					domain = DString.replace(domain, "%local_address%", this.handler.request.getLocalAddr());
					new_cookie.setDomain(domain);
				}
				if (fenvozo.sessionPath != null) {
					String path = DString.replace(fenvozo.sessionPath, "%base_uri%", this.handler.request.getRequestURI());
					path = DString.replace(path, "%request_uri%", this.handler.request.getRequestURI());
					path = DString.replace(path, "%script_name%", this.handler.request.getServletPath());
					path = DString.replace(path, "%servlet_context_path%", this.handler.request.getContextPath());
					new_cookie.setPath(path);
				}
				new_cookie.setSecure(fenvozo.sessionSecure);
				new_cookie.setMaxAge(0);
				this.cookies.addElement(new_cookie);
			}
		}
		
		public void sendSessionID(bool send_session_id)
		{
			this.send_session_id = send_session_id;
		}

		public bool sendSessionID()
		{
			return this.send_session_id;
		}

		public void shutdown()
		{
			this.handler.shutdown();
		}
		
		public bool getHeadersSent()
		{
			return headersSent;
		}

		public void setHeadersSent(bool headers_sent)
		{
			this.headersSent = headers_sent;
		}

		public int getContentLength()
		{
			String length = getHeader("Content-Length");
			if (length == null) return -1;
			// Returns -1 when the header is absent; a non-numeric value makes parseInt throw.
			return java.lang.Integer.parseInt(length.Trim());
		}

		/// <summary>
		/// Headers and cookies are kept. Only the status, output mode and writer are reset, along
		/// with the in-memory bytes when inside a chain.
		/// </summary>
		public void _reset()
		{
			responseWriter = null;
			whichOutputStream = NONE;
			iStatus = HttpServletResponse.SC_OK;
			if (handler.in_servlet_chain) {
				((ByteArrayOutputStream) responseOutputStream.getOutputStream()).reset();
			}
		}

		/// <summary>
		/// Prepares the object for the next request on the same connection, including re-attaching
		/// the socket stream with the configured buffer size.
		/// </summary>
		public void _wrapup()
		{
			headers.clear();
			cookies.removeAllElements();
			headersSent = false;
			whichOutputStream = NONE;
			responseWriter = null;
			iStatus = HttpServletResponse.SC_OK;
			item = null;
			locale = fenvozo.default_locale;
			send_session_id = true;
			bufsize = fenvozo.output_buffer_size;
			init(handler.socket);
		}

		/// <summary>
		/// Keep-alive state is stored on the handler, and sendHeaders may override it.
		/// </summary>
		public void setKeepAlive(bool keep_alive)
		{
			this.handler.keepAlive = keep_alive;
		}

		public bool getKeepAlive()
		{
			return this.handler.keepAlive;
		}

		public Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		public override String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
