/*
 * Static helpers for an HTTP server built on servlet-style types. They cover URL and
 * form-parameter encoding and decoding, Cookie header parsing and Set-Cookie formatting, URI and
 * file-path normalization, reading configuration and template files, and choosing a file variant
 * by content negotiation. A request path flows from getArgs through concatURIs into translatePath,
 * which normalizes the URI and tries translateAliases; failing that, it resolves the URI under the
 * host root from getRootHandler through IOManager. The class holds no per-request state: it reads
 * the static settings on fenvozo (hosts, aliases, directories, charsets, session cookie settings,
 * content maps) and writes into the tables, vectors and responses its callers pass in. Parameter
 * tables map each name to a String array, so a repeated name keeps all its values in arrival
 * order.
 */
using System;
using java.io;
namespace velmeren.fenvozo
{
	
	public sealed partial class Utils
	{
		/// <summary>
		/// Lookup table with one entry per byte value 0..255, used by both encodeURL overloads. A
		/// true entry means the byte is written unchanged, and false means it is written as a %xx
		/// escape. Both callers mask with 0xff before indexing, so the index always stays inside
		/// the table.
		/// </summary>
		public static bool[] raw_chars = new bool[]{false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, true, true, true, true, true, true, true, true, true, true, true, true, false, true, false, true, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false, false, false, false, true, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false, false, false, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false};
		
		/// <summary>
		/// Characters that stop a cookie value from being a token in isToken. Together with control
		/// and non-ASCII characters, they force quoting for version-1 cookies.
		/// </summary>
		private const System.String separators = "()<>@,;:\\\"/[]?={} \t";
		
		/// <summary>
		/// Percent-encodes a string one UTF-16 char at a time without going through a charset. Each
		/// char is masked to its low 8 bits, so a char above 0xFF is encoded as if it were that low
		/// byte; for example, U+0141 is handled as 0x41. A null input returns null, and an empty
		/// input returns an empty string.
		/// </summary>
		public static System.String encodeURL(System.String value)
		{
			if (value == null)
			{
				return null;
			}

			int len = value.Length;
			System.Text.StringBuilder buf = new System.Text.StringBuilder(len);

			int c;
			
			for (int i = 0; i < len; i++)
			{
				// The mask keeps the index in 0..255 so raw_chars cannot be indexed out of range.
				c = value[i] & 0xff;
				if (raw_chars[c])
				{
					// A space becomes '+' only when the table lets it through as raw; otherwise it
					// takes the %xx branch.
					if (c == ' ')
					{
						c = '+';
					}
					buf.Append((char) c);
				}
				else
				{
					buf.Append('%');
					// The "x2" format gives two lower-case hex digits, so the value 10 is written
					// as "%0a" and 255 as "%ff".
					buf.Append(c.ToString("x2"));
				}
			}

			return buf.ToString();
		}
		
		/// <summary>
		/// Charset-aware form of encodeURL. It first turns the string into bytes with the named
		/// charset, so a character that takes several bytes yields several %xx escapes, one per
		/// byte. Raw bytes and escapes are gathered in a byte stream and then turned back into a
		/// string with the same charset.
		/// </summary>
		public static System.String encodeURL(System.String value, System.String charset)
		{
			if (value == null)
			{
				return null;
			}

			byte[] bytes;
			try
			{
				// Encoding.GetEncoding raises ArgumentException for a charset name it does not
				// know; this is rethrown as the Java-style IllegalArgumentException that callers
				// of this class expect.
				bytes = System.Text.Encoding.GetEncoding(charset).GetBytes(value);
			}
			catch (System.ArgumentException e)
			{
				throw new java.lang.IllegalArgumentException(e.Message);
			}
			
			int len = bytes.Length;
			System.IO.MemoryStream byte_buf = new System.IO.MemoryStream(len);

			int c;
			byte[] hex;
			
			for (int i = 0; i < len; i++)
			{
				c = bytes[i] & 0xff;
				if (raw_chars[c])
				{
					if (c == ' ')
					{
						c = '+';
					}
					byte_buf.WriteByte((byte) c);
				}
				else
				{
					byte_buf.WriteByte((byte) '%');
					hex = System.Text.Encoding.ASCII.GetBytes(c.ToString("x2"));
					byte_buf.Write(hex, 0, hex.Length);
				}
			}

			try
			{
				// The escapes are plain ASCII, so with an ASCII-compatible charset such as UTF-8
				// they come back as the same characters in the returned string.
				return System.Text.Encoding.GetEncoding(charset).GetString(byte_buf.ToArray());
			}
			catch (System.ArgumentException e)
			{
				throw new java.lang.IllegalArgumentException(e.Message);
			}
		}
		
		/// <summary>
		/// Turns a Cookie request header into Cookie objects. The header is split on "; " by the
		/// DString helpers. A piece without '=' becomes a cookie whose name is the whole piece and
		/// whose value is empty. Only the first '=' splits a piece, so "a=b=c" gives name "a" and
		/// value "b=c". Names and values are not trimmed or unquoted. A null header gives an empty
		/// array rather than null.
		/// </summary>
		public static javax.servlet.http.Cookie[] parseCookieHeader(System.String header)
		{
			int count;
			System.String name, value, item;
			javax.servlet.http.Cookie[] cookies;

			if (header == null)
			{
				return new javax.servlet.http.Cookie[0];
			}

			count = velmeren.lang.DString.dcount(header, "; ");
			cookies = new javax.servlet.http.Cookie[count];

			int i, j;
			
			for (i = 0; i < count; i++)
			{
				item = velmeren.lang.DString.extract(header, "; ", i);
				j = item.IndexOf('=');
				if (j == - 1)
				{
					name = item;
					value = "";
				}
				else
				{
					name = item.Substring(0, j);
					value = item.Substring(j + 1);
				}
				cookies[i] = new javax.servlet.http.Cookie(name, value);
			}

			return cookies;
		}
		
		/// <summary>
		/// Reports whether every char is a printable ASCII character outside the separators list.
		/// An empty string counts as a token. For example, "abc" passes, while "a b" fails on the
		/// space and "a;b" fails on the semicolon.
		/// </summary>
		private static bool isToken(System.String value)
		{
			int len = value.Length;
			
			for (int i = 0; i < len; i++)
			{
				char c = value[i];
				
				if (c < 0x20 || c >= 0x7f || separators.IndexOf(c) != - 1)
					return false;
			}

			return true;
		}
		
		/// <summary>
		/// Version 0 cookies always get the text as is. For other versions, a value that is not a
		/// token is wrapped in double quotes exactly as given, with nothing escaped inside, so "two
		/// words" is written as "\"two words\"".
		/// </summary>
		private static void  encodeCookieData(int version, System.Text.StringBuilder sb, System.String value)
		{
			if (version == 0 || isToken(value))
			{
				sb.Append(value);
			}
			else
			{
				sb.Append('"');
				sb.Append(value);
				sb.Append('"');
			}
		}
		
		/// <summary>
		/// Builds a Set-Cookie header value with attributes joined by ';' and no spaces, in this
		/// order: name=value, Version and Comment (version 1 only), Domain, then either Expires
		/// (version 0) or Discard/Max-Age (any other version), then Path and Secure. Null comment,
		/// domain and path are left out. Domain and path go through encodeCookieData, so they can
		/// be quoted under version 1.
		/// </summary>
		public static System.String encodeCookie(javax.servlet.http.Cookie cookie)
		{
			int version = cookie.getVersion();
			
			System.Text.StringBuilder buf = new System.Text.StringBuilder(cookie.getName());
			
			buf.Append('=');
			encodeCookieData(version, buf, cookie.getValue());
			
			// Only version 1 writes ";Version=1" and the comment. A version of 2 or more still
			// takes the Max-Age branch below but gets no Version attribute.
			if (version == 1)
			{
				buf.Append(";Version=1");
				if (cookie.getComment() != null)
				{
					buf.Append(";Comment=");
					encodeCookieData(version, buf, cookie.getComment());
				}
			}

			if (cookie.getDomain() != null)
			{
				buf.Append(";Domain=");
				encodeCookieData(version, buf, cookie.getDomain());
			}

			int max_age = cookie.getMaxAge();
			
			if (version == 0)
			{
				// A negative max age writes no Expires attribute, which leaves a session cookie
				// for version 0.
				if (max_age >= 0)
				{
					buf.Append(";Expires=");
					
					java.util.Date d;
					// A max age of 0 uses an instant 10 seconds after the 1970 epoch, which is
					// always in the past, so the client drops the cookie. A positive value gives
					// now plus that many seconds; the 1000L keeps the product in long arithmetic,
					// so a large max age such as 3,000,000 seconds does not overflow an int.
					if (max_age == 0)
						d = new java.util.Date(10000L);
					else
						d = new java.util.Date(java.lang.System.currentTimeMillis() + max_age * 1000L);
					
					// The formatter is forced to US month and day names and GMT. The zero case
					// prints "Thu, 01-Jan-1970 00:00:10 GMT".
					java.text.SimpleDateFormat formatter = new java.text.SimpleDateFormat("EEE, dd-MMM-yyyy HH:mm:ss z", java.util.Locale.US);
					formatter.setTimeZone(java.util.TimeZone.getTimeZone("GMT"));
					
					buf.Append(formatter.format(d));
				}
			}
			else
			{
				// Version 1 and above express lifetime in seconds: -1 gives ";Discard" and 3600
				// gives ";Max-Age=3600". A max age of 0 is written as ";Max-Age=0".
				if (max_age < 0)
				{
					buf.Append(";Discard");
				}
				else
				{
					buf.Append(";Max-Age=");
					buf.Append(max_age);
				}
			}

			if (cookie.getPath() != null)
			{
				buf.Append(";Path=");
				encodeCookieData(version, buf, cookie.getPath());
			}

			if (cookie.getSecure())
			{
				buf.Append(";Secure");
			}
			
			return buf.ToString();
		}
		
