/*
 * Expands server-side include directives that are written as HTML comments in a requested page,
 * and streams the expanded page to the response writer. service finds the file and sets the cache
 * headers. It then reads the whole page in its charset, builds the variable table and passes a
 * ParseContext to process. process copies the text between "<!--" and "-->" markers and sends each
 * marker's body to processStatement, whose directive handlers share the context's tokenizer,
 * variables, writer and config fields. #include recurses through process with a child context. A
 * statement that is not recognized or does not parse is written back unchanged.
 */
namespace velmeren.fenvozo
{
	using System;
	using javax.servlet;
	using javax.servlet.http;
	using velmeren.lang;

	public sealed partial class SSIncludeServlet : HttpServlet
	{
		const String BOS = "<!--";
		const String EOS = "-->";

		static readonly int BOS_LENGTH;
		static readonly int EOS_LENGTH;

		static SSIncludeServlet()
		{
			BOS_LENGTH = BOS.Length;
			EOS_LENGTH = EOS.Length;
		}

		/// <summary>
		/// Three-way results of getPath. TRUE means context.path and context.handler are set. FALSE
		/// means the attribute was neither file nor virtual. ERROR means an error message has
		/// already been written.
		/// </summary>
		const int TRUE = 1;
		const int FALSE = 0;
		const int ERROR = -1;

		/// <summary>
		/// These double as sizefmt values and as the #fsize divisor: BYTES prints the raw length
		/// and KILOBYTES divides it by 1024.
		/// </summary>
		const int BYTES = 1;
		const int KILOBYTES = 1024;

		/// <summary>
		/// Per-document parse state. An included file gets its own instance that shares writer and
		/// vars; errmsg, timefmt and sizefmt are copied into it and back out after it is processed.
		/// </summary>
		private sealed class ParseContext
		{
			SSIncludeServlet outer;
			public java.io.PrintWriter writer;
			public java.util.Hashtable vars;
			public String item;
			public String statement;
			/// <summary>
			/// One tokenizer per statement: processStatement consumes the directive token, then
			/// parseStatement continues from the same position.
			/// </summary>
			public java.util.StringTokenizer st;

			public String errmsg = null;
			public String timefmt = null;
			/// <summary>
			/// Defaults to the abbreviated form, so #fsize prints kilobytes until a config
			/// sizefmt="bytes" statement is seen.
			/// </summary>
			public int sizefmt = KILOBYTES;

			/// <summary>
			/// Set by parseStatement: var is the attribute name and value is the unquoted value.
			/// getPath later rewrites both value and path.
			/// </summary>
			public String var;
			public String value;
			public String path;

			public IOHandler handler;
			public Request request;
			public Response response;
			public String charset;

			public ParseContext(SSIncludeServlet outer, Request _request, Response _response)
			{
				this.outer = outer;

				request = _request;
				response = _response;
			}
		}

		public sealed override void service(HttpServletRequest _request, HttpServletResponse _response)
		{
			Request request = (Request) _request;
			Response response = (Response) _response;
			ParseContext context = new ParseContext(this, request, response);

			context.path = context.request.getRealPath(context.request.getRequestURI());

			IOHandler handler = Utils.getBestHandler(context.path, request, response);
			// No handler: 406 when content negotiation is enabled, otherwise 404.
			if (handler == null)
			{
				// Not acceptable
				if (fenvozo.content_negotiation == true)
					_response.sendError(HttpServletResponse.SC_NOT_ACCEPTABLE);
				else
					_response.sendError(HttpServletResponse.SC_NOT_FOUND);
				return;
			}

			// Handle cache
			response.setDateHeader("Date", java.lang.System.currentTimeMillis());
			response.setDateHeader("Last-Modified", handler.lastModified());

			// This charset decodes the page, every included file and all exec output.
			context.charset = response.getCharacterEncoding();
			if (context.charset == null)
			{
				if (fenvozo.default_charset == null)
					context.charset = "ISO-8859-1";
				else
					context.charset = fenvozo.default_charset;
			}

			// The whole page is read into context.item, and the stream is closed even if getItem
			// throws.
			java.io.Reader input = new java.io.InputStreamReader(new java.io.BufferedInputStream(handler.getInputStream()), context.charset);
			try
			{
				context.item = Utils.getItem(input);
			}
			finally
			{
				input.close();
			}
			if (context.item == null)
			{
				_response.sendError(HttpServletResponse.SC_NOT_FOUND);
				return;
			}

			// execute
			context.writer = _response.getWriter();
			context.vars = getEnvironmentalVariables(context);
			process(context);
		}

