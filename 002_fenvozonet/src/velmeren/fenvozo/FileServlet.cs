/*
 * Serves static files and directory listings over HTTP. init reads the servlet settings into
 * fields once. Each call to service picks a concrete file through getBestHandler, which may
 * negotiate among variants and set the matching response headers. service then applies the
 * conditional-request headers, swaps a directory for a configured default page, and hands off to
 * sendDirectory, sendFile_1_1 or sendFile_1_0. Range requests go through sendFile_1_1, which
 * passes whole-file bodies on to sendFile_1_0, and that method may serve from the shared
 * FileCache. Directory rows are sorted by QuickSortDirectory, which calls back into getType for
 * type ordering.
 */
using System;
using System.IO;
using System.Text;
using javax.servlet;
using javax.servlet.http;
using velmeren.lang;
using java.lang;
using java.util;
using java.io;
using java.text;

namespace velmeren.fenvozo
{
	/// <summary>
	/// A servlet that returns file contents, byte ranges or generated directory pages for the
	/// translated request path. Its configuration fields are written in init and only read while
	/// serving requests.
	/// </summary>
	public sealed class FileServlet : HttpServlet
	{
		#region Constants
		/// <summary>
		/// The page template that sendDirectory looks for first inside the listed directory, and
		/// then under fenvozo.templatesdir.
		/// </summary>
		private const string DIRECTORY_TEMPLATE = "./directory.html";
		/// <summary>
		/// The row template, loaded once in init into directoryItemTemplate and repeated for each
		/// listed entry.
		/// </summary>
		private const string DIRECTORY_ITEM_TEMPLATE = "./directory_item.tf";
		private const string LOCAL_DIRECTORY_TEMPLATE = "./directory.html";
        /// <summary>
        /// Sort keys passed to QuickSortDirectory. Any sort field name other than Type, Size or
        /// Modified ends up as SORT_BY_NAME.
        /// </summary>
        private const int SORT_BY_NAME = 0;
        private const int SORT_BY_TYPE = 1;
        private const int SORT_BY_SIZE = 2;
        private const int SORT_BY_MODIFIED = 3;
        /// <summary>
        /// Width of the file-size field in listing rows. A size such as 512 is padded with spaces
        /// to ten characters, so the column lines up.
        /// </summary>
        private const int FSIZELEN = 10;
        /// <summary>
        /// Marker in the page template where the rows go. The page is printed as the text before
        /// it, then the rows, then the text after it.
        /// </summary>
        private const string DIRECTORY_ITEM_TAG = "%list%";
		#endregion

        /// <summary>
        /// Row template text. It is copied for each directory entry and its placeholders are
        /// replaced with values for that entry.
        /// </summary>
        private string directoryItemTemplate;
        /// <summary>
        /// Stays null when cache_size is zero or negative. In that case sendFile_1_0 always streams
        /// from disk and service skips cache eviction.
        /// </summary>
        private FileCache fileCache;
        /// <summary>
        /// These sort defaults can be overridden by init parameters, and again per request by query
        /// parameters in sendDirectory.
        /// </summary>
        private bool sort_directory_listing = true;
        private string sort_field_name = "Name";
        private bool sort_descending = false;
        private bool sort_ignore_case = true;
        /// <summary>
        /// Chunk size for reads and writes. init replaces a zero or negative value with
        /// Constants.BUF_SIZE.
        /// </summary>
        private int read_buffer_size;
        /// <summary>
        /// This servlet's own language and charset, used to build the fallback candidate names in
        /// content negotiation. They may differ from the server-wide fenvozo values that are used
        /// elsewhere for headers.
        /// </summary>
        private string default_language;
        private string default_charset;
        /// <summary>
        /// When true, a directory that resolves to a default page gets a redirect to that page
        /// instead of having the page served under the directory URL.
        /// </summary>
        private bool use_redirect = true;
        /// <summary>
        /// Off unless configured as "y". When off, directory requests get 403, or 404 when the
        /// server is configured to hide what it is.
        /// </summary>
        private bool directory_access;
        private bool display_icons;
        private bool include_hidden;
        /// <summary>
        /// Image paths placed into listing img tags. When a path is null, no image markup is
        /// emitted for that item.
        /// </summary>
        private string parent_folder_icon;
        private string default_folder_icon;
        /// <summary>
        /// Label shown in the type column for subdirectories. It defaults to "Folder".
        /// </summary>
        private string default_folder_type;


		/// <summary>
		/// Reads every setting once, after base.init has stored the config. Flags become true only
		/// for "y" in any case; any other non-blank value turns them off, and missing or blank
		/// values keep the field initializers. A cache_size of 4 gives a FileCache of 4 *
		/// Constants.MB; zero or less leaves fileCache null.
		/// </summary>
		public sealed override void init(ServletConfig config) {
			base.init(config);

			int cache_size = getIntParameter(config, "cache_size", Constants.DEFAULT_FILE_CACHE_SIZE);
			if (cache_size > 0) {
				fileCache = new FileCache(cache_size * Constants.MB);
			}
			read_buffer_size = getIntParameter(config, "read_buffer_size", Constants.BUF_SIZE);
			if (read_buffer_size <= 0) {
				read_buffer_size = Constants.BUF_SIZE;
			}

			directory_access = getFlagParameter(config, "directory_access", directory_access);
			display_icons = getFlagParameter(config, "display_icons", display_icons);
			include_hidden = getFlagParameter(config, "include_hidden", include_hidden);
			use_redirect = getFlagParameter(config, "use_redirect", use_redirect);
			sort_directory_listing = getFlagParameter(config, "sort_directory_listing", sort_directory_listing);
			sort_descending = getFlagParameter(config, "sort_descending", sort_descending);
			sort_ignore_case = getFlagParameter(config, "sort_ignore_case", sort_ignore_case);
			sort_field_name = getParameter(config, "sort_field_name", sort_field_name);
			parent_folder_icon = getParameter(config, "parent_folder_icon", null);
			default_folder_icon = getParameter(config, "default_folder_icon", null);
			default_folder_type = getParameter(config, "default_folder_type", "Folder");
			// Falls back to the server-wide fenvozo value, then to Constants, so a servlet-level
			// setting overrides both.
			default_language = getParameter(config, "default_language", fenvozo.default_language == null ? Constants.DEFAULT_LANGUAGE : fenvozo.default_language);
			default_charset = getParameter(config, "default_charset", fenvozo.default_charset == null ? Constants.DEFAULT_CHARSET : fenvozo.default_charset);

			// The row template is fetched once here and reused for every listing this servlet
			// renders.
			directoryItemTemplate = Utils.getTemplate(DIRECTORY_ITEM_TEMPLATE);
		}

		/// <summary>
		/// Treats a missing or whitespace-only value as absent and returns the default. Otherwise
		/// it returns the trimmed value, so " y " reads as "y".
		/// </summary>
		private static string getParameter(ServletConfig config, string name, string default_value) {
			string value = config.getInitParameter(name);
			if (value == null || value.Trim().Length == 0) {
				return default_value;
			}
			return value.Trim();
		}

