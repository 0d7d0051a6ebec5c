using System;
using fenvozo.net.vb.examples;
using Microsoft.VisualBasic;

namespace fenvozo.net.vb.examples
{
	public abstract class BaseServlet : javax.servlet.http.HttpServlet
	{
		/// <summary>
		/// Called only after content type and language are set.
		/// </summary>
		public abstract void service(velmeren.fenvozo.Request _request, velmeren.fenvozo.Response _response);
		/// <summary>
		/// The casts throw InvalidCastException unless the container passes fenvozo Request and
		/// Response objects.
		/// </summary>
		public override void service(javax.servlet.http.HttpServletRequest _request, javax.servlet.http.HttpServletResponse _response)
		{
			string charset;
			string cType;
			string lang;
			java.util.Locale locale;

			/* NOTE: we assume that classes Request and Response are part of the same web server! */
			velmeren.fenvozo.Request aRequest = (velmeren.fenvozo.Request)_request;
			velmeren.fenvozo.Response aResponse = (velmeren.fenvozo.Response)_response;

			/* determine content type including the character set encoding */
			charset = aRequest.getCharset();
			if (charset == null)
			{
				charset = velmeren.fenvozo.fenvozo.getDefaultCharset();
			}
			cType = "text/html";
			// The default charset may also be null, and then the type is plain text/html.
			if (charset != null)
			{
				cType = cType + "; charset=" + charset;
			}
			_response.setContentType(cType);

			/* determine content language */
			locale = aRequest.getLocale();
			if (locale == null)
			{
				lang = velmeren.fenvozo.fenvozo.getDefaultLanguage();
			}
			else
			{
				lang = locale.ToString();
			}

			// Every underscore is replaced, so a locale string such as en_US goes out as en-US; a
			// null language sends no Content-Language header.
			if (lang != null)
			{
				/* WARNING: given languages must follow the ISO 3166-1 code (e.g en_US or de_DE) */

				aResponse.setHeader("Content-Language", Strings.Replace(lang, "_", "-", 1, -1, CompareMethod.Binary));
			}

			/* evaluate remaining parts of the request and delegate it to the  subclass */
			service(aRequest, aResponse);
		}
	} // class BaseServlet

} // namespace fenvozo.net.vb.examples