		public SSIncludeServlet() {}

		/// <summary>
		/// Copies text up to each "&lt;!--", then handles the body up to the next "--&gt;". For
		/// "a&lt;!--#echo var="X"--&gt;b" this prints "a", handles the statement at indexes 5 to 17
		/// (eos is 18), moves marker to 21 and prints "b" after the loop.
		/// </summary>
		private void process(ParseContext context)
		{
			int bos;
			int eos;
			int marker = 0;
			while ((bos = context.item.IndexOf(BOS, marker)) != -1)
			{
				context.writer.print(context.item.Substring(marker, bos - marker));

				eos = context.item.IndexOf(EOS, bos + BOS_LENGTH);
				if (eos == -1)
				{
					// With no closing marker, marker goes back to bos, so the final print emits
					// everything from "<!--" unchanged.
					eos = context.item.Length;
					marker = bos;
					break;
				}
				context.statement = context.item.Substring(bos + BOS_LENGTH, eos - (bos + BOS_LENGTH));

				// Unhandled statements are echoed with their markers, so ordinary HTML comments
				// pass through intact.
				if (processStatement(context) == false)
				{
					context.writer.print(context.item.Substring(bos, eos + EOS_LENGTH - bos));
				}

				marker = eos + EOS_LENGTH;
			}
			context.writer.print(context.item.Substring(marker));
		}

		private bool processStatement(ParseContext context)
		{
			// The default delimiters are whitespace, so "<!-- #echo" with a leading space still
			// yields "#echo". The directive is matched after lowercasing.
			context.st = new java.util.StringTokenizer(context.statement);
			if (context.st.hasMoreElements())
			{
				String directive = ((String) context.st.nextElement()).ToLower();
				if (directive.Equals("#echo"))
					return processEcho(context);
				if (directive.Equals("#include"))
					return processInclude(context);
				if (directive.Equals("#exec"))
					return processExec(context);
				if (directive.Equals("#config"))
					return processConfig(context);
				if (directive.Equals("#fsize"))
					return processFSIZE(context);
				if (directive.Equals("#flastmod"))
					return processFLASTMOD(context);
			}
			return false;
		}

		/// <summary>
		/// nextToken("=") switches the tokenizer's delimiter to '=' for the rest of the statement.
		/// var is the text up to the first '=', and value is the text after it. For '
		/// var="HTTP_HOST"' this gives var "var" and value "HTTP_HOST". A second '=' anywhere,
		/// including inside the quotes, makes the statement fail, so only one attribute per
		/// directive is accepted. A value that is not wrapped in double quotes also fails.
		/// </summary>
		private bool parseStatement(ParseContext context)
		{
			if (context.st.hasMoreElements())
			{
				context.var = ((String) context.st.nextToken("=")).Trim();

				if (context.st.hasMoreElements())
				{
					context.value = ((String) context.st.nextElement()).Trim();
					if (context.st.hasMoreElements())
						return false;

					if ((context.value.Length < 2) ||
						(context.value.StartsWith("\"") == false) ||
						(context.value.EndsWith("\"") == false))
						return false;
					context.value = context.value.Substring(1, context.value.Length - 2);

					return true;
				}
			}
			return false;
		}