		/// <summary>
		/// Only "y", in any case, gives true. Values such as "yes" or "true" give false rather than
		/// the default.
		/// </summary>
		private static bool getFlagParameter(ServletConfig config, string name, bool default_value) {
			string value = getParameter(config, name, null);
			if (value == null) {
				return default_value;
			}
			return string.Equals(value, "y", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// A value that is not a whole number makes Integer.parseInt throw, and the exception
		/// propagates out of init.
		/// </summary>
		private static int getIntParameter(ServletConfig config, string name, int default_value) {
			string value = getParameter(config, name, null);
			if (value == null) {
				return default_value;
			}
			return Integer.parseInt(value);
		}

		/// <summary>
		/// Handles one request from start to finish. GET and POST are served alike, HEAD builds the
		/// same headers with no body, and any other method gets 405. Both conditional headers are
		/// evaluated before the default-page and directory steps, so a failed If-Unmodified-Since
		/// ends the request before any content is chosen for sending.
		/// </summary>
		public sealed override void service(HttpServletRequest _request, HttpServletResponse _response)
		{
			bool headersOnly;
			string method = _request.getMethod();

			if (method.Equals("GET") || method.Equals("POST")) {
				headersOnly = false;
			} else if (method.Equals("HEAD")) {
				headersOnly = true;
			} else {
				// Not supported
				_response.sendError(HttpServletResponse.SC_METHOD_NOT_ALLOWED);
				return;
			}

			// Without path info, the request maps to the root of the host named by the request's
			// server name.
			string filename = _request.getPathTranslated();
			if (filename == null) {
				filename = Utils.translatePath(_request.getServerName(), "/");
			}

			// The casts require the container's own Request and Response types, whose negotiation
			// helpers and header table getBestHandler uses.
			Request request = (Request)_request;
			Response response = (Response)_response;

			IOHandler io_handler = getBestHandler(request, response, filename);

			// No file matched. Without negotiation, the cache entry for the plain path is removed,
			// so a cached copy of a file that no longer exists is dropped. The reply is 406 when
			// variants were being negotiated, and 404 otherwise.
			if (io_handler == null) {
				if (!fenvozo.content_negotiation && fileCache != null) {
					fileCache.remove(IOManager.getHandler(filename));
				}

				if (fenvozo.content_negotiation) {
					_response.sendError(HttpServletResponse.SC_NOT_ACCEPTABLE);
				} else {
					_response.sendError(HttpServletResponse.SC_NOT_FOUND);
				}

				return;
			}

			// Process 'If-Modified-Since' and RFC2616 compliant 'If-Unmodified-Since'

			bool lastModifiedFailed = false;

			string ifModifiedSince = _request.getHeader("If-Modified-Since");

			if (ifModifiedSince != null) {
				long ifModifiedSinceLong = Utils.parseDate(ifModifiedSince);
				
			    // Both times are compared in whole units of Constants.SECOND because HTTP dates
			    // carry no finer precision. With a SECOND of 1000, a modification time of 5,999 ms
			    // counts as 5,000 and is not newer than a header value of 5,000. An unchanged file
			    // gets its body suppressed, and the 304 status is applied at the end.
			    if (io_handler.lastModified() / Constants.SECOND * Constants.SECOND <= ifModifiedSinceLong) {
					headersOnly = true;
					lastModifiedFailed = true;
				}
			}

			// If-Unmodified-Since is honoured only when the request's protocol version number is
			// above zero. A file modified after the given date ends the request with 412.
			int protocol_version = request.getServerProtocolVersion();

			if (protocol_version > 0) {
				string ifUnmodifiedSince = _request.getHeader("If-Unmodified-Since");

				if (ifUnmodifiedSince != null) {
					long ifUnmodifiedSinceLong = Utils.parseDate(ifUnmodifiedSince);

					if (io_handler.lastModified() / Constants.SECOND * Constants.SECOND > ifUnmodifiedSinceLong) {
						_response.sendError(412);
						return;
					}
				}
			}

			// Look for 'default_pages', if the file is a directory

			if (io_handler.isDirectory() && fenvozo.default_pages != null) {
				// Default pages are tried in their configured order, and the first one that
				// resolves wins. The base-handler overload of getBestHandler never returns a
				// directory, so a subdirectory with a default page's name is skipped.
				for (int i = 0, n = fenvozo.default_pages.Length; i < n; i++) {
					string default_page = fenvozo.default_pages[i];
					IOHandler def_handler = getBestHandler(request, response, io_handler, default_page);
					if (def_handler != null) {
						io_handler = def_handler;
						// With use_redirect, the client is sent to the page's own URL and the
						// query string is dropped. For example, a request for /docs?x=1 with
						// default page index.html redirects to /docs/index.html.
						if (use_redirect) {
							string uri = _request.getRequestURI();

							int query_index = uri.IndexOf('?');
							if (query_index != -1) {
								uri = uri.Substring(0, query_index);
							}

							string new_uri = Utils.normalizeURI(uri);

							StringBuffer buf = new StringBuffer(new_uri);
							if (!new_uri.EndsWith("/")) {
								buf.append('/');
							}
							buf.append(default_page);

							_response.sendRedirect(buf.ToString());
							return;
						}
						// Stops at the first match. The content headers that this lookup set stay
						// on the response for the send step.
						break;
					}
				}
			}

			// Check that the file isn't a directory, and send it

			if (io_handler.isDirectory()) {
				// Reached for a directory with no default page, or with none that resolved.
				if (!directory_access) {
					if (fenvozo.obscure_server) {
						_response.sendError(HttpServletResponse.SC_NOT_FOUND);
					} else {
						_response.sendError(HttpServletResponse.SC_FORBIDDEN);
					}
					return;
				}

				sendDirectory(request, response, io_handler, headersOnly);
			} else {
				// A version number above zero takes the range-capable path. Otherwise the whole
				// body is sent.
				if (protocol_version > 0) {
					sendFile_1_1(request, response, io_handler, headersOnly);
				} else {
					sendFile_1_0(request, response, io_handler, headersOnly);
				}
			}

			// The 304 is set after the send methods because each of them sets status 200 itself.
			// Content-Length is removed because a 304 carries no body; only headers were produced
			// while this flag was set.
			if (lastModifiedFailed) {
				// Specified condition failed, so send 304

				response.setStatus(HttpServletResponse.SC_NOT_MODIFIED);
				response.headers.remove("Content-Length");
			}
		}

		/// <summary>
		/// Maps a request path to the file to serve and sets Content-Type, Content-Language,
		/// Content-Encoding and Vary to match. Values left by an earlier call are removed first,
		/// since service may call this more than once per request. Without negotiation the path is
		/// used as it is. With negotiation, candidate names are built by appending suffixes to the
		/// path and probed in a fixed order, and the first existing non-directory wins.
		/// </summary>
		private IOHandler getBestHandler(Request request, Response response, string filename) {
			// Remove any current CONTENT_TYPE

			response.headers.remove("Content-Type");
			response.headers.remove("Content-Language");
			response.headers.remove("Content-Encoding");

			if (fenvozo.send_vary) {
				response.headers.remove("Vary");
			}

			// Without negotiation, a directory is returned with no content headers. A file gets a
			// MIME type derived from its name, plus the server-wide charset and language when they
			// are configured.
			if (!fenvozo.content_negotiation) {
				IOHandler io_handler = IOManager.getHandler(filename);
				if (!io_handler.exists()) {
					return null;
				}
				if (io_handler.isDirectory()) {
					return io_handler;
				}
				StringBuffer mime_buffer = new StringBuffer(fenvozo.getMimeType(filename));

				if (fenvozo.default_charset != null) {
					mime_buffer.append("; charset=");
					mime_buffer.append(fenvozo.default_charset);
				}
				response.setContentType(mime_buffer.ToString());
				if (fenvozo.default_language != null) {
					response.setHeader("Content-Language", fenvozo.default_language);
				}
				return io_handler; 
			}

			// Content Negotiation

			StringBuffer buf = new StringBuffer(filename);
			int orig_len = buf.length();

			Vector locales = request._getLocales();
			Vector charsets = request._getCharsets();

			int locales_size = locales.size();
			int charsets_size = charsets.size(); 

			string[] ae = request._getAcceptContentEncodings();
			int ae_l = ae.Length;

			string[] at = request._getAcceptContentTypes();

			// First pass: for each accepted MIME type that has registered extensions, names take
			// the form path + type extension + "." + language + "." + charset + encoding
			// extension, from most to least specific. For path index with extension .html,
			// language en, charset utf-8 and encoding extension .gz, the probes are
			// index.html.en.utf-8.gz, index.html.en.utf-8, index.html.en.gz, index.html.en,
			// index.html.gz and then index.html.
			for (int j = at.Length, k = 0; k < j; k++) {
				string mime = at[k];
				object ext = fenvozo.content_types.get(mime);

				if (ext != null) {

					string[] ext_strings = (string[]) ext;
					for (int i = 0, n = ext_strings.Length; i < n; i++) {
						buf.append(ext_strings[i]);
						int m0 = buf.length();

						for (int l = 0; l < locales_size; l++) {
							Locale locale = (Locale)locales.elementAt(l);
							string lang = locale.getLanguage();
							buf.append('.');
							buf.append(lang);
							int m1 = buf.length();

							for (int c = 0; c < charsets_size; c++) {
								string charset = (string)charsets.elementAt(c);
								buf.append('.');
								buf.append(charset);
								int m2 = buf.length();

								// Check for encoding

								for (int e = 0; e < ae_l; e++) {
									string encoding = ae[e];
									ext = fenvozo.content_encodings.get(encoding);

									if (ext != null) {
										string[] encoding_ext_strings = (string[]) ext;
										int ees_l = encoding_ext_strings.Length;
										for (int j1 = 0; j1 < ees_l; j1++) {
											buf.append(encoding_ext_strings[j1]);
											IOHandler io_handler = IOManager.getHandler(buf.ToString());
											if (io_handler.exists() && !io_handler.isDirectory()) {
												// The charset in the header is the name as the
												// client sent it. Vary lists every request dimension
												// that took part in choosing this variant.
												response.setContentType(mime + "; charset=" + charset);
												response.setHeader("Content-Language", lang);
												response.setHeader("Content-Encoding", encoding);

												if (fenvozo.send_vary) {
													response.setHeader("Vary", "negotiate,accept,accept_language,accept-charset,accept-encoding");
												}
												return io_handler;
											}
											buf.setLength(m2);
										}
									}
								}

								// No encoded variant was found, so this tries the unencoded name
								// with language and charset.
								IOHandler io_handler2 = IOManager.getHandler(buf.ToString());
								if (io_handler2.exists() && !io_handler2.isDirectory()) {
									response.setContentType(mime + "; charset=" + charset);
									response.setHeader("Content-Language", lang);

									if (fenvozo.send_vary) {
										response.setHeader("Vary", "negotiate,accept,accept_language,accept-charset");
									}
									return io_handler2;
								}
								// Drops the charset so the next accepted charset is appended after
								// the language.
								buf.setLength(m1);
							}

							// Check for encoding

							for (int e = 0; e < ae_l; e++) {
								string encoding = ae[e];
								ext = fenvozo.content_encodings.get(encoding);

								if (ext != null) {
									string[] encoding_ext_strings = (string[]) ext;
									int ees_l = encoding_ext_strings.Length;
									for (int j1 = 0; j1 < ees_l; j1++) {
										buf.append(encoding_ext_strings[j1]);
										IOHandler io_handler = IOManager.getHandler(buf.ToString());
										if (io_handler.exists() && !io_handler.isDirectory()) {
											response.setContentType(mime);
											response.setHeader("Content-Language", lang);
											response.setHeader("Content-Encoding", encoding);

											if (fenvozo.send_vary) {
												response.setHeader("Vary", "negotiate,accept,accept_language,accept-encoding");
											}
											return io_handler;
										}
										buf.setLength(m1);
									}
								}
							}

							IOHandler io_handler1 = IOManager.getHandler(buf.ToString());
							if (io_handler1.exists() && !io_handler1.isDirectory()) {
								response.setContentType(mime);
								response.setHeader("Content-Language", lang);

								if (fenvozo.send_vary) {
									response.setHeader("Vary", "negotiate,accept,accept_language");
								}
								return io_handler1;
							}
							// Drops the language, leaving only the type extension for the next
							// locale or for the type-only probes.
							buf.setLength(m0);
						}

						// Check for encoding

						for (int e = 0; e < ae_l; e++) {
							string encoding = ae[e];
							ext = fenvozo.content_encodings.get(encoding);

							if (ext != null) {
								string[] encoding_ext_strings = (string[]) ext;
								int ees_l = encoding_ext_strings.Length;
								for (int j1 = 0; j1 < ees_l; j1++) {
									buf.append(encoding_ext_strings[j1]);
									IOHandler io_handler = IOManager.getHandler(buf.ToString());
									if (io_handler.exists() && !io_handler.isDirectory()) {
										response.setContentType(mime);
										response.setHeader("Content-Encoding", encoding);

										if (fenvozo.send_vary) {
											response.setHeader("Vary", "negotiate,accept,accept-encoding");
										}
										return io_handler;
									}
									buf.setLength(m0);
								}
							}
						}

						IOHandler io_handler3 = IOManager.getHandler(buf.ToString());
						if (io_handler3.exists() && !io_handler3.isDirectory()) {
							response.setContentType(mime);

							if (fenvozo.send_vary) {
								response.setHeader("Vary", "negotiate,accept");
							}
							return io_handler3;
						}
						// Back to the bare path before the next type extension or accepted type is
						// tried.
						buf.setLength(orig_len);
					}
				}
			}

			// Second pass: the path keeps its own extension, and only language, charset and
			// encoding suffixes are added, as in page.txt.en.utf-8. The MIME type comes from the
			// original path, not the candidate name, and Vary leaves out accept because the type
			// was not negotiated.
			for (int l = 0; l < locales_size; l++) {
				Locale locale = (Locale)locales.elementAt(l);
				string lang = locale.getLanguage();
				buf.append('.');
				buf.append(lang);
				int m1 = buf.length();

				for (int c = 0; c < charsets_size; c++) {
					string charset = (string)charsets.elementAt(c);
					buf.append('.');
					buf.append(charset);
					int m2 = buf.length();

					// Check for encoding

					for (int e = 0; e < ae_l; e++) {
						string encoding = ae[e];
						object ext = fenvozo.content_encodings.get(encoding);

						if (ext != null) {
							string[] encoding_ext_strings = (string[]) ext;
							int ees_l = encoding_ext_strings.Length;
							for (int j1 = 0; j1 < ees_l; j1++) {
								buf.append(encoding_ext_strings[j1]);
								IOHandler io_handler = IOManager.getHandler(buf.ToString());
								if (io_handler.exists() && !io_handler.isDirectory()) {
									response.setContentType(fenvozo.getMimeType(filename) + "; charset=" + charset);
									response.setHeader("Content-Language", lang);
									response.setHeader("Content-Encoding", encoding);

									if (fenvozo.send_vary) {
										response.setHeader("Vary", "negotiate,accept_language,accept-charset,accept-encoding");
									}
									return io_handler;
								}
								buf.setLength(m2);
							}
						}
					}

					IOHandler io_handler2 = IOManager.getHandler(buf.ToString());
					if (io_handler2.exists() && !io_handler2.isDirectory()) {
						response.setContentType(fenvozo.getMimeType(filename) + "; charset=" + charset);
						response.setHeader("Content-Language", lang);

						if (fenvozo.send_vary) {
							response.setHeader("Vary", "negotiate,accept_language,accept-charset");
						}
						return io_handler2;
					}
					buf.setLength(m1);
				}

				// Check for encoding

				for (int e = 0; e < ae_l; e++) {
					string encoding = ae[e];
					object ext = fenvozo.content_encodings.get(encoding);

					if (ext != null) {
						string[] encoding_ext_strings = (string[]) ext;
						int ees_l = encoding_ext_strings.Length;
						for (int j1 = 0; j1 < ees_l; j1++) {
							buf.append(encoding_ext_strings[j1]);
							IOHandler io_handler = IOManager.getHandler(buf.ToString());
							if (io_handler.exists() && !io_handler.isDirectory()) {
								response.setContentType(fenvozo.getMimeType(filename));
								response.setHeader("Content-Language", lang);
								response.setHeader("Content-Encoding", encoding);

								if (fenvozo.send_vary) {
									response.setHeader("Vary", "negotiate,accept_language,accept-encoding");
								}
								return io_handler;
							}
							buf.setLength(m1);
						}
					}
				}

				IOHandler io_handler1 = IOManager.getHandler(buf.ToString());
				if (io_handler1.exists() && !io_handler1.isDirectory()) {
					response.setContentType(fenvozo.getMimeType(filename));
					response.setHeader("Content-Language", lang);

					if (fenvozo.send_vary) {
						response.setHeader("Vary", "negotiate,accept_language");
					}
					return io_handler1;
				}

				buf.setLength(orig_len);
			}

			// Third pass, using the server's default content type: element 0 is the MIME type and
			// element 1 is the extension appended to the name. It runs only if that MIME type is
			// also listed in content_types. It combines the type with this servlet's
			// default_language and default_charset.
			if (fenvozo.default_content_type != null) {
				object ext = fenvozo.content_types.get(fenvozo.default_content_type[0]);
				if (ext != null) {
					string mime = fenvozo.default_content_type[0];
					buf.append(fenvozo.default_content_type[1]);
					int m0 = buf.length();

					buf.append('.');
					buf.append(default_language);
					int m1 = buf.length();

					buf.append('.');
					buf.append(default_charset);
					int m2 = buf.length();

					// Check for default language, charset and encoding

					if (fenvozo.default_content_encoding != null) {
						buf.append(fenvozo.default_content_encoding[1]);
						IOHandler io_handler = IOManager.getHandler(buf.ToString());
						if (io_handler.exists() && !io_handler.isDirectory()) {
							response.setContentType(mime + "; charset=" + default_charset);
							response.setHeader("Content-Language", default_language);
							response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);

							if (fenvozo.send_vary) {
								response.setHeader("Vary", "negotiate,accept,accept_language,accept-charset,accept-encoding");
							}
							return io_handler;
						}
						buf.setLength(m2);
					}

					// Check for default language and charset

					IOHandler io_handler1 = IOManager.getHandler(buf.ToString());
					if (io_handler1.exists() && !io_handler1.isDirectory()) {
						response.setContentType(mime + "; charset=" + default_charset);
						response.setHeader("Content-Language", default_language);

						if (fenvozo.send_vary) {
							response.setHeader("Vary", "negotiate,accept,accept_language,accept-charset");
						}
						return io_handler1;
					}
					buf.setLength(m1);

					// Check for default language and encoding

					if (fenvozo.default_content_encoding != null) {
						buf.append(fenvozo.default_content_encoding[1]);
						IOHandler io_handler2 = IOManager.getHandler(buf.ToString());
						if (io_handler2.exists() && !io_handler2.isDirectory()) {
							response.setContentType(mime);
							response.setHeader("Content-Language", default_language);
							response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);

							if (fenvozo.send_vary) {
								response.setHeader("Vary", "negotiate,accept,accept_language,accept-encoding");
							}
							return io_handler2;
						}
						buf.setLength(m1);
					}

					// Check for default language

					IOHandler io_handler3 = IOManager.getHandler(buf.ToString());
					if (io_handler3.exists() && !io_handler3.isDirectory()) {
						response.setContentType(mime);
						response.setHeader("Content-Language", default_language);

						if (fenvozo.send_vary) {
							response.setHeader("Vary", "negotiate,accept,accept_language");
						}
						return io_handler3;
					}
					// Drops the language, leaving the path plus the default type's extension.
					buf.setLength(m0);

					// Check for default encoding

					if (fenvozo.default_content_encoding != null) {
						buf.append(fenvozo.default_content_encoding[1]);
						IOHandler io_handler5 = IOManager.getHandler(buf.ToString());
						if (io_handler5.exists() && !io_handler5.isDirectory()) {
							response.setContentType(mime);
							response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);

							if (fenvozo.send_vary) {
								response.setHeader("Vary", "negotiate,accept,accept-encoding");
							}
							return io_handler5;
						}
						buf.setLength(m0);
					}

					// Fallback on default content type

					IOHandler io_handler6 = IOManager.getHandler(buf.ToString());
					if (io_handler6.exists() && !io_handler6.isDirectory()) {
						response.setContentType(mime);

						if (fenvozo.send_vary) {
							response.setHeader("Vary", "negotiate,accept");
						}
						return io_handler6;
					}
					buf.setLength(orig_len);
				}
			}

