/*
 * Prepares each HTML response before handing it on. The container-facing `service` override sets
 * the content type and Content-Language from the request, or from framework defaults when the
 * request has none. It then calls the virtual overload that takes the framework's own request and
 * response types, which subclasses override and which does nothing here.
 */
using System;

namespace fenvozo.net.cpp.examples
{
    public abstract class BaseServlet : javax.servlet.http.HttpServlet
    {
        public virtual void service(velmeren.fenvozo.Request _request, velmeren.fenvozo.Response _response)
        {

        }

        public override void service(javax.servlet.http.HttpServletRequest _request, javax.servlet.http.HttpServletResponse _response)
        {
            string contentType;
            string contentLanguage;
            string charset;
            velmeren.fenvozo.Request request = _request as velmeren.fenvozo.Request;
            velmeren.fenvozo.Response response = _response as velmeren.fenvozo.Response;
            java.util.Locale locale;

            charset = request.getCharset();
            if (charset == null)
                charset = velmeren.fenvozo.fenvozo.getDefaultCharset();
            contentType = "text/html";
            if (charset != null)
            {
                // For example, a charset of UTF-8 yields text/html; charset=UTF-8, and with no
                // charset from either source the type stays text/html.
                contentType += "; charset=";
                contentType += charset;
            }
            _response.setContentType(contentType);

            locale = request.getLocale();
            if (locale == null)
            {
                contentLanguage = velmeren.fenvozo.fenvozo.getDefaultLanguage();
            }
            else
            {
                contentLanguage = locale.ToString();
            }
            if (contentLanguage != null)
                _response.setHeader("Content-Language", contentLanguage.Replace('_', '-'));

            // Headers are set first so that whatever the subclass writes carries them.
            service(request, response);
        }
    }
}