		private bool processEcho(ParseContext context)
		{
			if (parseStatement(context))
			{
				if (context.var.Equals("var", StringComparison.CurrentCultureIgnoreCase) == false)
					return false;

				// A missing variable writes an error message but still returns true, so the
				// statement is consumed rather than echoed.
				Object var = context.vars.get(context.value);
				if (var == null)
					outputError(context, fenvozo.local_strings.getLocalString("err.variable_does_not_exist", context.value));
				else
					context.writer.print(format(context, var));

				return true;
			}
			return false;
		}

		/// <summary>
		/// A file value is resolved against the page's directory on disk. A virtual value is
		/// resolved against the page's URI and then mapped to a path through the request's server
		/// name. Either way, the result must exist and must not be a directory.
		/// </summary>
		private int getPath(ParseContext context)
		{
			if (context.var.Equals("file", StringComparison.CurrentCultureIgnoreCase))
			{
				context.value = context.value.Replace('/', java.io.File.separatorChar).Replace('\\', java.io.File.separatorChar);

				if (Utils.isAbsolute(context.value) == false)
				{
					// Example with '/' as separator: DOCUMENT_NAME "/srv/docs/page.shtml" gives
					// index 9 and directory "/srv/docs". A name with no separator falls back to
					// the root separator.
					context.path = (String) context.vars.get("DOCUMENT_NAME");
					int index = context.path.LastIndexOf(java.io.File.separatorChar);
					if (index == -1)
						context.path = java.io.File.separator;
					else
						context.path = context.path.Substring(0, index);

					context.value = Utils.concatPaths(context.path, context.value);
				}
				context.path = Utils.normalizePath(context.value);
			}
			else if (context.var.Equals("virtual", StringComparison.CurrentCultureIgnoreCase))
			{
				if (Utils.isAbsolute(context.value) == false)
				{
					context.path = Utils.normalizeURI((string)context.vars.get("DOCUMENT_URI"));

					// "/docs/page.shtml" gives index 5, so the base is "/docs".
					int index = context.path.LastIndexOf('/');
					if (index == -1)
						context.path = "/";
					else
						context.path = context.path.Substring(0, index);

					context.value = Utils.concatURIs(context.path, context.value);
				}
				context.path = Utils.translatePath(context.request.server_name, context.value);
			}
			else
				return FALSE;

			context.handler = IOManager.getHandler(context.path);
			if (context.handler.exists() == false)
			{
				outputError(context, fenvozo.local_strings.getLocalString("err.file_does_not_exist", context.path));

				return ERROR;
			}
			// A directory is reported with the same not-found message as a missing file.
			if (context.handler.isDirectory())
			{
				outputError(context, fenvozo.local_strings.getLocalString("err.file_does_not_exist", context.path));

				return ERROR;
			}

			return TRUE;
		}

		private bool processInclude(ParseContext context)
		{
			if (parseStatement(context))
			{
				int status = getPath(context);
				// FALSE leaves the statement to be echoed. ERROR returns true because its message
				// has already been printed.
				switch (status)
				{
				case FALSE:
					return false;
				case TRUE:
					break;
				default:
				case ERROR:
					return true;
				}

				// The child context has its own item, statement and tokenizer, but prints to the
				// same writer and sees the same variable table.
				ParseContext fileContext = new ParseContext(this, context.request, context.response);
				fileContext.errmsg = context.errmsg;
				fileContext.timefmt = context.timefmt;
				fileContext.sizefmt = context.sizefmt;

				fileContext.vars = context.vars;
				fileContext.writer = context.writer;
				fileContext.path = context.path;
				fileContext.charset = context.charset;

				fileContext.item = getFile(fileContext.path, fileContext.charset);
				if (fileContext.item == null)
				{
					outputError(context, fenvozo.local_strings.getLocalString("err.file_does_not_exist", fileContext.path));
				}
				else
				{
					process(fileContext);

					// Copying the config back lets a #config inside an included file affect the
					// rest of the including page.
					context.errmsg = fileContext.errmsg;
					context.timefmt = fileContext.timefmt;
					context.sizefmt = fileContext.sizefmt;
				}

				return true;
			}
			return false;
		}