			// Check for default language, charset and encoding

			buf.append('.');
			buf.append(default_language);
			int lang_len = buf.length();

			buf.append('.');
			buf.append(default_charset);
			int charset_len = buf.length();

			if (fenvozo.default_content_encoding != null) {
				buf.append(fenvozo.default_content_encoding[1]);
				IOHandler io_handler7 = IOManager.getHandler(buf.ToString());
				if (io_handler7.exists() && !io_handler7.isDirectory()) {
					response.setContentType(fenvozo.getMimeType(filename) + "; charset=" + default_charset);
					response.setHeader("Content-Language", default_language);
					response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);

					if (fenvozo.send_vary) {
						response.setHeader("Vary", "negotiate,accept_language,accept-charset,accept-encoding");
					}
					return io_handler7;
				}
				buf.setLength(charset_len);
			}

			// Check for default charset and language
			
			IOHandler io_handler7a = IOManager.getHandler(buf.ToString());
			if (io_handler7a.exists() && !io_handler7a.isDirectory()) {
				response.setContentType(fenvozo.getMimeType(filename) + "; charset=" + default_charset);
				response.setHeader("Content-Language", default_language);

				if (fenvozo.send_vary) {
					response.setHeader("Vary", "negotiate,accept_language,accept-charset");
				}
				return io_handler7a;
			}
			buf.setLength(lang_len);

