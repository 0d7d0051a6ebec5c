/*
 * Converts the container's generic request and response into the framework's own Request and
 * Response types, then sets two response headers before handing over. The content type is HTML,
 * with the request's charset or else the framework default. Content-Language comes from the
 * request locale or else the default language. Subclasses implement the typed service overload,
 * which runs after both headers are set.
 */
using System;
using javax.servlet;
using javax.servlet.http;
using java.io;
using java.util;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using velmeren.fenvozo;
namespace com.ms.iis.fenvozo_net.samples.servlets
{
	using fenvozo = velmeren.fenvozo.fenvozo;
	public abstract class BaseServlet : HttpServlet
	{
		[JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		public override void  service(HttpServletRequest _request, HttpServletResponse _response)
		{

			// These casts need the container to pass its own Request and Response objects; any
			// other implementation throws InvalidCastException here.
			Request request = (Request) _request;
			Response response = (Response) _response;

			String encoding = request.getCharset();
			if(encoding == null)
				encoding = fenvozo.getDefaultCharset();

			String contenttype = "text/html";
			if(encoding != null)
				contenttype = contenttype + "; charset=" + encoding;
			
			_response.setContentType(contenttype);

			Locale locale = request.getLocale();
			String languageTag;
			
			if(locale == null)
				languageTag = fenvozo.getDefaultLanguage();
			else
				languageTag = locale.ToString();

			if (languageTag != null)
				_response.setHeader("Content-Language", StringImpl.replace(languageTag, '_', '-'));

			service(request, response);
		}

		[JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		public abstract void  service(Request _request, Response _response);
	}
}