		private bool processExec(ParseContext context)
		{
			if (parseStatement(context))
			{
				// With the shell disabled, the error message is written and false is returned, so
				// the original statement is echoed after it.
				if (fenvozo.shell == false)
				{
					outputError(context, fenvozo.local_strings.getLocalString("err.unable_to_execute", context.value));
					return false;
				}

				if (context.var.Equals("cgi", StringComparison.CurrentCultureIgnoreCase))
				{
					processCgi(context);
				}
				else if (context.var.Equals("cmd", StringComparison.CurrentCultureIgnoreCase))
				{
					processCmd(context);
				} else
					return false;

				return true;
			}
			return false;
		}

		private void processCgi(ParseContext context)
		{
			// The cgi value is always resolved as a virtual path, whatever attribute name was
			// given.
			context.var = "virtual";
			if (getPath(context) != TRUE)
				return;

			// Working on a copy keeps SCRIPT_NAME and SCRIPT_FILENAME out of the variable table
			// shared with later statements.
			java.util.Hashtable env = (java.util.Hashtable) context.vars.clone();
			env.put("SCRIPT_NAME", context.value);
			env.put("SCRIPT_FILENAME", context.path);
			System.Diagnostics.Process process = exec(context, context.path, null, System.IO.Path.GetDirectoryName(context.path), env);
			if (process == null)
				return;

			System.IO.Stream output = process.StandardOutput.BaseStream;
			String location = null;
			String line;
			// Reads header lines until a blank line or end of stream. A Location header replaces
			// the body with a link; otherwise the remaining output is printed.
			while (((line = CgiServlet.readLine(output)) != null) && (line.Length > 0))
			{
				if (line.StartsWith("Location:", StringComparison.OrdinalIgnoreCase))
					location = line.Substring("Location:".Length).Trim();
			}
			if (location != null)
				context.writer.print("<a href=\"" + location + "\">" + location + "</a>");
			else
				printOutput(context, output);
			// The process is waited for only after its output has been drained.
			process.WaitForExit();
			process.Dispose();
		}

		private void processCmd(ParseContext context)
		{
			String document = (String) context.vars.get("DOCUMENT_NAME");
			// The shell is chosen from the file separator, and the command runs in the directory
			// of DOCUMENT_NAME with the page's variables as its environment.
			bool windows = java.io.File.separatorChar == '\\';
			System.Diagnostics.Process process = exec(context, windows ? "cmd.exe" : "/bin/sh", new String[] { windows ? "/c" : "-c", context.value }, System.IO.Path.GetDirectoryName(document), context.vars);
			if (process == null)
				return;

			printOutput(context, process.StandardOutput.BaseStream);
			process.WaitForExit();
			process.Dispose();
		}

		private System.Diagnostics.Process exec(ParseContext context, String program, String[] arguments, String directory, java.util.Hashtable env)
		{
			try
			{
				System.Diagnostics.Process process = CgiServlet.exec(program, arguments, directory, env);
				// Closing standard input gives the child end of input at once.
				process.StandardInput.Close();
				return process;
			}
			catch (System.ComponentModel.Win32Exception)
			{
				// Launch failures surface only as an inline error message; callers return when
				// they get null.
				outputError(context, fenvozo.local_strings.getLocalString("err.unable_to_execute", context.value));
				return null;
			}
		}

		private void printOutput(ParseContext context, System.IO.Stream output)
		{
			// The whole stream is buffered and decoded in one pass with the page charset, so
			// multi-byte characters are never split across reads.
			System.IO.MemoryStream bytes = new System.IO.MemoryStream();
			output.CopyTo(bytes);
			context.writer.print(System.Text.Encoding.GetEncoding(context.charset).GetString(bytes.ToArray()));
		}