			// Check for default language and encoding

			if (fenvozo.default_content_encoding != null) {
				buf.append(fenvozo.default_content_encoding[1]);
				IOHandler io_handler8 = IOManager.getHandler(buf.ToString());
				if (io_handler8.exists() && !io_handler8.isDirectory()) {
					response.setContentType(fenvozo.getMimeType(filename));
					response.setHeader("Content-Language", default_language);
					response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);

					if (fenvozo.send_vary) {
						response.setHeader("Vary", "negotiate,accept_language,accept-encoding");
					}
					return io_handler8;
				}
				buf.setLength(lang_len);
			}

			// Check for default language

			IOHandler io_handler9 = IOManager.getHandler(buf.ToString());
			if (io_handler9.exists() && !io_handler9.isDirectory()) {
				response.setContentType(fenvozo.getMimeType(filename));
				response.setHeader("Content-Language", default_language);

				if (fenvozo.send_vary) {
					response.setHeader("Vary", "negotiate,accept_language");
				}
				return io_handler9;
			}
			buf.setLength(orig_len);

			if (fenvozo.default_content_encoding != null) {
				// Check for encoding

				buf.append(fenvozo.default_content_encoding[1]);
				IOHandler io_handler10 = IOManager.getHandler(buf.ToString());
				if (io_handler10.exists() && !io_handler10.isDirectory()) {
					response.setContentType(fenvozo.getMimeType(filename));
					response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);

					if (fenvozo.send_vary) {
						response.setHeader("Vary", "negotiate,accept-encoding");
					}
					return io_handler10;
				}
				buf.setLength(orig_len);
			}

			// Each accepted encoding is applied directly to the bare path, as in style.css.gz.
			for (int e = 0; e < ae_l; e++) {
				string encoding = ae[e];
				object ext = fenvozo.content_encodings.get(encoding);

				if (ext != null) {
					string[] encoding_ext_strings = (string[]) ext;
					int ees_l = encoding_ext_strings.Length;
					for (int j1 = 0; j1 < ees_l; j1++) {
						buf.append(encoding_ext_strings[j1]);
						IOHandler io_handler = IOManager.getHandler(buf.ToString());
						if (io_handler.exists() && !io_handler.isDirectory()) {
							response.setContentType(fenvozo.getMimeType(filename));
							response.setHeader("Content-Encoding", encoding);

							if (fenvozo.send_vary) {
								response.setHeader("Vary", "negotiate,accept-encoding");
							}
							return io_handler;
						}
						buf.setLength(orig_len);
					}
				}
			}

			// Last resort is the path itself. Unlike the default-page overload, this one can
			// return a directory, which is how service reaches sendDirectory. No Content-Type is
			// set for a directory.
			IOHandler ioh = IOManager.getHandler(filename);
			if (ioh.exists()) {
				if (!ioh.isDirectory()) {
					response.setContentType(fenvozo.getMimeType(filename));
				}
				return ioh;
			}

			return null;
		}


		/// <summary>
		/// Runs the same search as the path overload, but resolves every candidate relative to
		/// base_handler; service uses it for default pages inside a directory. It returns null for
		/// directories both with and without negotiation, so only a real file can take the
		/// directory's place.
		/// </summary>
		private IOHandler getBestHandler(Request request, Response response, IOHandler base_handler, string filename) {
			response.headers.remove("Content-Type");
			response.headers.remove("Content-Language");
			response.headers.remove("Content-Encoding");

			if (fenvozo.send_vary) {
				response.headers.remove("Vary");
			}

			if (!fenvozo.content_negotiation) {
				IOHandler io_handler = IOManager.getHandler(base_handler, filename);
				if (!io_handler.exists() || io_handler.isDirectory()) {
					return null;
				}
				StringBuffer mime_buffer = new StringBuffer(fenvozo.getMimeType(filename));
				if (fenvozo.default_charset != null) {
					mime_buffer.append("; charset=");
					mime_buffer.append(fenvozo.default_charset);
				}
				response.setContentType(mime_buffer.ToString());
				if (fenvozo.default_language != null) {
					response.setHeader("Content-Language", fenvozo.default_language);
				}

				return io_handler;
			}

			// Content Negotiation

			StringBuffer buf = new StringBuffer(filename);
			int orig_len = buf.length();

			Vector locales = request._getLocales();
			Vector charsets = request._getCharsets();

			int locales_size = locales.size();
			int charsets_size = charsets.size(); 

			string[] ae = request._getAcceptContentEncodings();
			int ae_l = ae.Length;

			string[] at = request._getAcceptContentTypes();
			for (int j = at.Length, k = 0; k < j; k++) {
				string mime = at[k];
				object ext = fenvozo.content_types.get(mime);

				if (ext != null) {

					string[] ext_strings = (string[]) ext;
					for (int i = 0, n = ext_strings.Length; i < n; i++) {
						buf.append(ext_strings[i]);
						int m0 = buf.length();

						for (int l = 0; l < locales_size; l++) {
							Locale locale = (Locale)locales.elementAt(l);
							string lang = locale.getLanguage();
							buf.append('.');
							buf.append(lang);
							int m1 = buf.length();

							for (int c = 0; c < charsets_size; c++) {
								string charset = (string)charsets.elementAt(c);
								buf.append('.');
								buf.append(charset);
								int m2 = buf.length();

								// Check for encoding

								for (int e = 0; e < ae_l; e++) {
									string encoding = ae[e];
									ext = fenvozo.content_encodings.get(encoding);

									if (ext != null) {
										string[] encoding_ext_strings = (string[]) ext;
										int ees_l = encoding_ext_strings.Length;
										for (int j1 = 0; j1 < ees_l; j1++) {
											buf.append(encoding_ext_strings[j1]);
											IOHandler io_handler = IOManager.getHandler(base_handler, buf.ToString());
											if (io_handler.exists() && !io_handler.isDirectory()) {
												response.setContentType(mime + "; charset=" + charset);
												response.setHeader("Content-Language", lang);
												response.setHeader("Content-Encoding", encoding);

												if (fenvozo.send_vary) {
													response.setHeader("Vary", "negotiate,accept,accept_language,accept-charset,accept-encoding");
												}
												return io_handler;
											}
											buf.setLength(m2);
										}
									}
								}

								IOHandler io_handler1 = IOManager.getHandler(base_handler, buf.ToString());
								if (io_handler1.exists() && !io_handler1.isDirectory()) {
									response.setContentType(mime + "; charset=" + charset);
									response.setHeader("Content-Language", lang);

									if (fenvozo.send_vary) {
										response.setHeader("Vary", "negotiate,accept,accept_language,accept-charset");
									}
									return io_handler1;
								}
								buf.setLength(m1);
							}

							// Check for encoding

							for (int e = 0; e < ae_l; e++) {
								string encoding = ae[e];
								ext = fenvozo.content_encodings.get(encoding);

								if (ext != null) {
									string[] encoding_ext_strings = (string[]) ext;
									int ees_l = encoding_ext_strings.Length;
									for (int j1 = 0; j1 < ees_l; j1++) {
										buf.append(encoding_ext_strings[j1]);
										IOHandler io_handler = IOManager.getHandler(base_handler, buf.ToString());
										if (io_handler.exists() && !io_handler.isDirectory()) {
											response.setContentType(mime);
											response.setHeader("Content-Language", lang);
											response.setHeader("Content-Encoding", encoding);

											if (fenvozo.send_vary) {
												response.setHeader("Vary", "negotiate,accept,accept_language,accept-encoding");
											}
											return io_handler;
										}
										buf.setLength(m1);
									}
								}
							}

							IOHandler io_handler2 = IOManager.getHandler(base_handler, buf.ToString());
							if (io_handler2.exists() && !io_handler2.isDirectory()) {
								response.setContentType(mime);
								response.setHeader("Content-Language", lang);

								if (fenvozo.send_vary) {
									response.setHeader("Vary", "negotiate,accept,accept_language");
								}
								return io_handler2;
							}
							buf.setLength(m0);
						}

						// Check for encoding

						for (int e = 0; e < ae_l; e++) {
							string encoding = ae[e];
							ext = fenvozo.content_encodings.get(encoding);

							if (ext != null) {
								string[] encoding_ext_strings = (string[]) ext;
								int ees_l = encoding_ext_strings.Length;
								for (int j1 = 0; j1 < ees_l; j1++) {
									buf.append(encoding_ext_strings[j1]);
									IOHandler io_handler = IOManager.getHandler(base_handler, buf.ToString());
									if (io_handler.exists() && !io_handler.isDirectory()) {
										response.setContentType(mime);
										response.setHeader("Content-Encoding", encoding);

										if (fenvozo.send_vary) {
											response.setHeader("Vary", "negotiate,accept,accept-encoding");
										}
										return io_handler;
									}
									buf.setLength(m0);
								}
							}
						}

						IOHandler io_handler3 = IOManager.getHandler(base_handler, buf.ToString());
						if (io_handler3.exists() && !io_handler3.isDirectory()) {
							response.setContentType(mime);

							if (fenvozo.send_vary) {
								response.setHeader("Vary", "negotiate,accept");
							}
							return io_handler3;
						}
						buf.setLength(orig_len);
					}
				}
			}

			for (int l = 0; l < locales_size; l++) {
				Locale locale = (Locale)locales.elementAt(l);
				string lang = locale.getLanguage();
				buf.append('.');
				buf.append(lang);
				int m1 = buf.length();

				for (int c = 0; c < charsets_size; c++) {
					string charset = (string)charsets.elementAt(c);
					buf.append('.');
					buf.append(charset);
					int m2 = buf.length();

					// Check for encoding

					for (int e = 0; e < ae_l; e++) {
						string encoding = ae[e];
						object ext = fenvozo.content_encodings.get(encoding);

						if (ext != null) {
							string[] encoding_ext_strings = (string[]) ext;
							int ees_l = encoding_ext_strings.Length;
							for (int j1 = 0; j1 < ees_l; j1++) {
								buf.append(encoding_ext_strings[j1]);
								IOHandler io_handler = IOManager.getHandler(base_handler, buf.ToString());
								if (io_handler.exists() && !io_handler.isDirectory()) {
									response.setContentType(fenvozo.getMimeType(filename) + "; charset=" + charset);
									response.setHeader("Content-Language", lang);
									response.setHeader("Content-Encoding", encoding);

									if (fenvozo.send_vary) {
										response.setHeader("Vary", "negotiate,accept_language,accept-charset,accept-encoding");
									}
									return io_handler;
								}
								buf.setLength(m2);
							}
						}
					}

					IOHandler io_handler2 = IOManager.getHandler(base_handler, buf.ToString());
					if (io_handler2.exists() && !io_handler2.isDirectory()) {
						response.setContentType(fenvozo.getMimeType(filename) + "; charset=" + charset);
						response.setHeader("Content-Language", lang);

						if (fenvozo.send_vary) {
							response.setHeader("Vary", "negotiate,accept_language,accept-charset");
						}
						return io_handler2;
					}
					buf.setLength(m1);
				}

				// Check for encoding

				for (int e = 0; e < ae_l; e++) {
					string encoding = ae[e];
					object ext = fenvozo.content_encodings.get(encoding);

					if (ext != null) {
						string[] encoding_ext_strings = (string[]) ext;
						int ees_l = encoding_ext_strings.Length;
						for (int j1 = 0; j1 < ees_l; j1++) {
							buf.append(encoding_ext_strings[j1]);
							IOHandler io_handler = IOManager.getHandler(base_handler, buf.ToString());
							if (io_handler.exists() && !io_handler.isDirectory()) {
								response.setContentType(fenvozo.getMimeType(filename));
								response.setHeader("Content-Language", lang);
								response.setHeader("Content-Encoding", encoding);

								if (fenvozo.send_vary) {
									response.setHeader("Vary", "negotiate,accept_language,accept-encoding");
								}
								return io_handler;
							}
							buf.setLength(m1);
						}
					}
				}

				IOHandler io_handler1 = IOManager.getHandler(base_handler, buf.ToString());
				if (io_handler1.exists() && !io_handler1.isDirectory()) {
					response.setContentType(fenvozo.getMimeType(filename));
					response.setHeader("Content-Language", lang);

					if (fenvozo.send_vary) {
						response.setHeader("Vary", "negotiate,accept_language");
					}
					return io_handler1;
				}
				buf.setLength(orig_len);
			}

			// Probes the server's default content type combined with this servlet's default
			// language, charset and encoding, in the same order as the path overload.
			if (fenvozo.default_content_type != null) {
				object ext = fenvozo.content_types.get(fenvozo.default_content_type[0]);
				if (ext != null) {
					string mime = fenvozo.default_content_type[0];

					buf.append(fenvozo.default_content_type[1]);
					int m0 = buf.length();

					buf.append('.');
					buf.append(default_language);
					int m1 = buf.length();

					buf.append('.');
					buf.append(default_charset);
					int m2 = buf.length();

					if (fenvozo.default_content_encoding != null) {
						buf.append(fenvozo.default_content_encoding[1]);
						IOHandler io_handler = IOManager.getHandler(base_handler, buf.ToString());
						if (io_handler.exists() && !io_handler.isDirectory()) {
							response.setContentType(mime + "; charset=" + default_charset);
							response.setHeader("Content-Language", default_language);
							response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);

							if (fenvozo.send_vary) {
								response.setHeader("Vary", "negotiate,accept,accept_language,accept-charset,accept-encoding");
							}
							return io_handler;
						}
						buf.setLength(m2);
					}

					IOHandler io_handler1 = IOManager.getHandler(base_handler, buf.ToString());
					if (io_handler1.exists() && !io_handler1.isDirectory()) {
						response.setContentType(mime + "; charset=" + default_charset);
						response.setHeader("Content-Language", default_language);
						if (fenvozo.send_vary) {
							response.setHeader("Vary", "negotiate,accept,accept_language,accept-charset");
						}
						return io_handler1;
					}
					buf.setLength(m1);

					if (fenvozo.default_content_encoding != null) {
						buf.append(fenvozo.default_content_encoding[1]);
						IOHandler io_handler2 = IOManager.getHandler(base_handler, buf.ToString());
						if (io_handler2.exists() && !io_handler2.isDirectory()) {
							response.setContentType(mime);
							response.setHeader("Content-Language", default_language);
							response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);

							if (fenvozo.send_vary) {
								response.setHeader("Vary", "negotiate,accept,accept_language,accept-encoding");
							}
							return io_handler2;
						}
						buf.setLength(m1);
					}

					IOHandler io_handler3 = IOManager.getHandler(base_handler, buf.ToString());
					if (io_handler3.exists() && !io_handler3.isDirectory()) {
						response.setContentType(mime);
						response.setHeader("Content-Language", default_language);

						if (fenvozo.send_vary) {
							response.setHeader("Vary", "negotiate,accept,accept_language");
						}
						return io_handler3;
					}
					buf.setLength(m0);

					if (fenvozo.default_content_encoding != null) {
						buf.append(fenvozo.default_content_encoding[1]);
						IOHandler io_handler5 = IOManager.getHandler(base_handler, buf.ToString());
						if (io_handler5.exists() && !io_handler5.isDirectory()) {
							response.setContentType(mime);
							response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);

							if (fenvozo.send_vary) {
								response.setHeader("Vary", "negotiate,accept,accept-encoding");
							}
							return io_handler5;
						}
						buf.setLength(m0);
					}

					IOHandler io_handler6 = IOManager.getHandler(base_handler, buf.ToString());
					if (io_handler6.exists() && !io_handler6.isDirectory()) {
						response.setContentType(mime);
						if (fenvozo.send_vary) {
							response.setHeader("Vary", "negotiate,accept");
						}
						return io_handler6;
					}
					buf.setLength(orig_len);
				}

			}

			buf.append('.');
			buf.append(default_language);
			int lang_len = buf.length();

			buf.append('.');
			buf.append(default_charset);
			int charset_len = buf.length();

			if (fenvozo.default_content_encoding != null) {
				buf.append(fenvozo.default_content_encoding[1]);
				IOHandler io_handler7 = IOManager.getHandler(base_handler, buf.ToString());
				if (io_handler7.exists() && !io_handler7.isDirectory()) {
					response.setContentType(fenvozo.getMimeType(filename) + "; charset=" + default_charset);
					response.setHeader("Content-Language", default_language);
					response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);

					if (fenvozo.send_vary) {
						response.setHeader("Vary", "negotiate,accept_language,accept-charset,accept-encoding");
					}
					return io_handler7;
				}
				buf.setLength(charset_len);
			}

			IOHandler io_handler7a = IOManager.getHandler(base_handler, buf.ToString());
			if (io_handler7a.exists() && !io_handler7a.isDirectory()) {
				response.setContentType(fenvozo.getMimeType(filename) + "; charset=" + default_charset);
				response.setHeader("Content-Language", default_language);

				if (fenvozo.send_vary) {
					response.setHeader("Vary", "negotiate,accept_language,accept-charset");
				}
				return io_handler7a;
			}
			buf.setLength(lang_len);

			if (fenvozo.default_content_encoding != null) {
				buf.append(fenvozo.default_content_encoding[1]);
				IOHandler io_handler8 = IOManager.getHandler(base_handler, buf.ToString());
				if (io_handler8.exists() && !io_handler8.isDirectory()) {
					response.setContentType(fenvozo.getMimeType(filename));
					response.setHeader("Content-Language", default_language);
					response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);

					if (fenvozo.send_vary) {
						response.setHeader("Vary", "negotiate,accept_language,accept-encoding");
					}
					return io_handler8;
				}
				buf.setLength(lang_len);
			}

			IOHandler io_handler9 = IOManager.getHandler(base_handler, buf.ToString());
			if (io_handler9.exists() && !io_handler9.isDirectory()) {
				response.setContentType(fenvozo.getMimeType(filename));
				response.setHeader("Content-Language", default_language);

				if (fenvozo.send_vary) {
					response.setHeader("Vary", "negotiate,accept_language");
				}
				return io_handler9;
			}
			buf.setLength(orig_len);

			if (fenvozo.default_content_encoding != null) {
				buf.append(fenvozo.default_content_encoding[1]);
				IOHandler io_handler10 = IOManager.getHandler(base_handler, buf.ToString());
				if (io_handler10.exists() && !io_handler10.isDirectory()) {
					response.setContentType(fenvozo.getMimeType(filename));
					response.setHeader("Content-Encoding", fenvozo.default_content_encoding[0]);

					if (fenvozo.send_vary) {
						response.setHeader("Vary", "negotiate,accept-encoding");
					}
					return io_handler10;
				}
				buf.setLength(orig_len);
			}

			for (int e = 0; e < ae_l; e++) {
				string encoding = ae[e];
				object ext = fenvozo.content_encodings.get(encoding);

				if (ext != null) {
					string[] encoding_ext_strings = (string[]) ext;
					int ees_l = encoding_ext_strings.Length;
					for (int j1 = 0; j1 < ees_l; j1++) {
						buf.append(encoding_ext_strings[j1]);
						IOHandler io_handler = IOManager.getHandler(base_handler, buf.ToString());
						if (io_handler.exists() && !io_handler.isDirectory()) {
							response.setContentType(fenvozo.getMimeType(filename));
							response.setHeader("Content-Encoding", encoding);

							if (fenvozo.send_vary) {
								response.setHeader("Vary", "negotiate,accept-encoding");
							}
							return io_handler;
						}
						buf.setLength(orig_len);
					}
				}
			}

			// Unlike the path overload, a directory with the plain name is rejected here.
			IOHandler ioh = IOManager.getHandler(base_handler, filename);
			if (ioh.exists() && !ioh.isDirectory()) {
				response.setContentType(fenvozo.getMimeType(filename));
				return ioh;
			}

			return null;
		}

		/// <summary>
		/// Sends a file to a client whose protocol version is above zero, honouring a single Range
		/// header on GET. A valid range switches the status to 206 and adds Content-Range;
		/// otherwise the whole file is passed to sendFile_1_0. Specs that are malformed or hold
		/// several ranges (any comma) are ignored, and the full file is sent.
		/// </summary>
		private void sendFile_1_1(HttpServletRequest _request, HttpServletResponse _response, IOHandler _handler, bool _headersOnly) {
			_response.setStatus(HttpServletResponse.SC_OK);
			long length = _handler.length();

			_response.setDateHeader("Date", java.lang.System.currentTimeMillis());
			_response.setDateHeader("Last-Modified", _handler.lastModified());
			_response.setHeader("Accept-Ranges", "bytes");

			long first = 0;
			long last = length - 1;
			bool partial = false;
			// Ranges are read only for GET bodies, so HEAD and POST always get the full-length
			// headers.
			string range = _headersOnly || !_request.getMethod().Equals("GET") ? null : _request.getHeader("Range");

			if (range != null) {
				range = range.Trim();
				if (range.StartsWith("bytes=", StringComparison.OrdinalIgnoreCase) && range.IndexOf(',') == -1) {
					string spec = range.Substring(6).Trim();
					int dash = spec.IndexOf('-');
					long a, b = -1;
					// A suffix range "-N" asks for the last N bytes. For a 1000-byte file,
					// bytes=-300 gives bytes 700 to 999, and any N of 1000 or more gives 0 to 999.
					// N of 0, or a file of length 0, gets 416.
					if (dash == 0) {
						if (long.TryParse(spec.Substring(1), out b) && b >= 0) {
							if (b == 0 || length == 0) {
								sendRangeNotSatisfiable(_response, length);
								return;
							}
							first = b >= length ? 0 : length - b;
							partial = true;
						}
					} else if (dash > 0 && long.TryParse(spec.Substring(0, dash), out a) && a >= 0) {
						string end = spec.Substring(dash + 1).Trim();
						if (end.Length == 0 || (long.TryParse(end, out b) && b >= a)) {
							if (a >= length) {
								sendRangeNotSatisfiable(_response, length);
								return;
							}
							first = a;
							if (end.Length > 0 && b < last) {
								last = b;
							}
							partial = true;
						}
					}
				}
			}

			// Bounds are inclusive, so 100-199 gives a count of 100. For a whole file the count
			// equals the length.
			int count = (int)(last - first + 1);
			if (partial) {
				_response.setStatus(HttpServletResponse.SC_PARTIAL_CONTENT);
				_response.setHeader("Content-Range", "bytes " + first + "-" + last + "/" + length);
			}
			_response.setContentLength(count);

			// HEAD stops here with status, range and length headers already set.
			if (_headersOnly) {
				return;
			}
			// A full-file reply is sent by sendFile_1_0, which also lets it use the cache.
			if (!partial) {
				sendFile_1_0(_request, _response, _handler, false);
				return;
			}

			ServletOutputStream servlet_stream = _response.getOutputStream();
			sbyte[] buf = new sbyte[read_buffer_size];
			BufferedInputStream input_stream = new BufferedInputStream(_handler.getInputStream());
			try {
				// skip may move fewer bytes than asked, so it is repeated until the start offset
				// is reached. A zero or negative return ends the loop early.
				long skip = first;
				while (skip > 0) {
					long skipped = input_stream.skip(skip);
					if (skipped <= 0) {
						break;
					}
					skip -= skipped;
				}
				int numRead;
				// Each read is capped at the bytes still owed, so the body stops exactly at the
				// last byte even when the buffer is larger than the range.
				while (count > 0 && (numRead = input_stream.read(buf, 0, System.Math.Min(count, read_buffer_size))) != -1) {
					servlet_stream.write(buf, 0, numRead);
					count -= numRead;
				}
			} finally {
				input_stream.close();
			}
		}

		private void sendRangeNotSatisfiable(HttpServletResponse _response, long length) {
			_response.sendError(416);
			_response.setHeader("Content-Range", "bytes */" + length);
		}

		/// <summary>
		/// Sends the whole file with status 200. A byte array from fileCache is written directly
		/// when present. Otherwise the file is streamed in read_buffer_size chunks, with
		/// Content-Length taken from the handler's length.
		/// </summary>
		private void sendFile_1_0(HttpServletRequest _request, HttpServletResponse _response, IOHandler _handler, bool _headersOnly) {
			_response.setStatus(HttpServletResponse.SC_OK);
			string path = _handler.getCanonicalPath();

			_response.setDateHeader("Date", java.lang.System.currentTimeMillis());
			_response.setDateHeader("Last-Modified", _handler.lastModified());

			// Headers only: no Content-Length is set on this path.
			if (_headersOnly) {
				return;
			}

			ServletOutputStream servlet_stream = _response.getOutputStream();
			sbyte[] buf = null;

			// A null return from the cache means a miss, and the file is read from disk.
			if (fileCache != null) {
				buf = fileCache.get(_handler);
			}

			if (buf == null) {
				buf = new sbyte[read_buffer_size];
				_response.setContentLength((int)_handler.length());

				BufferedInputStream input_stream = new BufferedInputStream(_handler.getInputStream());
				try {
					int numRead;
					while ((numRead = input_stream.read(buf)) != -1) {
						servlet_stream.write(buf, 0, numRead);
					}
				} finally {
					input_stream.close();
				}
			} else {
				// The cached array is written in full chunks and then a remainder. For example,
				// 10,000 bytes with a 4,096-byte buffer make two writes of 4,096 bytes and one of
				// 1,808.
				_response.setContentLength(buf.Length);
				int count = buf.Length / read_buffer_size;
				for (int i = 0; i < count; i++) {
					servlet_stream.write(buf, i * read_buffer_size, read_buffer_size);
				}
				int offset = buf.Length - count * read_buffer_size;
				if (offset > 0) {
					servlet_stream.write(buf, count * read_buffer_size, offset);
				}
			}
		}

		#region Directory Listing ///////////////////////////////////////////////


		/// <summary>
		/// Renders a directory listing from an HTML template. A template found inside the listed
		/// directory is used before the shared one under templatesdir. The page placeholders and
		/// sort links are filled in, and then the text before the %list% marker, one row per entry
		/// and the rest of the template are printed in turn.
		/// </summary>
		private void sendDirectory(Request _request, Response _response, IOHandler _handler, bool _headersOnly) {
			_response.setStatus(HttpServletResponse.SC_OK);
			string path = Utils.concatPaths(_handler.getCanonicalPath(), DIRECTORY_TEMPLATE);
			string charset = null;
			
			IOHandler template_handler = Utils.getBestHandler(path, _request, _response);

			if (template_handler == null) {
				path = Utils.concatPaths(fenvozo.templatesdir, DIRECTORY_TEMPLATE);
				template_handler = Utils.getBestHandler(path, _request, _response);
			} else {
				// A template found in the directory keeps the charset its lookup set on the
				// response. The shared template uses the server default, or ISO-8859-1 when none
				// is set.
				charset = _response.getCharacterEncoding();
			}

			if (charset == null) {
				if (fenvozo.default_charset == null) {
					charset = "ISO-8859-1";
				} else {
					charset = fenvozo.default_charset;
				}
			}

			string html;
			InputStreamReader filereader = new InputStreamReader(new BufferedInputStream(template_handler.getInputStream()), charset);
			try {
				html = Utils.getItem(filereader);
			} finally {
				filereader.close();
			}

			// charset is always non-null by this point, so the page is always labelled with the
			// charset used to read its template.
			StringBuffer response_mimetype = new StringBuffer("text/html");

			if (charset != null) {
				response_mimetype.append("; charset=");
				response_mimetype.append(charset);
			}
			_response.setContentType(response_mimetype.ToString());

			if (fenvozo.default_language != null) {
				_response.setHeader("Content-Language", fenvozo.default_language);
			}

			_response.setDateHeader("Date", java.lang.System.currentTimeMillis());
			_response.setDateHeader("Last-Modified", _handler.lastModified());

			// HEAD stops after the headers, before any template substitution.
			if (_headersOnly) {
				return;
			}

			string uri = _request.getRequestURI();

			int i = uri.IndexOf('?');
			if (i != -1) {
				uri = uri.Substring(0, i);
			}

			// The URI is decoded with the request's charset, which is chosen separately from the
			// template charset above.
			charset = _request.getCharset();
			if (charset == null) {
				if (fenvozo.default_charset == null) {
					charset = "ISO-8859-1";
				} else {
					charset = fenvozo.default_charset;
				}
			}

			uri = Utils.decodeURL(Utils.normalizeURI(uri), charset);

			// A trailing slash is dropped before the parent is computed. For example, /a/b/
			// becomes /a/b with parent /a, and /a or / has parent /.
			if (uri.EndsWith("/")) {
				uri = uri.Substring(0, uri.Length - 1);
			}

			i = uri.LastIndexOf('/');

			string parent = null;
			if (i == -1 || i == 0) {
				parent = "/";
			} else {
				parent = uri.Substring(0, i);
			}

			// Values that come from the request are HTML-encoded before they are inserted. The
			// date uses the default string form of Date.
			html = DString.replace(html,"%host%", htmlEncode(_request.getServerName()));
			html = DString.replace(html,"%uri%", htmlEncode(uri));
			html = DString.replace(html,"%parent%", htmlEncode(parent));
			html = DString.replace(html,"%date%", (new Date()).ToString());

            // The parent icon path is inserted as configured, without encoding.
            if (parent_folder_icon == null) {
                html = DString.replace(html, "%icon%", "");
            } else {
                html = DString.replace(html, "%icon%", "<img src=\"" + parent_folder_icon + "\">");
            }

            // Query parameters override the configured sort field, direction and case handling for
            // this one page.
            string column_sort_field = _request.getParameter("sort_field_name");
            if (column_sort_field == null) {
                column_sort_field = sort_field_name;
            }

            bool column_descending;
            string column_descending_str = _request.getParameter("sort_descending");
            if (column_descending_str == null) {
                column_descending = sort_descending;
            } else if (string.Equals(column_descending_str, "y", StringComparison.OrdinalIgnoreCase)) {
                column_descending = true;
            } else {
                column_descending = false;
            }

            column_descending_str = _request.getParameter("sort_ignore_case");
            bool ignore_case;
            if (column_descending_str == null) {
                ignore_case = sort_ignore_case;
            } else if (string.Equals(column_descending_str, "y", StringComparison.OrdinalIgnoreCase)) {
                ignore_case = true;
            } else {
                ignore_case = false;
            }

            // The active column's link gets the opposite of the current direction, and every other
            // column gets n, so clicking the sorted column flips it. For Size sorted ascending,
            // %size_sort_descending% becomes y and the other three become n.
            int sort_field;
            if (string.Equals(column_sort_field, "Type", StringComparison.OrdinalIgnoreCase)) {
                sort_field = SORT_BY_TYPE;
                html = DString.replace(html, "%name_sort_descending%", "n");
                html = DString.replace(html, "%type_sort_descending%", column_descending ? "n" : "y");
                html = DString.replace(html, "%size_sort_descending%", "n");
                html = DString.replace(html, "%modified_sort_descending%", "n");
            } else if (string.Equals(column_sort_field, "Size", StringComparison.OrdinalIgnoreCase)) {
                sort_field = SORT_BY_SIZE;
                html = DString.replace(html, "%name_sort_descending%", "n");
                html = DString.replace(html, "%type_sort_descending%", "n");
                html = DString.replace(html, "%size_sort_descending%", column_descending ? "n" : "y");
                html = DString.replace(html, "%modified_sort_descending%", "n");
            } else if (string.Equals(column_sort_field, "Modified", StringComparison.OrdinalIgnoreCase)) {
                sort_field = SORT_BY_MODIFIED;
                html = DString.replace(html, "%name_sort_descending%", "n");
                html = DString.replace(html, "%type_sort_descending%", "n");
                html = DString.replace(html, "%size_sort_descending%", "n");
                html = DString.replace(html, "%modified_sort_descending%", column_descending ? "n" : "y");
            } else {
                sort_field = SORT_BY_NAME;
                html = DString.replace(html, "%name_sort_descending%", column_descending ? "n" : "y");
                html = DString.replace(html, "%type_sort_descending%", "n");
                html = DString.replace(html, "%size_sort_descending%", "n");
                html = DString.replace(html, "%modified_sort_descending%", "n");
            }

			PrintWriter pagewriter = _response.getWriter();
			// Without the %list% marker, the template is printed unchanged and no entries are
			// listed.
			int lines_template = html.IndexOf(DIRECTORY_ITEM_TAG, StringComparison.Ordinal);
			if (lines_template == -1) {
				pagewriter.print(html);
			} else {
				pagewriter.print(html.Substring(0, lines_template));

				string[] fileList = _handler.list();
                // Entries keep the handler's own order when sorting is disabled. A null list
                // prints no rows.
                if (fileList != null && sort_directory_listing) {
                    QuickSortDirectory sorter = new QuickSortDirectory(this, _handler, sort_field, column_descending, ignore_case);
                    fileList = sorter.sort(fileList);
                }

                // Dates and times are formatted in the short style of the request's locale.
                Locale locale = _request.getLocale();
                SimpleDateFormat date_fmt = (SimpleDateFormat)DateFormat.getDateInstance(DateFormat.SHORT, locale);
                SimpleDateFormat time_fmt = (SimpleDateFormat)DateFormat.getTimeInstance(DateFormat.SHORT, locale);

				for(int a = 0, n = fileList == null ? 0 : fileList.Length; a < n; a++) {
					string file = fileList[a];
					// Names that start with a dot are left out unless include_hidden is set.
					if (!include_hidden && file[0] == '.') {
						continue;
					}

					// Links are built from the decoded URI and the raw entry name, and
					// HTML-encoded when they are inserted below.
					string file_replace_str = Utils.concatURIs(uri, file);
					string line = directoryItemTemplate;

                    IOHandler file_handler = IOManager.getHandler(_handler, file);

                    Date file_time = new Date(file_handler.lastModified());
                    line = DString.replace(line, "%date%", date_fmt.format(file_time));
					line = DString.replace(line, "%time%", time_fmt.format(file_time));

                    string file_length;
                    // Directories show an empty size field.
                    if (file_handler.isDirectory()) {
                        file_length = "";
                    } else {
                        file_length = DString.pad(file_handler.length().ToString(), ' ', FSIZELEN, 'R');
                    }

                    line = DString.replace(line, "%length%", file_length);

                    // getIcon returns null when icons are off, and that becomes an empty string
                    // here.
                    string file_icon = getIcon(file_handler, file);
                    if (file_icon == null) {
                        file_icon = "";
                    } else {
                        file_icon = "<img src=\"" + file_icon.Trim() + "\">";
                    }

					line = DString.replace(line, "%icon%", file_icon);
					// Type, link and name are HTML-encoded. The icon path is inserted as
					// configured.
					line = DString.replace(line, "%type%", htmlEncode(getType(_handler, file)));
					line = DString.replace(line, "%link%", htmlEncode(file_replace_str));
					line = DString.replace(line, "%name%", htmlEncode(file));

					pagewriter.print(line);
				}
				// Prints the rest of the template after the marker.
				pagewriter.print(html.Substring(lines_template + DIRECTORY_ITEM_TAG.Length));
			}
		}

		#endregion

		#region Helper Methods ///////////////////////////////////////////////////

		/// <summary>
		/// Returns the lowercased text from the last dot onward, so "Photo.JPG" gives ".jpg". A
		/// name with no dot gives ".", so callers can always drop the first character.
		/// </summary>
		private string getExtension(string filename) {
			int s = filename.LastIndexOf('.');

			if (s == -1) {
				return ".";
			} else {
				return filename.Substring(s).ToLower();
			}
		}

		/// <summary>
		/// Looks up the exact text from the last dot onward in fenvozo.mimetypes, keeping its case.
		/// If that finds nothing, it uses the "*" entry. The result is null only when neither
		/// lookup yields a value.
		/// </summary>
		private string getMimetype(string filename) {
			string mime = null;

			int s = filename.LastIndexOf('.');
			if (s != -1) {
				mime = (string)fenvozo.mimetypes.get(filename.Substring(s));
			}
			if (mime == null) {
				mime = (string)fenvozo.mimetypes.get("*");
			}

			return mime;
		}

		/// <summary>
		/// null passes through unchanged. Anything else goes through WebUtility.HtmlEncode.
		/// </summary>
		private static string htmlEncode(string value) {
			return value == null ? value : global::System.Net.WebUtility.HtmlEncode(value);
		}

		/// <summary>
		/// Trims the value and turns a blank result into null, so empty '&amp;'-separated fields
		/// count as missing.
		/// </summary>
		private string filter(string value) {
			if (value != null) {
				value = value.Trim();
				if (value.Length == 0) {
					value = null;
				}
			}
			return value;
		}

		/// <summary>
		/// Builds the label for the listing's type column. Directories get default_folder_type. For
		/// files, the field DString.extract returns for index 2 of the extension's
		/// '&amp;'-separated mimetypes entry is used, falling back to the "*" entry and then to the
		/// localized default_file_type.
		/// </summary>
		private string getType(IOHandler base_io_handler, string filename) {
			string ext = getExtension(filename);
			string type = null;

			IOHandler file;
			try {
				file = IOManager.getHandler(base_io_handler, filename);
			} catch (java.io.IOException) {
				file = null;
			}

			if (file != null) {
				if (file.isDirectory()) {
					return default_folder_type;
				} else {
					string mime = getMimetype(ext);
					if (mime != null) {
						type = filter(DString.extract(mime, '&', 2));
					}

					if (type == null) {
						mime = (string)fenvozo.mimetypes.get("*");		// Default Mimetype
						if (mime != null) {
							type = filter(DString.extract(mime, '&', 2));
						}
					}
				}
			}

			if (type == null) {
				return fenvozo.local_strings.getLocalString("default_file_type");
			} else {
				// %extension% becomes the extension without its dot, in upper case. A type text of
				// "%extension% file" for report.pdf reads "PDF file". The localized default is
				// returned without this substitution.
				return DString.replace(type, "%extension%", ext.Substring(1).ToUpper()).Trim();
			}
		}

		/// <summary>
		/// Gives the icon path for a listing row. It is null when display_icons is off, and
		/// default_folder_icon, which may also be null, for directories. For files it is the field
		/// DString.extract returns for index 1 of the matching mimetypes entry, then of the "*"
		/// entry, then the localized default_file_icon.
		/// </summary>
		private string getIcon(IOHandler io_handler, string filename) {
			if (!display_icons) {
				return null;
			} else {
				if (io_handler.isDirectory()) {
					return default_folder_icon;
				} else {
					string icon = null;
					string mime = getMimetype(filename);
					if (mime != null) {
						icon = filter(DString.extract(mime, '&', 1));
					}

					if (icon == null) {
						mime = (string)fenvozo.mimetypes.get("*");		// Default Mimetype
						if (mime != null) {
							icon = filter(DString.extract(mime, '&', 1));
						}
					}

					if (icon == null) {
						return fenvozo.local_strings.getLocalString("default_file_icon");
					} else {
						return icon;
					}
				}
			}
		}

		#endregion
		#region Helper Classes ///////////////////////////////////////////////////

		/**
		 * Sorts an array of filenames using parameters specified.
		 */
		private class QuickSortDirectory : velmeren.lang.QuickSort
		{
			/// <summary>
			/// Set once by the constructor for one listing. The entry names being sorted are
			/// resolved relative to io_handler.
			/// </summary>
			public IOHandler io_handler;
			public bool ignore_case;
			/// <summary>
			/// Holds -1 or 1. Multiplying each comparison result by it reverses the order without
			/// needing a second comparer.
			/// </summary>
			public int descending_switch;
			public int sort_by;
			private FileServlet file_servlet;

			public QuickSortDirectory(FileServlet _file_servlet, IOHandler _io_handler, int _sort_by, bool _descending, bool _ignore_case) {
				file_servlet = _file_servlet;
				io_handler = _io_handler;
				sort_by = _sort_by;
				descending_switch = (_descending) ? -1 : 1;
				ignore_case = _ignore_case;
			}

			/// <summary>
			/// Sorts the given array through the base QuickSort, which works through the count,
			/// extract, replace and compare overrides below.
			/// </summary>
			public string[] sort(string[] sArray) {
				return (string[])base.sort(sArray);
			}

			/**
			 * Compares two strings by the value of the type selected.
			 */
			public sealed override int compare(object object1, object object2) {
				// Sizes and times compare by the sign of their difference, and equal values are
				// then ordered by name. An IOException while resolving either entry makes the pair
				// compare as equal.
				int result;
				if (sort_by == SORT_BY_TYPE) {
					// Type labels come from the servlet's getType, so both entries are resolved
					// again on every comparison. Types are compared in lower case, with ties
					// broken by name.
					result = string.CompareOrdinal(file_servlet.getType(io_handler, (string)object1).ToLower(), file_servlet.getType(io_handler, (string)object2).ToLower());
					if (result == 0) {
						if (ignore_case) {
							result = string.CompareOrdinal(((string)object1).ToLower(), ((string)object2).ToLower());
						} else {
							result = string.CompareOrdinal((string)object1, (string)object2);
						}
					}
				} else if (sort_by == SORT_BY_SIZE) {
					try {
                        // Entries are compared by the sign of the difference rather than by
                        // casting it to int, so a gap of several gigabytes still gives -1 or 1.
                        long tmp = IOManager.getHandler(io_handler, (string)object1).length() - IOManager.getHandler(io_handler, (string)object2).length();
						if (tmp == 0) {
							if (ignore_case) {
								result = string.CompareOrdinal(((string)object1).ToLower(), ((string)object2).ToLower());
							} else {
								result = string.CompareOrdinal((string)object1, (string)object2);
							}
						} else if (tmp < 0) {
							result = -1;
						} else {
							result = 1;
						}
					} catch (java.io.IOException) {
						result = 0;
					}
				} else if (sort_by == SORT_BY_MODIFIED) {
				    try {
                        long tmp = IOManager.getHandler(io_handler, (string)object1).lastModified() - IOManager.getHandler(io_handler, (string)object2).lastModified();

						if (tmp == 0) {
							if (ignore_case) {
								result = string.CompareOrdinal(((string)object1).ToLower(), ((string)object2).ToLower());
							} else {
								result = string.CompareOrdinal((string)object1, (string)object2);
							}
						} else if (tmp < 0) {
							result = -1;
						} else {
							result = 1;
						}
					} catch (java.io.IOException) {
						result = 0;
					}
				} else {
					if (ignore_case) {
						result = string.CompareOrdinal(((string)object1).ToLower(), ((string)object2).ToLower());
					} else {
						result = string.CompareOrdinal((string)object1, (string)object2);
					}
				}

				// Because ties are broken by name, descending order also reverses the name order
				// within equal types, sizes or times.
				return result*descending_switch;
			}
			/**
			 * Return number of items in the objects collection.
			 */
			public sealed override int count(object objects) {
				// The collection is always the string array passed to sort.
				return ((string[])objects).Length;          
			}
			/**
			 * Access an item from our collection.
			 */
			public sealed override object extract(object objects, int index) {
				// Returns the entry at the index, reading from the array the sort is working on.
				return ((string [])objects)[index];
			}
			/**
			 * Insert an item into our collection.
			 */
			public sealed override void replace(object objects, int index, object @object) {
				((string [])objects)[index] = (string)@object;
			}
		}

		#endregion Helper Classes


	}


}