		/// <summary>
		/// Returns the first cookie whose name matches id with an ordinal case-insensitive
		/// comparison, so "SESSION" finds "session". A null array or no match returns null.
		/// </summary>
		public static javax.servlet.http.Cookie extractCookie(javax.servlet.http.Cookie[] cookies, System.String id)
		{
			if (cookies != null)
			{
				javax.servlet.http.Cookie cookie;
				int count = cookies.Length;
				
				for (int i = 0; i < count; i++)
				{
					cookie = cookies[i];
					if (System.String.Equals(id, cookie.getName(), System.StringComparison.OrdinalIgnoreCase))
					{
						return cookie;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Vector form of extractCookie. Unlike the array form, it compares names case-sensitively
		/// with id.Equals, and it casts every element it reaches to Cookie.
		/// </summary>
		public static javax.servlet.http.Cookie extractCookie(java.util.Vector cookies, System.String id)
		{
			if (cookies != null)
			{
				javax.servlet.http.Cookie cookie;
				int count = cookies.size();
				
				for (int i = 0; i < count; i++)
				{
					cookie = (javax.servlet.http.Cookie) cookies.elementAt(i);
					if (id.Equals(cookie.getName()))
					{
						return cookie;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Pulls the charset parameter from a Content-Type value, or returns the given fallback
		/// when there is none. The search for "charset=" is case-sensitive. For "text/html;
		/// charset=UTF-8" the result is "UTF-8"; for "text/html; charset=UTF-8 ; x=1" the ';'
		/// branch returns "UTF-8 " with the trailing space kept, because only the end-of-string
		/// branch trims.
		/// </summary>
		public static System.String parseCharacterEncoding(System.String contentType, System.String value)
		{
			if (contentType == null)
			{
				return value;
			}
			
			int i = contentType.IndexOf("charset=");
			if (i == - 1)
			{
				return value;
			}
			// The value 8 is the length of "charset=", which moves i to the first character of the
			// value.
			i = i + 8;
			
			int j = contentType.IndexOf(';', i);
			if (j == - 1)
			{
				return contentType.Substring(i).Trim();
			}
			else
			{
				return contentType.Substring(i, j - i);
			}
		}
		
		/// <summary>
		/// Maps the request's context URI plus servlet path to a filesystem path, then appends '+'
		/// and any leading query words that come before the first name=value pair. With no query it
		/// returns the path alone. With query "foo", which has no '=', it returns path+"+foo". With
		/// "a&amp;b&amp;c=1&amp;d=2", the text before the first '=' is "a&amp;b&amp;c", its last
		/// '&amp;' is at index 3, and the result is path+"+a&amp;b". With "x=1" it returns the path
		/// alone.
		/// </summary>
		public static System.String getArgs(javax.servlet.http.HttpServletRequest _request)
		{
			// The cast requires the request to be this server's Request type, whose handler
			// carries the servlet context URI; any other HttpServletRequest fails the cast.
			System.String _args = concatURIs(((Request)_request).handler.servlet_context.uri, _request.getServletPath());
			
			System.String _args_expanded = translatePath(_request.getServerName(), _args);
			
			System.String _query = _request.getQueryString();
			
			if (_query == null)
			{
				return _args_expanded;
			}
			
			int i = _query.IndexOf('=');
			
			if (i == - 1)
			{
				System.Text.StringBuilder buf = new System.Text.StringBuilder(_args_expanded);
				buf.Append('+');
				buf.Append(_query);
				return buf.ToString();
			}
			
			System.String tmp = _query.Substring(0, i);
			
			i = tmp.LastIndexOf('&');
			if (i == - 1)
			{
				return _args_expanded;
			}
			
			System.Text.StringBuilder buf2 = new System.Text.StringBuilder(_args_expanded);
			buf2.Append('+');
			buf2.Append(_query.Substring(0, i));
			
			return buf2.ToString();
		}
		
		/// <summary>
		/// Counterpart of getArgs: it returns the query from the first name=value pair onward, or
		/// null when the query is missing or has no '='. For example, "a&amp;b&amp;c=1&amp;d=2"
		/// gives "c=1&amp;d=2", "x=1" gives "x=1", and "foo" gives null.
		/// </summary>
		public static System.String getParameters(javax.servlet.http.HttpServletRequest _request)
		{
			System.String _query = _request.getQueryString();

			if (_query == null)
			{
				return null;
			}
			
			int i = _query.IndexOf('=');
			
			if (i == - 1)
			{
				return null;
			}
			
			System.String tmp = _query.Substring(0, i);
			
			i = tmp.LastIndexOf('&');
			
			if (i == - 1)
			{
				return _query;
			}
			
			return _query.Substring(i + 1);
		}
		
		/// <summary>
		/// Canonicalizes a URI path. It splits on both '/' and '\\', drops empty and all-dot
		/// segments, lets ".." remove the last kept segment, and rejoins with '/'. The leading form
		/// of the input is kept, and a trailing separator is kept as a trailing '/'. For example,
		/// "\\a\\.\\b\\..\\c/" gives "/a/c/". ".." cannot climb above the start: "/a/../../b" gives
		/// "/b", and "a/.." gives "/". An empty input, or one that reduces to nothing, returns "/".
		/// </summary>
		public static System.String normalizeURI(System.String _uri)
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder();

			if (_uri.Length == 0)
			{
				return "/";
			}
			
			// StringTokenizer skips empty tokens, so runs such as "//" or "\\/" collapse to one
			// separator.
			java.util.StringTokenizer st = new java.util.StringTokenizer(_uri, "/\\");
			System.String token;
			int i;
			System.String tmp;
			
			// A relative input has its first segment written without a leading '/', so "a/b" stays
			// "a/b". If that first segment is "..", the buffer stays empty and the next segment
			// gets a '/', so "../a" gives "/a".
			if (_uri[0] != '/' && _uri[0] != '\\' && st.hasMoreTokens())
			{
				token = st.nextToken();
				if (token.Equals(".."))
				{
					tmp = buf.ToString();
					// Cutting at the last '/' removes the last segment together with its
					// separator. When there is no '/', the whole buffer is cleared.
					i = tmp.LastIndexOf('/');
					if (i == - 1)
						i = 0;
					buf.Length = i;
				}
				else if (!isCurrentDir(token))
				{
					buf.Append(token);
				}
			}
			while (st.hasMoreTokens())
			{
				token = st.nextToken();
				if (token.Equals(".."))
				{
					tmp = buf.ToString();
					i = tmp.LastIndexOf('/');
					if (i == - 1)
						i = 0;
					buf.Length = i;
				}
				else if (!isCurrentDir(token))
				{
					buf.Append('/');
					buf.Append(token);
				}
			}
			
			// The trailing separator is read from the raw input, so "/dir/" keeps its directory
			// form after normalizing.
			char last = _uri[_uri.Length - 1];
			if (last == '/' || last == '\\')
			{
				buf.Append('/');
			}
			
			if (buf.Length == 0)
			{
				return "/";
			}
			
			return buf.ToString();
		}

		/// <summary>
		/// File-system counterpart of normalizeURI. It uses File.separatorChar and keeps no
		/// trailing separator. On Windows the drive is split off first through parseDrive and
		/// parsePath and put back in front. For example, "c:/a/./b/../d" gives "c:\\a\\d". A
		/// Windows path without a drive letter takes the drive of basedir or the current directory,
		/// so "\\a" can become "D:\\a". A path that reduces to nothing becomes the drive followed
		/// by one separator, or a bare "/" on Unix.
		/// </summary>
		public static System.String normalizePath(System.String _path)
		{
			System.Text.StringBuilder dir = new System.Text.StringBuilder();
			System.String path;
			
			if (java.io.File.separatorChar == '\\')
			{
				dir.Append(parseDrive(_path));
				path = parsePath(_path);
			}
			else
			{
				path = _path;
			}

			System.Text.StringBuilder buf = new System.Text.StringBuilder();

			if (path.Length > 0)
			{
				java.util.StringTokenizer st = new java.util.StringTokenizer(path, "/\\");
				System.String token;
				int i;
				System.String tmp;
				
				if (path[0] != '/' && path[0] != '\\' && st.hasMoreTokens())
				{
					token = st.nextToken();
					if (token.Equals(".."))
					{
						tmp = buf.ToString();
						i = tmp.LastIndexOf(java.io.File.separatorChar);
						if (i == - 1)
							i = 0;
						buf.Length = i;
					}
					else if (!isCurrentDir(token))
					{
						buf.Append(token);
					}
				}
				while (st.hasMoreTokens())
				{
					token = st.nextToken();
					if (token.Equals(".."))
					{
						tmp = buf.ToString();
						i = tmp.LastIndexOf(java.io.File.separatorChar);
						if (i == - 1)
							i = 0;
						buf.Length = i;
					}
					else if (!isCurrentDir(token))
					{
						buf.Append(java.io.File.separatorChar);
						buf.Append(token);
					}
				}
			}

			if (buf.Length == 0)
			{
				dir.Append(java.io.File.separatorChar);
			}
			else
			{
				dir.Append(buf.ToString());
			}

			return dir.ToString();
		}
		
		/// <summary>
		/// Turns a request URI into a canonical filesystem path. The URI is normalized first. An
		/// alias that yields an absolute path is normalized again and canonicalized directly. An
		/// alias result that is not absolute replaces the URI and is resolved under the host root,
		/// as is a URI with no matching alias. The host root comes from getRootHandler, and the
		/// handler IOManager returns for it gives the canonical path.
		/// </summary>
		public static System.String translatePath(System.String server_name, System.String _path)
		{
			IOHandler target = null;

			System.String uri = normalizeURI(_path);

			System.String tmp = translateAliases(server_name, uri);

			if (tmp != null)
			{
				// The second normalizeURI pass folds any backslashes or dot segments that the
				// alias target and the URI remainder brought in.
				if (isAbsolute(tmp))
				{
					tmp = normalizeURI(tmp);
					return getCanonicalPath(tmp);
				}
				
				uri = tmp;
			}
			
			IOHandler root = getRootHandler(server_name);
			
			target = IOManager.getHandler(root, uri);
			
			return target.getCanonicalPath();
		}
		
		public static System.String concatPaths(System.String @base, System.String ext)
		{
			return concat(@base, ext, File.separatorChar);
		}
		
		public static System.String concatURIs(System.String @base, System.String ext)
		{
			return concat(@base, ext, '/');
		}
		
		/// <summary>
		/// Joins two path pieces so that exactly one separator is added between them when neither
		/// side has one. Either kind of existing separator is accepted and left as it is. An empty
		/// side returns the other side unchanged. With '/', ("a/", "/b") gives "a/b", ("a", "b")
		/// gives "a/b", and ("a", "/b") gives "a/b". A null argument throws on Length.
		/// </summary>
		private static System.String concat(System.String dir, System.String path, char delimiter)
		{
			if (dir.Length == 0)
			{
				return path;
			}
			
			if (path.Length == 0)
			{
				return dir;
			}

			System.Text.StringBuilder buf = new System.Text.StringBuilder(dir);
			char first = path[0];
			
			if (dir.EndsWith("/") || dir.EndsWith("\\"))
			{
				if (first == '/' || first == '\\')
				{
					buf.Append(path.Substring(1));
				}
				else
				{
					buf.Append(path);
				}
			}
			else
			{
				if (first == '/' || first == '\\')
				{
					buf.Append(path);
				}
				else
				{
					buf.Append(delimiter);
					buf.Append(path);
				}
			}
			
			return buf.ToString();
		}
		
		/// <summary>
		/// Finds the document root for a host. The name is lowercased to match keys in the hosts
		/// table; getConfig lowercases hosts.ini keys when not in admin mode. Otherwise the "*"
		/// entry is used, and last the relative "./wwwroot". A relative root is resolved under
		/// fenvozo.basedir. Table values are cast to String.
		/// </summary>
		public static IOHandler getRootHandler(System.String server_name)
		{
			System.Object host = fenvozo.hosts.get(server_name.ToLower());
			
			if (host == null)
			{
				host = fenvozo.hosts.get("*");
				
				if (host == null)
				{
					host = "./wwwroot";
				}
			}
			
			IOHandler root;
			System.String dir = ((System.String) host);
			
			if (isAbsolute(dir))
			{
				root = IOManager.getHandler(dir);
			}
			else
			{
				root = IOManager.getHandler(fenvozo.basedir, dir);
			}
			return root;
		}
		
		/// <summary>
		/// Finds the longest URI prefix that has an entry in the alias table. Each prefix is tried
		/// with and without its trailing '/'. For "/docs/a/b.html" the keys tried are the full URI,
		/// "/docs/a/", "/docs/a", "/docs/", "/docs", "/" and "". After that the method returns
		/// null. The uri string gets shorter on every pass, so the loop always ends.
		/// </summary>
		public static System.String translateAliases(System.String server_name, System.String _uri)
		{
			System.String uri = _uri;
			System.Object alias;
			int i;
			
			while (true)
			{
				alias = fenvozo.aliases.get(uri);
				if (alias != null)
				{
					System.String uri_alias = ((System.String) alias);
					// Only aliases starting with "file:" are resolved here. Any other alias value
					// is passed over, and the search continues with shorter prefixes.
					if (uri_alias.StartsWith("file:"))
					{
						uri_alias = uri_alias.Substring("file:".Length);

						// $wwwroot and $basedir in the target are replaced with the host root and
						// the base directory. The part of the original URI after the matched
						// prefix is then appended. For example, with "/docs/" mapped to
						// "file:$basedir/manual", the URI "/docs/a/b.html" yields the base
						// directory + "/manual" joined with "a/b.html".
						uri_alias = velmeren.lang.DString.change(uri_alias, "$wwwroot", getRootHandler(server_name).getCanonicalPath());
						uri_alias = velmeren.lang.DString.change(uri_alias, "$basedir", fenvozo.getBaseDirectory());
						return concatPaths(getAbsolutePath(uri_alias), _uri.Substring(uri.Length));
					}
				}
				if (uri.EndsWith("/"))
				{
					uri = uri.Substring(0, uri.Length - 1);
				}
				else
				{
					i = uri.LastIndexOf('/');
					if (i == - 1)
					{
						return null;
					}
					uri = uri.Substring(0, i + 1);
				}
			}
		}
		
		/// <summary>
		/// Reads bytes one at a time into buffer from sOffset until '\n', end of stream, or the
		/// buffer or length limit. The '\n' is stored and counted, and a preceding '\r' is kept as
		/// well. For the stream "ab\ncd" with length 10, the first call returns 3 ("ab\n"), the
		/// next returns 2 and the third returns -1. A non-positive length returns 0 without
		/// reading.
		/// </summary>
		public static int readLine(java.io.InputStream input, sbyte[] buffer, int sOffset, int length)
		{
			if (length <= 0)
			{
				return 0;
			}
			
			int length_max = sOffset + length;
			// The limit is capped at the buffer's end, so a length that runs past the array reads
			// fewer bytes instead of throwing.
			if (length_max > buffer.Length)
			{
				length_max = buffer.Length;
			}

			int bytes_read = 0;
			int read;
			int index;
			
			for (index = sOffset; index < length_max; index++)
			{
				read = input.read();
				if (read == - 1)
				{
					break;
				}
				
				bytes_read++;
				
				buffer[index] = (sbyte) read;
				if (read == '\n')
				{
					break;
				}
			}

			if (bytes_read > 0)
			{
				return bytes_read;
			}
			
			return - 1;
		}

		/// <summary>
		/// Reads the reader to its end in blocks of Constants.BUF_SIZE chars and returns all of it
		/// as one string. The reader is left open for the caller to close.
		/// </summary>
		public static System.String getItem(java.io.Reader reader)
		{
			char[] buffer;
			System.Text.StringBuilder buf;
			
			buffer = new char[Constants.BUF_SIZE];
			int read;

			buf = new System.Text.StringBuilder();

			while ((read = reader.read(buffer)) != - 1)
			{
				buf.Append(buffer, 0, read);
			}

			return buf.ToString();
		}
		
		/// <summary>
		/// Decodes the stream using fenvozo.default_charset, or fenvozo.file_encoding when that is
		/// null. The reader is closed in finally, and closing an InputStreamReader also closes the
		/// stream it wraps.
		/// </summary>
		public static System.String getItem(java.io.InputStream input)
		{
			System.String charset = fenvozo.default_charset;
			if (charset == null)
				charset = fenvozo.file_encoding;
			
			java.io.InputStreamReader reader = new java.io.InputStreamReader(input, charset);
			try
			{
				return getItem(reader);
			}
			finally
			{
				reader.close();
			}
		}

		/// <summary>
		/// The file is read through a buffered stream, which is closed even when reading fails.
		/// </summary>
		public static System.String getItem(java.io.File fh)
		{
			java.io.BufferedInputStream stream = new java.io.BufferedInputStream(new java.io.FileInputStream(fh));
			try
			{
				return getItem(stream);
			}
			finally
			{
				stream.close();
			}
		}
		
		public static System.String getItem(IOHandler handler)
		{
			java.io.BufferedInputStream stream = new java.io.BufferedInputStream(handler.getInputStream());
			try
			{
				return getItem(stream);
			}
			finally
			{
				stream.close();
			}
		}
		
		/// <summary>
		/// A relative name is resolved against fenvozo.basedir; an absolute name is used as given.
		/// </summary>
		public static System.String getItem(System.String filename)
		{
			filename = getAbsolutePath(fenvozo.basedir, filename);

			return getItem(IOManager.getHandler(filename));
		}
		
		/// <summary>
		/// Same as getItem(String), except that relative names are resolved against
		/// fenvozo.templatesdir.
		/// </summary>
		public static System.String getTemplate(System.String filename)
		{
			filename = getAbsolutePath(fenvozo.templatesdir, filename);

			return getItem(IOManager.getHandler(filename));
		}
		
		public static java.util.Hashtable getConfig(System.String filename)
		{
			return getConfig(filename, false);
		}
		
		/// <summary>
		/// Loads a key=value file from fenvozo.configdir into a Hashtable. Lines are trimmed, and
		/// blank lines and lines starting with '#' are skipped. Only the first '=' splits, so
		/// "a=b=c" gives key "a" and value "b=c". A line without '=' becomes a key with an empty
		/// value. A later duplicate key overwrites an earlier one. A missing file raises
		/// FileNotFoundException with a localized message.
		/// </summary>
		public static java.util.Hashtable getConfig(System.String filename, bool admin)
		{
			filename = getAbsolutePath(fenvozo.configdir, filename);

			IOHandler handler = IOManager.getHandler(filename);
			if (!handler.exists())
			{
				throw new java.io.FileNotFoundException(fenvozo.local_strings.getLocalString("err.file_was_not_found", filename));
			}

			java.io.BufferedReader reader = new java.io.BufferedReader(new java.io.InputStreamReader(handler.getInputStream(), fenvozo.file_encoding));
			try
			{
				java.util.Hashtable conf = new java.util.Hashtable();
				System.String key, value, row;
				while ((row = reader.readLine()) != null)
				{
					row = row.Trim();
					
					if (row.Length > 0 && row[0] != '#')
					{
						// These checks compare the end of the resolved path with the literal text
						// shown, "./" included. For matching files, the two characters backslash-n
						// are turned into a real newline before the line is split.
						if (filename.EndsWith("./messages.ini") || filename.EndsWith("./templates.ini"))
						{
							row = velmeren.lang.DString.replace(row, "\\n", "\n");
						}

						int j = row.IndexOf('=');
						if (j == - 1)
						{
							key = row;
							value = "";
						}
						else
						{
							key = row.Substring(0, j).Trim();
							value = row.Substring(j + 1).Trim();
						}

						// Alias and resource keys get '/' in place of '\\', which matches the '/'
						// form that normalizeURI gives the URIs looked up in them. Host and MIME
						// keys are lowercased unless admin is set, which matches the lowercase
						// lookup in getRootHandler.
						if (filename.EndsWith("./aliases.ini") || filename.EndsWith("./resources.ini"))
						{
							conf.put(key.Replace('\\', '/'), value);
						}
						else if ((filename.EndsWith("./hosts.ini") || filename.EndsWith("./mimetypes.ini")) && !admin)
						{
							conf.put(key.ToLower(), value);
						}
						else
						{
							conf.put(key, value);
						}
					}
				}
				return conf;
			}
			finally
			{
				reader.close();
			}
		}
		
		public static java.util.Hashtable decodeParameters(java.io.InputStream input, int content_length)
		{
			return decodeParameters(input, content_length, null);
		}
		
		/// <summary>
		/// Reads exactly content_length bytes of a form body and decodes them as parameters. A null
		/// stream or a non-positive length gives an empty table. The bytes are made into a string
		/// with the process's default Encoding; percent escapes in them are then decoded with
		/// charset by the string overload.
		/// </summary>
		public static java.util.Hashtable decodeParameters(java.io.InputStream input, int content_length, System.String charset)
		{
			if (input == null || content_length <= 0)
			{
				return new java.util.Hashtable();
			}
			
			sbyte[] buffer;
			
			buffer = new sbyte[content_length];
			int offset;
			int read;
			try
			{
				offset = 0;
				// A single read may return fewer bytes than asked, so the loop keeps reading until
				// the body is complete. A read of 0 or -1 before then raises
				// IllegalArgumentException, as does any IOException, so callers see one exception
				// type.
				do 
				{
					read = input.read(buffer, offset, content_length - offset);
					if (read <= 0)
					{
						throw new java.lang.IllegalArgumentException(fenvozo.local_strings.getLocalString("err.short_read"));
					}
					offset += read;
				}
				while (offset < content_length);
			}
			catch (java.io.IOException x)
			{
				throw new java.lang.IllegalArgumentException(x.getMessage());
			}
			
			byte[] bytes = new byte[content_length];
			// BlockCopy moves the same bits from the sbyte array into a byte array, because
			// Encoding only accepts byte arrays.
			System.Buffer.BlockCopy(buffer, 0, bytes, 0, content_length);
			return decodeParameters(System.Text.Encoding.Default.GetString(bytes), charset);
		}
		
		public static java.util.Hashtable decodeParameters(System.String _parameters)
		{
			return decodeParameters(_parameters, null);
		}
		
		/// <summary>
		/// Parses "name=value&amp;..." into name to String[]. Pieces without '=' are dropped, and
		/// both sides are URL-decoded with charset, or ISO-8859-1 when it is null. A repeated name
		/// gets a new array one slot longer with the new value last. For example,
		/// "a=1&amp;b=x+y&amp;a=%32&amp;flag" gives a = ["1","2"] and b = ["x y"], while "flag" is
		/// dropped.
		/// </summary>
		public static java.util.Hashtable decodeParameters(System.String _parameters, System.String charset)
		{
			java.util.Hashtable ht = new java.util.Hashtable();
			
			if (_parameters != null)
			{
				System.String enc_key, enc_value, enc_name_value;
				int i;
				
				int tokens = velmeren.lang.DString.dcount(_parameters, '&');
				
				for (int j = 0; j < tokens; j++)
				{
					enc_name_value = velmeren.lang.DString.extract(_parameters, '&', j);

					i = enc_name_value.IndexOf('=');
					if (i != - 1)
					{
						enc_key = enc_name_value.Substring(0, i);
						enc_value = enc_name_value.Substring(i + 1);

						System.String key = decodeURL(enc_key, charset);
						System.String value = decodeURL(enc_value, charset);

						System.Object old = ht.get(key);

						System.String[] values;
						
						if (old == null)
						{
							values = new System.String[1];
							values[0] = value;
						}
						else
						{
							System.String[] tmp_values = (System.String[]) old;
							values = new System.String[tmp_values.Length + 1];
							System.Array.Copy(tmp_values, 0, values, 0, tmp_values.Length);
							values[tmp_values.Length] = value;
						}
						ht.put(key, values);
					}
				}
			}
			return ht;
		}
		
		/// <summary>
		/// Same splitting and grouping as decodeParameters, but names and values are kept exactly
		/// as written, so "a=%20" stores "%20" and '+' stays '+'.
		/// </summary>
		public static java.util.Hashtable parseParameters(System.String _parameters)
		{
			java.util.Hashtable ht = new java.util.Hashtable();
			
			if (_parameters != null)
			{
				System.String Key, Value, name_value;
				int i;
				
				int tokens = velmeren.lang.DString.dcount(_parameters, '&');
				
				for (int j = 0; j < tokens; j++)
				{
					name_value = velmeren.lang.DString.extract(_parameters, '&', j);

					i = name_value.IndexOf('=');
					if (i != - 1)
					{
						Key = name_value.Substring(0, i);
						Value = name_value.Substring(i + 1);

						System.Object old = ht.get(Key);

						System.String[] values;
						
						if (old == null)
						{
							values = new System.String[1];
							values[0] = Value;
						}
						else
						{
							System.String[] tmp_values = (System.String[]) old;
							values = new System.String[tmp_values.Length + 1];
							System.Array.Copy(tmp_values, 0, values, 0, tmp_values.Length);
							values[tmp_values.Length] = Value;
						}
						ht.put(Key, values);
					}
				}
			}
			return ht;
		}
		
		/// <summary>
		/// Joins a table into "k=v&amp;k=v" in the Hashtable's enumeration order, with no escaping.
		/// Values must be single Strings, not the String[] arrays the parameter tables above hold.
		/// The last '&amp;' is cut off, and an empty table gives "".
		/// </summary>
		public static System.String encodeParameters(java.util.Hashtable _ht)
		{
			System.String key, value;
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			java.util.Enumeration e = _ht.keys();
			while (e.hasMoreElements())
			{
				key = (System.String) e.nextElement();
				value = (System.String) _ht.get(key);
				buf.Append(key);
				buf.Append('=');
				buf.Append(value);
				buf.Append('&');
			}
			if (buf.Length > 0)
			{
				buf.Length = buf.Length - 1;
			}
			return buf.ToString();
		}
		
		/// <summary>
		/// A path counts as absolute when it starts with '/' or '\\'. On Windows it also counts
		/// when the first ':' is directly followed by a separator, so "c:\\a" is absolute but "c:a"
		/// is not. An empty string is not absolute.
		/// </summary>
		public static bool isAbsolute(System.String path)
		{
			if (path.Length == 0)
				return false;
			
			if (path[0] == '/' || path[0] == '\\')
				return true;
			
			if (File.separatorChar == '\\')
			{
				int i = path.IndexOf(':');
				if (i != - 1 && i + 1 < path.Length)
				{
					char c = path[i + 1];
					if (c == '/' || c == '\\')
						return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Makes a path absolute and canonical. A relative path is joined to the canonical form of
		/// its drive; on Unix the drive is "", and java.io.File resolves an empty path to the
		/// current directory. On Windows, everything before the first ':' is uppercased, so "c:\\x"
		/// becomes "C:\\x". The result then goes through normalizePath.
		/// </summary>
		public static System.String getCanonicalPath(System.String _path)
		{
			System.String path;
			
			if (isAbsolute(_path))
			{
				path = _path;
			}
			else
			{
				System.String basedir = parseDrive(_path);
				path = parsePath(_path);
				
				File file = new File(basedir);
				System.String dir_os = file.getCanonicalPath();
				
				path = concatPaths(dir_os, path);
			}
			
			if (File.separatorChar == '\\')
			{
				int i = path.IndexOf(':');
				if (i != - 1)
				{
					path = path.Substring(0, i).ToUpper() + path.Substring(i);
				}
			}

			return normalizePath(path);
		}
		
		/// <summary>
		/// On Windows, returns the text up to and including the first ':', so "d:\\web" gives "d:".
		/// An empty path, or one without a colon, falls back to the private overload. On other
		/// systems it always returns "".
		/// </summary>
		public static System.String parseDrive(System.String path)
		{
			if (File.separatorChar == '\\')
			{
				if (path.Length == 0)
				{
					return parseDrive();
				}
				
				int i = path.IndexOf(':');
				if (i == - 1)
				{
					return parseDrive();
				}
				return path.Substring(0, i + 1);
			}
			
			return "";
		}
		
		/// <summary>
		/// Takes the drive prefix of fenvozo.basedir, or else of the canonical current directory.
		/// It returns "" when neither has a ':'.
		/// </summary>
		private static System.String parseDrive()
		{
			System.String @base = fenvozo.basedir;

			int i = @base.IndexOf(':');
			if (i == - 1)
			{
				System.String dir_os = new File(".").getCanonicalPath();
				
				i = dir_os.IndexOf(':');
				if (i == - 1)
				{
					return "";
				}
				
				return dir_os.Substring(0, i + 1);
			}
			
			return @base.Substring(0, i + 1);
		}
		
		/// <summary>
		/// On Windows, removes everything through the first ':', so "d:\\web" gives "\\web". Other
		/// paths, and all paths on Unix, are returned unchanged.
		/// </summary>
		public static System.String parsePath(System.String path)
		{
			if (File.separatorChar == '\\')
			{
				int i = path.IndexOf(':');
				if (i != - 1)
				{
					return path.Substring(i + 1);
				}
			}
			return path;
		}

		/// <summary>
		/// Merges ht2 into ht1 in place and returns ht1. For a shared name, ht1's values come
		/// first, followed by ht2's. A name found only in ht2 stores ht2's own array object, not a
		/// copy. For example, {a:[1]} merged with {a:[2], b:[3]} gives {a:[1,2], b:[3]}.
		/// </summary>
		public static java.util.Hashtable mergeParameters(java.util.Hashtable ht1, java.util.Hashtable ht2)
		{
			System.String key;
			System.String[] values, values1, values2;
			
			java.util.Enumeration e = ht2.keys();
			while (e.hasMoreElements())
			{
				key = (System.String) e.nextElement();
				values2 = (System.String[]) ht2.get(key);

				System.Object old = ht1.get(key);
				
				if (old == null)
				{
					values = values2;
				}
				else
				{
					values1 = (System.String[]) old;
					values = new System.String[values1.Length + values2.Length];
					System.Array.Copy(values1, 0, values, 0, values1.Length);
					System.Array.Copy(values2, 0, values, values1.Length, values2.Length);
				}
				
				ht1.put(key, values);
			}
			return ht1;
		}

		/// <summary>
		/// Same merge as mergeParameters, but into a shallow clone, so ht1 itself is left
		/// unchanged. Arrays for names that only one side holds are shared with that side's table.
		/// </summary>
		public static java.util.Hashtable concatParameters(java.util.Hashtable ht1, java.util.Hashtable ht2)
		{
			java.util.Hashtable ht = (java.util.Hashtable) ht1.clone();

			System.String key;
			System.String[] values, values1, values2;
			
			java.util.Enumeration e = ht2.keys();
			while (e.hasMoreElements())
			{
				key = (System.String) e.nextElement();
				values2 = (System.String[]) ht2.get(key);

				System.Object old = ht.get(key);
				
				if (old == null)
				{
					values = values2;
				}
				else
				{
					values1 = (System.String[]) old;
					values = new System.String[values1.Length + values2.Length];
					System.Array.Copy(values1, 0, values, 0, values1.Length);
					System.Array.Copy(values2, 0, values, values1.Length, values2.Length);
				}
				
				ht.put(key, values);
			}
			return ht;
		}
		
		/// <summary>
		/// Stores one header value, replacing any earlier values for the key. Every '\n' becomes a
		/// space so the value stays on one header line, and '\r' is left as it is. For example,
		/// "a\nb\nc" is stored as ["a b c"].
		/// </summary>
		public static void  setHeader(java.util.Hashtable ht, System.String key, System.String value)
		{
			int i = value.IndexOf('\n');
			if (i != - 1)
			{
				char[] tmp = value.ToCharArray();
				tmp[i] = ' ';
				while ((i = value.IndexOf('\n', i + 1)) != - 1)
				{
					tmp[i] = ' ';
				}
				value = new System.String(tmp);
			}

			System.String[] values;
			values = new System.String[1];
			values[0] = value;

			ht.put(key, values);
		}

		/// <summary>
		/// Builds a session cookie from the fenvozo session settings and puts it into the outgoing
		/// cookie list. Placeholders in the domain and path settings are filled from the request;
		/// %base_uri% and %request_uri% both take getRequestURI(). Every existing cookie with the
		/// same name, compared case-sensitively, is removed, and the new one is appended last.
		/// </summary>
		public static void  addCookie(RequestHandler _handler, java.util.Vector cookies, System.String id, System.String value)
		{
			javax.servlet.http.Cookie result = new javax.servlet.http.Cookie(id, value);

			if (fenvozo.sessionComment != null)
				result.setComment(fenvozo.sessionComment);
			
			if (fenvozo.sessionDomain != null)
			{
				System.String domain = velmeren.lang.DString.replace(fenvozo.sessionDomain, "%host%", _handler.request.getServerName());
				domain = velmeren.lang.DString.replace(domain, "%local_address%", _handler.request.getLocalAddr());
				result.setDomain(domain);
			}
			
			if (fenvozo.sessionPath != null)
			{
				System.String path = velmeren.lang.DString.replace(fenvozo.sessionPath, "%base_uri%", _handler.request.getRequestURI());
				path = velmeren.lang.DString.replace(path, "%request_uri%", _handler.request.getRequestURI());
				path = velmeren.lang.DString.replace(path, "%script_name%", _handler.request.getServletPath());
				path = velmeren.lang.DString.replace(path, "%servlet_context_path%", _handler.request.getContextPath());
				result.setPath(path);
			}

			result.setMaxAge(fenvozo.sessionMaxAge);
			result.setSecure(fenvozo.sessionSecure);

			javax.servlet.http.Cookie c;
			int size = cookies.size();
			// i counts the original number of elements, while j only moves on a kept element,
			// because removal shifts later elements down. For [S, X, S] with id S: the first S is
			// removed, X is kept at j=0, and the second S is removed at j=1, which leaves [X]
			// before the append.
			for (int i = 0, j = 0; i < size; i++)
			{
				c = (javax.servlet.http.Cookie) cookies.elementAt(j);
				if (c.getName().Equals(id))
				{
					cookies.removeElementAt(j);
				}
				else
				{
					j++;
				}
			}

			cookies.addElement(result);
		}

		/// <summary>
		/// Picks the file to serve for filename and sets Content-Type, Content-Language,
		/// Content-Encoding and, when enabled, Vary to match the chosen variant. With negotiation
		/// on, candidate names are built by appending a MIME extension, "."+language, "."+charset
		/// and an encoding extension in that order. They are tried from most specific to least; the
		/// first one that exists and is not a directory wins. It returns null when nothing fits.
		/// </summary>
		public static IOHandler getBestHandler(System.String filename, Request request, Response response)
		{
			// Headers left from earlier processing are cleared first, so a variant that has no
			// language or encoding does not inherit one.
			response.headers.remove("Content-Type");
			response.headers.remove("Content-Language");
			response.headers.remove("Content-Encoding");
			if (fenvozo.send_vary)
				response.headers.remove("Vary");

			IOHandler target;
			
			// Without negotiation, the exact file is served with the MIME type from its name, plus
			// default_charset and default_language when those are configured.
			if (!fenvozo.content_negotiation)
			{
				target = IOManager.getHandler(filename);
				if (!target.exists())
				{
					return null; // file not exists
				}
				if (target.isDirectory())
				{
					return null;
				}
				
				System.Text.StringBuilder tmp = new System.Text.StringBuilder(fenvozo.getMimeType(filename));
				if (fenvozo.default_charset != null)
				{
					tmp.Append("; charset=");
					tmp.Append(fenvozo.default_charset);
				}
				response.setContentType(tmp.ToString());

				if (fenvozo.default_language != null)
				{
					response.setHeader("Content-Language", fenvozo.default_language);
				}

				return target;
			}

			// buffer always starts with filename, and each *_length value records a prefix to cut
			// back to after a candidate misses. This lets one StringBuilder produce every
			// candidate name.
			System.Text.StringBuilder buffer = new System.Text.StringBuilder(filename);
			
			int initial_length = buffer.Length;

			java.util.Vector languages = request._getLocales();
			java.util.Vector charsets = request._getCharsets();
			
			int ii, jj, kk;

			int languages_size = languages.size();
			int charsets_size = charsets.size();
			
			System.String language, charset, encoding;
			java.util.Locale locale;

			int main_length;
			int language_length, charset_length;

			int i, j, k;

			System.String[] encodings = request._getAcceptContentEncodings();
			
			int encodings_size = encodings.Length;
			System.Object obj;
			int exts_size;
			System.String[] mime_exts;
			System.String[] encoding_exts;
			
			System.String[] contenttypes = request._getAcceptContentTypes();
			
			int contenttypes_size = contenttypes.Length;
			System.String mime;
			int mime_exts_size;
			
			int mime_length;
			
			// First pass: accepted content types that have extensions in content_types. For
			// example, with text/html mapped to {".html"}, language "de", charset "utf-8" and gzip
			// mapped to {".gz"}, the order of tries for "/www/index" is
			// "/www/index.html.de.utf-8.gz", "/www/index.html.de.utf-8", "/www/index.html.de.gz",
			// "/www/index.html.de", "/www/index.html.gz" and "/www/index.html".
			for (i = 0; i < contenttypes_size; i++)
			{
				mime = contenttypes[i];
				obj = fenvozo.content_types.get(mime);
				if (obj != null)
				{
					mime_exts = (System.String[]) obj;
					mime_exts_size = mime_exts.Length;

					for (j = 0; j < mime_exts_size; j++)
					{
						buffer.Append(mime_exts[j]);
						// main_length marks the end of the MIME extension; the language, charset
						// and encoding tries all rebuild from it.
						main_length = buffer.Length;

						for (kk = 0; kk < languages_size; kk++)
						{
							locale = (java.util.Locale) languages.elementAt(kk);
							language = locale.getLanguage();
							
							buffer.Append('.');
							buffer.Append(language);
							// Despite its name, mime_length is the length after the language part;
							// charset misses cut back to it.
							mime_length = buffer.Length;
							
							for (ii = 0; ii < charsets_size; ii++)
							{
								charset = (System.String) charsets.elementAt(ii);
								
								buffer.Append('.');
								buffer.Append(charset);
								charset_length = buffer.Length;
								
								// Encodings without an entry in content_encodings are skipped.
								// After each extension misses, the buffer is cut back to just
								// after the charset.
								for (jj = 0; jj < encodings_size; jj++)
								{
									encoding = encodings[jj];
									
									obj = fenvozo.content_encodings.get(encoding);
									if (obj != null)
									{
										encoding_exts = (System.String[]) obj;
										exts_size = encoding_exts.Length;

										for (k = 0; k < exts_size; k++)
										{
											buffer.Append(encoding_exts[k]);
											
											target = IOManager.getHandler(buffer.ToString());
											if (target.exists() && !target.isDirectory())
											{
												response.setContentType(mime + "; charset=" + charset);
												response.setHeader("Content-Language", language);
												response.setHeader("Content-Encoding", encoding);
												if (fenvozo.send_vary)
													response.setHeader("Vary", "negotiate,accept,accept_language,accept-charset,accept-encoding");
												return target;
											}
											
											buffer.Length = charset_length;
										}
									}
								}
								
								// With no encoding variant found, the charset-level name itself is
								// tried before the next charset.
								target = IOManager.getHandler(buffer.ToString());
								if (target.exists() && !target.isDirectory())
								{
									response.setContentType(mime + "; charset=" + charset);
									response.setHeader("Content-Language", language);
									if (fenvozo.send_vary)
										response.setHeader("Vary", "negotiate,accept,accept_language,accept-charset");
									return target;
								}
								
								buffer.Length = mime_length;
							}
							
							// Language plus encoding without a charset: the Content-Type is given
							// without a charset parameter.
							for (jj = 0; jj < encodings_size; jj++)
							{
								encoding = encodings[jj];
								
								obj = fenvozo.content_encodings.get(encoding);
								if (obj != null)
								{
									encoding_exts = (System.String[]) obj;
									exts_size = encoding_exts.Length;

									for (k = 0; k < exts_size; k++)
									{
										buffer.Append(encoding_exts[k]);
										
										target = IOManager.getHandler(buffer.ToString());
										if (target.exists() && !target.isDirectory())
										{
											response.setContentType(mime);
											response.setHeader("Content-Language", language);
											response.setHeader("Content-Encoding", encoding);
											if (fenvozo.send_vary)
												response.setHeader("Vary", "negotiate,accept,accept_language,accept-encoding");
											return target;
										}
										
										buffer.Length = mime_length;
									}
								}
							}
							
							// Plain MIME extension plus language, with neither charset nor
							// encoding.
							target = IOManager.getHandler(buffer.ToString());
							if (target.exists() && !target.isDirectory())
							{
								response.setContentType(mime);
								response.setHeader("Content-Language", language);
								if (fenvozo.send_vary)
									response.setHeader("Vary", "negotiate,accept,accept_language");
								return target;
							}
							
							// Cutting back to main_length drops the language part before the next
							// language is tried.
							buffer.Length = main_length;
						}
						
						// No language variant matched, so the MIME extension plus an encoding is
						// tried next, and then the bare MIME extension.
						for (jj = 0; jj < encodings_size; jj++)
						{
							encoding = encodings[jj];
							
							obj = fenvozo.content_encodings.get(encoding);
							if (obj != null)
							{
								encoding_exts = (System.String[]) obj;
								exts_size = encoding_exts.Length;
								for (kk = 0; kk < exts_size; kk++)
								{
									buffer.Append(encoding_exts[kk]);
									
									target = IOManager.getHandler(buffer.ToString());
									if (target.exists() && !target.isDirectory())
									{
										response.setContentType(mime);
										response.setHeader("Content-Encoding", encoding);
										if (fenvozo.send_vary)
											response.setHeader("Vary", "negotiate,accept,accept-encoding");
										return target;
									}
									
									buffer.Length = main_length;
								}
							}
						}
						
						target = IOManager.getHandler(buffer.ToString());
						if (target.exists() && !target.isDirectory())
						{
							response.setContentType(mime);
							if (fenvozo.send_vary)
								response.setHeader("Vary", "negotiate,accept");
							return target;
						}
						
						// Cutting back to initial_length removes the MIME extension before the
						// next one is tried.
						buffer.Length = initial_length;
					}
				}
			}
			
			// Second pass: language, charset and encoding suffixes directly on filename, with no
			// MIME extension. The Content-Type then comes from getMimeType on the base filename.
			// The order of tries inside each language matches the first pass.
			for (i = 0; i < languages_size; i++)
			{
				locale = (java.util.Locale) languages.elementAt(i);
				language = locale.getLanguage();

				buffer.Append('.');
				buffer.Append(language);
				main_length = buffer.Length;
				
				for (jj = 0; jj < charsets_size; jj++)
				{
					charset = (System.String) charsets.elementAt(jj);
					
					buffer.Append('.');
					buffer.Append(charset);
					charset_length = buffer.Length;
					
					for (kk = 0; kk < encodings_size; kk++)
					{
						encoding = encodings[kk];
						
						obj = fenvozo.content_encodings.get(encoding);
						if (obj != null)
						{
							encoding_exts = (System.String[]) obj;
							exts_size = encoding_exts.Length;
							for (ii = 0; ii < exts_size; ii++)
							{
								buffer.Append(encoding_exts[ii]);
								
								target = IOManager.getHandler(buffer.ToString());
								if (target.exists() && !target.isDirectory())
								{
									response.setContentType(fenvozo.getMimeType(filename) + "; charset=" + charset);
									response.setHeader("Content-Language", language);
									response.setHeader("Content-Encoding", encoding);
									if (fenvozo.send_vary)
										response.setHeader("Vary", "negotiate,accept_language,accept-charset,accept-encoding");
									return target;
								}
								
								buffer.Length = charset_length;
							}
						}
					}
					
					target = IOManager.getHandler(buffer.ToString());
					if (target.exists() && !target.isDirectory())
					{
						response.setContentType(fenvozo.getMimeType(filename) + "; charset=" + charset);
						response.setHeader("Content-Language", language);
						if (fenvozo.send_vary)
							response.setHeader("Vary", "negotiate,accept_language,accept-charset");
						return target;
					}
					
					buffer.Length = main_length; 
				}
				
				for (kk = 0; kk < encodings_size; kk++)
				{
					encoding = encodings[kk];
					
					obj = fenvozo.content_encodings.get(encoding);
					if (obj != null)
					{
						encoding_exts = (System.String[]) obj;
						exts_size = encoding_exts.Length;
						for (k = 0; k < exts_size; k++)
						{
							buffer.Append(encoding_exts[k]);
							
							target = IOManager.getHandler(buffer.ToString());
							if (target.exists() && !target.isDirectory())
							{
								response.setContentType(fenvozo.getMimeType(filename));
								response.setHeader("Content-Language", language);
								response.setHeader("Content-Encoding", encoding);
								if (fenvozo.send_vary)
									response.setHeader("Vary", "negotiate,accept_language,accept-encoding");
								return target;
							}
							
							buffer.Length = main_length;
						}
					}
				}
				
				target = IOManager.getHandler(buffer.ToString());
				if (target.exists() && !target.isDirectory())
				{
					response.setContentType(fenvozo.getMimeType(filename));
					response.setHeader("Content-Language", language);
					if (fenvozo.send_vary)
						response.setHeader("Vary", "negotiate,accept_language");
					return target;
				}
				
				buffer.Length = initial_length;
			}

			// Third pass uses server defaults. When they are unset, the language falls back to
			// "en" and the charset to "ISO-8859-1".
			System.String default_language;
			if (fenvozo.default_language == null)
				default_language = "en";
			else
				default_language = fenvozo.default_language;
			
			System.String default_charset;
			if (fenvozo.default_charset == null)
				default_charset = "ISO-8859-1";
			else
				default_charset = fenvozo.default_charset;
			
			// default_content_type and default_content_encoding are used as pairs: index 0 holds
			// the MIME or encoding name for the header, and index 1 holds the extension appended
			// to the file name. This branch runs only when the default type also appears in
			// content_types.
			if (fenvozo.default_content_type != null)
			{
				obj = fenvozo.content_types.get(fenvozo.default_content_type[0]);
				if (obj != null)
				{
					System.String mime_type = fenvozo.default_content_type[0];
					
					buffer.Append(fenvozo.default_content_type[1]);
					main_length = buffer.Length;
					
					buffer.Append('.');
					buffer.Append(default_language);
					language_length = buffer.Length;
					
					buffer.Append('.');
					buffer.Append(default_charset);
					charset_length = buffer.Length;
					
					// The same ladder as above with single default values:
					// extension+language+charset+encoding, extension+language+charset,
					// extension+language+encoding, extension+language, extension+encoding, then
					// extension alone.
					if (fenvozo.default_content_encoding != null)
					{
						buffer.Append(fenvozo.default_content_encoding[1]);
						target = IOManager.getHandler(buffer.ToString());
						if (target.exists() && !target.isDirectory())
						{
							response.setContentType(mime_type + "; charset=" + default_charset);
							response.setHeader("Content-Language", default_language);							
							response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);
							if (fenvozo.send_vary)
								response.setHeader("Vary", "negotiate,accept,accept_language,accept-charset,accept-encoding");
							return target;
						}
						
						buffer.Length = charset_length;
					}
					
					target = IOManager.getHandler(buffer.ToString());
					if (target.exists() && !target.isDirectory())
					{
						response.setContentType(mime_type + "; charset=" + default_charset);
						response.setHeader("Content-Language", default_language);
						if (fenvozo.send_vary)
							response.setHeader("Vary", "negotiate,accept,accept_language,accept-charset");
						return target;
					}
					
					buffer.Length = language_length;
					
					if (fenvozo.default_content_encoding != null)
					{
						buffer.Append(fenvozo.default_content_encoding[1]);
						target = IOManager.getHandler(buffer.ToString());
						if (target.exists() && !target.isDirectory())
						{
							response.setContentType(mime_type);
							response.setHeader("Content-Language", default_language);
							response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);
							if (fenvozo.send_vary)
								response.setHeader("Vary", "negotiate,accept,accept_language,accept-encoding");
							return target;
						}
						
						buffer.Length = language_length;
					}
					
					target = IOManager.getHandler(buffer.ToString());
					if (target.exists() && !target.isDirectory())
					{
						response.setContentType(mime_type);
						response.setHeader("Content-Language", default_language);
						if (fenvozo.send_vary)
							response.setHeader("Vary", "negotiate,accept,accept_language");
						return target;
					}
					
					buffer.Length = main_length;
					
					if (fenvozo.default_content_encoding != null)
					{
						buffer.Append(fenvozo.default_content_encoding[1]);
						target= IOManager.getHandler(buffer.ToString());
						if (target.exists() && !target.isDirectory())
						{
							response.setContentType(mime_type);
							response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);
							if (fenvozo.send_vary)
								response.setHeader("Vary", "negotiate,accept,accept-encoding");
							return target;
						}
						
						buffer.Length = main_length;
					}
					
					target = IOManager.getHandler(buffer.ToString());
					if (target.exists() && !target.isDirectory())
					{
						response.setContentType(mime_type);
						if (fenvozo.send_vary)
							response.setHeader("Vary", "negotiate,accept");
						return target;
					}
					
					buffer.Length = initial_length;
				}
			}
			
			// Default language and charset directly on filename, using the base file's MIME type,
			// followed by the same shorter forms.
			buffer.Append('.');
			buffer.Append(default_language);
			language_length = buffer.Length;

			buffer.Append('.');
			buffer.Append(default_charset);
			charset_length = buffer.Length;

			if (fenvozo.default_content_encoding != null)
			{
				buffer.Append(fenvozo.default_content_encoding[1]);
				target = IOManager.getHandler(buffer.ToString());
				if (target.exists() && !target.isDirectory())
				{
					response.setContentType(fenvozo.getMimeType(filename) + "; charset=" + default_charset);
					response.setHeader("Content-Language", default_language);
					response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);
					if (fenvozo.send_vary)
						response.setHeader("Vary", "negotiate,accept_language,accept-charset,accept-encoding");
					return target;
				}
				
				buffer.Length = charset_length;
			}

			target = IOManager.getHandler(buffer.ToString());
			if (target.exists() && !target.isDirectory())
			{
				response.setContentType(fenvozo.getMimeType(filename) + "; charset=" + default_charset);
				response.setHeader("Content-Language", default_language);
				if (fenvozo.send_vary)
					response.setHeader("Vary", "negotiate,accept_language,accept-charset");
				return target;
			}
			
			buffer.Length = language_length;
			
			if (fenvozo.default_content_encoding != null)
			{
				buffer.Append(fenvozo.default_content_encoding[1]);
				target = IOManager.getHandler(buffer.ToString());
				if (target.exists() && !target.isDirectory())
				{
					response.setContentType(fenvozo.getMimeType(filename));
					response.setHeader("Content-Language", default_language);
					response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);
					if (fenvozo.send_vary)
						response.setHeader("Vary", "negotiate,accept_language,accept-encoding");
					return target;
				}
				
				buffer.Length = language_length;				
			}
			
			target = IOManager.getHandler(buffer.ToString());
			if (target.exists() && !target.isDirectory())
			{
				response.setContentType(fenvozo.getMimeType(filename));
				response.setHeader("Content-Language", default_language);
				if (fenvozo.send_vary)
					response.setHeader("Vary", "negotiate,accept_language");
				return target;
			}
			
			// Next come the default encoding extension, each accepted encoding on the bare
			// filename, and finally the exact filename.
			buffer.Length = initial_length;
			
			if (fenvozo.default_content_encoding != null)
			{
				buffer.Append(fenvozo.default_content_encoding[1]);
				target = IOManager.getHandler(buffer.ToString());
				if (target.exists() && !target.isDirectory())
				{
					response.setContentType(fenvozo.getMimeType(filename));
					response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);
					if (fenvozo.send_vary)
						response.setHeader("Vary", "negotiate,accept-encoding");
					return target;
				}
				
				buffer.Length = initial_length;
			}
			
			// Each accepted encoding's extensions are tried on the bare filename; a miss cuts back
			// to filename.
			for (kk = 0; kk < encodings_size; kk++)
			{
				encoding = encodings[kk];
				
				obj = fenvozo.content_encodings.get(encoding);
				if (obj != null)
				{
					encoding_exts = (System.String[]) obj;
					exts_size = encoding_exts.Length;
					for (ii = 0; ii < exts_size; ii++)
					{
						buffer.Append(encoding_exts[ii]);
						target = IOManager.getHandler(buffer.ToString());
						if (target.exists() && !target.isDirectory())
						{
							response.setContentType(fenvozo.getMimeType(filename));
							response.setHeader("Content-Encoding", encoding);
							if (fenvozo.send_vary)
								response.setHeader("Vary", "negotiate,accept-encoding");
							return target;
						}

						buffer.Length = initial_length;
					}
				}
			}
			
			// Last try: the requested name itself. A match sets only the Content-Type, so no Vary
			// header is sent for it.
			target = IOManager.getHandler(filename);
			if (target.exists() && !target.isDirectory())
			{
				response.setContentType(fenvozo.getMimeType(filename));
				return target;
			}
			
			return null; // file not found
		}

		/// <summary>
		/// Reports whether a segment consists of dots only, which the normalizers then drop. ".."
		/// is tested before this in every caller, so in practice it catches ".", "..." and longer
		/// dot runs. An empty string also counts.
		/// </summary>
		private static bool isCurrentDir(System.String dir)
		{
			int len = dir.Length;
			
			for (int i = 0; i < len; i++)
			{
				char c = dir[i];
				if (c != '.')
					return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Escapes only '&lt;' and '&gt;', so "a&lt;b&gt;" becomes "a&amp;lt;b&amp;gt;", while
		/// '&amp;' and quotes are left as they are. A null input returns null.
		/// </summary>
		public static System.String filter(System.String str)
		{
			if (str == null)
			{
				return null;
			}

			return (velmeren.lang.DString.replace(velmeren.lang.DString.replace(str, "<", "&lt;"), ">", "&gt;"));
		}
		
		/// <summary>
		/// A relative path is joined to fenvozo.getBaseDirectory() with the platform separator; an
		/// absolute path is returned unchanged.
		/// </summary>
		public static System.String getAbsolutePath(System.String path)
		{
			if (!isAbsolute(path))
			{
				path = concatPaths(fenvozo.getBaseDirectory(), path);
			}
			return path;
		}
		
		/// <summary>
		/// Same as the one-argument form, but relative paths are joined to the given basedir.
		/// </summary>
		public static System.String getAbsolutePath(System.String basedir, System.String path)
		{
			if (!isAbsolute(path))
			{
				path = concatPaths(basedir, path);
			}
			return path;
		}
		
		/// <summary>Decodes a URL-encoded value: '+' is a space, %xx sequences are bytes of the charset; other characters stay.</summary>
		public static System.String decodeURL(System.String value, System.String charset)
		{
			// With a null charset the %xx bytes are read as ISO-8859-1, so "%E9" gives "é". With
			// "UTF-8", the same character needs "%C3%A9".
			return System.Web.HttpUtility.UrlDecode(value, System.Text.Encoding.GetEncoding(charset == null ? "ISO-8859-1" : charset));
		}

		/// <summary>
		/// Format strings for DateTime.TryParseExact. They cover the RFC 1123 form with two- or
		/// one-digit days, the RFC 850 form with a two-digit year, a four-digit-year dashed form,
		/// and the asctime form.
		/// </summary>
		private static readonly System.String[] date_formats = new System.String[]{"ddd, dd MMM yyyy HH:mm:ss 'GMT'", "dddd, dd-MMM-yy HH:mm:ss 'GMT'", "ddd MMM d HH:mm:ss yyyy", "ddd, dd-MMM-yyyy HH:mm:ss 'GMT'", "ddd, d MMM yyyy HH:mm:ss 'GMT'"};

		/// <summary>Parses an HTTP date (RFC 1123, RFC 850 or asctime) into milliseconds since 1970; -1 when it is not one.</summary>
		public static long parseDate(System.String value)
		{
			// Runs of spaces are collapsed so the asctime padding in "Sun Nov  6 08:49:37 1994"
			// matches "ddd MMM d". Text after a ';' is dropped, so "... GMT; length=123" still
			// parses.
			System.String date = System.Text.RegularExpressions.Regex.Replace(value.Trim(), " +", " ");
			int semicolon = date.IndexOf(';');
			if (semicolon != - 1)
			{
				date = date.Substring(0, semicolon).Trim();
			}
			System.DateTime result;
			// AssumeUniversal with AdjustToUniversal reads the time as UTC and keeps it in UTC.
			// For example, "Sun, 06 Nov 1994 08:49:37 GMT" gives 784111777000.
			if (System.DateTime.TryParseExact(date, date_formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out result))
			{
				return new System.DateTimeOffset(result, System.TimeSpan.Zero).ToUnixTimeMilliseconds();
			}
			return - 1;
		}

		/// <summary>The HTTP version a protocol string names: 0 for HTTP/1.0 and older, 1 for HTTP/1.1 and newer.</summary>
		public static int parseServerProtocolVersion(System.String protocol)
		{
			// Examples: "HTTP/1.1" and "HTTP/2" give 1; "HTTP/1.0", "http/0.9", "HTTP/1.x" and
			// unparsable text give 0.
			System.String version = protocol.Trim().ToUpper();
			if (version.StartsWith("HTTP/"))
			{
				version = version.Substring(5);
			}
			int dot = version.IndexOf('.');
			int major, minor = 0;
			// When there is no dot, minor stays 0, so "HTTP/1" counts as 1.0 and returns 0.
			if (!System.Int32.TryParse(dot == - 1 ? version : version.Substring(0, dot), out major) || (dot != - 1 && !System.Int32.TryParse(version.Substring(dot + 1), out minor)))
			{
				return 0;
			}
			return (major > 1 || (major == 1 && minor >= 1)) ? 1 : 0;
		}

		/// <summary>
		/// Prints the exception and then follows ServletException root causes, printing each one in
		/// turn. It stops at the first exception that is not a ServletException, or at a null root
		/// cause.
		/// </summary>
		public static void  printStackTrace(java.io.PrintStream stream, java.lang.Throwable exception)
		{
			while (true)
			{
				exception.printStackTrace(stream);
				if (exception is javax.servlet.ServletException)
				{
					exception = ((javax.servlet.ServletException) exception).getRootCause();
					if (exception == null)
					{
						break;
					}
				}
				else
				{
					break;
				}
			}
		}
		
		/// <summary>
		/// PrintWriter form of the same walk down the ServletException root-cause chain.
		/// </summary>
		public static void  printStackTrace(java.io.PrintWriter writer, java.lang.Throwable exception)
		{
			while (true)
			{
				exception.printStackTrace(writer);
				if (exception is javax.servlet.ServletException)
				{
					exception = ((javax.servlet.ServletException) exception).getRootCause();
					if (exception == null)
					{
						break;
					}
				}
				else
				{
					break;
				}
			}
		}
	}
}