		private bool processConfig(ParseContext context)
		{
			if (parseStatement(context))
			{
				// Once set, errmsg replaces the text of every later error message in this context;
				// see outputError.
				if (context.var.Equals("errmsg", StringComparison.CurrentCultureIgnoreCase))
				{
					context.errmsg = context.value;
					return true;
				}
				if (context.var.Equals("timefmt", StringComparison.CurrentCultureIgnoreCase))
				{
					// A blank timefmt is reported and the previous format is kept.
					context.value = context.value.Trim();
					if (context.value.Length == 0)
						outputError(context, fenvozo.local_strings.getLocalString("err.is_not_valid", "timefmt", context.value));
					else
						context.timefmt = context.value;
					return true;
				}
				if (context.var.Equals("sizefmt", StringComparison.CurrentCultureIgnoreCase))
				{
					if (context.value.Equals("bytes", StringComparison.CurrentCultureIgnoreCase))
						context.sizefmt = BYTES;
					else if (context.value.Equals("abbrev", StringComparison.CurrentCultureIgnoreCase))
						context.sizefmt = KILOBYTES;
					else
						outputError(context, fenvozo.local_strings.getLocalString("err.is_not_valid", "sizefmt", context.value));
					return true;
				}
				// An unknown config attribute returns false, so the statement is echoed.
				return false;
			}
			return false;
		}

		private bool processFSIZE(ParseContext context)
		{
			if (parseStatement(context))
			{
				int status = getPath(context);
				switch (status)
				{
				case FALSE:
					return false;
				case TRUE:
					break;
				default:
				case ERROR:
					return true;
				}

				if (context.sizefmt == BYTES)
				{
					context.writer.print(context.handler.length().ToString());
				}
				else
				{
					// The abbreviated size is truncated by integer division: 2500 bytes prints 2.
					context.writer.print(((int) (context.handler.length() / KILOBYTES)).ToString());
				}

				return true;
			}
			return false;
		}

		private String getFileDate(ParseContext context)
		{
			// Formatted with the current timefmt, or with Date.ToString when none is set.
			java.util.Date date = new java.util.Date(context.handler.lastModified());
			return formatDate(date, context.timefmt);
		}

		private bool processFLASTMOD(ParseContext context)
		{
			if (parseStatement(context))
			{
				int status = getPath(context);
				switch (status)
				{
				case FALSE:
					return false;
				case TRUE:
					break;
				default:
				case ERROR:
					return true;
				}

				context.writer.print(getFileDate(context));

				return true;
			}
			return false;
		}

		private String getFile(String filename, String charset)
		{
			IOHandler handler = IOManager.getHandler(filename);

			if (handler.exists() == false)
				return null;
			if (handler.isDirectory())
				return null;

			java.io.Reader reader = new java.io.InputStreamReader(handler.getInputStream(), charset);
			try
			{
				return Utils.getItem(reader);
			}
			finally
			{
				reader.close();
			}
		}

		/// <summary>
		/// Builds the table used by #echo, by exec environments and by getPath's DOCUMENT_NAME and
		/// DOCUMENT_URI lookups.
		/// </summary>
		private java.util.Hashtable getEnvironmentalVariables(ParseContext context)
		{
			Request request = context.request;
			java.util.Hashtable env = CgiServlet.getEnvironmentalVariables(request);

			Object obj;
			String[] HEADERS = CgiServlet.HEADERS;
			int max = HEADERS.Length;
			for (int i = 0; i < max; i++)
			{
				String var = HEADERS[i];
				obj = env.get(var);
				// Absent headers are stored as empty strings, so #echo of such a header prints
				// nothing instead of an error.
				if (obj == null)
					env.put(var, "");
			}

			String uri = request.getRequestURI();
			env.put("DOCUMENT_URI", uri);
			env.put("URL", uri);

			// DOCUMENT_NAME uses native separators, matching the file branch of getPath.
			uri = request.getRealPath(uri).Replace('/', java.io.File.separatorChar).Replace('\\', java.io.File.separatorChar);
			env.put("DOCUMENT_NAME", uri);
			IOHandler handler = IOManager.getHandler(uri);
			// Stored as a Date so that format applies timefmt when it is echoed.
			env.put("LAST_MODIFIED", new java.util.Date(handler.lastModified()));

			obj = env.get("QUERY_STRING");
			if (obj != null)
				env.put("QUERY_STRING_UNESCAPED", Utils.
					decodeURL((String) obj, context.charset));

			return env;
		}

