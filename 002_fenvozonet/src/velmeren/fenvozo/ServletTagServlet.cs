/*
 * Expands <servlet ...>...</servlet> blocks in a page by running the named servlet in place and
 * splicing its output into the response. service gets the page text either from the request body
 * inside a servlet chain or from the file mapped to the request path, then hands it to process.
 * process copies plain text through and passes each block's body to processTag. processTag parses
 * attributes and <param> entries with Tokenizer, loads the servlet and runs it with merged request
 * parameters and a fresh writer, restoring request and response state afterwards. A block that
 * fails to parse is written out unchanged.
 */
using java.io;
using java.lang;
using java.util;
using javax.servlet;
using javax.servlet.http;

namespace velmeren.fenvozo
{
public sealed partial class ServletTagServlet
	: HttpServlet
{
    /// <summary>
    /// Both markers are matched case-insensitively; the opening marker stops before '&gt;' so
    /// attributes such as code=... can follow it inside the tag.
    /// </summary>
    private const string BTAG = "<servlet";
    private const string ETAG = "</servlet>";

    private static readonly int BTAG_LENGTH = BTAG.Length;
    private static readonly int ETAG_LENGTH = ETAG.Length;

	public ServletTagServlet()
	{
	}

	/// <summary>
	/// Gathers the whole page as one string; a null item yields a 404. Both casts require the
	/// server's own Request and Response types.
	/// </summary>
	public sealed override void service(HttpServletRequest _request, HttpServletResponse _response)
	{
		Request request = (Request)_request;
		Response response = (Response)_response;
		string item = null;
		// Past the first link of a servlet chain the page is read from this request's body, and
		// the request headers are copied onto the response before Content-Length is set to 0.
		if (fenvozo.servlet_chaining && request.handler.in_servlet_chain && request.handler.servlet_chain_index > 0)
		{
			int available = (int)request.requestInputStream.getBytesAvailable();
			if (available < 0)
			{
				throw new NegativeArraySizeException();
			}
			sbyte[] buffer = new sbyte[available];
			InputStream input = request.requestInputStream.getInputStream();
			// One read must deliver the whole available count; a short read of a nonempty body
			// throws, while an empty body gives an empty page rather than an error.
			int read = input.read(buffer, 0, available);
			if (available != 0 && read != available)
			{
				throw new ServletException(fenvozo.local_strings.getLocalString("err.unable_to_completely_read_item"));
			}
			item = System.Text.Encoding.Default.GetString((byte[])(System.Array)buffer, 0, read);
			Enumeration names = request.headers.keys();
			while (names.hasMoreElements())
			{
				 string name = (string)names.nextElement();
				 object value = request.headers.@get(name);
				 response.headers.put(name, value);
			}
			request.setHeader("Content-Length", "0");
		}
		else
		{
			// The file to scan is found from the context URI joined with the servlet path; a
			// missing handler gives 406 when content negotiation is on, else 404.
			string path = Utils.concatURIs(response.handler.servlet_context.uri, response.handler.request.getServletPath());
			string realPath = _request.getRealPath(path);
			IOHandler handler = Utils.getBestHandler(realPath, request, response);
			if (handler == null)
			{
				if (fenvozo.content_negotiation)
				{
					_response.sendError(HttpServletResponse.SC_NOT_ACCEPTABLE);
				}
				else
				{
					_response.sendError(HttpServletResponse.SC_NOT_FOUND);
				}
				return;
			}
			// The charset falls back from the response's own, to the server default, to
			// ISO-8859-1.
			string encoding = response.getCharacterEncoding();
			if (encoding == null)
			{
				if (fenvozo.default_charset == null)
				{
					encoding = "ISO-8859-1";
				}
				else
				{
					encoding = fenvozo.default_charset;
				}
			}
			InputStreamReader reader = new InputStreamReader(new BufferedInputStream(handler.getInputStream()), encoding);
			try
			{
				item = Utils.getItem(reader);
			}
			finally
			{
				// Closed in finally so the handler's stream is released even if reading fails.
				reader.close();
			}
		}
		if (item == null)
		{
			_response.sendError(HttpServletResponse.SC_NOT_FOUND);
		}
		else
		{
			process(request, response, item);
		}
	}

	/// <summary>
	/// Copies item to the writer, replacing each complete block. For "a&lt;SERVLET
	/// code=X&gt;&lt;/servlet&gt;b": start=1, the close is found at 17, tag=" code=X&gt;" (indices
	/// 9 to 16), and offset moves to 27, so "b" is printed after the block.
	/// </summary>
	private void process(Request _request, Response _response, string item)
	{
		PrintWriter writer = _response.getWriter();
		int offset = 0;
		int start;
		while ((start = indexOfIgnoreCase(item, BTAG, offset)) != -1)
		{
			writer.print(item.Substring(offset, start - offset));
			int end = indexOfIgnoreCase(item, ETAG, start + BTAG_LENGTH);
			// An unclosed opening tag ends the scan; offset goes back to start so the rest, marker
			// included, is printed as-is.
			if (end == -1)
			{
				offset = start;
				break;
			}
			string tag = item.Substring(start + BTAG_LENGTH, end - (start + BTAG_LENGTH));
			// A block that processTag rejects is echoed whole, both markers included.
			if (!processTag(_request, _response, tag))
			{
				writer.print(item.Substring(start, end + ETAG_LENGTH - start));
			}
			offset = end + ETAG_LENGTH;
		}
		writer.print(item.Substring(offset));
	}

	/// <summary>
	/// Returns false only when the block cannot be parsed, so the caller echoes it; once parsed it
	/// returns true even if the servlet is not found, writing an error message instead.
	/// </summary>
	private bool processTag(Request _request, Response _response, string tag)
	{
		// Text before the first '>' holds the tag's attributes; the rest holds the <param>
		// entries.
		int close = tag.IndexOf('>');
		if (close == -1)
		{
			return false;
		}
		Hashtable args = parseInitParams(tag.Substring(0, close));
		Hashtable parameters = parseParams(tag.Substring(close + 1));
		if (args == null || parameters == null)
		{
			return false;
		}
		string name = null;
		string code = null;
		// name, code and codebase are matched case-insensitively and taken out, keeping only the
		// first value of each; all other attributes stay as the servlet's init arguments.
		Enumeration keys = args.keys();
		while (keys.hasMoreElements())
		{
			string key = (string)keys.nextElement();
			if (string.Equals(key, "name", System.StringComparison.OrdinalIgnoreCase))
			{
				name = ((string[])args.remove(key))[0];
			}
			else if (string.Equals(key, "code", System.StringComparison.OrdinalIgnoreCase))
			{
				code = ((string[])args.remove(key))[0];
			}
			else if (string.Equals(key, "codebase", System.StringComparison.OrdinalIgnoreCase))
			{
				args.remove(key);
			}
		}
		// Without a name attribute the class name doubles as the servlet name.
		if (name == null)
		{
			name = code;
		}
		PrintWriter writer = _response.getWriter();
		ServletContextImpl servlet_context = _response.handler.servlet_context;
		ServletImpl servlet = null;
		try
		{
			// A servlet is looked up by name first. Only if that yields nothing is code loaded as
			// a class, with a trailing ".class" dropped, and the new instance is stored under name
			// for later lookups.
			if (name != null)
			{
				servlet = ServletManager.loadServlet(servlet_context, name, args);
			}
			if (servlet == null && code != null)
			{
				if (code.EndsWith(".class"))
				{
					code = code.Substring(0, code.Length - ".class".Length);
				}
				servlet = loadServletClass(servlet_context, code, args);
				ServletManager.servlet_instances.put(name, new ServletInstance(name, servlet.servlet, args));
			}
		}
		catch (ClassNotFoundException)
		{
			// A class that cannot be found is reported the same way as an unknown name.
			servlet = null;
		}
		if (servlet == null)
		{
			writer.print(fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Servlet"), name));
			return true;
		}
		// Page text already written is flushed before the writer is swapped out.
		writer.flush();
		// Called only for its effect before @params is read; its result is discarded.
		_request.getParameterNames();
		Hashtable request_parameters = _request.@params;
		PrintWriter response_writer = _response.responseWriter;
		// Parameters, writer and output-stream choice are saved so the finally block can restore
		// them after the embedded servlet runs.
		int output_stream = _response.whichOutputStream;
		// The tag's <param> values are merged into the request parameters only while the embedded
		// servlet runs.
		_request.setParameters(Utils.concatParameters(request_parameters, parameters));
		// Clearing the writer and output-stream choice lets the embedded servlet obtain its own
		// writer or stream.
		_response.responseWriter = null;
		_response.whichOutputStream = Response.NONE;
		try
		{
			servlet.servlet.service(_request, _response);
		}
		finally
		{
			// Output is flushed and saved state restored even if the servlet throws, so later page
			// text goes through the original writer.
			if (_response.responseWriter != null)
			{
				_response.responseWriter.flush();
			}
			_response.responseOutputStream.flush();
			_response.responseWriter = response_writer;
			_response.whichOutputStream = output_stream;
			_request.setParameters(request_parameters);
		}
		return true;
	}

	/// <summary>
	/// Ordinal case-insensitive search from soffset; -1 when soffset is past the end or no full
	/// match fits.
	/// </summary>
	private int indexOfIgnoreCase(string str, string substr, int soffset)
	{
		int length = str.Length;
		int substrLength = substr.Length;
		for (int index = soffset; index < length; index++)
		{
			if (index + substrLength <= length
				&& string.Compare(str, index, substr, 0, substrLength, System.StringComparison.OrdinalIgnoreCase) == 0)
			{
				return index;
			}
		}
		return -1;
	}

	/// <summary>
	/// Parses name=value pairs. Quoted values lose their quotes, a trailing name= gets "", and a
	/// missing "=" rejects the whole list with null. For code="Foo" x=1 x=2 it returns code -&gt;
	/// ["Foo"], x -&gt; ["1","2"].
	/// </summary>
	private Hashtable parseInitParams(string str)
	{
		Hashtable table = new Hashtable();
		Tokenizer tokenizer = new Tokenizer(this, str, "=");
		string name;
		while ((name = tokenizer.next()) != null)
		{
			string token = tokenizer.next();
			if (token == null)
			{
				return null;
			}
			if (!token.Equals("="))
			{
				return null;
			}
			string value = tokenizer.next();
			if (value == null)
			{
				value = "";
			}
			addElement(table, name, value);
		}
		return convert(table);
	}

	/// <summary>
	/// Accepts a run of &lt;param name=N value=V&gt; entries with case-insensitive keywords; value
	/// is optional and defaults to "". Any other token sequence returns null, so the block is
	/// echoed.
	/// </summary>
	private Hashtable parseParams(string str)
	{
		Hashtable table = new Hashtable();
		Tokenizer tokenizer = new Tokenizer(this, str, "=>");
		string name;
		string value;
		string token;
		while ((token = tokenizer.next()) != null)
		{
			if (!string.Equals(token, "<param", System.StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			token = tokenizer.next();
			if (token == null)
			{
				return null;
			}
			if (!string.Equals(token, "name", System.StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			token = tokenizer.next();
			if (token == null)
			{
				return null;
			}
			if (!token.Equals("="))
			{
				return null;
			}
			name = tokenizer.next();
			if (name == null)
			{
				return null;
			}
			token = tokenizer.next();
			if (token == null)
			{
				return null;
			}
			if (string.Equals(token, "value", System.StringComparison.OrdinalIgnoreCase))
			{
				token = tokenizer.next();
				if (token == null)
				{
					return null;
				}
				if (!token.Equals("="))
				{
					return null;
				}
				value = tokenizer.next();
				if (value == null)
				{
					value = "";
				}
				// Because '>' is a delimiter, value=> yields '>' as the value token; it is read as
				// an empty value that also closes the entry.
				if (value.Equals(">"))
				{
					value = "";
					token = ">";
				}
				else
				{
					token = tokenizer.next();
					if (token == null)
					{
						return null;
					}
				}
			}
			else
			{
				value = "";
			}
			if (!token.Equals(">"))
			{
				return null;
			}
			addElement(table, name, value);
		}
		return convert(table);
	}

	/// <summary>
	/// Replaces each key's Vector with a string array of the same values in the same order.
	/// </summary>
	private static Hashtable convert(Hashtable ht)
	{
		Enumeration keys = ht.keys();
		while (keys.hasMoreElements())
		{
			string key = (string)keys.nextElement();
			Vector values = (Vector)ht.@get(key);
			string[] array = new string[values.size()];
			values.copyInto(array);
			ht.put(key, array);
		}
		return ht;
	}

	/// <summary>
	/// Appends value to the key's list, creating the list on first use, so repeated names keep
	/// every value.
	/// </summary>
	private static void addElement(Hashtable ht, string key, string value)
	{
		Vector values;
		if (ht.containsKey(key))
		{
			values = (Vector)ht.@get(key);
			values.addElement(value);
		}
		else
		{
			values = new Vector();
			values.addElement(value);
		}
		ht.put(key, values);
	}

	/// <summary>
	/// Creates and initialises a new instance of the named class on each call; a missing class
	/// throws ClassNotFoundException, which processTag catches.
	/// </summary>
	private ServletImpl loadServletClass(ServletContextImpl servlet_context, string _name, Hashtable _args)
	{
		Class servletClass = Class.forName(_name);
		object instance = servletClass.newInstance();
		ServletInstance servletInstance = new ServletInstance(_name, (Servlet)instance, _args);
		ServletImpl servlet = new ServletImpl(servletInstance, servlet_context);
		servlet.servlet.init(servlet.config);
		return servlet;
	}

    /// <summary>
    /// Splits text into bare words, single delimiter characters and quoted strings, skipping
    /// whitespace; offset marks where the next call resumes.
    /// </summary>
    public sealed class Tokenizer
    {
		public Tokenizer(ServletTagServlet servlet, string _item)
		{
			this.servlet = servlet;
			item = _item;
			offset = 0;
		}

		public Tokenizer(ServletTagServlet servlet, string _item, string _delimiters)
		{
			this.servlet = servlet;
			item = _item;
			delimiters = _delimiters;
			offset = 0;
		}

		/// <summary>
		/// Returns null once only whitespace remains. For name = 'a b'&gt; with delimiters "=&gt;"
		/// the tokens are name, =, a b, then &gt;.
		/// </summary>
		public string next()
		{
			int length = item.Length;
			if (offset >= length)
			{
				return null;
			}
			int start = offset;
			for (; start < length; start++)
			{
				if (!Character.isWhitespace(item[start]))
				{
					break;
				}
			}
			if (start >= length)
			{
				offset = start;
				return null;
			}
			int end;
			if (delimiters.IndexOf(item[start]) != -1)
			{
				end = start + 1;
			}
			else if (item[start] == '"' || item[start] == '\'')
			{
				char quote = item[start];
				for (end = start + 1; end < length; end++)
				{
					if (item[end] == quote)
					{
						offset = end + 1;
						return item.Substring(start + 1, end - (start + 1));
					}
				}
			}
			else
			{
				for (end = start + 1; end < length; end++)
				{
					if (Character.isWhitespace(item[end]) || delimiters.IndexOf(item[end]) != -1)
					{
						break;
					}
				}
			}
			offset = end;
			return item.Substring(start, end - start);
		}

		public object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		public override string ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}

		public string item;

		public string delimiters;

		public int offset;

		private ServletTagServlet servlet;
	}
}

}
