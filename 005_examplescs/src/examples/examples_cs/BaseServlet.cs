using System;
using java.io;
using java.util;
using javax.servlet;
using javax.servlet.http;
using velmeren.fenvozo;

namespace fenvozo.net.cs.examples
{
	public abstract class BaseServlet : HttpServlet
	{
		public abstract void service( Request _request, Response _response );

		/**
		 * Forward message from http tunnel to real service servlet
		 * by auto treatment for language
		 * @param _request        request input from http tunnel
		 * @param _response       response output from http tunnel to client
		 */
		public override void service(HttpServletRequest _request, HttpServletResponse _response)
		{
			Request request = (Request)_request;
			Response response = (Response)_response;

			string charset = request.getCharset();
			if (charset == null) charset = velmeren.fenvozo.fenvozo.getDefaultCharset();
			String contentType = "text/html";
			if (charset != null) contentType = contentType + "; charset=" + charset;
			_response.setContentType(contentType);
			string language;
			Locale locale = request.getLocale();
			if (locale == null) language = velmeren.fenvozo.fenvozo.getDefaultLanguage();
			else language = locale.ToString();
			if (language != null)
			{	// for correct Java to HTML language 
				// Chinese is zh_cn in Java, but zh-cn in HTML
				_response.setHeader("Content-Language", language.Replace('_', '-'));
			}				
			service(request, response);
		}
	}
}