		/// <summary>
		/// The configured errmsg, when set, replaces every specific message.
		/// </summary>
		private void outputError(ParseContext context, String msg)
		{
			if (context.errmsg == null)
				context.writer.print(msg);
			else
				context.writer.print(context.errmsg);
		}

		private static String format(ParseContext context, Object obj)
		{
			if (obj == null)
				return null;

			if (obj is java.util.Date)
				return formatDate((java.util.Date) obj, context.timefmt);
			// Any value that is not a Date is cast to String.
			return (String) obj;
		}

		/// <summary>
		/// Translates a %-code mask into a SimpleDateFormat pattern. Literal text is wrapped in
		/// single quotes, with embedded quotes doubled. Example: "%d/%m" becomes "d" + "'/'" +
		/// "MM", giving "d'/'MM".
		/// </summary>
		private static String formatDate(java.util.Date _dt, String _mask)
		{
			if (_mask == null)
				return _dt.ToString();

			java.lang.StringBuffer buffer = new java.lang.StringBuffer();

			String sequence;
			int match;
			int marker = 0;
			// Each step skips the '%' and its code letter. Math.Min stops a trailing lone '%' from
			// moving marker past the end.
			for (; (match = _mask.IndexOf('%', marker)) != -1; marker = Math.Min(match + 2, _mask.Length))
			{
				sequence = DString.replace(_mask.Substring(marker, match - marker), "'", "''");
				if (sequence.Length > 0)
				{
					buffer.append("'");
					buffer.append(sequence);
					buffer.append("'");
				}

				if (_mask.Length > (match + 1))
				{
					char format = _mask[match + 1];
					// An unlisted code letter adds nothing, so it is dropped from the output.
					switch (format)
					{
					case 'a':
						buffer.append("EEE");
						continue;
					case 'A':
						buffer.append("E");
						continue;
					case 'b':
						buffer.append("MMM");
						continue;
					case 'B':
						buffer.append("M");
						continue;
					case 'c':
						buffer.append("MM/dd/yy HH:mm:ss");
						continue;
					case 'C':
						buffer.append("MM/dd/yyyy HH:mm:ss");
						continue;
					case 'd':
					case 'D':
						buffer.append("d");
						continue;
					case 'g':
					case 'G':
						buffer.append("G");
						continue;
					case 'h':
					case 'H':
						buffer.append("HH");
						continue;
					case 'i':
					case 'I':
						buffer.append("hh");
						continue;
					case 'j':
					case 'J':
						buffer.append("D");
						continue;
					case 'm':
						buffer.append("MM");
						continue;
					case 'M':
						buffer.append("mm");
						continue;
					case 'p':
					case 'P':
						buffer.append("a");
						continue;
					case 's':
					case 'S':
						buffer.append("ss");
						continue;
					case 'u':
					case 'U':
						buffer.append("ww");
						continue;
					case 'w':
						buffer.append("EE");
						continue;
					case 'W':
						buffer.append("w");
						continue;
					case 'x':
						buffer.append("MM/dd/yy");
						continue;
					case 'X':
						buffer.append("HH:mm:ss");
						continue;
					case 'y':
						buffer.append("yy");
						continue;
					case 'Y':
						buffer.append("y");
						continue;
					case 'z':
					case 'Z':
						buffer.append("z");
						continue;
					case '%':
						buffer.append("%");
						continue;
					}
				}
			}

			// Whatever follows the last code is appended as a quoted literal.
			sequence = DString.replace(_mask.Substring(marker), "'", "''");
			if (sequence.Length > 0)
			{
				buffer.append("'");
				buffer.append(sequence);
				buffer.append("'");
			}

			java.text.SimpleDateFormat dateFormat = new java.text.SimpleDateFormat(buffer.ToString());

			return dateFormat.format(_dt);
		}

	}
}
