/*
 * Answers every request with an HTTP redirect to a configured URL template, whose placeholders are
 * filled from the current request. init reads the required url parameter and the optional
 * permanently flag. service expands the template and hands the result to Response.sendRedirect
 * together with that flag.
 */
using System;
using java.io;
using java.net;
using javax.servlet;
using javax.servlet.http;
using velmeren.lang;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
namespace velmeren.fenvozo
{
	public class RedirectServlet : HttpServlet
	{
		/// <summary>
		/// The target template, taken as is from the url init parameter.
		/// </summary>
		String url;
		/// <summary>
		/// True only when the permanently parameter, after trimming, equals "y" in either case. A
		/// missing parameter counts as "n".
		/// </summary>
		bool permanently;
		[JavaThrownExceptions("1;javax/servlet/ServletException;")]
		[JavaFlags(17)]
		public sealed override void init(ServletConfig config)
		{
			base.init(config);
			url = config.getInitParameter("url");
			if (url == null)
			{
				// Without a url the servlet fails to initialize and never serves.
				throw new ServletException(fenvozo.local_strings.getLocalString("err.was_not_specified", "url"));
			}
			String s = config.getInitParameter("permanently");
			if (s == null)
			{
				s = "n";
			}
			s = com.ms.vjsharp.lang.StringImpl.trim(s);
			if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(s, "y"))
			{
				permanently = true;
			}
			else
			{
				permanently = false;
			}
		}
		[JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
		[JavaFlags(17)]
		public sealed override void service(HttpServletRequest _request, HttpServletResponse _response)
		{
			// The casts assume the server's own Request and Response types, which are needed for
			// raw_request_uri and the two-argument sendRedirect.
			Request request = (Request) _request;
			String s = com.ms.vjsharp.lang.StringImpl.createString(url);
			s = DString.replace(s, "%protocol%", request.getScheme());
			s = DString.replace(s, "%hostname%", request.getServerName());
			s = DString.replace(s, "%port%", com.ms.vjsharp.lang.StringImpl.valueOf(request.getServerPort()));
			s = DString.replace(s, "%raw_request_uri%", request.raw_request_uri);
			s = DString.replace(s, "%request_uri%", request.getRequestURI());
			s = DString.replace(s, "%request_method%", request.getMethod());
			s = DString.replace(s, "%context_path%", request.getContextPath());
			s = DString.replace(s, "%script_name%", request.getServletPath());
			// A missing path info or query string is substituted as empty text, so its placeholder
			// simply disappears from the target.
			String value = request.getPathInfo();
			if (value == null)
			{
				value = "";
			}
			s = DString.replace(s, "%path_info%", value);
			value = request.getQueryString();
			if (value == null)
			{
				value = "";
			}
			s = DString.replace(s, "%query_string%", value);
			((Response) _response).sendRedirect(s, permanently);
		}
		public RedirectServlet()
		{
			permanently = false;
		}
	}
}
