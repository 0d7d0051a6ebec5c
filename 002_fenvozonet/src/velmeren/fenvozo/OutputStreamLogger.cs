/*
 * Base for loggers that write to print streams and format access entries as text. init loads
 * templates.ini through Utils.getConfig and picks an optional header template and an access-line
 * template by name. convertToString fills the access template's %name% placeholders from an entry,
 * or builds a fixed comma-separated line when the template name is "none". convertHeaderToString
 * fills the header template with the current date, the current time and the logo. The three print
 * stream fields start null and are not set in this class.
 */
using System;
using velmeren.lang;
using StringImpl = com.ms.vjsharp.lang.StringImpl;
namespace velmeren.fenvozo
{
    public abstract class OutputStreamLogger : Logger
    {
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public override void  init(java.util.Hashtable _parameters)
        {
            // The base init runs first, so the interval and queueing mode are settled before any
            // template is read.
            base.init(_parameters);
            System.String templateName;
            java.util.Hashtable templates = Utils.getConfig("./templates.ini");
            System.Object templateObj = _parameters.get("access_log_header_template");
            // A header template is optional, but a named one must exist in templates.ini, or init
            // fails.
            if (templateObj != null)
            {
                templateName = ((System.String[]) templateObj)[0];
                templateObj = templates.get(templateName);
                if (templateObj == null)
                    throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.was_not_found", "access_log_header_template", templateName));
                this.accessLogHeaderTemplate = (System.String) templateObj;
            }
            templateObj = _parameters.get("access_log_template");
            // Without an access_log_template parameter, the template named "default" is used.
            if (templateObj == null)
            {
                templateName = "default";
            }
            else
            {
                templateName = ((System.String[]) templateObj)[0];
            }
            // "none", in any case, selects the built-in comma-separated format and ends init here.
            if (StringImpl.equalsIgnoreCase(templateName, "none"))
            {
                this.accessLogTemplate = null;
                return ;
            }
            // An unknown template name falls back to "default"; init fails only when neither the
            // named template nor "default" exists.
            templateObj = templates.get(templateName);
            if (templateObj == null)
            {
                templateObj = templates.get("default");
            }
            if (templateObj == null)
            {
                throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.was_not_found", "access_log_template", templateName));
            }
            this.accessLogTemplate = (System.String) templateObj;
        }
        /// <summary>
        /// Missing text fields print as "-", a port of -1 prints as 80 and a content length of -1
        /// prints as 0, so every field always has a value.
        /// </summary>
        public virtual System.String convertToString(AccessLogEntry entry)
        {
            System.String host;
            java.util.Date timestamp = new java.util.Date(entry.timestamp);
            if (accessLogTemplate == null)
            {
                java.lang.StringBuffer sb = new java.lang.StringBuffer();
                sb.append(entry.remoteAddress != null?entry.remoteAddress:"-");
                sb.append(DELIMITER);
                sb.append(entry.remoteHost != null?entry.remoteHost:"-");
                sb.append(DELIMITER);
                sb.append(formatTimeDateStamp(timestamp, "MM/dd/yy"));
                sb.append(DELIMITER);
                sb.append(formatTimeDateStamp(timestamp, "HH:mm:ss"));
                sb.append(DELIMITER);
                sb.append(entry.remoteUser != null?entry.remoteUser:"-");
                sb.append(DELIMITER);
                host = (entry.host != null?entry.host:"-");
                // Hosts containing ':' are wrapped in brackets so the :port suffix stays
                // separable: host "::1" with port 8080 becomes "[::1]:8080".
                if (host.IndexOf(':') == -1)
                {
                    sb.append(host);
                }
                else
                {
                    sb.append('[');
                    sb.append(host);
                    sb.append(']');
                }
                sb.append(':');
                sb.append(StringImpl.valueOf(entry.port != -1 ? entry.port : 80));
                sb.append(DELIMITER);
                sb.append(entry.localAddress != null?entry.localAddress:"-");
                sb.append(DELIMITER);
                sb.append(StringImpl.valueOf(entry.contentLength != - 1L?entry.contentLength:0L));
                sb.append(DELIMITER);
                sb.append(StringImpl.valueOf(entry.requestLength));
                sb.append(DELIMITER);
                sb.append(StringImpl.valueOf(entry.responseTime));
                sb.append(DELIMITER);
                sb.append(StringImpl.valueOf(entry.statusCode));
                sb.append(DELIMITER);
                sb.append(StringImpl.valueOf(entry.errorCode));
                sb.append(DELIMITER);
                sb.append(entry.requestMethod != null?entry.requestMethod:"-");
                sb.append(DELIMITER);
                sb.append(entry.requestURI != null?entry.requestURI:"-");
                sb.append(DELIMITER);
                sb.append(entry.userAgent != null?entry.userAgent:"-");
                sb.append(DELIMITER);
                sb.append(entry.referer != null?entry.referer:"-");
                sb.append(DELIMITER);
                sb.append(entry.protocol != null?entry.protocol:"-");
                sb.append(DELIMITER);
                sb.append(entry.serverService != null?entry.serverService:"-");
                return sb.ToString();
            }
            // Each placeholder is replaced in turn, and placeholders missing from the template are
            // skipped. Here %host% is not bracketed because the port has its own placeholder.
            System.String template = accessLogTemplate;
            template = DString.replace(template, "%remote_address%", entry.remoteAddress != null?entry.remoteAddress:"-");
            template = DString.replace(template, "%remote_host%", entry.remoteHost != null?entry.remoteHost:"-");
            template = DString.replace(template, "%date%", formatTimeDateStamp(timestamp, "MM/dd/yy"));
            template = DString.replace(template, "%ldate%", formatTimeDateStamp(timestamp, "MM/dd/yyyy"));
            template = DString.replace(template, "%xdate%", formatTimeDateStamp(timestamp, "yyyy-MM-dd"));
            template = DString.replace(template, "%edate%", formatTimeDateStamp(timestamp, "yyyy/MM/dd"));
            template = DString.replace(template, "%time%", formatTimeDateStamp(timestamp, "HH:mm:ss"));
            template = DString.replace(template, "%timestamp%", formatTimeDateStamp(timestamp, "MM/dd/yyyy:HH:mm:ss zzz"));
            template = DString.replace(template, "%xtimestamp%", formatTimeDateStamp(timestamp, "dd/MMM/yyyy:HH:mm:ss zzz"));
            template = DString.replace(template, "%remote_user%", entry.remoteUser != null?entry.remoteUser:"-");
            template = DString.replace(template, "%host%", entry.host != null?entry.host:"-");
            template = DString.replace(template, "%port%", StringImpl.valueOf(entry.port != -1 ? entry.port : 80));
            template = DString.replace(template, "%local_address%", entry.localAddress != null?entry.localAddress:"-");
            template = DString.replace(template, "%content_length%", StringImpl.valueOf(entry.contentLength != - 1L?entry.contentLength:0L));
            template = DString.replace(template, "%request_length%", StringImpl.valueOf(entry.requestLength));
            template = DString.replace(template, "%response_time%", StringImpl.valueOf(entry.responseTime));
            template = DString.replace(template, "%status_code%", StringImpl.valueOf(entry.statusCode));
            template = DString.replace(template, "%error_code%", StringImpl.valueOf(entry.errorCode));
            template = DString.replace(template, "%request_method%", entry.requestMethod != null?entry.requestMethod:"-");
            template = DString.replace(template, "%request_uri%", entry.requestURI != null?entry.requestURI:"-");
            template = DString.replace(template, "%base_uri%", entry.baseURI != null?entry.baseURI:"-");
            template = DString.replace(template, "%query_string%", entry.queryString != null?entry.queryString:"-");
            template = DString.replace(template, "%user_agent%", entry.userAgent != null?entry.userAgent:"-");
            // The same agent with spaces turned into '+', for example "Mozilla/5.0 (X11)" becomes
            // "Mozilla/5.0+(X11)", which keeps it one space-free token.
            template = DString.replace(template, "%xuser_agent%", entry.userAgent != null?DString.replace(entry.userAgent, " ", "+"):"-");
            template = DString.replace(template, "%referer%", entry.referer != null?entry.referer:"-");
            template = DString.replace(template, "%protocol%", entry.protocol != null?entry.protocol:"-");
            template = DString.replace(template, "%server_service%", entry.serverService != null?entry.serverService:"-");
            return template;
        }
        /// <summary>
        /// Uses the current time, not an entry's, and supports only the date, time and %logo%
        /// placeholders.
        /// </summary>
        public virtual System.String convertHeaderToString()
        {
            System.String template = accessLogHeaderTemplate;
            java.util.Date timestamp = new java.util.Date();
            template = DString.replace(template, "%date%", formatTimeDateStamp(timestamp, "MM/dd/yy"));
            template = DString.replace(template, "%ldate%", formatTimeDateStamp(timestamp, "MM/dd/yyyy"));
            template = DString.replace(template, "%xdate%", formatTimeDateStamp(timestamp, "yyyy-MM-dd"));
            template = DString.replace(template, "%edate%", formatTimeDateStamp(timestamp, "yyyy/MM/dd"));
            template = DString.replace(template, "%time%", formatTimeDateStamp(timestamp, "HH:mm:ss"));
            template = DString.replace(template, "%logo%", fenvozo.getLogo());
            return template;
        }
        public static System.String formatTimeDateStamp(java.util.Date dt, System.String mask)
        {
            // A new SimpleDateFormat is built on each call because instances of that class are not
            // safe to share between threads. The "zzz" in some masks prints the time zone name.
            java.text.SimpleDateFormat sdf = new java.text.SimpleDateFormat(mask);
            return sdf.format(dt);
        }
        public OutputStreamLogger():base()
        {
            accesslog = null;
            errorslog = null;
            eventslog = null;
        }
        public java.io.PrintStream accesslog;
        public java.io.PrintStream errorslog;
        public java.io.PrintStream eventslog;
        public System.String accessLogTemplate;
        public System.String accessLogHeaderTemplate;
        private const System.String NONE = "-";
        private const System.String DELIMITER = ", ";
    }
}
